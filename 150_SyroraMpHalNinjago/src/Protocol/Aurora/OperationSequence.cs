/*
 * Builds one Aurora operation sequence from operations that share a single opcode. It tracks how
 * many bytes the sequence adds to the outgoing request and to the incoming response, writes its
 * header and operation payloads into a request buffer, and reads its status and data back from a
 * response. Add and Remove keep the running read and write sizes in step with the operation list.
 * Those sizes feed both the length field written by AppendPayload and the byte count
 * ExtractPayload reads. A sequence is a Get, Post or ClearOperationQueue: a Get sends only a
 * header and gets data back, while a Post sends the operations' payloads. The static Create
 * methods set the type and Id before any operation is added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationSequence : IOperationSequence, IPayloadOperation
    {
        /// <summary>
        /// One opcode byte is written once per Post sequence, ahead of all operation payloads, not
        /// once per operation.
        /// </summary>
        private const int OpCodeSize = 1;
        public const int SequenceStatusSize = 1;
        /// <summary>
        /// Three header bytes, matching what AppendPayload writes first: the type/Id byte and two
        /// length bytes.
        /// </summary>
        public const int SequenceHeaderSize = 3;

        /// <summary>
        /// Header (3) plus the opcode byte (1); a Get sequence writes no opcode, so its write size
        /// below is this minus one.
        /// </summary>
        public const int SequenceOverhead = 4;

        /// <summary>
        /// Operations in the order they were added; AppendPost writes their payloads in this order.
        /// </summary>
        private readonly IList<IOperationAurora> operationList = new List<IOperationAurora>();
        /// <summary>
        /// Running sums kept by Add and Remove; the read sum is lowered by one for each
        /// combined-status operation after the first.
        /// </summary>
        private int contributeReadSize = 0;
        private int contributeWriteSize = 0;
        /// <summary>
        /// Opcode shared by all operations; null until the first Add, and null again once Remove
        /// empties the list.
        /// </summary>
        private byte? currentOperationCode;

        public int Id
        { get; set; }

        public virtual OperationSequenceType SequenceType { get; set; }

        /// <summary>
        /// Bytes this sequence adds to the request. A Get adds 3 (header only); every other type
        /// adds header, opcode and operation payloads, e.g. two operations writing 16 bytes each
        /// give 4 + 32 = 36.
        /// </summary>
        public int ContributeWriteSizeIncludingSequenceOverhead
        {
            get
            {
                if (SequenceType == OperationSequenceType.Get)
                {
                    return SequenceOverhead - 1;
                }

                return SequenceOverhead + contributeWriteSize;
            }
        }

        /// <summary>
        /// Bytes this sequence adds to the response: one status byte, plus the operations' read
        /// sizes for a Get only. Post and ClearOperationQueue return just the status byte.
        /// Pif2TransportProtocol sums this over all sequences to size its firmware read.
        /// </summary>
        public int ContributeReadSizeIncludingSequenceOverhead
        {
            get
            {
                if (SequenceType == OperationSequenceType.Get)
                {
                    return SequenceStatusSize + contributeReadSize;
                }

                return SequenceStatusSize;
            }
        }

        public int ContributeReadSize => contributeReadSize;

        /// <summary>
        /// Zero for a Get even when the added operations have write sizes, because a Get writes
        /// only its header.
        /// </summary>
        public int ContributeWriteSize
        {
            get
            {
                if (SequenceType == OperationSequenceType.Get)
                {
                    return 0;
                }

                return contributeWriteSize;
            }
        }

        /// <summary>
        /// Counts the opcode, writes and reads regardless of sequence type, unlike the properties
        /// above.
        /// </summary>
        public int TotalContributeSize => OpCodeSize + contributeWriteSize + contributeReadSize;

        public SequenceStatus Status { get; private set; }

        public ByteBuffer? Data { get; private set; }

        public ExecutionResult Result { get; set; }

        /// <summary>
        /// The first Add fixes the opcode; a later operation with a different opcode throws
        /// InvalidOperationException before anything is added.
        /// </summary>
        public void Add(IOperationAurora operation)
        {
            if (currentOperationCode != operation.OperationCode)
            {
                if (currentOperationCode.HasValue)
                {
                    throw new InvalidOperationException("Operations must be of the same type: " + operation.OperationCode);
                }
                currentOperationCode = operation.OperationCode;
            }
            operationList.Add(operation);
            contributeReadSize += operation.ContributeReadSize;
            contributeWriteSize += operation.ContributeWriteSize;

            // Reduce the contributeReadSize by one if the operation only has one status for the entire sequence
            // and is not the first in the sequence. The sequence length is calculated from the sum of the operations 
            // in the sequence. The sequence length is calculated automatically when appending the payload.
            if (operationList.Count > 1 && operation.CombinedStatus)
            {
                // Example: for three combined-status operations that each read one status byte,
                // the read size goes 1, 1, 1 rather than 1, 2, 3.
                contributeReadSize--;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException, with no size change, if the operation is not in the
        /// list; removing the last operation frees the opcode so that a different one may be added.
        /// </summary>
        public void Remove(IOperationAurora operation)
        {
            if (!operationList.Remove(operation))
            {
                throw new ArgumentOutOfRangeException(nameof(operation));
            }
            if (operationList.Count == 0)
            {
                currentOperationCode = null;
            }
            contributeReadSize -= operation.ContributeReadSize;
            contributeWriteSize -= operation.ContributeWriteSize;

            // Increase the contributeReadSize by one if the operation only has one status for the entire sequence.
            if (operationList.Count >= 1 && operation.CombinedStatus)
            {
                // Restores the shared status byte that Add removed, as long as other operations
                // remain.
                contributeReadSize++;
            }
        }

        public bool IsRead()
        {
            return SequenceType == OperationSequenceType.Get;
        }

        /// <summary>
        /// Writes the type byte with Id in its low bits, then the body for the type. For example, a
        /// Get with Id 3 gives 0x40 | 3 = 0x43.
        /// </summary>
        public void AppendPayload(ByteBuffer payload)
        {
            byte sequenceType;

            switch (SequenceType)
            {
                case OperationSequenceType.Get:
                    sequenceType = 0x40;
                    break;
                case OperationSequenceType.Post:
                    sequenceType = 0x80;
                    break;
                case OperationSequenceType.ClearOperationQueue:
                    sequenceType = 0x20;
                    break;
                default:
                    // Any other SequenceType value fails here, before anything is written to the
                    // payload.
                    throw new InvalidOperationException("Undefined operation sequence type.");
            }

            sequenceType |= (byte)Id;

            payload.AddByte(sequenceType);
            switch (SequenceType)
            {
                case OperationSequenceType.Get:
                    AppendGet(payload);
                    break;
                case OperationSequenceType.Post:
                    AppendPost(payload);
                    break;
                default:
                    // ClearOperationQueue sends only its header, with a zero length field.
                    payload.AddByte<int>(0);
                    payload.AddByte<int>(0);
                    break;
            }
        }

        public IEnumerable<IOperationAurora> Operations => operationList;

        /// <summary>
        /// A Get sends no operation payloads, so its length field is zero however many operations
        /// were added; the operations only shape the expected response size.
        /// </summary>
        private static void AppendGet(ByteBuffer payload)
        {
            payload.AddByte<int>(0);
            payload.AddByte<int>(0);
        }

        /// <summary>
        /// The length counts the opcode plus all operation payloads and is written high byte first;
        /// e.g. 299 bytes become 0x01, 0x2B.
        /// </summary>
        private void AppendPost(ByteBuffer payload)
        {
            int sequenceLength = ContributeWriteSize;

            // Add one if not log only operation
            if (operationList.Count > 0)
            {
                sequenceLength += OpCodeSize;
            }

            byte sequenceLengthMsb = (byte)(sequenceLength >> 8);
            byte sequenceLengthlsb = (byte)(sequenceLength & 255);

            payload.AddByte(sequenceLengthMsb);
            payload.AddByte(sequenceLengthlsb);
            if (operationList.Count > 0)
            {
                // The shared opcode is taken from the first operation, since Add ensures they all
                // match.
                payload.AddByte(operationList.First().OperationCode);
            }

            foreach (IOperationAurora op in operationList)
            {
                op.AppendPayload(payload);
            }
        }

        /// <summary>
        /// Reads one status byte and, only for an acknowledged Get, exactly ContributeReadSize more
        /// bytes into Data; on any other status Data keeps its earlier value. Pif2TransportProtocol
        /// hands each sequence the same response buffer in turn, so each must consume exactly its
        /// own share.
        /// </summary>
        public void ExtractPayload(ByteBuffer payload)
        {
            Status = new SequenceStatus(payload.GetByte());
            if (Status.SequenceType == OperationSequenceType.Get && Status.Response == SequenceResponse.Ack)
            {
                byte[] b = payload.GetBytes(ContributeReadSize);
                Data = new ByteBuffer(b);
            }
        }

        public static OperationSequence CreatePost(int sequenceId)
        {
            OperationSequence opSeq = new OperationSequence
            {
                SequenceType = OperationSequenceType.Post,
                Id = sequenceId
            };
            return opSeq;
        }

        public static OperationSequence CreateGet(int sequenceId)
        {
            OperationSequence opSeq = new OperationSequence
            {
                SequenceType = OperationSequenceType.Get,
                Id = sequenceId
            };
            return opSeq;
        }

        /// <summary>
        /// Operations go through Add, so a mix of opcodes throws partway through the loop; a null
        /// enumerable throws ArgumentNullException.
        /// </summary>
        public static OperationSequence CreateGet(int sequenceId, IEnumerable<IOperationAurora> operations)
        {
            ArgumentNullException.ThrowIfNull(operations);
            OperationSequence opSeq = new OperationSequence
            {
                SequenceType = OperationSequenceType.Get,
                Id = sequenceId
            };

            foreach (IOperationAurora op in operations)
            {
                opSeq.Add(op);
            }

            return opSeq;
        }

        /// <summary>
        /// Always uses Id 0, so its type byte is 0x20.
        /// </summary>
        public static OperationSequence CreateClearOperationQueue()
        {
            OperationSequence opSeq = new OperationSequence
            {
                SequenceType = OperationSequenceType.ClearOperationQueue,
                Id = 0
            };
            return opSeq;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "OperationSequence. Type: {0}", SequenceType);
        }

    }
}
