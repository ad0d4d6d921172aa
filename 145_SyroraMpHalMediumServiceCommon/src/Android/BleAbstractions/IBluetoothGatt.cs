/*
 * Contract for a GATT client tied to one device address. It covers connecting, disconnecting and
 * closing, cache refresh, service discovery, and reads and writes of characteristics and
 * descriptors. It also covers RSSI, MTU, connection priority and notification requests; most of
 * these return a bool.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothGatt
	{
		string DeviceAddress { get; }
		bool IsBonded { get; }
		IList<IGattService> Services { get; }

		bool Connect();
		void Disconnect();
		void Close();
		void RefreshGattDeviceCache();
		bool HasDevice();
		bool DiscoverServices();
		bool ReadCharacteristic(IGattCharacteristic nc);
		bool ReadRemoteRssi();
		bool RequestConnectionPriority(BluetoothGattConnectionPriority gattConnectionPriority);
		bool RequestMtu(int mtuSize);
		bool SetCharacteristicNotification(IGattCharacteristic nc, bool enabled);
		bool WriteCharacteristic(IGattCharacteristic nc, byte[] data);
		bool WriteDescriptor(IBluetoothGattDescriptor nd, byte[] data);
	}
}
