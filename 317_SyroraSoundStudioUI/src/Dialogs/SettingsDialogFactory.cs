/*
 * Shows the localized dialog for an interrupted calibration wizard and reports the choice as a
 * DialogResult. The abort button maps to OK and the continue button maps to Cancel. The service
 * returns the clicked button, which is cast back so that its DialogResult content becomes the
 * task's result.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Contracts.Dialogs;
using Syrora.SoundStudio.UI.Pages;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public class SettingsDialogFactory : ISettingsDialogFactory
    {
        private readonly IMessageDialogService dialogs;

        public SettingsDialogFactory(IMessageDialogService dialogs)
        {
            this.dialogs = dialogs;
        }

        public Task<DialogResult> ShowCalibrationWizardInterruptedDialog()
        {
            var returnButton = new MessageDialogButton<DialogResult>(SettingsResources.Current.CalibrationInterruptedDialogContinueCalibrationButtonText.Value, DialogResult.Cancel);
            var actionButton = new MessageDialogButton<DialogResult>(SettingsResources.Current.CalibrationInterruptedDialogAbortCalibrationButtonText.Value, DialogResult.OK);

            var headerText = SettingsResources.Current.CalibrationInterruptedDialogHeaderText.Value;
            var messageText = SettingsResources.Current.CalibrationInterruptedDialogMessageText.Value;

            // The abort button is passed before the continue button.
            return this.dialogs.ShowDialog(headerText, messageText, actionButton, returnButton).ContinueWith(t => ((MessageDialogButton<DialogResult>)t.Result).Content);
        }
    }
}
