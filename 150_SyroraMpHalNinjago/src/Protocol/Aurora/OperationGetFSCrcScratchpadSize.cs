namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System.Globalization;

    /// <summary>
    /// Class for the Get FS CRC Scratchpad Size Operation
    /// </summary>
    public class OperationGetFSCrcScratchpadSize : OperationAurora
    {
        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 5;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 0;

        /// <summary>
        /// Gets Scratchpad Size
        /// </summary>

        public int ScratchpadSize { get; private set; }

        /// <summary>
        /// Gets the Block Index Size.
        /// </summary>
        /// <value>Block Index Size</value>
        public int BlockIndexSize { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public override string Name { get; set; } = "Get FS CRC Scratchpad Size";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationGetFSCrcScratchpadSize"/> class.
        /// </summary>
        public OperationGetFSCrcScratchpadSize() : base(OperationCodeAurora.GetFSCrcScratchpadSize)
        {
        }

        /// <summary>
        ///     Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // The two 2-byte fields total 4 bytes; with the status byte this makes
            // ContributeReadSize = 5.
            this.ScratchpadSize = payload.GetUInt16();
            this.BlockIndexSize = payload.GetUInt16();
        }

        /// <summary>
        ///     Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Checks the operation status.
        /// </summary>
        /// <param name="statusCode">Status Code value</param>
        /// <returns>Status result. Success indicates status == OK_STATUS</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!result.Success)
            {
                // There are no specific cases here; every failure reports the raw status and the
                // operation code.
                result.Message = string.Format(CultureInfo.InvariantCulture, "Error: Unexpected Status {0}, Aurora Operation {1}", result.OperationStatusCode, this.OperationCode);
                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
