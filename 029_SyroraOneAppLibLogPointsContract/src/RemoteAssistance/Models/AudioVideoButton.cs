namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;

/// <summary>
/// Represents constant values, which indicates audio/video button.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum AudioVideoButton
{
    /// <summary>
    /// The two media controls in a visit that can be toggled.
    /// </summary>
    Microphone,
    Camera,
}
