/*
 * A PIF2 payload operation that carries its message type, settable alignment, address increment
 * and data width, read and write overheads, and a result.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    public interface IOperationPif2 : IPayloadOperation
    {
        Pif2MessageType MessageType { get; }
        byte TransferAlignment { get; set; }
        int AddressIncrement { get; set; }
        byte DataWidth { get; set; }
        int ProtocolOverheadRead { get; }
        int ProtocolOverheadWrite { get; }
        ExecutionResult Result { get; set; }
    }
}
