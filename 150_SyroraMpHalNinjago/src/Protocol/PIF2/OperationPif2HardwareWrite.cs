/*
 * Declares the PIF2 hardware-write operation; its constructor always throws NotSupportedException,
 * so no instance exists.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    using System;

    public class OperationPif2HardwareWrite : OperationPif2
    {
        public OperationPif2HardwareWrite()
            : base(Pif2MessageType.HardwareWrite)
        {
            throw new NotSupportedException("Hardware interface not supported");
        }
    }
}
