/*
 * Disposable source of Bluetooth broadcast events, both received broadcasts and connection state
 * changes.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothBroadcastReceiver : IDisposable
	{
		event EventHandler<BluetoothBroadcastReceiverReceivedEventArgs> OnReceived;
		event EventHandler<BluetoothBroadcastConnectedStateEventArgs> OnConnectionStateChanged;
	}
}
