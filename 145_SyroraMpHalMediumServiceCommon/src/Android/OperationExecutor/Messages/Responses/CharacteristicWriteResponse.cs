/*
 * Reports the completion of a characteristic write on a connection, with the GATT status and, if
 * known, the characteristic written.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class CharacteristicWriteResponse : BluetoothConnectionResponse
    {
        public CharacteristicWriteResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus, IGattCharacteristic? characteristic)
            : base(gattConnection, gattStatus)
        {
            Characteristic = characteristic;
        }

        /// <summary>
        /// Settable after construction, unlike most response properties.
        /// </summary>
        public IGattCharacteristic? Characteristic { get; set; }
    }
}
