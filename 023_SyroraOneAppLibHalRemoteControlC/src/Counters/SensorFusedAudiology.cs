/*
 * Pair of optional unsigned values for focus and awareness mode, stored without interpretation.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class SensorFusedAudiology
{
    public uint? FocusMode { get; }
    public uint? AwarenessMode { get; }

    public SensorFusedAudiology(uint? focusMode, uint? awarenessMode)
    {
        FocusMode = focusMode;
        AwarenessMode = awarenessMode;
    }
}
