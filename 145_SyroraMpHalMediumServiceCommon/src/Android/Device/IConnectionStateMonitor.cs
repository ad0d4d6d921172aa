/*
 * Receives connection state changes keyed by a device address string rather than a GATT object.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IConnectionStateMonitor
	{
		void OnConnectionStateChange(string deviceAddress, BluetoothGattStatus status, BluetoothProfileState newState);
	}
}
