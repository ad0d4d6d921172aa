/*
 * Reports a characteristic value change on a connection, carrying the characteristic and its new
 * value. Either can be null.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class CharacteristicChangedResponse : BluetoothConnectionResponse
    {
        public CharacteristicChangedResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus, IGattCharacteristic? characteristic, byte[]? newValue)
            : base(gattConnection, gattStatus)
        {
            Characteristic = characteristic;
            NewValue = newValue;
        }

        /// <summary>
        /// Nullable, so handlers that match on a characteristic must handle a missing one.
        /// </summary>
        public IGattCharacteristic? Characteristic { get; }

        /// <summary>
        /// The new value of the characteristic.
        /// </summary>
        public byte[]? NewValue { get; }
    }
}
