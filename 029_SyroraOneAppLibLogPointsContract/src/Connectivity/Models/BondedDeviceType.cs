namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity.Models;

/// <summary>
/// Represents constant values, which indicates type of paired device.
/// </summary>
public enum BondedDeviceType
{
    /// <summary>
    /// Member order fixes each underlying integer, so insert new members at the end only.
    /// </summary>
    HearingInstrument,
    RemoteControl,
    Tva,
    NewtMicControl,
    ConnectClip,
    FittingDongle,
    IphoneOrIpad,
    EduMic,
    Asha,
    Eble,
    EbleDongle,
    EbleDongleEpos,
    EbleDongleNightOut,
}
