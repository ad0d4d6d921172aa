/*
 * Wraps a GATT connection to one IBleDevice and mirrors most IBluetoothGatt operations. It differs
 * in a few ways: Disconnect takes a forceExecute flag, and RSSI is read through ReadRssi.
 * RequestMtuAsync also returns a bool rather than a Task, despite its name.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IGattConnection
	{
		void Close();
		void Disconnect(bool forceExecute);
		bool DiscoverServices();
		bool ReadCharacteristic(IGattCharacteristic gattCharacteristic);
		bool ReadRssi();
		bool RequestConnectionPriority(BluetoothGattConnectionPriority gattConnectionPriority);
		bool RequestMtuAsync(int mtuSize);
		bool SetCharacteristicNotification(IGattCharacteristic gattCharacteristic, bool enabled);
		bool WriteCharacteristic(IGattCharacteristic characteristic, byte[] data);
		bool WriteDescriptor(IBluetoothGattDescriptor gattDescriptor, byte[] data);

		IBleDevice Device { get; }
		IList<IGattService> Services { get; }
	}
}
