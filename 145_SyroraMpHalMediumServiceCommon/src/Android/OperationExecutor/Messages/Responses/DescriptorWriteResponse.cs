/*
 * Reports the completion of a descriptor write on a connection, with the GATT status and the
 * descriptor if known, which may be null.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class DescriptorWriteResponse : BluetoothConnectionResponse
    {
        public DescriptorWriteResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus, IBluetoothGattDescriptor? descriptor)
            : base(gattConnection, gattStatus)
        {
            Descriptor = descriptor;
        }

        public IBluetoothGattDescriptor? Descriptor { get; set; }
    }
}
