/*
 * Holds battery, power and charging status as optional unsigned values; the type stores them
 * without interpreting them.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class PowerMgtStatus
{

    public uint? BatteryStatus { get; }
    public uint? PowerStatus { get; }
    public uint? ChargingStatus { get; }

    public PowerMgtStatus(uint? batteryStatus, uint? powerStatus, uint? chargingStatus)
    {
        BatteryStatus = batteryStatus;
        PowerStatus = powerStatus;
        ChargingStatus = chargingStatus;
    }
}
