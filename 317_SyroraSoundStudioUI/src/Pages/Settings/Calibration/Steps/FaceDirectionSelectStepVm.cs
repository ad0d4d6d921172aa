/*
 * Drives the calibration step where the user says whether the face points up or down. Two icon
 * choice buttons call handlers that set one flag and clear the other, and each flag setter
 * re-announces CanMoveNext so navigation unlocks once a choice exists. OnEnter loads the earlier
 * choice from the shared CalibrationState, and OnExit writes faceUp back into it and logs the
 * choice for the user when moving forward, before the flow goes on to speaker positioning.
 */
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;
using ReactiveUI;
using Syrora.SoundStudio.UI.Controls;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    [Component]
    public class FaceDirectionSelectStepVm : CalibrationStepVm
    {
        private readonly IUserTrackingInfo userInfo;
        private bool faceUp;
        private bool faceDown;

        public FaceDirectionSelectStepVm(IUserTrackingInfo userInfo)
        {
            this.userInfo = userInfo;
            FaceUpChoiceButton = new IconChoiceButtonVm(OnFaceUpChoice, Symbol.Face, LocalizedExtensions.ToConstantLocalized(""), SettingsResources.Current.CustomizeSoftwareViewFaceDirUpDescription, true, true);
            FaceDownChoiceButton = new IconChoiceButtonVm(OnFaceDownChoice, Symbol.Face, LocalizedExtensions.ToConstantLocalized(""), SettingsResources.Current.CustomizeSoftwareViewFaceDirDownDescription, true, false);
        }

        public override ILocalized<string> Title => SettingsResources.Current.CalibrationIdentifyViewSelectFaceDirTitle;
        public IconChoiceButtonVm FaceUpChoiceButton { get; }
        public IconChoiceButtonVm FaceDownChoiceButton { get; }

        public bool FaceUp
        {
            get => faceUp;
            set
            {
                this.RaiseAndSetIfChanged(ref faceUp, value);
                // CanMoveNext reads both flags, so it must be re-announced whenever either one
                // changes; FaceDown's setter does the same.
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public bool FaceDown
        {
            get => faceDown;
            set
            {
                this.RaiseAndSetIfChanged(ref faceDown, value);
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public override int Order => 4;

        public override CalibrationStep Step => CalibrationStep.FaceDirectionSelect;

        public override bool CanMoveNext => faceUp || faceDown;

        public override CalibrationStep GetMoveNextStep()
        {
            return CalibrationStep.SpeakerPositioning;
        }

        public override void OnEnter(CalibrationState calibrationState)
        {
            base.OnEnter(calibrationState);
            // A null FaceDirectionUp (no earlier choice) leaves both flags false; true selects up
            // and false selects down, since negating a null bool? stays null and then falls back
            // to false.
            faceUp = calibrationState.FaceDirectionUp ?? false;
            faceDown = !calibrationState.FaceDirectionUp ?? false;
        }

        public override void OnExit(bool isMoveNext)
        {
            if (isMoveNext)
            {
                Logger.TraceUser(userInfo.UserId, "Face direction", faceUp ? "Up" : "Down", "Calibration");
            }
            // This also runs when moving back, so with no choice made FaceDirectionUp is stored as
            // false, which the next OnEnter reads as face down.
            CalibrationState.FaceDirectionUp = faceUp;
            base.OnExit(isMoveNext);
        }

        public override void ResetStep()
        {
            FaceDown = false;
            FaceUp = false;
        }

        private void OnFaceUpChoice()
        {
            FaceUp = true;
            FaceDown = false;
        }

        private void OnFaceDownChoice()
        {
            FaceUp = false;
            FaceDown = true;
        }

        private static readonly Logger<FaceDirectionSelectStepVm> Logger = new NLogLogger<FaceDirectionSelectStepVm>();
    }
}
