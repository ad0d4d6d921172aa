/*
 * Builds the request that writes a block of bytes into an NVRAM file, identified by an index, at a
 * given offset. It also turns the one-byte status the target returns into an ExecutionResult with
 * a readable message. AppendPayload's layout and ContributeWriteSize must agree, because the
 * enclosing sequence uses the size for its length field.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationWriteNvramFile : OperationAurora
    {
        public int Index { get; internal set; }

        public int Offset { get; internal set; }

        public byte[] Data { get; internal set; }

        /// <summary>
        /// Only a status byte comes back for this operation.
        /// </summary>
        public override int ContributeReadSize => 1;

        /// <summary>
        /// Index, offset and length fields of two bytes each, plus the data; e.g. 10 data bytes
        /// give 16. Data must be set first, since a null array throws here and in AppendPayload.
        /// </summary>
        public override int ContributeWriteSize => 6 + Data.Length;

        public override string Name { get; set; } = "Write File to NVRAM";

        public OperationWriteNvramFile() : base(OperationCodeAurora.WriteNvramFile)
        {
        }

        public override void AppendPayload(ByteBuffer payload)
        {
            // The length field is taken from Data.Length, so it always matches the bytes that
            // follow.
            payload.AddUInt16<int>(Index);
            payload.AddUInt16<int>(Offset);
            payload.AddUInt16<int>(Data.Length);
            payload.AddBytes(Data);
        }

        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// A success status returns the result as is. On failure, the status picks a message naming
        /// the file index (and, for OutOfBounds, the offset). The message is logged when a logger
        /// exists, and the layer stays Undefined.
        /// </summary>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            ExecutionResult executionResult = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!executionResult.Success)
            {
                switch ((OperationStatus)executionResult.OperationStatusCode)
                {
                    case OperationStatus.EndOfFile:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} reached EOF", executionResult.OperationStatusCode, Index);
                        break;
                    case OperationStatus.FileNotExist:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", executionResult.OperationStatusCode, Index);
                        break;
                    case OperationStatus.OutOfBounds:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Tried to write to File index {1} starting at offset {2}", executionResult.OperationStatusCode, Index, Offset);
                        break;
                    case OperationStatus.WriteProtectedFile:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} is write protected", executionResult.OperationStatusCode, Index);
                        break;
                    case OperationStatus.VoltageError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", executionResult.OperationStatusCode);
                        break;
                    default:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status", executionResult.OperationStatusCode);
                        break;
                }
                Logger?.Error(executionResult.Message, nameof(CheckOperationStatus));
            }
            return executionResult;
        }
    }
}
