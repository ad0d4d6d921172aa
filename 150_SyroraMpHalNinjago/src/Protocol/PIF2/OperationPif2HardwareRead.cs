/*
 * Declares the PIF2 hardware-read operation; its constructor always throws NotSupportedException,
 * so no instance exists.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    using System;

    public class OperationPif2HardwareRead : OperationPif2
    {
        public OperationPif2HardwareRead()
            : base(Pif2MessageType.HardwareRead)
        {
            throw new NotSupportedException("Hardware interface not supported");
        }
    }
}
