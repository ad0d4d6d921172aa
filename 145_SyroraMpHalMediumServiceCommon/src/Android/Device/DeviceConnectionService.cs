/*
 * Keeps a concurrent map from device address to a lazily built DeviceInfo and routes connect,
 * disconnect, bonding and Bluetooth-state events to the matching entry. Connect adds an entry
 * under a connection cap and registers it with the cleanup helper. A Disconnected event removes
 * the entry, lets the cleanup helper decide on a cache refresh and closes the device. When a
 * Connected event pushes the map above the cap, MaxConnectionLimitFilterStrategy picks one device
 * to close. DeviceConnectionParameters must be set before Connect or any state event, since both
 * read it without a null check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.Schedule;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class DeviceConnectionService : IConnectionStateMonitor, IDeviceConnectionService
{
    private readonly IConnectionCleanup connectionCleanup;

    /// <summary>
    /// Values are Lazy so that a factory run that loses a concurrent GetOrAdd race builds no
    /// DeviceInfo; only the stored Lazy gets evaluated.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<DeviceInfo>> connectedDevices =
        new ConcurrentDictionary<string, Lazy<DeviceInfo>>();

    private readonly ILogger logger;
    private readonly ILoggerProvider loggerProvider;
    private readonly IScheduledTaskFactory scheduledTaskFactory;
    public DeviceConnectionParameters DeviceConnectionParameters { get; set; }

    public DeviceConnectionService(ILoggerProvider loggerProvider,
        IConnectionCleanup connectionCleanup,
        IScheduledTaskFactory scheduledTaskFactory)
    {
        this.loggerProvider = loggerProvider;
        logger = loggerProvider?.GetLogger(GetType().ToString());
        this.connectionCleanup = connectionCleanup;
        this.scheduledTaskFactory = scheduledTaskFactory;
    }

    public IEnumerable<DeviceInfo> GetConnectedDevices(CancellationToken cancellationToken)
    {
        // Builds a snapshot list. On cancellation it returns the devices collected so far rather
        // than throwing, and reading Value builds any DeviceInfo not yet created.
        var devices = new List<DeviceInfo>(connectedDevices.Count);

        foreach (var kvp in connectedDevices)
        {
            if (cancellationToken.IsCancellationRequested)
                break;
            devices.Add(kvp.Value.Value);
        }

        return devices;
    }

    public void Disconnect(IBluetoothGatt gatt, bool forceExecute)
    {
        if (connectedDevices.TryGetValue(gatt.DeviceAddress, out var deviceInfo)) deviceInfo.Value.Disconnect(forceExecute);
    }

    public void CancelConnect(string deviceAddress)
    {
        // Only a device still in the real Connecting state is cancelled. It is force-disconnected
        // and closed, then sent through the Disconnected event path, which removes the entry and
        // hands a Success status to the cleanup helper.
        if (connectedDevices.TryGetValue(deviceAddress, out var deviceInfo) &&
            deviceInfo.Value.RealDeviceState == BluetoothProfileState.Connecting)
        {
            deviceInfo.Value.Disconnect(true);
            deviceInfo.Value.Close(BluetoothProfileState.Disconnected);
            OnConnectionStateChange(deviceAddress, BluetoothGattStatus.Success, BluetoothProfileState.Disconnected);
        }
    }

    public void Reconnect(string deviceAddress, bool autoConnect)
    {
        if (connectedDevices.TryGetValue(deviceAddress, out var deviceInfo))
        {
            deviceInfo.Value.Reconnect(autoConnect);
        }
    }

    public DeviceInfo Connect(IVirtualConnectionStateMonitor connectionStateMonitor, IBleDevice device,
        bool autoConnect = false)
    {
        logger?.Debug(() => "[DeviceConnectionService] Connect " + device.Address + " ");

        // The cap check and cleanup registration run only for a new address; an existing entry in
        // any state is reused. A full cap throws OperationExecutionException with NoConnection,
        // and nothing is added.
        var info = connectedDevices.GetOrAdd(device.Address, _ =>
        {
            if (AreAllBleConnectionsOccupied())
            {
                logger?.Warn(() =>
                    "[DeviceConnectionService] Connect not possible due to max number of already connected devices. Can't connect until some instrument is disconnected (real or virtually).");
                throw new OperationExecutionException(FailureReason.NoConnection, BluetoothGattStatus.None,
                    "Not possible to connect due to max number of connections reached");
            }

            connectionCleanup?.RegisterDevice(device.Address);

            return new Lazy<DeviceInfo>(() =>
                new DeviceInfo(connectionStateMonitor, device, scheduledTaskFactory, loggerProvider,
                    DeviceConnectionParameters,
                    autoConnect));
        }).Value;

        // A different IBleDevice object for the same address is only logged; the stored instance
        // stays in use.
        if (!ReferenceEquals(device, info.BluetoothDevice))
            logger?.Error($"[DeviceConnectionService] Connect {device.Address} {info.BluetoothDevice.Address} different instances.");

        // A second Connect while the real state is Connecting returns the existing entry without
        // starting another attempt.
        if (info.RealDeviceState.Equals(BluetoothProfileState.Connecting))
        {
            logger?.Debug(() => "[DeviceConnectionService] " + device.Address + " is already connecting");
            return info;
        }

        info.Connect(connectionStateMonitor);

        return info;
    }

    private bool AreAllBleConnectionsOccupied()
    {
        // Counts entries by virtual state rather than real state and evaluates every Lazy.
        // Example: a cap of 2 with one Connected and one Connecting entry gives 2 >= 2, so a new
        // address is refused.
        return connectedDevices
                   .Where(cd =>
                       cd.Value.Value.VirtualDeviceState == BluetoothProfileState.Connecting ||
                       cd.Value.Value.VirtualDeviceState == BluetoothProfileState.Connected)
                   .Count() >=
               DeviceConnectionParameters.MaximumConcurrentBleConnections;
    }

    public void OnConnectionStateChange(string deviceAddress, BluetoothGattStatus status,
        BluetoothProfileState newState)
    {
        logger?.Debug(() =>
            $"[DeviceConnectionService] OnConnectionStateChange {deviceAddress} {status} {newState}");

        if (deviceAddress == null)
            return;

        if (newState.Equals(BluetoothProfileState.Connected))
        {
            if (connectedDevices.TryGetValue(deviceAddress, out var deviceInfo))
            {
                deviceInfo.Value.OnConnectionStateChangeToConnected(status);

                // Bonding is started on connect only when bond-while-detecting is enabled and the
                // device is not bonded yet.
                if (DeviceConnectionParameters.EnableBondWhileDetecting && !deviceInfo.Value.IsBonded)
                {
                    deviceInfo.Value.BluetoothDevice.CreateBond();
                    logger?.Debug(() =>
                        $"[DeviceConnectionService] OnConnectionStateChange {deviceAddress} {deviceInfo.Value.IsBonded}");
                }
            }

            // Counts all entries whatever their state, so with a cap of 3 a fourth entry reaching
            // Connected evicts one device. This runs even when the address was not in the map.
            if (connectedDevices?.Count > DeviceConnectionParameters.MaximumConcurrentBleConnections)
                MaxConnectionLimitReachedCleanup();
        }

        if (newState.Equals(BluetoothProfileState.Disconnected))
        {
            // The entry is removed before cleanup and Close, so a later Connect for this address
            // creates a fresh entry.
            if (connectedDevices.TryRemove(deviceAddress, out var removedDeviceInfo))
            {
                logger?.Debug(() =>
                    $"[DeviceConnectionService] OnConnectionStateChange {deviceAddress} previous known connection state: {removedDeviceInfo.Value.RealDeviceState}");

                connectionCleanup?.UnregisterDevice(deviceAddress, status, removedDeviceInfo);

                removedDeviceInfo.Value.Status = status;
                removedDeviceInfo.Value.Close(BluetoothProfileState.Disconnected);
            }
            else
            {
                logger?.Info(() =>
                    "[DeviceConnectionService] Disconnected device '" + deviceAddress + "' was not found in dictionary!");
            }
        }
    }

    public void OnBondingStateChange(string address, bool isBonded)
    {
        if (connectedDevices.TryGetValue(address, out var deviceInfo))
        {
            var info = deviceInfo.Value;

            // A new bond cancels any bond cleanup in progress; losing a bond starts cleanup only
            // for devices that were bonded before.
            if (isBonded)
            {
                info.HasBondedInThePast = true;
                if (info.BondingCleanupInitiated)
                    info.CancelBondedCleanup();
            }
            else if (info.HasBondedInThePast)
            {
                info.BondCleanup();
            }
        }
    }

    public void OnBluetoothStateChange(BluetoothState bluetoothState)
    {
        if (bluetoothState.IsBluetoothNotReady())
        {
            // Keys are copied first so entries can be removed while iterating. Each removed device
            // is closed as BluetoothOff when the adapter is off, and as Disconnected for any other
            // not-ready state.
            foreach (var key in connectedDevices.Keys.ToList())
            {
                if (connectedDevices.TryRemove(key, out var info))
                {
                    if (bluetoothState == BluetoothState.Off)
                    {
                        info.Value.Close(BluetoothProfileState.BluetoothOff);
                    }
                    else
                    {
                        info.Value.Close(BluetoothProfileState.Disconnected);
                    }
                }
            }
        }
    }

    public void Cleanup()
    {
        MediumSessionClosedCleanup();
    }

    private void MediumSessionClosedCleanup()
    {
        // Works on a snapshot of keys, so entries added after the snapshot are left in place.
        var devices = connectedDevices.Keys.ToList();
        foreach (var device in devices)
        {
            if (connectedDevices.TryRemove(device, out var deviceInfo))
            {
                deviceInfo.Value.Close(BluetoothProfileState.Disconnected);
            }
        }
    }

    private void MaxConnectionLimitReachedCleanup()
    {
        DeviceInfo deviceToForceToDisconnected = null;

        // Deferred query that the strategy enumerates, evaluating each Lazy. The chosen device is
        // removed by address and closed directly, with no Disconnected event and no call to the
        // cleanup helper.
        var devices = connectedDevices.Values.Select(v => v.Value);

        deviceToForceToDisconnected = MaxConnectionLimitFilterStrategy(devices) as DeviceInfo;

        if (deviceToForceToDisconnected != null && connectedDevices.TryRemove(deviceToForceToDisconnected.BluetoothDevice.Address, out var removedDeviceInfo))
        {
            logger?.Debug(() =>
                $"[DeviceConnectionService] MaxConnectionLimitReachedCleanup removing {removedDeviceInfo.Value.BluetoothDevice.Address} {removedDeviceInfo.Value.IsBonded}");
            removedDeviceInfo.Value.Close(BluetoothProfileState.Disconnected);
        }
    }

    /// <summary>
    /// Picks from devices that are Disconnected or Disconnecting if there are any, otherwise from
    /// all devices. Within that group, unbonded devices come first, then the smallest
    /// VirtualDeviceStateLastActivity. Example: A is Connected and unbonded, B is Disconnecting and
    /// bonded; B wins because it alone is in the first group. An empty sequence gives null.
    /// </summary>
    public static IDeviceInfoMaxConnectionStategyData
        MaxConnectionLimitFilterStrategy(IEnumerable<IDeviceInfoMaxConnectionStategyData> selectedDevices)
    {
        // Prioritize disconnected or disconnecting devices
        var almostConnectedDevice = selectedDevices
            .Where(device => device.VirtualDeviceState == BluetoothProfileState.Disconnected || device.VirtualDeviceState == BluetoothProfileState.Disconnecting)
            .OrderBy(device => device.IsBonded ? 1 : 0)
            .ThenBy(device => device.VirtualDeviceStateLastActivity)
            .FirstOrDefault();
        if (almostConnectedDevice != null) return almostConnectedDevice;

        var candidateToDisconnect = selectedDevices
            .OrderBy(device => device.IsBonded ? 1 : 0)
            .ThenBy(device => device.VirtualDeviceStateLastActivity)
            .FirstOrDefault();
        return candidateToDisconnect;
    }

    public bool IsConnected(string address)
    {
        // IsValueCreated keeps this query from building a DeviceInfo, so an entry whose Lazy is
        // not yet evaluated reports false.
        return connectedDevices.TryGetValue(address, out var device) && device.IsValueCreated &&
               device.Value.RealDeviceState == BluetoothProfileState.Connected;
    }
}
