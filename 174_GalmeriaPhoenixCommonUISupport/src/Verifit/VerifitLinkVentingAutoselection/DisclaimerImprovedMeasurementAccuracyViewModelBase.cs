/*
 * Base view model for an information-level confirmation dialog that shows a fixed disclaimer and
 * lets the user stop it from appearing again. Initialize always sets an app-lifetime preference to
 * true. The Ok command copies the checked state of the separate suppress command into a second
 * preference and then closes the dialog with a true result. The suppress command does nothing when
 * executed, so only its IsChecked value, read when Ok runs, has any effect.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Preferences;
using ApplicationCoreInterface = Galmeria.Phoenix.Application.ApplicationCore;
namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection
{
    public abstract class DisclaimerImprovedMeasurementAccuracyViewModelBase : ConfirmationDialogViewModelBase
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Same category and element that the module base reads before it opens this dialog, so
        /// storing true here stops later displays.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogImprovedMeasurementAccuracy = new PreferencePath { Category = "DisclaimerImprovedMeasurementAccuracy", Element = "SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp" };
        /// <summary>
        /// Written as true on every Initialize, whatever the user later chooses.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime = new PreferencePath { Category = "DisclaimerImprovedMeasurementAccuracy", Element = "SuppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime" };

        public Message DisclaimerMessage { get; } = new Message
        {
            LabelKey = "String.Disclaimer.VerifitLinkVentingAutoselection.Description",
            Level = MessageLevel.Message
        };

        protected DisclaimerImprovedMeasurementAccuracyViewModelBase(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager) : base(viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
            Severity = ApplicationCoreInterface.Severity.Information;
        }

        public UICommand SuppressDialogCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            preferenceManager.Value.SetPreference(suppressDisclaimerDialogImprovedMeasurementAccuracyAppLifetime, true);
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The Ok button is marked preferred only while the disclaimer feature toggle is
            // enabled.
            Commands.Add(new UICommand(OkAction, () => true) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label", IsPreferred = IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.DisclaimerVerifitLinkVentingAutoselectionDialog) });
            // Acts as a checkbox: its action is empty and SuppressDialog reads only IsChecked,
            // which starts false. It must exist before Ok runs, because SuppressDialog
            // dereferences it.
            SuppressDialogCommand = new UICommand(() => { }) { Id = "SuppressDialog", LabelKey = "String.Common.Command.SuppressDialog.Label", IsChecked = false };
        }

        private void OkAction()
        {
            // The preference is stored before DialogResult is set, so it is saved before the
            // dialog closes.
            SuppressDialog();
            DialogResult = true;
        }

        private void SuppressDialog()
        {
            // An unchecked box writes false, which also clears a suppression stored earlier.
            preferenceManager.Value.SetPreference(suppressDisclaimerDialogImprovedMeasurementAccuracy, SuppressDialogCommand.IsChecked);
        }
    }
}
