using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Reports an RSSI reading for a connection, together with the GATT status of that read.
    /// </summary>
    public class ReadRssiResponse : BluetoothConnectionResponse
    {
        public ReadRssiResponse(int rssi, IGattConnection gattConnection, BluetoothGattStatus gattStatus) : base(gattConnection, gattStatus)
        {
            Rssi = rssi;
        }

        public int Rssi { get; }
    }
}
