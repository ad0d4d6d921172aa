using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;

/// <summary>
/// This is intended to be used for sending volume/mute/unmute updates to all relevant places that RemoteControl's ViewModels operate from.
/// Mainly intended for background-updates, so HAL can update states that lie outside of RemoteControl's manipulation through UI invocations.
/// </summary>
public interface IVolumeChangeUIDispatcher
{
    /// <summary>
    /// Sends a volume update for a set of side(s) that will in turn propagate to RemoteControl's UI representation(s) that handle side(s)' volume.
    /// </summary>
    /// <param name="left">Volume update in ℤ⁺ for left, if left should be toggled</param>
    /// <param name="right">Volume update in ℤ⁺ for right, if right should be toggled</param>
    /// <param name="volumeSource">Least important API source to legacy volume setters - can most likely safely be removed in the future</param>
    void SendVolume(int? left, int? right, VolumeSource volumeSource);
    
    /// <summary>
    /// Sends a mute/unmute update for a set of side(s) that will in turn propagate to RemoteControl's UI representation(s) that handle side(s)' volume.
    /// </summary>
    /// <param name="left">Toggle state for left, if left should be toggled</param>
    /// <param name="right">Toggle state for right, if right should be toggled</param>
    /// <param name="volumeSource">Least important API source to legacy mute/unmute-setters - can most likely safely be removed in the future</param>
    void SendMute(bool? left, bool? right, VolumeSource volumeSource);
}
