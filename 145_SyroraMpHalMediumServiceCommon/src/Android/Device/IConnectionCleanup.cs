/*
 * Registers devices by address. Unregistering passes the final GATT status and a lazily built
 * DeviceInfo.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IConnectionCleanup
	{
		void RegisterDevice(string deviceAddress);
		void UnregisterDevice(string deviceAddress, BluetoothGattStatus status, Lazy<DeviceInfo> removedDeviceInfo);
	}
}
