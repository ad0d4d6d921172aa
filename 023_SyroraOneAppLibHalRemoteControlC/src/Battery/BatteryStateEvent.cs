/*
 * Battery event for one side, with the side passed to the HiEvent base. It carries a required
 * level plus optional draw, remaining charge, low, discharging and charging-done values.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public sealed class BatteryStateEvent : HiEvent
{
    public int Level { get; }
    public int? CurrentDraw { get; }
    public int? RemainingCharge { get; }
    public bool? BatteryLow { get; }
    public bool? IsDischarging { get; }
    public bool? ChargingDone { get; }

    /// <summary>
    /// Takes currentDraw before remainingCharge, which is the reverse of BatteryRawData's order, so
    /// positional callers must follow this signature.
    /// </summary>
    public BatteryStateEvent(Side side, int level, int? currentDraw, int? remainingCharge, bool? batteryLow, bool? isDischarging, bool? chargingDone)
        : base(side)
    {
        Level = level;
        CurrentDraw = currentDraw;
        RemainingCharge = remainingCharge;
        BatteryLow = batteryLow;
        IsDischarging = isDischarging;
        ChargingDone = chargingDone;
    }
}
