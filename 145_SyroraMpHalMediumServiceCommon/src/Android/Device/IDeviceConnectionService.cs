/*
 * Connection bookkeeping for BLE devices. Connect goes through a virtual connection state monitor,
 * with autoConnect defaulting to false. Disconnect, cancel and reconnect work by GATT client or
 * address, and GetConnectedDevices takes a cancellation token. Connection, bonding and adapter
 * state changes arrive through the On* methods, and DeviceConnectionParameters is settable.
 */
using System.Collections.Generic;
using System.Threading;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IDeviceConnectionService
	{
		DeviceInfo Connect(IVirtualConnectionStateMonitor bluetoothGattCallback, IBleDevice device, bool autoConnect = false);
		void Disconnect(IBluetoothGatt gatt, bool forceExecute);
		void CancelConnect(string deviceAddress);
		void Reconnect(string deviceAddress, bool autoConnect);
		void OnConnectionStateChange(string deviceAddress, BluetoothGattStatus status, BluetoothProfileState newState);
		void OnBondingStateChange(string address, bool isBonded);
		IEnumerable<DeviceInfo> GetConnectedDevices(CancellationToken cancellationToken);
		void Cleanup();

		DeviceConnectionParameters DeviceConnectionParameters { get; set; }

		void OnBluetoothStateChange(BluetoothState bluetoothState);
		bool IsConnected(string address);
	}
}
