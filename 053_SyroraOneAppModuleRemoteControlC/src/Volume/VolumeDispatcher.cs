using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Sends the volume values and mute flags given for each side as one volume change request; a side
/// without a value is left as it is.
/// </summary>
internal sealed class VolumeDispatcher : IVolumeDispatcher
{
    private readonly IVolumeManager _volumeManager;

    public VolumeDispatcher(IVolumeManager volumeManager)
    {
        _volumeManager = volumeManager;
    }

    public Task SendValues((int? Left, int? Right)? volume, (bool? Left, bool? Right)? mute = null, VolumeSource source = VolumeSource.Main, bool muteOverride = false)
    {
        var request = new VolumeChangeRequest.Builder(source)
            .WithLeftVolumeRequest(volume?.Left)
            .WithRightVolumeRequest(volume?.Right)
            .WithLeftMuteRequest(mute?.Left)
            .WithRightMuteRequest(mute?.Right)
            .Build();

        return _volumeManager.SendVolumeChangeAsync(request);
    }
}
