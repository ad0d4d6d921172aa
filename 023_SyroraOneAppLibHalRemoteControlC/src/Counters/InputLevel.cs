/*
 * Three optional counts for low, medium and high signal-noise bands; nulls are kept as given, with
 * no defaulting.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class InputLevel
{
    public InputLevel(uint? signalNoiseLow, uint? signalNoiseMedium, uint? signalNoiseHigh)
    {
        SignalNoiseLow = signalNoiseLow;
        SignalNoiseMedium = signalNoiseMedium;
        SignalNoiseHigh = signalNoiseHigh;
    }

    public uint? SignalNoiseLow { get; }
    public uint? SignalNoiseMedium { get; }
    public uint? SignalNoiseHigh { get; }
}
