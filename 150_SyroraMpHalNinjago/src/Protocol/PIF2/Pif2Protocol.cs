/*
 * Frames one or more PIF2 operations into a single outgoing buffer, sends it in one
 * SendReceiveAsync call and writes the outcome into each operation's Result. Each operation adds a
 * 4-byte header word, a CRC8 over address plus header and a 0xDD byte. A write also adds its
 * payload, a CRC16 over that payload and another 0xDD byte. Only the last operation may be a read;
 * its reply is checked by CRC16 and link status before the operations parse it. IdentifyAsync,
 * StatusAsync and the other typed helpers each send one operation through ExecuteSingleAsync.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using LoggingInterface;
    using MediumService;
    using ErrorId = Syrora.MpHal.Ninjago.ErrorId;

    public class Pif2Protocol : IPif2Protocol
    {
        /// <summary>
        /// Per-operation framing size: 4-byte header word, 1 CRC8 byte and 1 0xDD byte.
        /// </summary>
        private const int CommonHeaderSize = 6;
        /// <summary>
        /// Extra bytes after a write payload: a 2-byte CRC16 and a trailing 0xDD byte.
        /// </summary>
        private const int WriteAddition = 3;
        private readonly IMediumService mediumService;
        private readonly string connectionId;
        private readonly string port;
        private readonly ILogger logger;

        /// <inheritdoc cref="IPif2Protocol.MaxOutgoingSize"/>
        public int MaxOutgoingSize { get; }

        /// <inheritdoc cref="IPif2Protocol.MaxIngoingSize"/>
        public int MaxIngoingSize { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pif2Protocol"/> class.
        /// </summary>
        /// <param name="mediumService">Medium service.</param>
        /// <param name="connectionId">Connection id.</param>
        /// <param name="port">Port name.</param>
        public Pif2Protocol(IMediumService mediumService, string connectionId, string port)
        {
            this.mediumService = mediumService;
            this.connectionId = connectionId;
            this.port = port;
            // Both limits are read once, at construction; each is 0 when the medium does not
            // report the property.
            MaxOutgoingSize = GetMaxSizeFromMedium(mediumService, connectionId, "MaximumTxPacketSize");
            MaxIngoingSize = GetMaxSizeFromMedium(mediumService, connectionId, "MaximumRxPacketSize");
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Blocks on the async property lookup. A missing key yields 0. An AggregateException from
        /// .Result is flattened and rethrown, so callers get a single level of inner exceptions.
        /// </summary>
        private static int GetMaxSizeFromMedium(IMediumService mediumService, string connectionId, string propertyName)
        {
            try
            {
                var mpDictionary = mediumService.GetMediumPropertiesAsync(connectionId).Result;
                if (mpDictionary.TryGetValue(propertyName, out var property))
                {
                    return property.ValueTyped<int>();
                }

                return 0;
            }
            catch (AggregateException ae)
            {
                throw ae.Flatten();
            }
        }

        /// <inheritdoc cref="IPif2Protocol.ExecuteAsync"/>
        public async Task<IOperationPif2[]> ExecuteAsync(params IOperationPif2[] operations)
        {
            // An empty array passes this check, but Last() below then throws
            // InvalidOperationException.
            ArgumentNullException.ThrowIfNull(operations, nameof(operations));

            // Used as given in the header CRC8; the reply CRC check in CheckCrc uses it with bit 0
            // set (0x81).
            const byte i2cAddress = 0x80; // 8-bit addressing.
            IOperationPif2 lastOperation = operations.Last();
            IOperationPif2 readOperation = null;

            // Example: a 4-byte ResetBootFromRam control followed by a Status read gives (4 + 6 +
            // 3) + 6 = 19 bytes.
            int expectedOutgoingBuffSize = operations.Sum(operation => operation.IsRead() ?
                CommonHeaderSize :
                operation.ContributeWriteSize + CommonHeaderSize + WriteAddition);
            var outgoingBuffer = new ByteBuffer(expectedOutgoingBuffSize);

            foreach (IOperationPif2 operation in operations)
            {
                // Remembers where this operation's packet starts, so the CRC8 covers only its own
                // header word.
                int packetStartOffset = outgoingBuffer.Position;
                uint headerWord32Bit = CreatePif2CommonHeader(operation, lastOperation);
                outgoingBuffer.AddUInt32(headerWord32Bit);

                byte headerCrc8 = CalculateHeaderCrc8(i2cAddress, outgoingBuffer, packetStartOffset);
                outgoingBuffer.AddByte(headerCrc8);
                outgoingBuffer.AddByte(0xDD);

                // The header's length field and the preallocated buffer size both assume
                // AppendPayload adds exactly ContributeWriteSize bytes.
                if (operation.ContributeWriteSize != 0)
                {
                    int startPayloadIndex = outgoingBuffer.Position;
                    operation.AppendPayload(outgoingBuffer);

                    ushort payloadCrc16 = CalculateDataPayloadCrc16(outgoingBuffer, startPayloadIndex);
                    outgoingBuffer.AddUInt16(payloadCrc16);
                    outgoingBuffer.AddByte(0xDD);
                }

                // This check runs after framing but before sending, so a read anywhere except last
                // aborts the whole batch with nothing sent.
                if (operation.IsRead())
                {
                    readOperation = operation;
                    if (lastOperation != operation)
                    {
                        throw new InvalidOperationException("Invalid operation sequence.");
                    }
                }
            }

            // With no read, 4 reply bytes are expected. With a read, the count is its read size
            // plus ProtocolOverheadRead (4 for reads); Identification gives 11 + 4 = 15.
            var expectedIncomingBuffSize = CommonHeaderSize - 2;
            if (readOperation != null)
            {
                expectedIncomingBuffSize = readOperation.ContributeReadSize + readOperation.ProtocolOverheadRead;
            }

            // The lambda defers building the hex dump, formatted as "0x01, 0x02", until debug
            // logging actually needs it.
            this.logger?.Debug(() =>
                "PIF2 request --> 0x" + BitConverter.ToString(outgoingBuffer.ToArray()).Replace("-", ", 0x"));
            MediumResponse mr = await this.mediumService.SendReceiveAsync(
                this.connectionId,
                this.port,
                outgoingBuffer.ToArray(),
                expectedIncomingBuffSize).ConfigureAwait(false);

            // Every operation gets the same result: code 0 on success, 4 on link nack or a stalled
            // endpoint, 2 on a medium error. Any other status throws before any reply parsing.
            switch (mr.Status)
            {
                case MediumResponseStatus.Success:
                    foreach (IOperationPif2 operation in operations)
                    {
                        operation.Result.SetStatus(0, LayerCode.Medium, ErrorId.Undefined);
                    }

                    break;

                case MediumResponseStatus.LinkNack:
                case MediumResponseStatus.UsbEndpointStalled:
                    this.logger?.Warn("--> PIF2 response Link Nack");
                    foreach (IOperationPif2 operation in operations)
                    {
                        operation.Result.SetStatus(4, LayerCode.Medium, ErrorId.InstrumentCommunicationLost);
                        operation.Result.Message = mr.StatusDescription;
                    }

                    break;

                case MediumResponseStatus.MediumError:
                    this.logger?.Error("--> PIF2 response Medium Error");
                    foreach (IOperationPif2 operation in operations)
                    {
                        operation.Result.SetStatus(2, LayerCode.Medium, ErrorId.MediumError);
                        operation.Result.Message = mr.StatusDescription;
                    }

                    break;

                default:
                    throw new InvalidOperationException($"Unhandled response status: {mr.Status}, Description: {mr.StatusDescription}");
            }

            byte[] receiveData = mr.Data;
            // Because every Result was set identically above, the read's Success stands for the
            // whole batch. Replies to write-only batches are never inspected.
            if (readOperation != null && readOperation.Result.Success)
            {
                this.logger?.Debug(
                    () => "PIF2 response <-- 0x" + (receiveData == null ? " null." : BitConverter.ToString(receiveData).Replace("-", ", 0x")));

                var readBuffer = new ByteBuffer(receiveData);

                // The CRC check runs first; on a mismatch every operation is marked with code 3
                // and nothing is parsed.
                if (CheckCrc(receiveData, readBuffer, i2cAddress))
                {
                    // The Status operation parses its reply itself from byte 0, so the link-status
                    // check below is skipped for it.
                    if (readOperation.MessageType == Pif2MessageType.Status)
                    {
                        readOperation.ExtractPayload(readBuffer);
                    }
                    else
                    {
                        Pif2StatusRead status = GetStatus(receiveData, this.logger);
                        if (status == Pif2StatusRead.Ok)
                        {
                            // CheckCrc left the position at the CRC field, so it is reset to 0.
                            // Every operation receives the same buffer. Write operations keeping
                            // the base's empty ExtractPayload leave the position at 0 for the
                            // read.
                            readBuffer.Position = 0;
                            foreach (IOperationPif2 operation in operations)
                            {
                                operation.ExtractPayload(readBuffer);
                            }
                        }
                        else
                        {
                            string errorMsg = "Link Status byte: " + status.ToString() + " indicates error!";
                            this.logger?.Error(errorMsg);

                            foreach (IOperationPif2 operation in operations)
                            {
                                // The link-status code becomes each operation's status code under
                                // the Pif2Transport layer.
                                operation.Result.SetStatus(status.ToInt(), LayerCode.Pif2Transport, ErrorId.InstrumentCommunicationFailed);
                                operation.Result.Message = errorMsg;
                            }
                        }
                    }
                }
                else
                {
                    string errorMsg = $"Received Pif2 message '{readOperation.MessageType}' with CRC error";
                    this.logger?.Error(errorMsg);

                    foreach (IOperationPif2 operation in operations)
                    {
                        operation.Result.SetStatus(3, LayerCode.Medium, ErrorId.InstrumentCrcError);
                        operation.Result.Message = errorMsg;
                    }
                }
            }

            return operations;
        }

        /// <summary>
        /// Bit layout: packet type shifted left 24, message type shifted 19, dll1 shifted 14, and
        /// the combined read+write size in the low bits. Only the operation that is reference-equal
        /// to the last one gets LastCommand. With TransferAlignment 0, AddressIncrement 1 and
        /// DataWidth 0, dll1 = 1 &lt;&lt; 2 = 0x04.
        /// </summary>
        private static uint CreatePif2CommonHeader(IOperationPif2 operation, IOperationPif2 lastOperation)
        {
            Pif2PacketType packetType = Pif2PacketType.LastCommand;
            if (operation != lastOperation)
            {
                packetType = Pif2PacketType.MoreCommands;
            }

            byte dll0 = (byte)operation.MessageType;

            byte dll1 =
                (byte)((operation.TransferAlignment << 4) | ((byte)operation.AddressIncrement << 2) | operation.DataWidth);

            uint dll = ((uint)(byte)packetType << 24) | ((uint)dll0 << 19) | ((uint)dll1 << 14) |
                       (uint)(operation.ContributeReadSize + operation.ContributeWriteSize);

            return dll;
        }

        /// <summary>
        /// Copies this packet's header bytes (packetStartOffset up to the current position) and
        /// puts the I2C address in front, so the CRC8 runs over five bytes.
        /// </summary>
        private static byte CalculateHeaderCrc8(byte i2cAddress, ByteBuffer outgoingBuffer, int packetStartOffset)
        {
            var crcHeaderInput = outgoingBuffer.GetRange(packetStartOffset, outgoingBuffer.Position - packetStartOffset);
            crcHeaderInput.Insert(0, i2cAddress);
            return CrcCalculator.CalculateCrc8(crcHeaderInput.ToArray());
        }

        /// <summary>
        /// Covers only the bytes between startPayloadIndex and the current position, which is
        /// exactly what AppendPayload just wrote.
        /// </summary>
        private static ushort CalculateDataPayloadCrc16(ByteBuffer outgoingBuffer, int startPayloadIndex)
        {
            return CrcCalculator.CalculateCrc16(
                outgoingBuffer.GetRange(startPayloadIndex, outgoingBuffer.Position - startPayloadIndex).ToArray());
        }

        /// <summary>
        /// The link-status byte is fourth from the end; in a 15-byte reply that is index 11.
        /// Masking with 0x7F clears the top bit, so 0x80 (StickyError) never comes out of here.
        /// </summary>
        private static Pif2StatusRead GetStatus(byte[] receiveData, ILogger logger)
        {
            int statusIndex = receiveData.Length - 4;
            int status = receiveData[statusIndex] & 0x7F;
            if (status != 0 && logger != null)
            {
                logger.Debug(() => $"Status byte: {status} indicates error!");
            }

            return Pif2StatusReadConverter.FromInt(status);
        }

        /// <summary>
        /// For a 15-byte reply, crcIndex is 12 and the instrument's CRC is read from bytes 12–13.
        /// The computed CRC runs over 13 bytes: 0x81 followed by reply bytes 0–11, so the status
        /// byte is included and the final byte is not.
        /// </summary>
        private static bool CheckCrc(byte[] receiveData, ByteBuffer readBuffer, byte i2cAddress)
        {
            int crcIndex = receiveData.Length - 3;
            readBuffer.Position = crcIndex;
            ushort crcFromInstrument = readBuffer.GetUInt16();

            var crcInput = new byte[crcIndex + 1];
            crcInput[0] = (byte)(i2cAddress | 0x01);
            Buffer.BlockCopy(receiveData, 0, crcInput, 1, crcIndex);

            ushort computedCrc16 = CrcCalculator.CalculateCrc16(crcInput);
            if (computedCrc16 != crcFromInstrument)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc cref="IPif2Protocol.IdentifyAsync"/>
        public async Task<System.Collections.Generic.Dictionary<string, int>> IdentifyAsync()
        {
            OperationPif2Identification operation = await this.ExecuteSingleAsync<OperationPif2Identification>(new OperationPif2Identification()).ConfigureAwait(false);
            if (!operation.Result.Success)
            {
                // Only a medium-layer failure whose code converts to MediumError throws; every
                // other failure returns an empty dictionary.
                if (operation.Result.LayerCode == LayerCode.Medium)
                {
                    var mediumStatus = MediumStatusCodeConverter.FromInt(operation.Result.OperationStatusCode);
                    if (mediumStatus == MediumStatusCode.MediumError)
                    {
                        throw new NinjagoException(ErrorId.MediumError, false, operation.Result.Message);
                    }
                }

                return new System.Collections.Generic.Dictionary<string, int>();
            }

            // Each identification byte is widened to int under a fixed key; the property
            // PifAccesses is stored under "Pif2Accesses".
            return new System.Collections.Generic.Dictionary<string, int>
            {
                { "PifRevision", operation.PifRevision },
                { "PifCompatibility", operation.PifCompatibility },
                { "ChipFamily", operation.ChipFamily },
                { "ChipRevision", operation.ChipRevision },
                { "NvramFileNumber", operation.NvramFileNumber },
                { "Pif2FwVersion", operation.Pif2FwVersion },
                { "Pif2State", operation.Pif2State },
                { "Pif2Accesses", operation.PifAccesses },
                { "FwVersion", operation.FwVersion },
                { "FwState0", operation.FwState0 },
                { "FwState1", operation.FwState1 },
            };
        }

        /// <inheritdoc cref="IPif2Protocol.ControlAsync"/>
        public Task<OperationPif2Control> ControlAsync(Pif2ControlType controlType)
        {
            return this.ExecuteSingleAsync<OperationPif2Control>(new OperationPif2Control(controlType));
        }

        /// <inheritdoc cref="IPif2Protocol.StatusAsync"/>
        public Task<OperationPif2Status> StatusAsync()
        {
            return this.ExecuteSingleAsync<OperationPif2Status>(new OperationPif2Status());
        }

        /// <inheritdoc cref="IPif2Protocol.HardwareReadAsync"/>
        public Task<OperationPif2HardwareRead> HardwareReadAsync(OperationPif2HardwareRead operation)
        {
            // Since OperationPif2HardwareRead's constructor always throws, no instance can be
            // passed here.
            return this.ExecuteSingleAsync<OperationPif2HardwareRead>(operation);
        }

        /// <inheritdoc cref="IPif2Protocol.HardwareWriteAsync"/>
        public Task<OperationPif2HardwareWrite> HardwareWriteAsync(OperationPif2HardwareWrite operation)
        {
            // Since OperationPif2HardwareWrite's constructor always throws, no instance can be
            // passed here.
            return this.ExecuteSingleAsync<OperationPif2HardwareWrite>(operation);
        }

        /// <inheritdoc cref="IPif2Protocol.FirmwareReadAsync"/>
        public Task<OperationPif2FirmwareRead> FirmwareReadAsync(OperationPif2FirmwareRead operation)
        {
            return this.ExecuteSingleAsync<OperationPif2FirmwareRead>(operation);
        }

        /// <inheritdoc cref="IPif2Protocol.FirmwareWriteAsync"/>
        public Task<OperationPif2FirmwareWrite> FirmwareWriteAsync(OperationPif2FirmwareWrite operation)
        {
            return this.ExecuteSingleAsync<OperationPif2FirmwareWrite>(operation);
        }

        /// <inheritdoc cref="IPif2Protocol.ExecuteSingleAsync{T}"/>
        public async Task<T> ExecuteSingleAsync<T>(IOperationPif2 operation)
        {
            // ExecuteAsync returns the same array it was given, so Single() yields the passed
            // operation. The cast throws InvalidCastException if T does not match its runtime
            // type.
            IOperationPif2[] responses = await ExecuteAsync(operation).ConfigureAwait(false);
            return (T)responses.Single();
        }
    }
}
