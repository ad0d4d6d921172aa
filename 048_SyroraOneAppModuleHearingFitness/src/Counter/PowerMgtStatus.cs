/*
 * Immutable holder of three nullable long power-management readings. The constructor sets them in
 * argument order, and any of them may be null.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;


public class PowerMgtStatus
{
    public long? BatteryStatus { get; }
    public long? PowerStatus { get; }
    public long? ChargingStatus { get; }

    public PowerMgtStatus(long? batteryStatus, long? powerStatus, long? chargingStatus)
    {
        BatteryStatus = batteryStatus;
        PowerStatus = powerStatus;
        ChargingStatus = chargingStatus;
    }
}
