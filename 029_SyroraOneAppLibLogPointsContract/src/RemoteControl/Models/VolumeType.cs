namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

/// <summary>
/// Represents valid volume types.
/// </summary>
public enum VolumeType
{
    /// <summary>
    /// Values are invalid for logging. For historical reasons is
    /// still set as a default value.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Surroundings volume settings.
    /// </summary>
    Surroundings = 1,

    /// <summary>
    /// Streaming volume settings.
    /// </summary>
    Streaming = 2,

    /// <summary>
    /// Tinnitus volume settings.
    /// </summary>
    TinnitusMasker = 3,
}
