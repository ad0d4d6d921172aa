namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System.Globalization;

    /// <summary>
    /// Class for the Read NVRam File HI Operation
    /// </summary>
    public class OperationReadNvramFile : OperationAurora
    {
        /// <summary>
        ///     Gets and Sets the Nvram File Index
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        ///  Gets and Seets the Nvram Offset
        /// </summary>
        public int Offset { get; internal set; }

        /// <summary>
        ///  Gets and Sets the Nvram Length
        /// </summary>
        public int Length { get; internal set; }

        /// <summary>
        ///  Gets the Data read from a nvram file
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 1 + this.Length;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 6;

        /// <summary>
        ///     Gets or Sets the name of the Operation
        /// </summary>
        public override string Name { get; set; } = "Read NVRAM File";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationReadNvramFile"/> class.
        /// </summary>
        public OperationReadNvramFile() : base(OperationCodeAurora.ReadNvramFile)
        {
        }

        /// <summary>
        /// Appends Payload to the Write Request
        /// </summary>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The three 2-byte fields make the 6 bytes given by ContributeWriteSize; offsets and
            // lengths above 0xFFFF do not fit.
            payload.AddUInt16(this.Index);
            payload.AddUInt16(this.Offset);
            payload.AddUInt16(this.Length);
        }

        /// <summary>
        /// Extract Payload to the Read Reponse
        /// </summary>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Exactly Length bytes are taken, which matches ContributeReadSize = 1 + Length.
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

        /// <summary>
        /// Checks the operation status.
        /// </summary>
        /// <param name="statusCode">The operation result value.</param>
        /// <returns>Status result. Success indicates status == OK_STATUS</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!result.Success)
            {
                switch ((OperationStatus)result.OperationStatusCode)
                {
                    case OperationStatus.EndOfFile:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} reached EOF", result.OperationStatusCode, this.Index);
                        break;

                    case OperationStatus.CrcError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} has CRC error", result.OperationStatusCode, this.Index);
                        break;

                    case OperationStatus.FileNotExist:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", result.OperationStatusCode, this.Index);
                        break;

                    // The out-of-bounds message repeats the requested length, index and offset so
                    // the rejected range can be read from the log.
                    case OperationStatus.OutOfBounds:
                        result.Message = string.Format(
                            CultureInfo.InvariantCulture,
                            "Error {0}: Tried to read {1} bytes from File index {2} starting at offset {3}",
                            result.OperationStatusCode,
                            this.Length,
                            this.Index,
                            this.Offset);
                        break;

                    case OperationStatus.VoltageError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", result.OperationStatusCode);
                        break;

                    default:
                        result.Message = "Unexpected status";
                        break;
                }

                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
