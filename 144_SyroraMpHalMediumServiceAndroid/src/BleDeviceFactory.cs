/*
 * Creates BleDeviceImpl instances and caches one per Bluetooth address, so repeated requests for
 * the same address return the same object. Each device gets this factory as its owner and calls
 * RemoveBleDevice when disposed, so the next Create builds a new instance. The string overload
 * parses a colon-separated address into bytes and then goes through the BluetoothDevice overload.
 */
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Syrora.MpHal.MediumService.Android;

internal class BleDeviceFactory : IBleDeviceFactory, IBleDeviceOwner
{
    private readonly BluetoothManager btManager;
    private readonly IBluetoothGattCallbackFactory bluetoothGattCallbackFactory;
    private readonly IDeviceConnectionService deviceConnectionService;
    private readonly IVirtualConnectionStateMonitor virtualConnectionStateMonitor;
    /// <summary>
    /// Keyed by BluetoothDevice.Address; the Lazy wrapper defers the BleDeviceImpl constructor
    /// until Value is first read.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<IBleDevice>> cachedDevices = new ConcurrentDictionary<string, Lazy<IBleDevice>>();
    private readonly object toLock = new object();

    public BleDeviceFactory(BluetoothManager btManager, IBluetoothGattCallbackFactory bluetoothGattCallbackFactory, IDeviceConnectionService deviceConnectionService, IVirtualConnectionStateMonitor virtualConnectionStateMonitor)
    {
        this.btManager = btManager;
        this.bluetoothGattCallbackFactory = bluetoothGattCallbackFactory;
        this.deviceConnectionService = deviceConnectionService;
        this.virtualConnectionStateMonitor = virtualConnectionStateMonitor;
    }

    public IBleDevice Create(ILoggerProvider loggerProvider, BluetoothDevice device)
    {
        // The lock serializes every Create, so the lookup and the construction for an address
        // happen as one step.
        lock (toLock)
        {
            var b = cachedDevices.GetOrAdd(device.Address,
                s => new Lazy<IBleDevice>(() =>
                    new BleDeviceImpl(loggerProvider, device,
                        btManager,
                        bluetoothGattCallbackFactory,
                        deviceConnectionService,
                        virtualConnectionStateMonitor,
                        this)));
            return b.Value;
        }
    }

    public IBleDevice Create(ILoggerProvider loggerProvider, string address)
    {
        // Example: "12:34:56:78:9A:BC" becomes "123456789ABC", and its even indexes 0 to 10 yield
        // the six bytes 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC.
        var newPort = address.Replace(":", "");
        var bytes = Enumerable.Range(0, newPort.Length).Where(x => (x % 2) == 0)
            .Select(x => Convert.ToByte(newPort.Substring(x, 2), 16)).ToArray();
        var device = btManager?.Adapter?.GetRemoteDevice(bytes);
        return Create(loggerProvider, device);
    }

    public void RemoveBleDevice(string address)
    {
        try
        {
            cachedDevices.TryRemove(address, out var f);
        }
        catch
        {
            //do nothing
        }
    }

    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the cache entries are dropped; no cached device is disposed here.
            cachedDevices.Clear();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
