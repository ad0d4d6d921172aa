using System;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Reads a NVRAM file and performs a CRC check
    /// </summary>
    public class OperationReadNvramFileAndCheckCrc : OperationAurora
    {
        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; internal set; }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public int Offset { get; internal set; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length { get; internal set; }

        /// <summary>
        /// Gets the data read from operation response.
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
        public override int ContributeWriteSize => 6;

        /// <summary>
        /// Gets or sets the name of the operation.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get; set; } = "Read NVRAM File and check CRC";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationReadNvramFileAndCheckCrc" /> class.
        /// </summary>
        public OperationReadNvramFileAndCheckCrc() : base(OperationCodeAurora.ReadNvramFileAndCheckCrc) { }

        /// <summary>
        /// Appends packet payload to be streamed over HI layer.
        /// </summary>
        /// <param name="payload">Destination memory.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The request is six bytes, index, offset and length as 16-bit values, matching
            // ContributeWriteSize; values above 0xFFFF cannot be carried in these fields.
            payload.AddUInt16(Index);
            payload.AddUInt16(Offset);
            payload.AddUInt16(Length);
        }

        /// <summary>
        /// Extracts result payload returned from HI layer.
        /// </summary>
        /// <param name="payload">Response payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Reads exactly Length bytes, the same count reserved in ContributeReadSize, which
            // adds one byte for the status.
            Data = payload.GetBytes(Length);
        }

        /// <summary>
        /// Accepts the given visitor.
        /// </summary>
        /// <param name="visitor">Visitor.</param>
        public override void Accept(IOperationVisitor visitor) => visitor.Visit(this);

        /// <summary>
        /// Checks status code returned by a given operation.
        /// </summary>
        /// <param name="statusCode">Status code to check.</param>
        /// <returns>Execution result.</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            // The layer stays Undefined unless a case below marks the failure as an
            // operation-layer error with a specific ErrorId.
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);

            if (result.Success)
            {
                return result;
            }

            // Only CRC and voltage failures get an ErrorId; the other cases set a message and keep
            // the generic status.
            switch ((OperationStatus) result.OperationStatusCode)
            {
                case OperationStatus.EndOfFile:
                    result.Message = string.Format(CultureInfo.InvariantCulture,"Error {0}: File with index {1} reached EOF", result.OperationStatusCode, Index);
                    break;

                case OperationStatus.CrcError:
                    result.Message = string.Format(CultureInfo.InvariantCulture,"Error {0}: File with index {1} has CRC error", result.OperationStatusCode, Index);
                    result.SetStatus(result.OperationStatusCode, LayerCode.Operation, ErrorId.InstrumentCrcError);
                    break;

                case OperationStatus.FileNotExist:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", result.OperationStatusCode, Index);
                    break;

                case OperationStatus.OutOfBounds:
                    // The message repeats the requested range so the failing index, offset and
                    // length can be compared with the file size.
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Tried to read {1} bytes from File index {2} starting at offset {3}",
                        result.OperationStatusCode, Length, Index, Offset);
                    break;

                case OperationStatus.UnsupportedFileType:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unsupported file type", result.OperationStatusCode);
                    break;

                case OperationStatus.FileOffsetError:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Operation {1}, File index {2}, Offset {3}",
                            result.OperationStatusCode, OperationCode, Index, Offset);
                    break;

                case OperationStatus.VoltageError:
                    result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", result.OperationStatusCode);
                    result.SetStatus(result.OperationStatusCode, LayerCode.Operation, ErrorId.InstrumentBatteryLow);
                    break;

                default:
                    result.Message = string.Format(CultureInfo.InvariantCulture,
                            "Error {0}: Unexpected status, Operation {1}, File index: {2}, Offset: {3}",
                            result.OperationStatusCode, OperationCode, Index, Offset);
                    break;
            }

            // Logging is optional; the message is set on the result whether or not a logger
            // exists.
            if (Logger != null)
            {
                Logger.Error(result.Message);
            }

            return result;
        }
    }
}
