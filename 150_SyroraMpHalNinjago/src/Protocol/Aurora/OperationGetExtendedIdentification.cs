namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Class for the Get Extended Identification Operation
    /// </summary>
    public class OperationGetExtendedIdentification : OperationAurora
    {
        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => this.Length + 1;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 1;

        /// <summary>
        /// Data returned from the target is the result of the operation
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Length of UID data in bytes to return from the target
        /// </summary>

        public byte Length { get; set; } = 4;

        /// <summary>
        /// Get the uid from the target in plain text
        /// </summary>
        public uint EsPlatformTargetUid { get; private set; }

        /// <summary>
        /// Gets or sets operation name
        /// </summary>
        public override string Name { get; set; } = "Get Extended Identification";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationGetExtendedIdentification" /> class.
        /// </summary>
        public OperationGetExtendedIdentification()
            : base(OperationCodeAurora.GetExtendedIdentification)
        {
        }

        /// <summary>
        /// Appends the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The requested UID length is the only request byte, which matches ContributeWriteSize
            // = 1.
            payload.AddByte(this.Length);
        }

        /// <summary>
        /// Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // The first 4 bytes are read as a uint when Length covers them. The position is then
            // restored so Data rereads the same bytes, and exactly Length bytes are consumed.
            var start = payload.Position;
            if (this.Length >= 4)
            {
                this.EsPlatformTargetUid = payload.GetUInt32();
                payload.Position = start;
            }

            this.Data = payload.GetBytes(this.Length);
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
