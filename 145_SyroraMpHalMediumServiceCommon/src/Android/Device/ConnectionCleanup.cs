/*
 * Decides, when a device disconnects, whether its GATT device cache should be refreshed.
 * RegisterDevice starts a per-address timer entry at connect time. UnregisterDevice first judges
 * the disconnect status. If that gives no reason, it judges whether a failed attempt ended early,
 * and on either reason it calls RefreshGattDeviceCache on the removed device's GATT. The timer
 * entry is consumed only on the failed-attempt path, for a device that had not reached Connected.
 */
using System;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class ConnectionCleanup : IConnectionCleanup
{
    private readonly ILogger logger;

    /// <summary>
    /// Attempt window in milliseconds, used only to build the default SimpleTimer when none is
    /// injected.
    /// </summary>
    private readonly int connectionAttemptTimeLimit = 5000; //ms
    private ISimpleTimer timers;

    public ConnectionCleanup(ILoggerProvider loggerProvider, ISimpleTimer timer = null)
    {
        logger = loggerProvider?.GetLogger(GetType().ToString());
        timers = timer ?? new SimpleTimer(connectionAttemptTimeLimit);
    }

    public void RegisterDevice(string deviceAddress)
    {
        timers.Add(deviceAddress);
    }

    /// <summary>
    /// removedDeviceInfo must be non-null because both branches read its Value, which builds the
    /// DeviceInfo if it was not built yet. The failed-attempt check runs only when the status check
    /// declined.
    /// </summary>
    public void UnregisterDevice(string deviceAddress, BluetoothGattStatus status, Lazy<DeviceInfo> removedDeviceInfo)
    {
        if (ShouldRefreshGattDeviceCacheBasedOnDisconnectReason(deviceAddress, status))
        {
            logger?.Debug(() =>
                $"[DeviceConnectionService] OnConnectionStateChange {deviceAddress} disconnected with disconnect reason {status} - something may be wrong. Calling RefreshGattDeviceCache() to try to fix this.");
            removedDeviceInfo.Value.Gatt.RefreshGattDeviceCache();
        }
        else if (ShouldRefreshGattDeviceCacheBasedOnFailedConnectionAttempt(removedDeviceInfo.Value, status))
        {
            logger?.Debug(() =>
                $"[DeviceConnectionService] OnConnectionStateChange {deviceAddress} disconnected before the expected minimum connect attempt time out of {timers.Timeout.TotalMilliseconds} ms - something is wrong. Calling RefreshGattDeviceCache() to try to fix this.");
            removedDeviceInfo.Value.Gatt.RefreshGattDeviceCache();
        }
    }

    private bool ShouldRefreshGattDeviceCacheBasedOnFailedConnectionAttempt(
        DeviceInfo deviceInfo,
        BluetoothGattStatus status)
    {
        if (status == BluetoothGattStatus.Success)
        {
            return false;
        }

        // if we were connected and for some reason got an error disconnect, likely our connection is not stable
        if (deviceInfo.RealDeviceState == BluetoothProfileState.Connected)
        {
            if (status == BluetoothGattStatus.Error || status == BluetoothGattStatus.ConnAttemptTimedOut)
            {
                logger?.Debug(() =>
                    $"ShouldRefreshGattDeviceCacheBasedOnConnectionState: {deviceInfo.BluetoothDevice.Address} disconnected from {deviceInfo.RealDeviceState} with status {status}");
                return true;
            }
        }
        else
        {
            // For a device that never reached Connected, the timer entry is removed, and a refresh
            // follows only when the timer reports that this entry is not the latest one for the
            // address.
            if (timers.TryRemove(deviceInfo.BluetoothDevice.Address, out var elapsedTime, out var isLatestEntry))
            {
                logger?.Debug(() =>
                    $"ShouldRefreshGattDeviceCacheBasedOnFailedConnectionAttempt: {deviceInfo.BluetoothDevice.Address} disconnected {elapsedTime} after connection attempt was made");
                return !isLatestEntry;
            }
        }

        return false;
    }

    private bool ShouldRefreshGattDeviceCacheBasedOnDisconnectReason(string deviceAddress, BluetoothGattStatus status)
    {
        // Listed statuses count as ordinary disconnects, and any unlisted status triggers a
        // refresh. Error and ConnAttemptTimedOut are excluded here but can still trigger one
        // through the connected-state check.
        switch (status)
        {
            case BluetoothGattStatus.Success:
            case BluetoothGattStatus.InsufficientAuthorization:
            case BluetoothGattStatus.ConnTerminatedByPeerUser:
            case BluetoothGattStatus.ConnTerminatedByLocalHost:
            case BluetoothGattStatus.Error:
            case BluetoothGattStatus.ConnAttemptTimedOut:
                logger?.Debug(() =>
                    $"Port: {deviceAddress}. Expected disconnect reason: {status} - NOT calling RefreshGattDeviceCache");
                return false;
            default:
                logger?.Debug(() =>
                    $"Port: {deviceAddress}. Calling RefreshGattDeviceCache because of disconnect reason: {status}");
                return true;
        }
    }
}
