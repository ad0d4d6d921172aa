/*
 * Owns the two settings tabs and passes its lifetime on to them. OnOpen opens the page, then the
 * software tab, then the calibration tab; OnClose closes them in reverse order before the page
 * itself. IsCalibrationSelected is a plain notifying flag that NavigateToCalibration sets to true.
 */
using ReactiveUI;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Pages.Settings.Calibration;
using Syrora.SoundStudio.UI.Pages.Settings.CustomizeSoftware;

namespace Syrora.SoundStudio.UI.Pages.Settings
{
    /// <summary>
    /// The settings page: the software settings tab and the speaker calibration tab.
    /// </summary>
    [Component(Lifecycle.Transient)]
    public sealed class SettingsPageVm : LifetimeAwareViewModel
    {
        private bool isCalibrationSelected;

        public SettingsPageVm(CustomizeSoftwareVm customizeSoftware, CalibrationWizardVm calibration)
        {
            CustomizeSoftware = customizeSoftware;
            Calibration = calibration;
        }

        public CustomizeSoftwareVm CustomizeSoftware { get; }

        public CalibrationWizardVm Calibration { get; }

        public bool IsCalibrationSelected
        {
            get { return isCalibrationSelected; }
            // Only a real change raises a notification, so setting true when the flag is already
            // true does nothing.
            set { this.RaiseAndSetIfChanged(ref isCalibrationSelected, value); }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            CustomizeSoftware.OnOpen();
            Calibration.OnOpen();
        }

        public override void OnClose()
        {
            // This is the reverse of OnOpen, so the calibration tab's device subscription and
            // current step are released before the software tab and the page close.
            Calibration.OnClose();
            CustomizeSoftware.OnClose();
            base.OnClose();
        }

        /// <summary>Shows the calibration tab, e.g. after the audio device changed.</summary>
        public void NavigateToCalibration()
        {
            IsCalibrationSelected = true;
        }
    }
}
