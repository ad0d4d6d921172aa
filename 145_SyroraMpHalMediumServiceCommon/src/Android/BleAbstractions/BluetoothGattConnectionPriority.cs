/*
 * Connection priority levels for GATT; Balanced is the zero default.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

public enum BluetoothGattConnectionPriority
{
    Balanced,
    High,
    LowPower,
}
