namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The microphone setup used to measure the real-ear unaided gain.
/// </summary>
public enum REUGMeasurementSetup
{
    RealEar_MicrophonePointedToward0Degrees_BTE,
    RealEar_MicrophonePointedToward45Degrees_BTE,
    RealEar_MicrophonePointedToward90Degrees_Insert_12_mm,
}
