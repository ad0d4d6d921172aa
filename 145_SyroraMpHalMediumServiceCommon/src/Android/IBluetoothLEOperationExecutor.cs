/*
 * Declares a disposable executor of Bluetooth LE operations, each addressed to an IBleDevice and
 * exposed as a Task. The operations cover connection, bonding, service discovery, characteristic
 * and descriptor access, link parameters and notifications. PostMessage and GetContext are the
 * only members besides Dispose that do not return a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages;

namespace Syrora.MpHal.MediumService.Common.Android;

public interface IBluetoothLEOperationExecutor : IDisposable
{
    Task CloseAsync();

    Task ConnectAsync(IBleDevice device, bool autoConnect);

    /// <summary>
    /// Adds a caller-supplied timeout to the connect request.
    /// </summary>
    Task ConnectAsync(IBleDevice device, bool autoConnect, TimeSpan timeout);
    /// <summary>
    ///     Closes the bluetooth GATT connection to the specified device.
    /// </summary>
    /// <param name="device">Device to disconnect from.</param>
    /// <param name="forceDisconnect">When true, always send disconnect message, even if peer is already disconnected.</param>
    Task DisconnectAsync(IBleDevice device, bool forceDisconnect  = false);

    Task<bool> CreateBondAsync(IBleDevice device);

    Task<IList<IGattService>> DiscoverServicesAsync(IBleDevice device);

    Task<byte[]> ReadCharacteristicAsync(IBleDevice device, IGattCharacteristic characteristic);

    Task WriteCharacteristicAsync(IBleDevice device, IGattCharacteristic characteristic, byte[] data);

    Task WriteDescriptorAsync(IBleDevice device, IBluetoothGattDescriptor descriptor, byte[] data);

    Task RequestConnectionPriorityAsync(IBleDevice device, BluetoothGattConnectionPriority connectionPriority);

    Task<int> RequestMtuAsync(IBleDevice device, int mtuSize);

    Task<int> ReadRssiAsync(IBleDevice device);

    Task SetCharacteristicNotificationAsync(IBleDevice device, IGattCharacteristic characteristic, bool enable);
    /// <summary>
    /// Feeds a message into the executor synchronously, with no result to await.
    /// </summary>
    void PostMessage(BluetoothExecutorMessage message);
    /// <summary>
    /// Takes a port string and returns a string, unlike the other members, which take an
    /// IBleDevice.
    /// </summary>
    string GetContext(string port);
}
