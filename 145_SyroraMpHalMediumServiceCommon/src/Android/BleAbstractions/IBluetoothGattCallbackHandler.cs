/*
 * Receives GATT results: changed, read and written characteristics, RSSI, discovered services,
 * descriptor writes and MTU changes. Each result comes with the IGattConnection it belongs to, and
 * all but change notifications carry a BluetoothGattStatus.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothGattCallbackHandler
	{
		void OnCharacteristicChanged(IGattConnection gatt, IGattCharacteristic characteristic, byte[] changedValue);
		void OnCharacteristicRead(IGattConnection gatt, IGattCharacteristic characteristic, byte[] readValue, BluetoothGattStatus bluetoothGattStatus);
		void OnCharacteristicWrite(IGattConnection gatt, IGattCharacteristic characteristic, BluetoothGattStatus bluetoothGattStatus);
		void OnReadRemoteRssi(IGattConnection gatt, int rssi, BluetoothGattStatus status);
		void OnServicesDiscovered(IGattConnection gatt, BluetoothGattStatus status);
		void OnDescriptorWrite(IGattConnection gatt, IBluetoothGattDescriptor descriptor, BluetoothGattStatus status);
		void OnMtuChanged(IGattConnection gatt, int mtu, BluetoothGattStatus status);
		/// <summary>
		/// Unlike the other callbacks, this one gets an IBluetoothGatt instead of an
		/// IGattConnection, together with the new profile state.
		/// </summary>
		void OnConnectionStateChange(IBluetoothGatt gatt, BluetoothGattStatus status, BluetoothProfileState newState);
	}
}
