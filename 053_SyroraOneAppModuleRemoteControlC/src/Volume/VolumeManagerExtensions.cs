/*
 * Picks the volume model of an IVolumeManager that matches a VolumeSource.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public static class VolumeManagerExtensions
{
    /// <summary>
    /// Any source other than Streaming or Tinnitus, including undefined enum values, falls back to
    /// CurrentMain.
    /// </summary>
    public static VolumeMergedModel GetVolumeBySource(this IVolumeManager volumeTracker, VolumeSource source) =>
        source switch
        {
            VolumeSource.Streaming => volumeTracker.CurrentStreaming,
            VolumeSource.Tinnitus => volumeTracker.CurrentTinnitus,
            _ => volumeTracker.CurrentMain
        };
}
