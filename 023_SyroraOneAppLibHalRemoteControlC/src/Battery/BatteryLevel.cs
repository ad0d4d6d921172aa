/*
 * Immutable pair of a battery percentage and an optional low flag; a null IsLow leaves the low
 * state unset.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public sealed class BatteryLevel
{
    public BatteryLevel(Percentage percentage, bool? isLow)
        => (Percentage, IsLow) = (percentage, isLow);

    public Percentage Percentage { get; }
    public bool? IsLow { get; }

}
