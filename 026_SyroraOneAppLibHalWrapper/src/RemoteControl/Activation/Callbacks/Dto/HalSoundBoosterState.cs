/*
 * Event reporting whether the sound booster is enabled on a HiPort.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalSoundBoosterState : BaseHiEvent
{
    public HalSoundBoosterState(string hiPort, bool isEnabled) : base(hiPort)
    {
        IsEnabled = isEnabled;
    }
    public bool IsEnabled { get; }
}
