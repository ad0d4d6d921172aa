/*
 * Builds the request that writes bytes into an NVRAM file together with a write mode, an offset
 * and a length, and interprets the status byte the target returns. Unlike the plain NVRAM file
 * write, two failure statuses also map to specific error IDs. This lets callers tell a CRC fault
 * or low voltage apart from other failures.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationWriteNvramFileAndUpdateCrc : OperationAurora
    {
        public int Index { get; internal set; }

        public WriteFileMode Mode { get; internal set; }

        /// <summary>
        /// Sent in the length field exactly as set; it is not derived from Data.
        /// </summary>
        public int Length { get; internal set; }

        public int Offset { get; internal set; }

        public byte[] Data { get; internal set; }

        public override int ContributeReadSize => 1;

        /// <summary>
        /// Index 2 + mode 1 + offset 2 + length 2 + data; e.g. 20 data bytes give 27. Data must not
        /// be null here or in AppendPayload.
        /// </summary>
        public override int ContributeWriteSize => 7 + Data.Length;

        public override string Name { get; set; } = "Write File to NVRAM and update CRC";

        public OperationWriteNvramFileAndUpdateCrc() : base(OperationCodeAurora.WriteNvramFileAndUpdateCrc)
        {
        }

        public override void AppendPayload(ByteBuffer payload)
        {
            // Field order is index, mode, offset, length, data, the same fields
            // ContributeWriteSize counts.
            payload.AddUInt16<int>(Index);
            payload.AddByte<WriteFileMode>(Mode);
            payload.AddUInt16<int>(Offset);
            payload.AddUInt16<int>(Length);
            payload.AddBytes(Data);
        }

        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// On failure the message is chosen by status and logged. CrcError and VoltageError also
        /// reset the status to the Operation layer, with InstrumentCrcError or
        /// InstrumentBatteryLow. Every other case keeps LayerCode.Undefined.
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
                    case OperationStatus.CrcError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} has CRC error", executionResult.OperationStatusCode, Index);
                        executionResult.SetStatus(executionResult.OperationStatusCode, LayerCode.Operation, ErrorId.InstrumentCrcError);
                        break;
                    case OperationStatus.FileNotExist:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} does not exist", executionResult.OperationStatusCode, Index);
                        break;
                    case OperationStatus.OutOfBounds:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Tried to read {1} bytes from File index {2} starting at offset {3}", executionResult.OperationStatusCode, Length, Index, Offset);
                        break;
                    case OperationStatus.WriteProtectedFile:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: File with index {1} is write protected", executionResult.OperationStatusCode, Index);
                        break;
                    case OperationStatus.UnsupportedFileType:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unsupported file type", executionResult.OperationStatusCode);
                        break;
                    case OperationStatus.FileOffsetError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Operation {1}, File index {2}, Offset {3}", executionResult.OperationStatusCode, OperationCode, Index, Offset);
                        break;
                    case OperationStatus.IllegalMode:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Illegal mode", executionResult.OperationStatusCode);
                        break;
                    case OperationStatus.VoltageError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Voltage Error", executionResult.OperationStatusCode);
                        executionResult.SetStatus(executionResult.OperationStatusCode, LayerCode.Operation, ErrorId.InstrumentBatteryLow);
                        break;
                    default:
                        // Unknown statuses include the opcode, index and offset, to trace which
                        // write failed.
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status, Operation {1}, File index: {2}, Offset: {3}", executionResult.OperationStatusCode, OperationCode, Index, Offset);
                        break;
                }
                Logger?.Error(executionResult.Message, nameof(CheckOperationStatus));
            }
            return executionResult;
        }
    }
}
