/*
 * Event giving the mute flag for a HiPort with the HalVolumeSource it applies to; LegacyEvents
 * builds one per volume change.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
public sealed class HalMuteState : BaseHiEvent
{
    public HalMuteState(string hiPort, bool isMuted, HalVolumeSource halVolumeSource) : base(hiPort)
    {
        IsMuted = isMuted;
        HalVolumeSource = halVolumeSource;
    }
    public bool IsMuted { get; }
    public HalVolumeSource HalVolumeSource { get; }
}
