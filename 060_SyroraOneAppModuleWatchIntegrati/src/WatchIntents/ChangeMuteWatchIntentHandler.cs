/*
 * Handles a mute request by resolving the volume source. It uses the requested source or, when the
 * request names none, the tracker's current source. It then sends one change that covers only the
 * requested sides the hearing aids report a volume for.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

/// <summary>
/// Mutes or unmutes the requested sides as the watch or the widget asked, each with its current volume.
/// </summary>
public sealed class ChangeMuteWatchIntentHandler : WatchIntentHandlerBase<ChangeMuteRequest>
{
    private readonly IVolumeManager volumeManager;
    private readonly IVolumeSourceTracker volumeSourceTracker;

    public ChangeMuteWatchIntentHandler(IVolumeManager volumeManager, IVolumeSourceTracker volumeSourceTracker)
    {
        this.volumeManager = volumeManager;
        this.volumeSourceTracker = volumeSourceTracker;
    }

    protected override Task Handle(ChangeMuteRequest requestData)
    {
        var source = requestData.VolumeSource.ToVolumeSource(this.volumeSourceTracker);
        // Keeping side.Value changes only mute: for example, left at 7 with IsMuted true sends
        // left volume 7, muted.
        return this.volumeManager.SendForSides(source, requestData.Side, side => (side.Value, requestData.IsMuted));
    }
}
