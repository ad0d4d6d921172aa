using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class CharacteristicReadResponse : BluetoothConnectionResponse
    {
        /// <summary>
        /// Result of a read request; the read data is null when nothing was returned.
        /// </summary>
        public CharacteristicReadResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus, IGattCharacteristic? characteristic, byte[]? readData)
            : base(gattConnection, gattStatus)
        {
            Characteristic = characteristic;
            ReadData = readData;
        }

        /// <summary>
        /// The characteristic that has been read
        /// </summary>
        public IGattCharacteristic? Characteristic { get; }

        /// <summary>
        /// The data that has been read
        /// </summary>
        public byte[]? ReadData { get; }
    }
}
