/*
 * Decides once, at construction, whether the phone can stream to hearing aids over ASHA or LE
 * Audio, and exposes the results as fixed flags. ASHA needs API level 29 or higher and an accepted
 * request for a hearing-aid profile proxy; this class owns and disposes that request's listener.
 * LE Audio needs API level 33 or higher and the adapter reporting the feature as supported.
 */
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Syrora.MpHal.MediumService.Common.Android;
using Syrora.MpHal.LoggingInterface;
using System;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BluetoothAdapterStreamingCompability : IStreamingCompability
    {
        private readonly BluetoothAdapter bluetoothAdapter;
        private readonly ILogger logger;
        private readonly bool phoneSupportsAsha;
        private readonly bool phoneSupportsLeAudio;
        private readonly BtProfileServiceListener btProfileServiceListener;
        bool disposed;

        private bool PhoneSdkSupportsAsha => (int)Build.VERSION.SdkInt >= 29;

        private bool PhoneSdkSupportsLeAudio => (int)Build.VERSION.SdkInt >= 33;

        /// <inheritdoc/>
        public bool PhoneSupportsAsha => phoneSupportsAsha;
    
        /// <inheritdoc/>
        public bool PhoneSupportsLeAudio => phoneSupportsLeAudio;

        public BluetoothAdapterStreamingCompability(BluetoothAdapter bluetoothAdapter, ILoggerProvider loggerProvider)
        {
            this.bluetoothAdapter = bluetoothAdapter;
            logger = loggerProvider?.GetLogger(GetType().ToString());

            if (PhoneSdkSupportsAsha)
            {
                // The flag is the return of GetProfileProxy, which tells whether the request went
                // through; the listener receives the proxy but keeps nothing.
                btProfileServiceListener ??= new BtProfileServiceListener();
                phoneSupportsAsha = this.bluetoothAdapter.GetProfileProxy(Application.Context, btProfileServiceListener, ProfileType.HearingAid);
            }

            if (PhoneSdkSupportsLeAudio && this.bluetoothAdapter.IsLeAudioSupported() == BluetoothStatusCodes.FeatureSupported)
            {
                phoneSupportsLeAudio = true;
            }

            logger?.Debug(() => $"PhoneSupportsAsha = {phoneSupportsAsha}, PhoneSupportsLeAudio = {phoneSupportsLeAudio}");
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // The disposed flag keeps the listener from being disposed twice.
            if ((!disposed) && (disposing))
            {
                btProfileServiceListener?.Dispose();
            }
            disposed = true;
        }
    }
}
