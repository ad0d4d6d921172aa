/*
 * A UTL operation with a service id and a code. It encodes itself to bytes and decodes a response,
 * and each direction has an overload that also takes a logger and operation name.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

//this namespace resembles the Metax specification
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IUtlOperation : IOperation
    {
        int ServiceId { get; }
        int Code { get; }

        byte[] Encode();
        byte[] Encode(ILogger logger, string operationName);
        void Decode(byte[] response);
        void Decode(byte[] response, ILogger logger, string operationName);
    }
}
