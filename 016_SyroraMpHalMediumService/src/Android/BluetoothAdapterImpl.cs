/*
 * Exposes the Android Bluetooth adapter through IBluetoothAdapter. Results are computed
 * synchronously and returned as completed tasks. Under a lock, GetBondedDevicesAsync brings a
 * saved list into line with the adapter's current LE bonded devices: it disposes entries that are
 * gone and creates new ones through the device factory. Single devices by address also come from
 * that factory. The LE scanner is handed out only while the adapter reports it is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BluetoothAdapterImpl : IBluetoothAdapter
    {
        readonly ILoggerProvider? loggerProvider;
        readonly ILogger? logger;
        readonly BluetoothAdapter? bluetoothAdapter;
        readonly IBleDeviceFactory deviceFactory;
        readonly IBluetoothLeScanner bluetoothLeScanner;
        readonly object syncObject = new object();
        /// <summary>
        /// Holds one wrapper per bonded LE device as of the last GetBondedDevicesAsync call;
        /// guarded by syncObject.
        /// </summary>
        readonly List<IBleDevice> savedDeviceList = new List<IBleDevice>();

        public BluetoothAdapterImpl(ILoggerProvider? loggerProvider, BluetoothAdapter? bluetoothAdapter, IBleDeviceFactory deviceFactory, IBluetoothLeScanner bluetoothLeScanner)
        {
            this.loggerProvider = loggerProvider;
            this.logger = loggerProvider?.GetLogger<BluetoothAdapterImpl>();
            this.bluetoothAdapter = bluetoothAdapter;
            this.deviceFactory = deviceFactory;
            this.bluetoothLeScanner = bluetoothLeScanner;
        }

        /// <summary>
        /// See documentation of <see cref="IBluetoothAdapter.GetBondedDevicesAsync"/>.
        /// </summary>
        /// <returns>List of Bluetooth devices.</returns>
        public System.Threading.Tasks.Task<IEnumerable<IBleDevice>> GetBondedDevicesAsync()
        {
            try
            {
                lock (syncObject)
                {
                    // Classic and dual-mode devices are left out; only devices typed as LE count.
                    IEnumerable<BluetoothDevice> devices = bluetoothAdapter!.BondedDevices!.Where(bd => bd.Type == BluetoothDeviceType.Le);

                    // Walks backwards so RemoveAt does not shift entries not yet visited. An entry
                    // stays only if a bonded device has the same address and the same name, so a
                    // renamed device is disposed and created again.
                    for (int i = savedDeviceList.Count - 1; i >= 0; i--)
                    {
                        if (!devices.Any(x => x.Address == savedDeviceList[i].Address && x.Name == savedDeviceList[i].Name))
                        {
                            savedDeviceList[i].Dispose();
                            savedDeviceList.RemoveAt(i);
                        }
                    }

                    foreach (BluetoothDevice dev in devices)
                    {
                            // Adds only bonded devices that have no entry with a matching address
                            // and name.
                            if (!savedDeviceList.Any(x => x.Address == dev.Address && x.Name == dev.Name))
                            {
                                IBleDevice device = deviceFactory.Create(loggerProvider, dev);
                                savedDeviceList.Add(device);
                            }
                    }

                    // Returns a copy taken under the lock; a later call does not change it.
                    return Task.FromResult<IEnumerable<IBleDevice>>(savedDeviceList.ToList());
                }
            }
            catch (Exception e)
            {
                logger?.Error("Error getting bonded devices: " + e.Message);
                // A missing BLUETOOTH_CONNECT permission is detected from the exception text and
                // rethrown as a MediumException with ErrorId.MissingBluetoothPermission; any other
                // exception is rethrown with its stack trace intact.
                if (e.Message.Contains("permission.BLUETOOTH_CONNECT"))
                {
                    throw new MediumException(ErrorId.MissingBluetoothPermission, false, "Bluetooth permission not granted", e);
                }
                throw;
            }
        }

        /// <summary>
        /// See documentation of <see cref="IBluetoothAdapter.GetRemoteDeviceAsync"/>.
        /// </summary>
        /// <param name="deviceAddress">Bluetooth address.</param>
        /// <returns>Bluetooth device.</returns>
        [SuppressMessage("Blocker Code Smell", "S4275:Getters and setters should access the expected fields", Justification = "Code let support BT abstraction")]
        public Task<IBleDevice?> GetRemoteDeviceAsync(string deviceAddress)
        {
            IBleDevice? idevice = null;
            var isBluetoothEnabled = bluetoothAdapter!.IsEnabled;
            // A disabled adapter, or an address that fails Android's format check, yields a
            // completed task holding null rather than an exception.
            if (isBluetoothEnabled && BluetoothAdapter.CheckBluetoothAddress(deviceAddress))
            {
                idevice = deviceFactory.Create(loggerProvider, deviceAddress);
            }
            else 
            { 
                logger?.Warn(() => "Unable to create remote device for address [" + deviceAddress + "] - " + (isBluetoothEnabled ? "bluetooth address is not valid" : "bluetooth is not enabled"));
            }
            return Task.FromResult(idevice);
        }

        /// <summary>
        /// See documentation of <see cref="IBluetoothAdapter.GetMediumBondedPortsAsync"/>.
        /// </summary>
        /// <returns>List of bonded Bluetooth ports.</returns>
        public Task<IEnumerable<string>> GetMediumBondedPortsAsync()
        {
            IEnumerable<BluetoothDevice> bondedDevices = bluetoothAdapter!.BondedDevices!.Where(bd => bd.Type == BluetoothDeviceType.Le);
            // The filter and selection run only when the caller enumerates the result; a device
            // with a null address appears as an empty string.
            return Task.FromResult(bondedDevices.Select(x => x.Address ?? string.Empty));
        }

        /// <inheritdoc/>
        public async Task<IBluetoothLeScanner?> GetBleScannerAsync()
        { 
            var currentState = await GetBluetoothStateAsync().ConfigureAwait(false);
            // Callers get null instead of the scanner whenever Bluetooth is off.
            return currentState.Equals(BluetoothState.On) ? bluetoothLeScanner : (IBluetoothLeScanner?)null;
        }

        /// <inheritdoc/>
        public Task<BluetoothState> GetBluetoothStateAsync()
        {
            // A null adapter, or any state other than State.On such as turning on or off, maps to
            // BluetoothState.Off.
            var enabled =  bluetoothAdapter?.State == global::Android.Bluetooth.State.On;
            return Task.FromResult(enabled ? BluetoothState.On : BluetoothState.Off);
        }
    }
}
