/*
 * Defines the BLE operations that BleProtocol batches: a base with no-op payload hooks, and
 * subclasses that report how many bytes they send or expect. Whether an operation counts as the
 * read of a batch depends only on its message type. The fixed-size read takes exactly ReadLength
 * bytes, the unlimited read takes whatever remains, and the write appends its stored bytes. A
 * separate plain holder carries identification fields and a result.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    public class OperationBle : IOperationBle, IPayloadOperation
    {
        public ExecutionResult Result { get; set; } = new ExecutionResult();
        public BleMessageType MessageType { get; set; }

        public OperationBle(BleMessageType messageType)
        {
            this.MessageType = messageType;
        }

        /// <summary>
        /// BleProtocol sends a payload only when ContributeWriteSize is nonzero, and uses
        /// ContributeReadSize as the expected reply length for the read.
        /// </summary>
        public virtual int ContributeReadSize { get; set; }
        public virtual int ContributeWriteSize { get; set; }

        public int TotalContributeSize { get => this.ContributeWriteSize + this.ContributeReadSize; }

        public virtual void AppendPayload(ByteBuffer payload)
        {
        }

        public virtual void ExtractPayload(ByteBuffer payload)
        {
        }

        /// <summary>
        /// Only FirmwareRead and FirmwareWrite are classified; any other type throws, which aborts
        /// a batch in BleProtocol.
        /// </summary>
        public bool IsRead()
        {
            switch (this.MessageType)
            {
                case BleMessageType.FirmwareRead:
                    return true;
                case BleMessageType.FirmwareWrite:
                    return false;
                default:
                    throw new InvalidOperationException("Unknown message type: " + this.MessageType.ToString());
            }
        }
    }

    public class OperationBleFirmwareRead : OperationBle, IOperationBleFirmwareRead
    {
        /// <summary>
        /// Null until ExtractPayload runs, and it only runs after a successful exchange.
        /// </summary>
        public ByteBuffer Data { get; private set; }
        public int ReadLength { get; private set; }

        public override int ContributeReadSize
        {
            get
            {
                return this.ReadLength;
            }
        }

        public OperationBleFirmwareRead() : base(BleMessageType.FirmwareRead)
        {
        }

        public override void ExtractPayload(ByteBuffer payload)
        {
            // Takes exactly ReadLength bytes from the shared buffer, starting at its current
            // position.
            this.Data = new ByteBuffer(payload.GetBytes(this.ReadLength));
        }

        internal static OperationBleFirmwareRead Create(int readSize)
        {
            var operationRead = new OperationBleFirmwareRead()
            {
                ReadLength = readSize
            };

            return operationRead;
        }
    }

    /// <summary>
    /// Reports int.MaxValue as its read size and keeps every remaining reply byte, for replies
    /// whose length is not known in advance.
    /// </summary>
    public class OperationBleFirmwareReadUtl : OperationBle, IOperationBleFirmwareReadUtl
    {
        public ByteBuffer Data { get; private set; }

        public override int ContributeReadSize
        {
            get
            {
                return int.MaxValue;
            }
        }

        public OperationBleFirmwareReadUtl() : base(BleMessageType.FirmwareRead)
        {
        }


        public override void ExtractPayload(ByteBuffer payload)
        {
            this.Data = new ByteBuffer(payload.GetRemainingBytes());
        }

        internal static OperationBleFirmwareReadUtl Create()
        {
            var operation = new OperationBleFirmwareReadUtl();
            return operation;
        }
    }

    public class OperationBleFirmwareWrite : OperationBle
    {
        /// <summary>
        /// Set only through Create. ContributeWriteSize and AppendPayload dereference it, so an
        /// instance made with the bare constructor fails when batched.
        /// </summary>
        byte[] writeBytes = null!;

        public override int ContributeWriteSize
        {
            get
            {
                return writeBytes.Length;
            }
        }

        public OperationBleFirmwareWrite() : base(BleMessageType.FirmwareWrite)
        {
        }

        public override void AppendPayload(ByteBuffer payload)
        {
            payload.AddBytes(this.writeBytes);
        }


        public static OperationBleFirmwareWrite Create(byte[] data)
        {
            var operation = new OperationBleFirmwareWrite()
            {
                writeBytes = data
            };

            return operation;
        }
    }

    public class OperationBleIdentification
    {
        public byte FittingProtocolVersion { get; internal set; }
        public byte FittingMessageProtocolVersion { get; internal set; }
        public byte FittingTransportVersion { get; internal set; }
        /// <summary>
        /// Declared int but filled from a single reply byte, so it stays within 0 to 255.
        /// </summary>
        public int FwVersion { get; set; }
        public byte FwState0 { get; internal set; }
        public byte FwState1 { get; internal set; }
        public byte NvramFileNumber { get; internal set; }
        public ExecutionResult Result { get; internal set; } = new ExecutionResult();
    }
}
