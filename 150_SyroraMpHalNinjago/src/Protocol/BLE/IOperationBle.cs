/*
 * A payload operation tagged with its BLE message type and carrying a settable result.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    public interface IOperationBle : IPayloadOperation
    {
        BleMessageType MessageType { get; }
        ExecutionResult Result { get; set; }
    }
}
