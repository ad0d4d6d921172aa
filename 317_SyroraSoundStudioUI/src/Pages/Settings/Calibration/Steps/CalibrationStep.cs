namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>The steps of the speaker calibration.</summary>
    public enum CalibrationStep
    {
        DeviceSelect,
        MethodSelect,
        SpeakerIdentify,
        SpeakerPositioning,
        FaceDirectionSelect,
    }
}
