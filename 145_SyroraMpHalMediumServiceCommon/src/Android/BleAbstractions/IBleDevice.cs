/*
 * Contract for a remote BLE device that can bond, connect, reconnect, cancel a connect and open a
 * GATT client. It raises GattConnectionStateChange with profile states, is disposable, and reports
 * its connect count and last autoConnect flag.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.Device;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBleDevice : IDisposable
	{
		string Address { get; }
		string Name { get; }
		bool IsBonded { get; }

		bool CreateBond();
		DeviceInfo Connect(bool autoConnect);
		DeviceInfo Connect();
		void CancelConnect(string deviceAddress);
		void Reconnect(bool autoConnect);
		IBluetoothGatt ConnectGatt(bool autoConnect);

		bool IsConnected { get; }
		bool IsBluetoothOff { get; set; }

		event EventHandler<BluetoothProfileState> GattConnectionStateChange;

		int ConnectCount { get; }
		bool LastAutoConnect { get; }
	}
}
