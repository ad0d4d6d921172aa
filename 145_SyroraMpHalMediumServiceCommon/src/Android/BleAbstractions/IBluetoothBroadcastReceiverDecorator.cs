/*
 * Declares the same two events as IBluetoothBroadcastReceiver but does not extend it, so neither
 * type converts to the other.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothBroadcastReceiverDecorator : IDisposable
	{
		event EventHandler<BluetoothBroadcastReceiverReceivedEventArgs> OnReceived;
		event EventHandler<BluetoothBroadcastConnectedStateEventArgs> OnConnectionStateChanged;
	}
}
