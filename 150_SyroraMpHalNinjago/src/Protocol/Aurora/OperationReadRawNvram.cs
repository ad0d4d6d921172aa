using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Aurora operation containing parameters to read (dump) a block of raw NVRAM
    /// </summary>
    public class OperationReadRawNvram : OperationAurora
    {
        /// <summary>
        /// Physical offset
        /// </summary>
        /// <value>The offset.</value>
        public int Address { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public int Length { get; set; }

        /// <summary>
        /// Gets data read from operation response.
        /// </summary>
        /// <value>Copy of read data.</value>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the send/receive size on the HI layer.
        /// </summary>
        /// <value>The size of the contribute read.</value>
        public override int ContributeReadSize => 1 + Length;
        /// <summary>
        /// Gets the contribute write size.
        /// </summary>
        /// <value>The size of the contribute write.</value>
        public override int ContributeWriteSize => 5;

        /// <summary>
        /// Gets or sets the name of the operation.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get; set; } = "Read Raw NVRAM";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationReadRawNvram" /> class.
        /// </summary>
        public OperationReadRawNvram() : base(OperationCodeAurora.RawNvramRead) { }

        /// <summary>
        /// Appends packet payload to be streamed over HI layer.
        /// </summary>
        /// <param name="payload">Destination memory.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // Address goes out as 24 bits and Length as 16, five bytes in all as
            // ContributeWriteSize states; larger values do not fit these fields.
            payload.AddUInt24(Address);
            payload.AddUInt16(Length);
        }

        /// <summary>
        /// Extracts result payload returned from HI layer.
        /// </summary>
        /// <param name="payload">Response payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Reads exactly Length bytes, the count ContributeReadSize reserves after the status
            // byte.
            Data = payload.GetBytes(Length);
        }

        /// <summary>
        /// Checks status code returned by a given operation.
        /// </summary>
        /// <param name="statusCode">Status code to check.</param>
        /// <returns>Execution result.</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);

            if (result.Success)
            {
                return result;
            }

            switch ((OperationStatus) result.OperationStatusCode)
            {
                // Unlike the file read, a voltage error here gets only a message and no battery
                // ErrorId.
                case OperationStatus.VoltageError:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", result.OperationStatusCode);
                    break;

                default:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status", result.OperationStatusCode);
                    break;
            }

            if (Logger != null)
            {
                Logger.Error(result.Message);
            }

            return result;
        }

        /// <summary>
        /// Accepts the given visitor.
        /// </summary>
        /// <param name="visitor">Visitor.</param>
        public override void Accept(IOperationVisitor visitor) => visitor.Visit(this);
    }
}
