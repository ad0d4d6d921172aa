/*
 * Converts characteristic write types both ways between the platform-neutral BluetoothWriteType
 * and Android's GattWriteType. NoResponse, Default and Signed map by name in each direction, so a
 * round trip loses nothing. Any other value throws ArgumentOutOfRangeException, with a message
 * naming the direction that failed.
 */
using System;
using Android.Bluetooth;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	public static class BluetoothWriteTypeExtentions
	{
		public static GattWriteType ToGattWriteType(this BluetoothWriteType enumValue)
		{
			switch (enumValue)
			{
				case BluetoothWriteType.NoResponse:
					return GattWriteType.NoResponse;
				case BluetoothWriteType.Default:
					return GattWriteType.Default;
				case BluetoothWriteType.Signed:
					return GattWriteType.Signed;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, "Tried to translate unexpected BluetoothWriteType enum value to GattWriteType.");
			}
		}

		public static BluetoothWriteType ToBluetoothWriteType(this GattWriteType enumValue)
		{
			switch (enumValue)
			{
				case GattWriteType.NoResponse:
					return BluetoothWriteType.NoResponse;
				case GattWriteType.Default:
					return BluetoothWriteType.Default;
				case GattWriteType.Signed:
					return BluetoothWriteType.Signed;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, "Tried to translate unexpected GattWriteType enum value to BluetoothWriteType.");
			}
		}
	}
}
