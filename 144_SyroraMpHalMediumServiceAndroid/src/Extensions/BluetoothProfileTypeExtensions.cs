/*
 * Converts the platform-neutral BluetoothProfileType to Android's ProfileType, and there is no
 * reverse method. Two inputs share one output, so the mapping cannot be inverted uniquely.
 * SapServer becomes Sap, and an unlisted value throws ArgumentOutOfRangeException.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	public static class BluetoothProfileTypeExtensions
	{
		public static global::Android.Bluetooth.ProfileType ToProfileType(this BluetoothProfileType enumValue)
		{
			switch (enumValue)
			{
				case BluetoothProfileType.Gatt:
					return global::Android.Bluetooth.ProfileType.Gatt;
				case BluetoothProfileType.GattServer:
					return global::Android.Bluetooth.ProfileType.GattServer;
				// GattClient maps to Android's Gatt profile type; Android has no separate client member.
				case BluetoothProfileType.GattClient:
					return global::Android.Bluetooth.ProfileType.Gatt;
				case BluetoothProfileType.Headset:
					return global::Android.Bluetooth.ProfileType.Headset;
				case BluetoothProfileType.A2dp:
					return global::Android.Bluetooth.ProfileType.A2dp;
				case BluetoothProfileType.SapServer:
					return global::Android.Bluetooth.ProfileType.Sap;
				default: throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
			}
		}
	}
}
