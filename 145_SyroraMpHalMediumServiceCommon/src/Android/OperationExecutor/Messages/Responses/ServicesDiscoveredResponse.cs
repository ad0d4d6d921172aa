using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    /// <summary>
    /// Reports that service discovery finished on a connection; the outcome is given only by the
    /// GATT status.
    /// </summary>
    public class ServicesDiscoveredResponse : BluetoothConnectionResponse
    {
        public ServicesDiscoveredResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus) : base(gattConnection, gattStatus)
        {
        }
    }
}
