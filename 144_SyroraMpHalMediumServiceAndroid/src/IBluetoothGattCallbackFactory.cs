/*
 * Creates a BluetoothGattCallbackImpl for the BLE device passed in.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android
{
    internal interface IBluetoothGattCallbackFactory
    {
        BluetoothGattCallbackImpl Create(IBleDevice bleDevice);
    }
}
