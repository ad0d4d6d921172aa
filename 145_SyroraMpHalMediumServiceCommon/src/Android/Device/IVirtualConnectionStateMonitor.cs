/*
 * Receives connection state changes together with both the GATT client and the device they
 * concern.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IVirtualConnectionStateMonitor
	{
		void OnVirtualConnectionStateChange(IBluetoothGatt gatt, IBleDevice bleDevice, BluetoothGattStatus status, BluetoothProfileState newState);
	}
}
