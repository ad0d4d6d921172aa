/*
 * Declares scene dialogs: awaited confirmations for closing all scenes or one scene with a
 * message, and a notice, returning nothing, for exceeding a maximum sound count.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs
{
    public interface ISceneDialogFactory
    {
        Task<System.Windows.Forms.DialogResult> ShowCloseAllScenesDialog();

        Task<System.Windows.Forms.DialogResult> ShowCloseSceneDialog(string message);

        void ShowSoundsNumberExceededDialog(int maxSoundNumber);

    }
}
