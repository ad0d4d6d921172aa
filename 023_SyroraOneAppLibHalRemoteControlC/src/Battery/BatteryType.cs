/*
 * Battery kinds reported for devices, including a Mixed value.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public enum BatteryType
{
    Disposable,
    Rechargeable,
    Mixed
}
