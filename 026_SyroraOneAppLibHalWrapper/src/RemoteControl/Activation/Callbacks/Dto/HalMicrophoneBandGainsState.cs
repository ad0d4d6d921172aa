/*
 * Event pairing a HiPort with microphone band gains; the array reference is kept as passed, not
 * copied.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalMicrophoneBandGainsState : BaseHiEvent
{
    public HalMicrophoneBandGainsState(string hiPort, int[] bandGains) : base(hiPort)
    {
        BandGains = bandGains;
    }
    
    public int[] BandGains { get; }
}
