namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

/// <summary>
/// Static constants used for the fitting and code supporting rechargeable batteries
/// </summary>
public static class BatteryConstants
{
    /// <summary>
    /// Battery type and size written for rechargeable aids.
    /// </summary>
    public const string RechargeableBatteryType = "LiIon";
    public const string RechargeableBatterySize = "Size312Plus"; 
}
