namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Abstract base service for volume control services.
/// </summary>
public abstract class VolumeService: UtlService
{
    /// <summary>
    /// Gets the key for the current volume.
    /// </summary>
    public virtual string Value { get; } = "value";

    /// <summary>
    /// Gets the key for the minimum volume.
    /// </summary>
    public virtual string Min { get; } = "min";

    /// <summary>
    /// Gets the key for the maximum volume.
    /// </summary>
    public virtual string Max { get; } = "max";

    /// <summary>
    /// Gets the key for the current mute state.
    /// </summary>
    public virtual string Muted { get; } = "muted";
}
