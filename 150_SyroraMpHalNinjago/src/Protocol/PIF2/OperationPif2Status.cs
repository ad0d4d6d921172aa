namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Pif2 Status operation.
    /// </summary>
    public class OperationPif2Status : OperationPif2
    {
        public OperationPif2Status()
          : base(Pif2MessageType.Status)
        {
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public Pif2StatusRead Status { get; private set; }

        /// <summary>
        /// Gets the read size.
        /// </summary>
        public override int ContributeReadSize => 1;

        /// <inheritdoc cref="IOperationPif2.ExtractPayload"/>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Rewinds to the start because the CRC check has already moved the buffer position.
            payload.Position = 0;
            // Masks off the top bit 0x80 before converting, so the StickyError value can never be
            // produced here.
            Status = Pif2StatusReadConverter.FromInt(payload.GetByte() & 127);
        }
    }
}
