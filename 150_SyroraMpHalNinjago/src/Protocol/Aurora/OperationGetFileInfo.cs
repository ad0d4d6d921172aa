namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System.Globalization;

    /// <summary>
    /// Class for the Get File Info Operation
    /// </summary>
    public class OperationGetFileInfo : OperationAurora
    {
        /// <summary>
        /// Gets or sets the file index.
        /// </summary>
        /// <value>The file index.</value>
        public int FileIndex { get; set; }

        /// <summary>
        /// Next File Start Address
        /// </summary>

        public int StartAddress { get; private set; }

        /// <summary>
        /// FileSize
        /// </summary>

        public int Size { get; private set; }

        /// <summary>
        /// FileType
        /// </summary>
        public int FileType { get; private set; }

        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 7;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 2;

        /// <inheritdoc />
        public override string Name { get; set; } = "Get File Info";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationGetFileInfo"/> class.
        /// </summary>
        public OperationGetFileInfo() : base(OperationCodeAurora.GetFileInfo)
        {
        }

        /// <summary>
        ///     Appends the payload to the write request payload of the message.
        /// </summary>
        /// <param name="payload">The payload of the message to append the operation to.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            payload.AddUInt16(this.FileIndex);
        }

        /// <summary>
        ///     Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Field order in the reply is type (1 byte), size (2 bytes), start address (3 bytes):
            // 6 bytes plus the status byte gives ContributeReadSize = 7.
            this.FileType = payload.GetByte();
            this.Size = payload.GetUInt16();

            // The 24-bit start address always fits in an int, so the cast cannot overflow.
            this.StartAddress = (int)payload.GetUInt24();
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
                switch ((OperationStatus)result.OperationStatusCode)
                {
                    case OperationStatus.CrcError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} has CRC error", result.OperationStatusCode, this.FileIndex);
                        break;

                    case OperationStatus.FileNotExist:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", result.OperationStatusCode, this.FileIndex);
                        break;

                    default:
                        // Unlike the file-specific messages, the fallback reports the operation
                        // code instead of the file index.
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status, Operation {1}", result.OperationStatusCode, this.OperationCode);
                        break;
                }

                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
