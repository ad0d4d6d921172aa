/*
 * Builds IBleDevice instances for Android Bluetooth devices and caches one per device address for
 * the factory's lifetime. The BluetoothDevice overload looks up or creates the cached entry under
 * a lock. A Lazy wrapper makes the BleDeviceImpl constructor run at most once per address. The
 * string overload parses the address into bytes, asks the adapter for the remote device and then
 * reuses the first overload.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BleDeviceFactory : IBleDeviceFactory
    {
        readonly BluetoothManager? btManager;
        readonly IBluetoothGattCallbackFactory bluetoothGattCallbackFactory;
        readonly IDeviceConnectionService deviceConnectionService;
        readonly IVirtualConnectionStateMonitor virtualConnectionStateMonitor;

        /// <summary>
        /// Keyed by the address string exactly as given, with ordinal comparison, so addresses that
        /// differ only in letter case get separate entries.
        /// </summary>
        private ConcurrentDictionary<string, Lazy<IBleDevice>> cachedDevices = new ConcurrentDictionary<string, Lazy<IBleDevice>>();
        private object toLock = new object();

        public BleDeviceFactory(BluetoothManager? btManager, IBluetoothGattCallbackFactory bluetoothGattCallbackFactory, IDeviceConnectionService deviceConnectionService, IVirtualConnectionStateMonitor virtualConnectionStateMonitor)
        {
            this.btManager = btManager;
            this.bluetoothGattCallbackFactory = bluetoothGattCallbackFactory;
            this.deviceConnectionService = deviceConnectionService;
            this.virtualConnectionStateMonitor = virtualConnectionStateMonitor;
        }

        public IBleDevice Create(ILoggerProvider? loggerProvider, BluetoothDevice? device)
        {
            // The same address returns the same instance on every call; a null device or null
            // address throws NullReferenceException here.
            lock (toLock)
            {
                // ReSharper disable once SuggestVarOrType_Elsewhere
                return cachedDevices.GetOrAdd(device!.Address!, (s) => new Lazy<IBleDevice>(() => new BleDeviceImpl(loggerProvider, device, btManager, bluetoothGattCallbackFactory, deviceConnectionService, virtualConnectionStateMonitor))).Value;
            }
        }

        public IBleDevice? Create(ILoggerProvider? loggerProvider, string address)
        {
            IBleDevice? device = null;
            var newPort = address.Replace(":", "");
            // Takes every second index and parses two hex characters, e.g. "01:23:45:67:89:AB"
            // becomes "0123456789AB" and then the six bytes 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB; an
            // odd length or a non-hex character throws.
            var bytes = Enumerable.Range(0, newPort.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(newPort.Substring(x, 2), 16)).ToArray();
            // ReSharper disable once SuggestVarOrType_Elsewhere
            var bluetoothDevice = btManager?.Adapter?.GetRemoteDevice(bytes);
            device = Create(loggerProvider, bluetoothDevice);
            return device;
        }

        public void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Only empties the cache, so later Create calls build new instances.
            cachedDevices.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
