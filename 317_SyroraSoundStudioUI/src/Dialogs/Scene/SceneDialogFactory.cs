/*
 * Builds the scene-related message dialogs on top of IMessageDialogService, using localized texts
 * from ScenesResources.Current. The two close dialogs attach a WinForms DialogResult to each
 * button. A continuation turns the button returned by the service back into that value. The
 * sound-limit dialog shows a single OK button and does not wait for it.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs.Scene
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public class SceneDialogFactory : ISceneDialogFactory
    {
        private readonly IMessageDialogService dialogs;

        public SceneDialogFactory(IMessageDialogService dialogs)
        {
            this.dialogs = dialogs;
        }

        public Task<System.Windows.Forms.DialogResult> ShowCloseAllScenesDialog()
        {
            // Save maps to OK, discard to Ignore and cancel to Cancel, so a caller receiving
            // Ignore knows the discard button was pressed.
            var saveAllButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactorySaveAllButtonText.Value, System.Windows.Forms.DialogResult.OK);
            var discardChangesButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactoryDiscardChangesButtonText.Value, System.Windows.Forms.DialogResult.Ignore);
            var cancelButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactoryCancelButtonText.Value, System.Windows.Forms.DialogResult.Cancel);

            var title = ScenesResources.Current.SceneDialogFactoryCloseAllScenesTitleText.Value;
            var message = ScenesResources.Current.SceneDialogFactoryCloseAllScenesMessageText.Value;
            var buttons = new MessageDialogButton[] { saveAllButton, discardChangesButton, cancelButton };

            return this.dialogs.ShowDialog(title, message, buttons)
                .ContinueWith(t => ((MessageDialogButton<DialogResult>)t.Result).Content);
        }

        public Task<System.Windows.Forms.DialogResult> ShowCloseSceneDialog(string message)
        {
            var cancelButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactoryCancelButtonText.Value, System.Windows.Forms.DialogResult.Cancel);
            var saveChangesButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactorySaveChangesButtonText.Value, System.Windows.Forms.DialogResult.OK);
            var discardChangesButton = new MessageDialogButton<DialogResult>(ScenesResources.Current.SceneDialogFactoryDiscardChangesButtonText.Value, System.Windows.Forms.DialogResult.Ignore);

            var title = ScenesResources.Current.SceneDialogFactoryCloseSceneTitleText.Value;
            // Cancel is created first, but the array orders save, discard, cancel, the same as in
            // the close-all dialog.
            var buttons = new MessageDialogButton[] { saveChangesButton, discardChangesButton, cancelButton };

            return this.dialogs.ShowDialog(title, message, buttons)
                .ContinueWith(t => ((MessageDialogButton<DialogResult>)t.Result).Content);
        }

        public void ShowSoundsNumberExceededDialog(int maxSoundNumber)
        {
            var okButton = new MessageDialogButton(ScenesResources.Current.SceneDialogFactoryOkButtonText.Value);
            // The returned task is ignored, so this method returns without waiting for the user.
            // The format string receives maxSoundNumber as argument index 0, so for example 64
            // appears in place of that placeholder.
            this.dialogs.ShowDialog(ScenesResources.Current.SceneDialogFactorySoundsNumberExceededTitleText.Value, 
                                    string.Format(ScenesResources.Current.SceneDialogFactorySoundsNumberExceededMessageFormatText.Value, maxSoundNumber), 
                                    new MessageDialogButton[] { okButton });
        }
    }
}
