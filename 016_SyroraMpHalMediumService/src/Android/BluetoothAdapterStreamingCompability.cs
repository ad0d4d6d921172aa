/*
 * Decides once, at construction, whether the phone can stream over ASHA or LE Audio, and exposes
 * the results as read-only flags. ASHA depends on the SDK level and on the adapter accepting a
 * hearing aid profile proxy request for a listener that this class owns and disposes. LE Audio
 * depends on the SDK level and the adapter's own feature query.
 */
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BluetoothAdapterStreamingCompability : IStreamingCompability
    {
        readonly BluetoothAdapter bluetoothAdapter;
        readonly ILogger? logger;
        bool phoneSupportsAsha;
        bool phoneSupportsLeAudio;
        BtProfileServiceListener? btProfileServiceListener;
        bool disposed = false;

        /// <summary>
        /// Compared against the running system's API level, which is read on each access.
        /// </summary>
        bool PhoneSdkSupportsAsha => (int)global::Android.OS.Build.VERSION.SdkInt >= 29;
        bool PhoneSdkSupportsLeAudio => (int)global::Android.OS.Build.VERSION.SdkInt >= 33;

        public bool PhoneSupportsAsha => phoneSupportsAsha;

        public bool PhoneSupportsLeAudio => phoneSupportsLeAudio;

        public BluetoothAdapterStreamingCompability(BluetoothAdapter bluetoothAdapter, Syrora.MpHal.LoggingInterface.ILoggerProvider? loggerProvider)
        {
            this.bluetoothAdapter = bluetoothAdapter;
            logger = loggerProvider?.GetLogger(GetType().ToString());

            if (PhoneSdkSupportsAsha)
            {
                btProfileServiceListener ??= new BtProfileServiceListener();
                // GetProfileProxy returns whether the proxy request was accepted; the connection
                // itself is reported later to the listener.
                phoneSupportsAsha = this.bluetoothAdapter.GetProfileProxy(global::Android.App.Application.Context, btProfileServiceListener, ProfileType.HearingAid);
            }
            // The SDK check comes first, so IsLeAudioSupported, which exists only from API level
            // 33, is not called on older systems.
            if (PhoneSdkSupportsLeAudio && this.bluetoothAdapter.IsLeAudioSupported() == BluetoothStatusCodes.FeatureSupported)
            {
                phoneSupportsLeAudio = true;
            }

            logger?.Debug(() => $"PhoneSupportsAsha = {phoneSupportsAsha}, PhoneSupportsLeAudio = {phoneSupportsLeAudio}");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            // The disposed flag makes every Dispose call after the first do nothing.
            if (!disposed)
                if (disposing)
                {
                    this.btProfileServiceListener?.Dispose();
                }

            disposed = true;
        }
    }
}
