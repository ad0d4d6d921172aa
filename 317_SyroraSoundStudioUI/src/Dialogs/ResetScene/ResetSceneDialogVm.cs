/*
 * Two-choice dialog view model for resetting a scene. ResetSceneCommand closes with Result OK and
 * DiscardCommand with Result Cancel, both calling RequestClose with the same arguments, so callers
 * tell the choice apart only by Result.
 */
using System.Windows.Input;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Dialogs.ResetScene
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class ResetSceneDialogVm : DialogViewModel
    {
        public ResetSceneDialogVm(ILocalized<string> title)
        {
            // Stored as the ILocalized wrapper, not resolved to a string here.
            this.Title = title;

            ResetSceneCommand = new RelayCommand(ResetScene);
            DiscardCommand = new RelayCommand(this.Discard);
        }

        public ILocalized<string> Title { get; }

        public ICommand ResetSceneCommand { get; }

        public ICommand DiscardCommand { get; }

        private void ResetScene()
        {
            Result = DialogResult.OK;
            RequestClose(false, false);
        }

        private void Discard()
        {
            Result = DialogResult.Cancel;
            RequestClose(false, false);
        }
    }
}
