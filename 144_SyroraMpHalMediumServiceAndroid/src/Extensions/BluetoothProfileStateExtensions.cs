/*
 * Converts connection states both ways between the platform-neutral BluetoothProfileState and
 * Android's ProfileState. Each of the four states maps to the member with the same name, so a
 * round trip returns the starting value. Any other value throws ArgumentOutOfRangeException rather
 * than being guessed.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	public static class BluetoothProfileStateExtensions
	{
		public static global::Android.Bluetooth.ProfileState ToProfileState(this BluetoothProfileState enumValue)
		{
			switch (enumValue)
			{
				case BluetoothProfileState.Disconnected:
					return global::Android.Bluetooth.ProfileState.Disconnected;
				case BluetoothProfileState.Connecting:
					return global::Android.Bluetooth.ProfileState.Connecting;
				case BluetoothProfileState.Connected:
					return global::Android.Bluetooth.ProfileState.Connected;
				case BluetoothProfileState.Disconnecting:
					return global::Android.Bluetooth.ProfileState.Disconnecting;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
			}
		}

		/// <summary>
		/// Applied to values Android reports, so an unlisted state shows up as an exception at the
		/// call site instead of being passed on.
		/// </summary>
		public static BluetoothProfileState ToBluetoothProfileState(this global::Android.Bluetooth.ProfileState enumValue)
		{
			switch (enumValue)
			{
				case global::Android.Bluetooth.ProfileState.Disconnected:
					return BluetoothProfileState.Disconnected;
				case global::Android.Bluetooth.ProfileState.Connecting:
					return BluetoothProfileState.Connecting;
				case global::Android.Bluetooth.ProfileState.Connected:
					return BluetoothProfileState.Connected;
				case global::Android.Bluetooth.ProfileState.Disconnecting:
					return BluetoothProfileState.Disconnecting;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
			}
		}
	}
}
