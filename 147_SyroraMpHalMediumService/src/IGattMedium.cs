using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Enables interaction with a Ble device through GATT.
    /// </summary>
    public interface IGattMedium
    {
        /// <summary>
        ///     The latest ATT MTU used for Ble data transmission.
        /// </summary>
        /// <remarks>
        ///     Note that this value does not represent the actual ATT MTU; rather it
        ///     is the most recent ATT MTU set in the medium service by a GATT operation.
        /// </remarks>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port for which the ATT MTU is requested</param>
        /// <returns>The most recent ATT MTU</returns>
        Task<int> GetMtuAsync(string connectionId, string port);

        /// <summary>
        ///     The latest RSSI value set in the medium service by the GATT communication layer for the specified port. The
        ///     GATT communication layer will attempt to keep this value updated by reading the RSSI from the device on a regular
        ///     basis.
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port where the RSSI value is determined</param>
        /// <returns>The RSSI value</returns>
        Task<int> GetRssiAsync(string connectionId, string port);

        /// <summary>
        ///     Reads all GATT services on a GATT server.
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port where the services should be read</param>
        /// <returns>An array of all GATT Service UUIDs of the connected GATT server.</returns>
        Task<string[]> GetGattServicesAsync(string connectionId, string port);

        /// <summary>
        ///     Returns all Characteristic UUIDs of all Characteristics in a specific service.
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port where the Characteristics should be read</param>
        /// <param name="serviceUid">The UUID string of the requested service</param>
        /// <returns>An array of all Characteristics contained within a service</returns>
        Task<string[]> GetGattCharacteristicsForServiceAsync(string connectionId, string port, string serviceUid);

        /// <summary>
        ///     Reads a GATT Service <paramref name="characteristicsUid"/> of the GATT
        ///     Service <paramref name="serviceUid"/> where the Characteristic
        ///     Value instance of the given <paramref name="serviceUid" />/<paramref name="characteristicsUid" /> pair is cached
        ///     in the medium service. To obtain the UUID string from a Characteristics instance,
        ///     see GapBLE.Connection.Device.GattService.Char.UUIDString.
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port where the Characteristic should be read</param>
        /// <param name="serviceUid">The UUID string of the requested service</param>
        /// <param name="characteristicsUid">The UUID string of the requested Characteristic</param>
        Task<byte[]> ReadGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid);

        /// <summary>
        ///     Enables notifications of a certain characteristic
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port on which to enable the notification</param>
        /// <param name="serviceUid">The service which the Characteristic belongs to in UUID string format</param>
        /// <param name="characteristicUid">The Characteristics for which to enable notifications in UUID format</param>
        Task EnableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid);

        /// <summary>
        ///     Disables notifications of a certain characteristic
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port on which to disable the notification</param>
        /// <param name="serviceUid">The service which the Characteristic belongs to in UUID string format</param>
        /// <param name="characteristicUid">The Characteristics for which to disable notifications in UUID format</param>
        Task DisableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid);

        /// <summary>
        ///     Writes a given value into a GATT Service Characteristic
        /// </summary>
        /// <remarks>
        ///     Same as silabs.com_BleGattClient_WriteWithResp in the SDK
        /// </remarks>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port on which to write the characteristic value</param>
        /// <param name="serviceUid">The Service for with the element is loacted in UUID format</param>
        /// <param name="characteristicsUid">The Characteristic to write an UUID format</param>
        /// <param name="data">The data to write to the characteristic</param>
        Task<AttResponse> WriteGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data);

        /// <summary>
        ///     Writes a given value into a GATT Service Characteristic without a response
        /// </summary>
        /// <remarks>Same as silabs.com_BleGattClient_WriteWithoutResp in the SDK</remarks>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port where the characteristic value should be written</param>
        /// <param name="serviceUid">The Service for with the element is loacted in UUID format</param>
        /// <param name="characteristicsUid">The Characteristic to write an UUID format</param>
        /// <param name="data">The data to write to the characteristic</param>
        Task WriteGattCharacteristicWithoutResponseAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data);

        /// <summary>
        ///     Bonds or removes the bonding to a device
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port that should be bonded or removed</param>
        /// <param name="bondingOption">The type of bond option that should be carried out </param>
        /// <returns></returns>
        Task UpdateBondingAsync(string connectionId, string port, BondingOption bondingOption);

        /// <summary>
        ///     This is an event handler for any event which changes the value of a medium characteristic on any port.
        /// </summary>
        event EventHandler<CharacteristicValueChangedEventArgs>? CharacteristicValueChanged;

        /// <summary>
        ///     This is an event handler for any event which changes the connection state of a port.
        /// </summary>
        event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;

        /// <summary>
        ///     Error event handler for any events where a gatt error occurs.
        /// </summary>
        event EventHandler<GattErrorEventArgs>? GattErrorOccurred;

        /// <summary>
        ///     Indicates that the BluetoothState of the device has changed.
        /// </summary>
        event EventHandler<BleStateChangedEventArgs>? BleStateChanged;

        /// <summary>
        ///     Indicates that the bonding state of the peripheral device has changed.
        /// </summary>
        event EventHandler<BleBondingStateChangedEventArgs>? BleBondingStateChanged;

        /// <summary>
        ///     Retrieves connection state from a given device.
        /// </summary>
        /// <param name="connectionId">The ID of the current connection</param>
        /// <param name="port">The port to query for the connection state</param>
        /// <returns>Whether the port is currently connected</returns>
        Task<bool> IsConnectedAsync(string connectionId, string port);
    }
}
