namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

/// <summary>
/// Represents constant values, which indicates streaming type.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum TypeOfStreaming
{
    /// <summary>
    /// None means there is no streaming; Other covers sources not named in this list.
    /// </summary>
    None,
    General,
    ConnectClip,
    TVAOrEduMic,
    Auracast,
    Other,
}
