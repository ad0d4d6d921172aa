using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Sends the volume values and mute flags given for each side as one volume change request; a value not given is
/// sent as the source's current one (a GATT instrument takes volume and mute only together).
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
        var current = source switch
        {
            VolumeSource.Streaming => _volumeManager.CurrentStreaming,
            VolumeSource.Tinnitus => _volumeManager.CurrentTinnitus,
            _ => _volumeManager.CurrentMain
        };
        var request = new VolumeChangeRequest.Builder(source)
            .WithLeftVolumeRequest(volume?.Left ?? current?.Left?.Value)
            .WithRightVolumeRequest(volume?.Right ?? current?.Right?.Value)
            .WithLeftMuteRequest(mute?.Left ?? current?.Left?.IsMuted)
            .WithRightMuteRequest(mute?.Right ?? current?.Right?.IsMuted)
            .Build();

        return _volumeManager.SendVolumeChangeAsync(request);
    }
}
