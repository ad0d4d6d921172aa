/*
 * Keeps an inner Bluetooth broadcast receiver alive only while someone listens to one of its two
 * events. Each subscribe creates the receiver on first use, passes the handler to it, and also
 * records the handler in a private event of the same type. When an unsubscribe leaves both private
 * events empty, the receiver is disposed and dropped, and the next subscribe builds a fresh one.
 * All adds and removes run under one lock, so creation and disposal do not race.
 */
using System;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android.Composition
{
	internal class BluetoothBroadcastReceiverDecorator : IBluetoothBroadcastReceiverDecorator, IDisposable
	{
		/// <summary>
		/// Null whenever no receiver is live; only GetOrCreate sets it.
		/// </summary>
		private IBluetoothBroadcastReceiver ? bluetoothBroadcastReceiverImpl;
		private readonly ILoggerProvider loggerProvider;
		private readonly BluetoothManager btManager;
		private readonly object syncObject = new object();

		public event EventHandler<BluetoothBroadcastReceiverReceivedEventArgs> OnReceived
		{
			add
			{
				lock (syncObject)
				{
					OnReceivedInternal += value;
					GetOrCreate().OnReceived += value;
				}
			}
			remove
			{
				lock (syncObject)
				{
					OnReceivedInternal -= value;
					GetOrCreate().OnReceived -= value;

					if (OnReceivedInternal == null && OnConnectionStateChangedInternal == null)
					{
						DisposeBluetoothBroadcastReceiverInstance();
					}
				}
			}
		}

		/// <summary>
		/// Never raised in this class; it only mirrors the subscriber list, so the remove accessors
		/// can tell whether anyone still listens.
		/// </summary>
		private event EventHandler<BluetoothBroadcastReceiverReceivedEventArgs>? OnReceivedInternal;

		public event EventHandler<BluetoothBroadcastConnectedStateEventArgs> OnConnectionStateChanged
		{
			add
			{
				lock (syncObject)
				{
					OnConnectionStateChangedInternal += value;
					GetOrCreate().OnConnectionStateChanged += value;
				}
			}
			remove
			{
				lock (syncObject)
				{
					OnConnectionStateChangedInternal -= value;
					GetOrCreate().OnConnectionStateChanged -= value;

					if (OnReceivedInternal == null && OnConnectionStateChangedInternal == null)
					{
						DisposeBluetoothBroadcastReceiverInstance();
					}
				}
			}
		}

		private event EventHandler<BluetoothBroadcastConnectedStateEventArgs>? OnConnectionStateChangedInternal;

		public BluetoothBroadcastReceiverDecorator(ILoggerProvider loggerProvider, BluetoothManager btManager)
		{
			this.loggerProvider = loggerProvider;
			this.btManager = btManager;
		}

		/// <summary>
		/// Takes no lock of its own; every caller already holds syncObject.
		/// </summary>
		private IBluetoothBroadcastReceiver GetOrCreate()
		{
			if (bluetoothBroadcastReceiverImpl != null)
			{
				return bluetoothBroadcastReceiverImpl;
			}

			bluetoothBroadcastReceiverImpl = new BluetoothBroadcastReceiverImpl(loggerProvider, btManager);
			return bluetoothBroadcastReceiverImpl;

		}
		private void DisposeBluetoothBroadcastReceiverInstance()
		{
			bluetoothBroadcastReceiverImpl?.Dispose();
			// Nulling the field makes the next GetOrCreate build a new receiver instead of
			// returning the disposed one.
			bluetoothBroadcastReceiverImpl = null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				bluetoothBroadcastReceiverImpl?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
