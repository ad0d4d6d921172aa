/*
 * A BLE firmware read variant that exposes only its data buffer, with no read length.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    internal interface IOperationBleFirmwareReadUtl : IOperationBle, IPayloadOperation
    {
        ByteBuffer Data { get; }
    }
}
