/*
 * Event for one side carrying integer band gains; the array is stored as passed.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;

public sealed class MicrophoneBandGainsEvent(
    Side side,
    int[] bandGains) : HiEvent(side)
{
    public int[] BandGains { get; } = bandGains;
}
