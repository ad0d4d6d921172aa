/*
 * Adapts an Android BluetoothAdapter to IBluetoothAdapter, returning completed tasks from
 * synchronous work. GetBondedDevicesAsync keeps a saved list of device wrappers in step with the
 * OS list of bonded LE devices. It builds new wrappers through the device factory and disposes
 * stale ones. The scanner is handed out only while GetBluetoothStateAsync reports On.
 */
using System;
using Android.Bluetooth;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.Device;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BluetoothAdapterImpl : IBluetoothAdapter
    {
        private readonly ILoggerProvider loggerProvider;
        private readonly ILogger logger;
        private readonly BluetoothAdapter bluetoothAdapter;
        private readonly IBleDeviceFactory deviceFactory;
        private readonly IBluetoothLeScanner bluetoothLeScanner;
        /// <summary>
        /// Guarded by syncObject. GetBondedDevicesAsync returns this same list object, so callers
        /// see later changes to it.
        /// </summary>
        private readonly List<IBleDevice> savedDeviceList = new List<IBleDevice>();
        private readonly object syncObject = new object();

        public BluetoothAdapterImpl(ILoggerProvider loggerProvider, BluetoothAdapter bluetoothAdapter, IBleDeviceFactory deviceFactory, IBluetoothLeScanner bluetoothLeScanner)
        {
            this.loggerProvider = loggerProvider;
            logger = loggerProvider?.GetLogger<BluetoothAdapterImpl>();
            this.bluetoothAdapter = bluetoothAdapter;
            this.deviceFactory = deviceFactory;
            this.bluetoothLeScanner = bluetoothLeScanner;
        }

        public Task<IEnumerable<IBleDevice>> GetBondedDevicesAsync()
        {
            try
            {
                lock (syncObject)
                {
                    var devices = bluetoothAdapter.BondedDevices.Where(bd => bd.Type == BluetoothDeviceType.Le);

                    // Walking backwards lets RemoveAt run without shifting entries not yet
                    // visited. A device matches only on both address and name, so a renamed bonded
                    // device is disposed here and created again below.
                    for (var i = savedDeviceList.Count - 1; i >= 0; --i)
                        if (!devices.Any(x =>
                                x.Address == savedDeviceList[i].Address && x.Name == savedDeviceList[i].Name))
                        {
                            // For a BleDeviceImpl made by BleDeviceFactory, disposing also removes
                            // it from the factory cache, so the re-creation below gets a new
                            // instance.
                            savedDeviceList[i].Dispose();
                            savedDeviceList.RemoveAt(i);
                        }

                    foreach (var dev in devices)
                        if (!savedDeviceList.Any(x => x.Address == dev.Address && x.Name == dev.Name))
                        {
                            var bleDevice = deviceFactory.Create(loggerProvider, dev);
                            savedDeviceList.Add(bleDevice);
                        }

                    return Task.FromResult((IEnumerable<IBleDevice>)savedDeviceList);
                }
            }
            catch (Exception ex)
            {
                // Exceptions leave synchronously rather than through the returned task, because
                // the method is not async.
                logger?.Error($"Error getting bonded devices: {ex.Message}");
                // A message naming the BLUETOOTH_CONNECT permission becomes a MediumException with
                // BleMgrNoBleAccessGranted; any other exception is rethrown unchanged.
                if (ex.Message.Contains("permission.BLUETOOTH_CONNECT"))
                {
                    throw new MediumException(ErrorId.BleMgrNoBleAccessGranted, false, "Bluetooth permission not granted", ex);
                }
                throw;
            }
        }

        public Task<IBleDevice> GetRemoteDeviceAsync(string deviceAddress)
        {
            IBleDevice bleDevice = null;
            var isBluetoothEnabled = bluetoothAdapter.IsEnabled;

            // When the adapter is off or the address fails Android's format check, the task result
            // is null and only a warning is logged.
            if (isBluetoothEnabled && BluetoothAdapter.CheckBluetoothAddress(deviceAddress))
            {
                bleDevice = deviceFactory.Create(loggerProvider, deviceAddress);
            }
            else
            {
                logger?.Warn(() => "Unable to create remote device for address [" + deviceAddress + "] - " + (!isBluetoothEnabled ? "bluetooth is not enabled" : "bluetooth address is not valid"));
            }

            return Task.FromResult(bleDevice);
        }

        public Task<IEnumerable<string>> GetMediumBondedPortsAsync()
        {
            var bondedDevices = bluetoothAdapter.BondedDevices.Where(bd => bd.Type == BluetoothDeviceType.Le);
            
            // Devices with a null address appear as empty strings. Filtering over the collection
            // read above runs only when the result is enumerated.
            return Task.FromResult(bondedDevices.Select(x => x.Address ?? string.Empty));
        }

        public async Task<IBluetoothLeScanner> GetBleScannerAsync()
        {
            var state = await GetBluetoothStateAsync().ConfigureAwait(false);
            if (state.Equals(BluetoothState.On))
            {
                return bluetoothLeScanner;
            }

            return null;
        }

        public Task<BluetoothState> GetBluetoothStateAsync()
        {
            // A null adapter, or any state other than On (including turning on), maps to Off.
            var isBluetoothOn = bluetoothAdapter?.State == global::Android.Bluetooth.State.On;
            return Task.FromResult(isBluetoothOn ? BluetoothState.On : BluetoothState.Off);
        }
    }
}
