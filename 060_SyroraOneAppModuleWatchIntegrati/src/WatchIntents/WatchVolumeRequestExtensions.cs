using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

internal static class WatchVolumeRequestExtensions
{
    /// <summary>
    /// The watch's volume sources are the hearing aids' volumes as the watch state shows them (VolumeWatchTracker):
    /// surroundings is the main volume.
    /// </summary>
    internal static VolumeSource ToVolumeSource(this WatchVolumeSourceType source) => source switch
    {
        WatchVolumeSourceType.Tinnitus => VolumeSource.Tinnitus,
        WatchVolumeSourceType.Streaming => VolumeSource.Streaming,
        _ => VolumeSource.Main,
    };

    /// <summary>A request without a source changes the volume the phone's volume control currently controls.</summary>
    internal static VolumeSource ToVolumeSource(this WatchVolumeSourceType? source, IVolumeSourceTracker volumeSourceTracker) =>
        source?.ToVolumeSource() ?? volumeSourceTracker.Current;

    /// <summary>
    /// Sends one request with volume and mute for each requested side the hearing aids report a volume for; nothing
    /// when none does.
    /// </summary>
    internal static Task SendForSides(this IVolumeManager volumeManager, VolumeSource source, WatchSide side,
        System.Func<VolumeData, (int Volume, bool IsMuted)> change)
    {
        var current = source switch
        {
            VolumeSource.Tinnitus => volumeManager.CurrentTinnitus,
            VolumeSource.Streaming => volumeManager.CurrentStreaming,
            _ => volumeManager.CurrentMain,
        };
        var left = side != WatchSide.Right ? current?.Left : null;
        var right = side != WatchSide.Left ? current?.Right : null;
        if (left == null && right == null)
        {
            return Task.CompletedTask;
        }

        var leftChange = left == null ? ((int Volume, bool IsMuted)?)null : change(left);
        var rightChange = right == null ? ((int Volume, bool IsMuted)?)null : change(right);
        var request = new VolumeChangeRequest.Builder(source)
            .WithLeftVolumeRequest(leftChange?.Volume)
            .WithLeftMuteRequest(leftChange?.IsMuted)
            .WithRightVolumeRequest(rightChange?.Volume)
            .WithRightMuteRequest(rightChange?.IsMuted)
            .Build();
        return volumeManager.SendVolumeChangeAsync(request);
    }
}
