/*
 * A BLE firmware read operation that exposes its data buffer and requested read length.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    internal interface IOperationBleFirmwareRead : IOperationBle, IPayloadOperation
    {
        ByteBuffer Data { get; }
        int ReadLength { get; }
    }
}
