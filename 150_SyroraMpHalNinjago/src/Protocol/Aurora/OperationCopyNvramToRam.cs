namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System.Globalization;

    /// <summary>
    ///     Copy NVRAM to RAM HI operation class
    /// </summary>
    public class OperationCopyNvramToRam : OperationAurora
    {
        /// <summary>
        ///     Gets or sets the file index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 1;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize => 2;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public override string Name { get; set; } = "Copy NVRAM to RAM";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCopyNvramToRam"/> class.
        /// </summary>
        public OperationCopyNvramToRam() : base(OperationCodeAurora.CopyNvramToRam)
        {
        }

        /// <summary>
        ///     AppendPayload to the message
        /// </summary>
        /// <param name="payload">The function payload</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The index is sent as 2 bytes, which matches ContributeWriteSize = 2. Values above
            // 0xFFFF do not fit this field.
            payload.AddUInt16(this.Index);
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
        /// <param name="statusCode">The operation result value.</param>
        /// <returns>Status result. Success indicates status == OK_STATUS</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!result.Success)
            {
                // The cast only picks the message text; the status byte itself is already stored
                // in result unchanged.
                switch ((OperationStatus)result.OperationStatusCode)
                {
                    case OperationStatus.CrcError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} has CRC error", result.OperationStatusCode, this.Index);
                        break;

                    case OperationStatus.FileNotExist:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", result.OperationStatusCode, this.Index);
                        break;

                    // The DMA-related messages do not include the file index, unlike the CRC and
                    // not-found messages.
                    case OperationStatus.UnknownSpecialMode:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unknown DMA special mode", result.OperationStatusCode);
                        break;

                    case OperationStatus.HardwareError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: DMA Hardware error", result.OperationStatusCode);
                        break;

                    case OperationStatus.GZipError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: DMA GZIP error", result.OperationStatusCode);
                        break;

                    case OperationStatus.VoltageError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", result.OperationStatusCode);
                        break;

                    default:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status", result.OperationStatusCode);
                        break;
                }

                // Only failures are logged; a successful status returns without any message.
                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
