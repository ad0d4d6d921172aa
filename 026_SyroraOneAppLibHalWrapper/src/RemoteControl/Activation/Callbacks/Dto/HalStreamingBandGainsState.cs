/*
 * Event pairing a HiPort with streaming band gains; the array is kept as passed, not copied.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalStreamingBandGainsState : BaseHiEvent
{
    public HalStreamingBandGainsState(string hiPort, int[] bandGains) : base(hiPort)
    {
        BandGains = bandGains;
    }
    
    public int[] BandGains { get; }    
}
