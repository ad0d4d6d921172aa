namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System.Globalization;

    /// <summary>
    /// The NVram RAW write no erase operation
    /// </summary>
    public class OperationNvRamRawWriteNoErase : OperationAurora
    {
        /// <summary>
        /// Gets the name of the operation
        /// </summary>
        public override string Name => "Raw NVRAM Write No Erase";

        /// <summary>
        /// Gets the contribute read size
        /// </summary>
        public override int ContributeReadSize => 1;

        /// <summary>
        /// Gets the contribute write size
        /// </summary>
        public override int ContributeWriteSize => 5 + this.Data.Length;

        /// <summary>
        /// Gets or sets the Offset
        /// </summary>
        public int Offset { get; internal set; }

        /// <summary>
        /// Gets or sets the data to write
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationNvRamRawWriteNoErase"/> class.
        /// </summary>
        public OperationNvRamRawWriteNoErase()
            : base(OperationCodeAurora.RawNvramWriteNoErase)
        {
        }

        /// <summary>
        /// Append Payload
        /// </summary>
        /// <param name="payload">The payload</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            payload.AddUInt24(this.Offset);
            // The length field is 2 bytes wide, so a single write is limited to 0xFFFF bytes of
            // data.
            payload.AddUInt16(this.Data.Length);
            payload.AddBytes(this.Data);
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Checks the operation status.
        /// </summary>
        /// <param name="statusCode">The operation result value.</param>
        /// <returns>Status result. Success indicates status == OK_STATUS</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);

            // Success is decided by comparing statusCode directly here, and no failure is logged,
            // unlike the other operations.
            if (statusCode == 0)
            {
                // OK
            }
            else if (statusCode == 0x03)
            {
                result.Message = "More operations than supported where concatenated.";
            }
            else
            {
                result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status", result.OperationStatusCode);
            }

            return result;
        }
    }// eo OperationNvRamRawWriteNoErase
}
