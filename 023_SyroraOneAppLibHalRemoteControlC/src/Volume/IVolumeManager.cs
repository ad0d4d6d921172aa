using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

/// <summary>
/// Manager that handles volume.
/// </summary>
public interface IVolumeManager
{
    /// <summary>
    /// Gets a stream of main volume (0 to 100).
    /// </summary>
    IObservable<VolumeMergedModel> MainVolumeStream { get; }

    /// <summary>
    /// Gets a stream of tinnitus volume (0 to 100).
    /// </summary>
    IObservable<VolumeMergedModel> TinnitusVolumeStream { get; }

    /// <summary>
    /// Gets a stream of streaming volume (0 to 100).
    /// </summary>
    IObservable<VolumeMergedModel> StreamingVolumeStream { get; }

    /// <summary>
    /// Gets the main volume.
    /// </summary>
    VolumeMergedModel? CurrentMain { get; }

    /// <summary>
    /// Gets the tinnitus volume.
    /// </summary>
    VolumeMergedModel? CurrentTinnitus { get; }

    /// <summary>
    /// Gets the streaming volume.
    /// </summary>
    VolumeMergedModel? CurrentStreaming { get; }

    /// <summary>
    /// Sends a volume request change.
    /// </summary>
    /// <param name="request">The change request.</param>
    /// <returns>A <see cref="Task"/>.</returns>
    Task SendVolumeChangeAsync(VolumeChangeRequest request);

    /// <summary>
    /// Reads the main and tinnitus volume from the instruments again.
    /// </summary>
    Task Refresh();

    /// <summary>
    /// Refreshes the streaming volume.
    /// </summary>
    /// <param name="includeLeft">Include left ear.</param>
    /// <param name="includeRight">Include right ear.</param>
    /// <returns>A <see cref="Task"/>.</returns>
    Task RefreshStreaming(bool includeLeft, bool includeRight);
}

/// <summary>
/// Enum specifying the volume.
/// </summary>
public enum VolumeSource
{
    /// <summary>
    /// Main volume.
    /// </summary>
    Main,

    /// <summary>
    /// Stream volume.
    /// </summary>
    Streaming,

    /// <summary>
    /// Tinnitus volume.
    /// </summary>
    Tinnitus,
}
