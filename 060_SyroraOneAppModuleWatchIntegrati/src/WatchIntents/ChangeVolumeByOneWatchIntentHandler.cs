using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

/// <summary>
/// Steps the volume of the requested sides one up or down within each side's range, each with its current mute state.
/// </summary>
public sealed class ChangeVolumeByOneWatchIntentHandler : WatchIntentHandlerBase<ChangeVolumeByOneRequest>
{
    private readonly IVolumeManager volumeManager;

    public ChangeVolumeByOneWatchIntentHandler(IVolumeManager volumeManager)
    {
        this.volumeManager = volumeManager;
    }

    protected override Task Handle(ChangeVolumeByOneRequest requestData)
    {
        var step = requestData.ChangeVolumeType == ChangeVolumeType.Up ? 1 : -1;
        return this.volumeManager.SendForSides(requestData.VolumeSource.ToVolumeSource(), requestData.Side,
            side => (System.Math.Clamp(side.Value + step, side.Minimum, side.Maximum), side.IsMuted));
    }
}
