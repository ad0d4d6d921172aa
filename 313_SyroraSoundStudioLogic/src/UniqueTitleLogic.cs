/*
 * Generates and checks titles against existing titles, using a comparer built from the current UI
 * culture with its flag set to true. GetUnique returns the given title when no trimmed existing
 * title matches its trimmed value. Otherwise it appends the smallest number from 2 upward that
 * gives an unused title. IsDuplicated reports whether any existing title matches.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public class UniqueTitleLogic : IUniqueTitleLogic
    {
        private readonly ICurrentCultureManager currentCultureManager;

        public UniqueTitleLogic(ICurrentCultureManager currentCultureManager)
        {
            this.currentCultureManager = currentCultureManager;
        }

        public IEditableLocalized<string> GetUnique(IEditableLocalized<string> title, IEnumerable<ITitleModel> titles)
        {
            Validate.ArgumentIsNotNull(title, nameof(title));
            Validate.ArgumentIsNotNull(titles, nameof(titles));
            var stringComparer = new CustomStringComparer(currentCultureManager.UiCulture, true);
            var trimmedTitle = title.Value.Trim();
            if (titles.Any(s => stringComparer.Equals(s.Title.Value.Trim(), trimmedTitle)))
            {
                // Numbered titles are built from the trimmed value, so they never keep surrounding
                // spaces.
                var newTitle = Enumerable
                    .Range(2, int.MaxValue - 1)
                    .Select(i => $"{trimmedTitle} {i}")
                    .First(candidate => titles.All(s => !stringComparer.Equals(s.Title.Value.Trim(), candidate)));
                // For example, with "Rain" and "Rain 2" already present, an input of " Rain "
                // produces "Rain 3" as a new constant localized value.
                return newTitle.ToConstantLocalized().ToEditable();
            }
            // When nothing matches, the original object is returned unchanged, including any
            // surrounding spaces.
            return title;
        }

        public bool IsDuplicated(string title, IEnumerable<ITitleModel> titles)
        {
            Validate.ArgumentIsNotNull(titles, nameof(titles));
            // A null title is treated as empty. Unlike GetUnique, this method compares existing
            // titles without trimming them.
            var trimmed = title?.Trim().ToLower() ?? string.Empty;
            var stringComparer = new CustomStringComparer(currentCultureManager.UiCulture, true);
            return titles.Any(x => stringComparer.Equals(x.Title.Value, trimmed));
        }
    }
}
