/*
 * Event carrying one side's microphone band gains, with the side passed through to the HiEvent
 * base.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equaliser.Microphone;

public sealed class MicrophoneBandGainsEvent(Side side, int[] bandGains) : HiEvent(side)
{
    public int[] BandGains { get; } = bandGains;
}
