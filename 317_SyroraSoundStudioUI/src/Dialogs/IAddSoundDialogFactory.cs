/*
 * Declares asynchronous dialogs that return a Windows Forms DialogResult: one confirms closing a
 * page with a count, another confirms deleting the given titles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs
{
    public interface IAddSoundDialogFactory
    {
        Task<DialogResult> ShowClosePageDialog(int count);

        Task<DialogResult> ShowDeleteSoundDialog(IEnumerable<ITitleModel> titles);

    }
}
