/*
 * Contract for producing a title that differs from existing titles, and for testing whether a
 * title already exists among them.
 */
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Logic
{
    public interface IUniqueTitleLogic
    {
        IEditableLocalized<string> GetUnique(IEditableLocalized<string> title, IEnumerable<ITitleModel> titles);
        bool IsDuplicated(string title, IEnumerable<ITitleModel> titles);
    }
}
