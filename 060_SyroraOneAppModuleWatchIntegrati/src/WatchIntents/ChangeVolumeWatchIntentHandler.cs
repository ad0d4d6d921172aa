using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

/// <summary>
/// Sets the volume the watch asked for on the requested sides, each with its current mute state (the hearing aids
/// take volume and mute together).
/// </summary>
public sealed class ChangeVolumeWatchIntentHandler : WatchIntentHandlerBase<ChangeVolumeRequest>
{
    private readonly IVolumeManager volumeManager;
    private readonly IVolumeSourceTracker volumeSourceTracker;

    public ChangeVolumeWatchIntentHandler(IVolumeManager volumeManager, IVolumeSourceTracker volumeSourceTracker)
    {
        this.volumeManager = volumeManager;
        this.volumeSourceTracker = volumeSourceTracker;
    }

    protected override Task Handle(ChangeVolumeRequest requestData)
    {
        var source = requestData.VolumeSource.ToVolumeSource(this.volumeSourceTracker);
        return this.volumeManager.SendForSides(source, requestData.Side, side => (requestData.NewVolume, side.IsMuted));
    }
}
