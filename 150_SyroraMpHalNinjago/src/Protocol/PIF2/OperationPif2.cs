namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    using System;
    using LoggingInterface;

    /// <summary>
    /// Base for all PIF2 operations: holds the message type and transfer settings, and gives the
    /// byte counts Pif2Protocol uses to size request and response buffers.
    /// </summary>
    public class OperationPif2 : IOperationPif2, IPayloadOperation
    {
        public const int Pif2FwWriteOverhead = 9;
        public const int Pif2FwReadOverhead = 6;
        /// <summary>
        /// Response overhead of 4 matches the reply trailer that Pif2Protocol reads: a status byte
        /// followed by a CRC16 and one more byte.
        /// </summary>
        public const int Pif2ResponseOverhead = 4;

        private const int Pif2Dummy = 1;
        private const int Pif2HeaderCrc = 1;        // CRC8 calculated over I2C (address + header)
        private const int Pif2DataCrc = 2;          // CRC16 calculated over the payload data (write & read)
        private const int LinkStatus = 1;           // Pif2 Status Response
        private const int Pif2Header = 4;

        private protected ILogger Logger { get; }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public Pif2MessageType MessageType { get; private set; }

        /// <summary>
        /// Gets or sets the transfer alignment.
        /// </summary>
        public byte TransferAlignment { get; set; }

        /// <summary>
        /// Gets or sets the address increment.
        /// </summary>
        public int AddressIncrement { get; set; }

        /// <summary>
        /// Gets or sets the data width.
        /// </summary>
        public byte DataWidth { get; set; }

        /// <inheritdoc cref="IOperationPif2.ProtocolOverheadRead"/>
        public virtual int ProtocolOverheadRead
        {
            // Only read operations expect a response trailer, so a write adds nothing to the
            // expected incoming size.
            get
            {
                if (IsRead())
                {
                    return Pif2ResponseOverhead;
                }

                return 0;
            }
        }

        /// <inheritdoc cref="IOperationPif2.ProtocolOverheadWrite"/>
        public virtual int ProtocolOverheadWrite
        {
            // Every request costs 1 + 4 + 1 = 6 bytes; a write adds a 2-byte data CRC and another
            // dummy byte, giving 9, which equals Pif2FwWriteOverhead.
            get
            {
                int overHead = Pif2Dummy + Pif2Header + Pif2HeaderCrc;
                if (IsWrite())
                {
                    overHead += Pif2DataCrc + Pif2Dummy;
                }

                return overHead;
            }
        }

        /// <inheritdoc cref="IOperationPif2.ContributeReadSize"/>
        public virtual int ContributeReadSize { get; set; }

        /// <inheritdoc cref="IOperationPif2.ContributeWriteSize"/>
        public virtual int ContributeWriteSize { get; set; }

        /// <inheritdoc cref="IOperationPif2.TotalContributeSize"/>
        public int TotalContributeSize => ContributeWriteSize + ContributeReadSize;

        /// <inheritdoc cref="IOperation.Result"/>
        public ExecutionResult Result { get; set; } = new ExecutionResult();

        public OperationPif2(Pif2MessageType messageType)
        {
            this.MessageType = messageType;
            // The address increment defaults to 1 and is packed into the header; alignment and
            // width default to 0 and are packed the same way.
            this.AddressIncrement = 1;
            this.TransferAlignment = 0;
            this.DataWidth = 0;
            this.Logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        /// <inheritdoc cref="IPayloadOperation.AppendPayload"/>
        public virtual void AppendPayload(ByteBuffer payload)
        {
        }

        /// <inheritdoc cref="IPayloadOperation.ExtractPayload"/>
        public virtual void ExtractPayload(ByteBuffer payload)
        {
        }

        /// <inheritdoc cref="IPayloadOperation.ExtractSequenceStatus"/>
        public virtual void ExtractSequenceStatus(ByteBuffer payload)
        {
        }

        /// <summary>
        /// Determines whether this operation is a read type.
        /// </summary>
        /// <returns><c>true</c> if this instance is read; otherwise, <c>false</c>.</returns>
        public bool IsRead()
        {
            // Every message type must be listed here; an unlisted type throws, and so does every
            // overhead and size calculation that depends on it.
            return MessageType switch
            {
                Pif2MessageType.Identification => true,
                Pif2MessageType.Status => true,
                Pif2MessageType.HardwareRead => true,
                Pif2MessageType.FirmwareRead => true,
                Pif2MessageType.Control => false,
                Pif2MessageType.HardwareWrite => false,
                Pif2MessageType.FirmwareWrite => false,
                _ => throw new InvalidOperationException("Unknown message type: " + MessageType.ToString()),
            };
        }

        private bool IsWrite()
        {
            return !IsRead();
        }
    }
}
