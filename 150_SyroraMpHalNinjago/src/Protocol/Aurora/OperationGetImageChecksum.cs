namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Class for the Get Image Checksum Operation
    /// </summary>
    public class OperationGetImageChecksum : OperationAurora
    {
        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 5;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 4;

        /// <summary>
        /// Gets or sets the ImageSize.
        /// </summary>
        /// <value>The image size.</value>
        public uint ImageSize { get; set; }

        /// <summary>
        ///  Gets Checksum
        /// </summary>

        public uint Checksum { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public override string Name { get; set; } = "Get Image Checksum";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationGetImageChecksum"/> class.
        /// </summary>
        public OperationGetImageChecksum() : base(OperationCodeAurora.ImageChecksum)
        {
        }

        /// <summary>
        /// Appends the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The image length is sent as 4 bytes, which matches ContributeWriteSize = 4.
            payload.AddUInt32(this.ImageSize); // image length
        }

        /// <summary>
        /// Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // A 4-byte checksum plus the status byte gives ContributeReadSize = 5.
            this.Checksum = payload.GetUInt32(); // Checksum of image data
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
