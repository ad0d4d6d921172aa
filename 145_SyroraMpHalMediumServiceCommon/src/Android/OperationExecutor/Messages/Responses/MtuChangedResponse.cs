using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Reports the MTU value delivered for a connection, together with the GATT status of that
    /// operation.
    /// </summary>
    public class MtuChangedResponse : BluetoothConnectionResponse
    {
        public MtuChangedResponse(int mtu, IGattConnection gattConnection, BluetoothGattStatus gattStatus) : base(gattConnection, gattStatus)
        {
            Mtu = mtu;
        }

        public int Mtu { get; }
    }
}
