/*
 * Turns platform GATT callbacks into response messages and posts them to the serial operation
 * executors pool. Each message is posted inside a logging scope named after the handler method and
 * keyed by device address. Physical connection state changes bypass the pool and go to the device
 * connection service, while virtual ones are wrapped through the connection factory and then
 * posted. MTU callbacks are coalesced per device address: a shared TaskCompletionSource collects
 * the value, the call that creates it waits before completing it, and only the call that actually
 * completes it posts the message.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.Device;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

public class BluetoothGattCallbackHandler : IBluetoothGattCallbackHandler, IVirtualConnectionStateMonitor
{
    private readonly ILogger logger;
    private readonly ISerialOperationExecutorsPool serialOperationExecutorsPool;
    private readonly IDeviceConnectionService deviceConnectionService;
    private readonly IGattConnectionFactory gattConnectionFactory;
    /// <summary>
    /// Delay in milliseconds that the MTU callback creating a device's entry waits before
    /// completing it. It is protected so subclasses can change it; zero makes Task.Delay finish at
    /// once, and -1 would make it wait forever.
    /// </summary>
    protected int AndroidMTUTimeoutInMillisec = 100;

    /// <summary>
    /// Keyed by device address. The Lazy wrapper makes only one TaskCompletionSource materialize
    /// per key, even if GetOrAdd's factory runs more than once under contention.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<TaskCompletionSource<MtuChangedResponse>>>
        mtuChangedTaskCompletionSource = new();

    public BluetoothGattCallbackHandler(ILoggerProvider loggerProvider,
        ISerialOperationExecutorsPool serialOperationExecutorsPool, IDeviceConnectionService deviceConnectionService,
        IGattConnectionFactory gattConnectionFactory)
    {
        // The logger is named after the runtime type, so a subclass logs under its own name. A
        // null provider leaves logger null, and every logging call is then skipped.
        logger = loggerProvider?.GetLogger(GetType().ToString());
        this.serialOperationExecutorsPool = serialOperationExecutorsPool;
        this.deviceConnectionService = deviceConnectionService;
        this.gattConnectionFactory = gattConnectionFactory;
    }

    public void OnCharacteristicChanged(IGattConnection gatt, IGattCharacteristic characteristic, byte[] changedValue)
    {
        using (CreateLoggingScope(gatt, nameof(OnCharacteristicChanged)))
        {
            logger?.Debug(() => $"[GattCallbacks] OnCharacteristicChanged. Characteristic: {characteristic.Uuid}");
            var message = new CharacteristicChangedResponse(
                gatt,
                BluetoothGattStatus.Success, // value changed from external with success!
                characteristic,
                changedValue);

            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnCharacteristicRead(IGattConnection gatt, IGattCharacteristic characteristic, byte[] readValue,
        BluetoothGattStatus bluetoothGattStatus)
    {
        using (CreateLoggingScope(gatt, nameof(OnCharacteristicRead)))
        {
            logger?.Debug(() =>
                $"[GattCallbacks] OnCharacteristicRead. Characteristic: {characteristic.Uuid}. GattStatus: {bluetoothGattStatus}.");
            var message = new CharacteristicReadResponse(
                gatt,
                bluetoothGattStatus,
                characteristic,
                readValue);

            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnCharacteristicWrite(IGattConnection gatt, IGattCharacteristic characteristic,
        BluetoothGattStatus bluetoothGattStatus)
    {
        using (CreateLoggingScope(gatt, nameof(OnCharacteristicWrite)))
        {
            logger?.Debug(() =>
                $"[GattCallbacks] OnCharacteristicWrite. Characteristic: {characteristic.Uuid}. GattStatus: {bluetoothGattStatus}.");
            var message = new CharacteristicWriteResponse(
                gatt,
                bluetoothGattStatus,
                characteristic);

            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnReadRemoteRssi(IGattConnection gatt, int rssi, BluetoothGattStatus status)
    {
        using (CreateLoggingScope(gatt, nameof(OnReadRemoteRssi)))
        {
            var message = new ReadRssiResponse(rssi, gatt, status);
            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnServicesDiscovered(IGattConnection gatt, BluetoothGattStatus status)
    {
        using (CreateLoggingScope(gatt, nameof(OnServicesDiscovered)))
        {
            logger?.Debug(() => "[GattCallbacks] OnServicesDiscovered.");
            var message = new ServicesDiscoveredResponse(gatt, status);
            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnDescriptorWrite(IGattConnection gatt, IBluetoothGattDescriptor descriptor, BluetoothGattStatus status)
    {
        using (CreateLoggingScope(gatt, nameof(OnDescriptorWrite)))
        {
            var message = new DescriptorWriteResponse(gatt, status, descriptor);
            serialOperationExecutorsPool.PostMessage(message);
        }
    }

    public void OnMtuChanged(IGattConnection gatt, int mtu, BluetoothGattStatus status)
    {
        using (CreateLoggingScope(gatt, nameof(OnMtuChanged)))
        {
            logger?.Debug(() => "[GattCallbacks] OnMtuChanged.");
            // Ends up true exactly in the call whose Lazy was stored in the dictionary, whichever
            // thread first reads Value.
            var added = false;

            TaskCompletionSource<MtuChangedResponse> tcs = mtuChangedTaskCompletionSource.GetOrAdd(gatt.Device.Address,
                _ => new Lazy<TaskCompletionSource<MtuChangedResponse>>(() =>
                {
                    added = true;
                    return new TaskCompletionSource<MtuChangedResponse>();
                })).Value;
            // Blocks the callback thread for the delay. A second MTU callback for the same address
            // arriving meanwhile finds the existing entry, skips the wait and completes the source
            // itself.
            if (added)
            {
                // Android reportedly sometime calls OnMtuChanged before starting the requested negotiation leading to an infinite wait.
                // For this reason, the task is only used as a failback synchronization - if it takes longer than worst case Android MTU negotiation timeout to complete, typically around 30 ms according to Google.
                Task.Delay(AndroidMTUTimeoutInMillisec).Wait();
            }

            // Example with the default 100 ms: call A creates the entry and sleeps; call B for the
            // same address arrives 40 ms later, sets its MTU, posts it and removes the entry; A
            // wakes, TrySetResult fails and A returns, so only B's value is posted.
            if (!tcs.TrySetResult(new MtuChangedResponse(mtu, gatt, status)))
            {
                logger?.Debug(() => "[GattCallbacks] OnMtuChanged failed to set Result after delay.");

                return;
            }

            logger?.Debug(() => "[GattCallbacks] OnMtuChanged posting message on queue");
            // Result does not block here because this call has just completed the task.
            serialOperationExecutorsPool.PostMessage(tcs.Task.Result);
            // Removing the entry makes the next MTU callback for this address create a fresh
            // source and wait again.
            mtuChangedTaskCompletionSource.TryRemove(gatt.Device.Address, out _);
        }
    }

    public void OnConnectionStateChange(IBluetoothGatt gatt, BluetoothGattStatus status,
        BluetoothProfileState newState)
    {
        // Builds the scope inline because CreateLoggingScope takes an IGattConnection, while this
        // callback receives an IBluetoothGatt.
        using (logger?.SetScopedContext(new LoggingScope(nameof(BluetoothGattCallbackHandler) + "." + nameof(OnConnectionStateChange), gatt?.DeviceAddress)))
        {
            logger?.Debug(() =>
                $"[GattCallbacks] OnConnectionStateChange. Device: {gatt.DeviceAddress}. Status: {status.ToString()}. NewState: {newState.ToString()}.");

            // Connection state goes straight to the device connection service, not through the
            // executors pool.
            deviceConnectionService.OnConnectionStateChange(gatt.DeviceAddress, status, newState);
        }
    }

    /// <summary>
    /// Unlike the other callbacks, this one opens no logging scope. It wraps the raw gatt and
    /// device into an IGattConnection through the factory before posting.
    /// </summary>
    public void OnVirtualConnectionStateChange(IBluetoothGatt gatt, IBleDevice bleDevice,
        BluetoothGattStatus status, BluetoothProfileState newState)
    {
        logger?.Debug(() =>
            $"[GattCallbacks] OnVirtualConnectionStateChange. Device: {gatt.DeviceAddress}. Status: {status.ToString()}. NewState: {newState.ToString()}.");
        var message = new ConnectionStateChangeResponse(gattConnectionFactory.Create(bleDevice, gatt), status,
            newState);

        serialOperationExecutorsPool.PostMessage(message);
    }

    /// <summary>
    /// Returns null when there is no logger; using blocks accept null, so callers need no check.
    /// </summary>
    private IDisposable CreateLoggingScope(IGattConnection gatt, string methodName)
    {
        return logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothGattCallbackHandler)}.{methodName}", gatt?.Device?.Address));
    }
}
