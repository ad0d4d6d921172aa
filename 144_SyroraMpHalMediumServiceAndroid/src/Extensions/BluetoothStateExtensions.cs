/*
 * Converts Android's Bluetooth State to the platform-neutral BluetoothState. It covers the adapter
 * power states (Off, TurningOn, On, TurningOff) and the connection states (Disconnected,
 * Connecting, Connected, Disconnecting), each mapped by name. Any other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android;

namespace Syrora.MpHal.MediumService.Android.Extensions
{
	public static class BluetoothStateExtensions
	{
		public static BluetoothState ToBluetoothState(this global::Android.Bluetooth.State enumValue)
		{
			switch (enumValue)
			{
				case global::Android.Bluetooth.State.Connected:
					return BluetoothState.Connected;
				case global::Android.Bluetooth.State.Connecting:
					return BluetoothState.Connecting;
				case global::Android.Bluetooth.State.Disconnected:
					return BluetoothState.Disconnected;
				case global::Android.Bluetooth.State.Disconnecting:
					return BluetoothState.Disconnecting;
				case global::Android.Bluetooth.State.Off:
					return BluetoothState.Off;
				case global::Android.Bluetooth.State.On:
					return BluetoothState.On;
				case global::Android.Bluetooth.State.TurningOff:
					return BluetoothState.TurningOff;
				case global::Android.Bluetooth.State.TurningOn:
					return BluetoothState.TurningOn;
				default:
					throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
			}
		}
	}
}
