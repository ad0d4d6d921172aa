namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

//Level is hardcoded to be the only valid value from GATT. We chose to simply do the same, just in this class.
public sealed class HalBatteryState : BaseHiEvent
{
    public HalBatteryState(string hiPort, int level, int? remainingCharge, int? fastAvgCurrentDraw, bool? batteryLow, bool? isDischarging, bool? chargingDone) : base(hiPort)
    {
        Level = level;
        RemainingCharge = remainingCharge;
        FastAvgCurrentDraw = fastAvgCurrentDraw;
        BatteryLow = batteryLow;
        IsDischarging = isDischarging;
        ChargingDone = chargingDone;
    }
    public int Level { get; }
    public int? RemainingCharge { get; }
    public int? FastAvgCurrentDraw { get; }
    public bool? BatteryLow { get; }
    public bool? IsDischarging { get; }
    public bool? ChargingDone { get; }
    
    /// <summary>
    /// Creates a state holding only a level, as this interface reports; every other battery field
    /// stays null, meaning not reported rather than false or zero.
    /// </summary>
    public static HalBatteryState CreateWithLevel(string port, int level)
    {
        return new HalBatteryState(port, level, null, null, null, null, null);
    }
}
