/*
 * Holds a nullable calibration kind that the two choice buttons set to Distance or Volume; the
 * step can move on only once a kind is set. Entering the step clears any earlier choice, and
 * leaving it forward writes the choice into the calibration state. Moving on goes to the
 * face-direction step rather than the next step in order.
 */
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Controls;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// Chooses how the speakers are calibrated: by their distance to the listener, placed by hand,
    /// or by the volume measured at the listener's place.
    /// </summary>
    [Component]
    public class MethodSelectStepVm : CalibrationStepVm
    {
        private SpeakerCalibrationKind? calibrationKind;

        public MethodSelectStepVm()
        {
            // The title argument is null, so each button is given only its icon and description.
            DistanceChoiceButton = new IconChoiceButtonVm(() => CalibrationKind = SpeakerCalibrationKind.Distance, Symbol.Speaker, null, SettingsResources.Current.CalibrationMethodDistanceDescription);
            VolumeChoiceButton = new IconChoiceButtonVm(() => CalibrationKind = SpeakerCalibrationKind.Volume, Symbol.Speaker, null, SettingsResources.Current.CalibrationMethodVolumeDescription);
        }

        public override ILocalized<string> Title => SettingsResources.Current.CalibrationMethodSelectTitle;

        public IconChoiceButtonVm DistanceChoiceButton { get; }

        public IconChoiceButtonVm VolumeChoiceButton { get; }

        public SpeakerCalibrationKind? CalibrationKind
        {
            get => calibrationKind;
            set
            {
                this.RaiseAndSetIfChanged(ref calibrationKind, value);
                // CanMoveNext derives from calibrationKind, so its change is announced here as
                // well; this second notification fires even when the value did not change.
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public override int Order => 3;

        public override CalibrationStep Step => CalibrationStep.MethodSelect;

        public override bool CanMoveNext => calibrationKind.HasValue;

        public override CalibrationStep GetMoveNextStep()
        {
            // The default Step + 1 would give SpeakerIdentify; this override jumps past
            // SpeakerIdentify and SpeakerPositioning in the enum.
            return CalibrationStep.FaceDirectionSelect;
        }

        public override void OnEnter(CalibrationState calibrationState)
        {
            base.OnEnter(calibrationState);
            // ResetStep sets the kind to null, so every entry starts with CanMoveNext false.
            ResetStep();
        }

        public override void OnExit(bool isMoveNext)
        {
            if (isMoveNext)
            {
                // Reading Value needs a chosen kind; the wizard leaves a step with true only when
                // CanMoveNext, which here is HasValue, holds.
                CalibrationState.CalibrationKind = calibrationKind.Value;
            }

            base.OnExit(isMoveNext);
        }

        public override void ResetStep()
        {
            CalibrationKind = null;
        }
    }
}
