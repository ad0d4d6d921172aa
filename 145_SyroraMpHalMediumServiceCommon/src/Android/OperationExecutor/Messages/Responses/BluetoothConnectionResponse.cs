/*
 * Base for responses that belong to a GATT connection, carrying that connection and its GATT
 * status. Address implements IMessageWithDeviceAddress from the connection's device and is null
 * when the connection or its device is null.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Base class for all Bluetooth-related responses
    /// </summary>
    public abstract class BluetoothConnectionResponse : BluetoothResponse, IMessageWithDeviceAddress
    {
        protected BluetoothConnectionResponse()
        {
            // Without a connection, GattConnection stays null, so Address and the device part of
            // ToString are null or empty.
            GattStatus = BluetoothGattStatus.None;
        }

        protected BluetoothConnectionResponse(IGattConnection? gattConnection, BluetoothGattStatus gattStatus)
        {
            GattStatus = gattStatus;
            GattConnection = gattConnection;
        }

        public IGattConnection? GattConnection { get; }

        public BluetoothGattStatus GattStatus { get; }

        public override string ToString()
        {
            return $"BluetoothResponse {GetType().Name}: Device: {GattConnection?.Device?.Address}. Status: {GattStatus}";
        }

        public string? Address => GattConnection?.Device?.Address;
    }
}
