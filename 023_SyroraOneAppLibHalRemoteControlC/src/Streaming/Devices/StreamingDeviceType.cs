namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

/// <summary>
/// Numeric values are fixed; keep them unchanged when adding types.
/// </summary>
public enum StreamingDeviceType
{
    None = 0,
    HearingInstrument = 1,
    RemoteControl = 2,
    Tv = 3,
    NewtMicControl = 4,
    AudioClip = 5,
    FittingDongle = 6,
    IDevice = 7,
    NewtMicStreaming = 8,
    Asha = 9,
    Eble = 10,
    EbleDongle = 11,
    EbleDongleEpos = 12,
    EbleDongleNightOut = 13
}
