// Stand-in for a hearing instrument: answers the PIF2 link protocol and the Aurora sequence layer from its own memory.
using Syrora.MpHal.Ninjago.Protocol;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// A hearing instrument behind a PIF2 link. Each transfer holds PIF2 packets (header, header
    /// CRC-8, dummy, optional payload with CRC-16 and dummy); the reply carries the data the last
    /// (read) packet asks for, a link status byte, a CRC-16 and a dummy byte. Firmware writes carry
    /// Aurora sequences: posted operations are run against the instrument's RAM and NVRAM files and their results
    /// are kept per sequence id until a get sequence fetches them; an instrument reporting the UTL protocol version
    /// answers UTL instead.
    /// </summary>
    public sealed class HearingInstrumentDevice
    {
        private const byte I2cAddress = 0x80;
        private const byte Dummy = 0xDD;
        private const byte LinkOk = 0x00;
        private const byte CrcErrorHeader = 0x01;
        private const byte CrcErrorPayload = 0x02;
        private const byte InvalidHeader = 0x04;
        private const byte OperationOk = 0x00;
        private const byte OperationUnknown = 0xFE;
        private const byte CommandRefused = 0x01;

        private readonly Dictionary<string, byte[]> ram = new();
        private readonly Dictionary<int, byte[]> nvramFiles = new();
        private readonly Dictionary<int, int> nvramFileLengths = new();
        private readonly Dictionary<int, List<byte>> postedResults = new();
        private readonly object sync = new();
        private byte[] pendingFirmwareReply = Array.Empty<byte>();

        // Identification of an Aurora-family instrument booted from NVRAM (FwState0: boot state 3, programming
        // protocol ready, battery ok, normal boot) whose application is ready (FwState1 0x0F).
        public byte PifRevision { get; set; } = 2;
        public byte PifCompatibility { get; set; } = 1;
        public byte ChipFamily { get; set; } = 9;
        public byte ChipRevision { get; set; } = 3;
        /// <summary>The instrument's Bluetooth LE attribute table (empty until services are added).</summary>
        public HearingInstrumentGatt Gatt { get; } = new();

        /// <summary>Route of the application's RAM, where the fitting-support commands activate records.</summary>
        public byte[] ApplicationRamRoute { get; set; } = [0x01, 0x02];

        /// <summary>
        /// Where the application keeps its boot scope pointer and boot scope vector in RAM: entering the controlled state
        /// boots the record named (its NVRAM file into the vector, its number into the pointer). Unset: no boot.
        /// </summary>
        public int? BootScopePointerAddress { get; set; }
        public int? BootVectorAddress { get; set; }

        /// <summary>
        /// The feedback path analyzer of the application (RAM of <see cref="ApplicationRamRoute"/>): while the byte at
        /// <see cref="FeedbackPathAnalysisAddress"/> is non-zero the anti-feedback filter adapts to the acoustic loop the
        /// instrument sits in, <see cref="FeedbackPath"/> (its taps, front then rear), which a read then finds at
        /// <see cref="FeedbackPathFilterAddress"/>. Unset: no analyzer.
        /// </summary>
        public int? FeedbackPathAnalysisAddress { get; set; }
        public int FeedbackPathFilterAddress { get; set; }
        public byte[] FeedbackPath { get; set; } = Array.Empty<byte>();

        public byte NvramFileNumber { get; set; } = 4;
        public byte Pif2FwVersion { get; set; } = 2;

        /// <summary>
        /// The programming protocol version an instrument speaking UTL reports (as <see cref="Pif2FwVersion"/>): its
        /// firmware writes then carry UTL adaptation operations, which <see cref="Utl"/> answers.
        /// </summary>
        public const byte UtlProtocolVersion = 128;

        /// <summary>The instrument's UTL server on the wired link.</summary>
        public UtlServer Utl => utl ??= new UtlServer(this);
        private UtlServer utl;
        public byte Pif2State { get; set; } = 1;
        public byte PifAccesses { get; set; } = 0;
        public byte FwVersion { get; set; } = 2;
        public byte FwState0 { get; set; } = 0xF1;
        public byte FwState1 { get; set; } = 0x0F;

        public int CyclicMemorySize { get; set; } = 2048;
        public byte MailboxSize { get; set; } = 16;
        public int OpQueueScratchpadSize { get; set; } = 1024;
        public int TxSize { get; set; } = 512;
        public int RxSize { get; set; } = 512;
        public int ScratchpadSize { get; set; } = 512;
        public int BlockIndexSize { get; set; } = 64;

        /// <summary>Size of every NVRAM file of the instrument's file system.</summary>
        public int NvramFileSize { get; set; } = 4096;

        /// <summary>The serial number the instrument's application checks fitting-session commands against.</summary>
        public int SerialNumber { get; set; }

        /// <summary>Whether a fitting program holds the instrument in the controlled state, and the boot record it named.</summary>
        public bool ControlledState { get; private set; }
        public int BootRecord { get; private set; }

        /// <summary>The last demo notification the application played (0 stops, 1 to 8 are the program beeps).</summary>
        public byte Notification { get; private set; }

        /// <summary>
        /// Device data update: status (1 initial, 2 updating, 3 failed, 4 updated), the session's update token, the
        /// package category, the manifest (the SHA-256 of the package data: the stand-in checks only the data's
        /// integrity, it holds no key to authenticate a package) and the data received; the last installed package.
        /// </summary>
        public byte DeviceDataUpdateStatus { get; private set; } = 1;
        public byte[] DeviceDataUpdateToken { get; private set; } = new byte[16];
        public byte[] InstalledDeviceDataPackage { get; private set; }
        private byte[] deviceDataUpdateManifest;
        private readonly List<byte> deviceDataUpdateData = new();
        private const int DeviceDataUpdateChunkSize = 64;

        /// <summary>Number of Aurora operations the instrument has executed.</summary>
        public int ExecutedOperations { get; private set; }

        /// <summary>Reads the instrument RAM behind a route (byte addresses).</summary>
        public byte[] ReadRam(byte[] route, int address, int length)
        {
            lock (sync)
            {
                return RamOf(route).AsSpan(address, length).ToArray();
            }
        }

        /// <summary>Sets the instrument RAM behind a route (byte addresses).</summary>
        public void WriteRam(byte[] route, int address, byte[] data)
        {
            lock (sync)
            {
                data.CopyTo(RamOf(route), address);
            }
        }

        /// <summary>Reads an NVRAM file of the instrument.</summary>
        public byte[] ReadNvramFile(int index, int offset, int length)
        {
            lock (sync)
            {
                return NvramFileOf(index).AsSpan(offset, length).ToArray();
            }
        }

        /// <summary>Sets part of an NVRAM file of the instrument.</summary>
        public void WriteNvramFile(int index, int offset, byte[] data)
        {
            lock (sync)
            {
                data.CopyTo(NvramFileOf(index), offset);
                Written(index, offset + data.Length);
            }
        }

        /// <summary>Handles one medium transfer and returns the reply of <paramref name="readSize"/> bytes.</summary>
        public byte[] Transfer(byte[] request, int readSize)
        {
            lock (sync)
            {
                byte linkStatus = LinkOk;
                byte[] readData = null;
                int position = 0;
                while (position + 6 <= request.Length)
                {
                    int packetStart = position;
                    uint header = (uint)(request[position] << 24 | request[position + 1] << 16 | request[position + 2] << 8 | request[position + 3]);
                    byte headerCrc = request[position + 4];
                    position += 6;

                    byte messageType = (byte)((header >> 19) & 0x07);
                    int length = (int)(header & 0x3FFF);
                    bool moreCommands = (header >> 24) == 0x80;

                    var crcInput = new byte[5];
                    crcInput[0] = I2cAddress;
                    Array.Copy(request, packetStart, crcInput, 1, 4);
                    if (CrcCalculator.CalculateCrc8(crcInput) != headerCrc)
                    {
                        linkStatus = CrcErrorHeader;
                        break;
                    }

                    if (IsWrite(messageType))
                    {
                        if (length > 0)
                        {
                            if (position + length + 3 > request.Length)
                            {
                                linkStatus = InvalidHeader;
                                break;
                            }

                            byte[] payload = request.AsSpan(position, length).ToArray();
                            ushort payloadCrc = (ushort)(request[position + length] << 8 | request[position + length + 1]);
                            position += length + 3;
                            if (CrcCalculator.CalculateCrc16(payload) != payloadCrc)
                            {
                                linkStatus = CrcErrorPayload;
                                break;
                            }

                            HandleWrite(messageType, payload);
                        }
                    }
                    else
                    {
                        readData = HandleRead(messageType, length);
                    }

                    if (!moreCommands)
                    {
                        break;
                    }
                }

                return BuildReply(readData ?? Array.Empty<byte>(), linkStatus, readSize);
            }
        }

        private static bool IsWrite(byte messageType) => messageType is 0x01 or 0x05 or 0x07;

        private byte[] HandleRead(byte messageType, int length)
        {
            switch (messageType)
            {
                case 0x00: // identification
                    return new[] { PifRevision, PifCompatibility, ChipFamily, ChipRevision, NvramFileNumber, Pif2FwVersion, Pif2State, PifAccesses, FwVersion, FwState0, FwState1 };
                case 0x02: // status: the link status byte itself
                    return new[] { LinkOk };
                case 0x06: // firmware read: the answer to the last firmware write
                    var reply = new byte[length];
                    Array.Copy(pendingFirmwareReply, reply, Math.Min(length, pendingFirmwareReply.Length));
                    pendingFirmwareReply = Array.Empty<byte>();
                    return reply;
                default:
                    return new byte[length];
            }
        }

        private void HandleWrite(byte messageType, byte[] payload)
        {
            if (messageType == 0x07)
            {
                pendingFirmwareReply = Pif2FwVersion == UtlProtocolVersion ? Utl.Answer(payload) : RunSequences(payload);
            }
            else if (messageType == 0x01 && payload.Length == 4)
            {
                // Link control: a reset (boot from RAM, NVRAM or into programming mode) restarts the firmware, which
                // forgets its operation queue and leaves the controlled state; the boot code reports where it booted
                // (FwState0: from RAM or NVRAM with the programming protocol ready, or the ROM's programming mode).
                postedResults.Clear();
                pendingFirmwareReply = Array.Empty<byte>();
                ControlledState = false;
                FwState0 = payload[0] switch { 0x07 => 0x71, 0x02 => 0xF1, 0x03 => 0x30, _ => FwState0 };
            }
        }

        /// <summary>Runs the Aurora sequences of one firmware write and builds their answer.</summary>
        private byte[] RunSequences(byte[] payload)
        {
            var answer = new List<byte>();
            int position = 0;
            while (position + 3 <= payload.Length)
            {
                byte sequenceByte = payload[position];
                int id = sequenceByte & 0x0F;
                int sequenceLength = payload[position + 1] << 8 | payload[position + 2];
                position += 3;

                if ((sequenceByte & 0x80) != 0)
                {
                    // Post: opcode and operations follow; results wait for the get of this id.
                    var body = payload.AsSpan(position, Math.Min(sequenceLength, payload.Length - position)).ToArray();
                    position += body.Length;
                    postedResults[id] = RunOperations(body);
                    answer.Add(SequenceStatus(2, 1, id));
                }
                else if ((sequenceByte & 0x40) != 0)
                {
                    // Get: hand back what the post of this id produced.
                    if (postedResults.Remove(id, out var results))
                    {
                        answer.Add(SequenceStatus(1, 1, id));
                        answer.AddRange(results);
                    }
                    else
                    {
                        answer.Add(SequenceStatus(1, 2, id));
                    }
                }
                else
                {
                    // Clear operation queue.
                    postedResults.Clear();
                    answer.Add(SequenceStatus(0, 1, 0));
                }
            }

            return answer.ToArray();
        }

        private static byte SequenceStatus(int sequenceType, int response, int id) => (byte)(sequenceType << 6 | response << 4 | id);

        private List<byte> RunOperations(byte[] body)
        {
            var results = new List<byte>();
            if (body.Length == 0)
            {
                return results;
            }

            byte opcode = body[0];
            int position = 1;
            do
            {
                ExecutedOperations++;
                switch (opcode)
                {
                    case 0x00: // get target parameters
                        results.Add(OperationOk);
                        AddUInt16(results, CyclicMemorySize);
                        results.Add(MailboxSize);
                        AddUInt16(results, OpQueueScratchpadSize);
                        AddUInt16(results, TxSize);
                        AddUInt16(results, RxSize);
                        break;
                    case 0x19: // get FS CRC scratchpad size
                        results.Add(OperationOk);
                        AddUInt16(results, ScratchpadSize);
                        AddUInt16(results, BlockIndexSize);
                        break;
                    case 0x01: // get file system info
                        results.Add(OperationOk);
                        results.Add(1);
                        results.Add(0);
                        AddUInt16(results, NvramFileNumber);
                        results.Add((byte)Math.Log2(NvramFileSize * NvramFileNumber));
                        results.Add(8);
                        results.Add(0);
                        break;
                    case 0x02: // get file info
                        {
                            int index = ReadUInt16(body, ref position);
                            results.Add(OperationOk);
                            results.Add(0);
                            AddUInt16(results, NvramFileSize);
                            int start = index * NvramFileSize;
                            results.Add((byte)(start >> 16));
                            AddUInt16(results, start & 0xFFFF);
                            break;
                        }
                    case 0x05: // read NVRAM file
                    case 0x17: // read NVRAM file and check its CRC (the stand-in's files are always consistent)
                        {
                            int index = ReadUInt16(body, ref position);
                            int offset = ReadUInt16(body, ref position);
                            int length = ReadUInt16(body, ref position);
                            results.Add(OperationOk);
                            results.AddRange(NvramFileOf(index).AsSpan(offset, length));
                            break;
                        }
                    case 0x06: // write NVRAM file
                        {
                            int index = ReadUInt16(body, ref position);
                            int offset = ReadUInt16(body, ref position);
                            int length = ReadUInt16(body, ref position);
                            Array.Copy(body, position, NvramFileOf(index), offset, length);
                            Written(index, offset + length);
                            position += length;
                            results.Add(OperationOk);
                            break;
                        }
                    case 0x18: // write NVRAM file and update its CRC: index, mode, offset, length, data as the mode says
                        {
                            int index = ReadUInt16(body, ref position);
                            byte mode = body[position++];
                            int offset = ReadUInt16(body, ref position);
                            int length = ReadUInt16(body, ref position);
                            byte[] file = NvramFileOf(index);
                            switch (mode & 0x7F)
                            {
                                case 0x01: // fill with one byte
                                    file.AsSpan(offset, length).Fill(body[position++]);
                                    break;
                                case 0x02: // read-modify-write: mask and data bytes alternate
                                    for (int i = 0; i < length / 2; i++)
                                    {
                                        byte mask = body[position++];
                                        file[offset + i] = (byte)(file[offset + i] & ~mask | body[position++] & mask);
                                    }

                                    break;
                                default:
                                    Array.Copy(body, position, file, offset, length);
                                    position += length;
                                    break;
                            }

                            Written(index, offset + ((mode & 0x7F) == 0x02 ? length / 2 : length));

                            results.Add(OperationOk);
                            break;
                        }
                    case 0x0b: // read raw NVRAM: the files one after another (24-bit address, 16-bit length)
                        {
                            int address = body[position] << 16 | body[position + 1] << 8 | body[position + 2];
                            position += 3;
                            int length = ReadUInt16(body, ref position);
                            results.Add(OperationOk);
                            for (int i = address; i < address + length; i++)
                            {
                                results.Add(NvramFileOf(i / NvramFileSize)[i % NvramFileSize]);
                            }

                            break;
                        }
                    case 0x0c: // write raw NVRAM (the flash the files lie in, one after another; 24-bit address, 16-bit length, data)
                        {
                            int address = body[position] << 16 | body[position + 1] << 8 | body[position + 2];
                            position += 3;
                            int length = ReadUInt16(body, ref position);
                            for (int i = 0; i < length; i++)
                            {
                                NvramFileOf((address + i) / NvramFileSize)[(address + i) % NvramFileSize] = body[position + i];
                                Written((address + i) / NvramFileSize, (address + i) % NvramFileSize + 1);
                            }

                            position += length;
                            results.Add(OperationOk);
                            break;
                        }
                    case 0x11: // image checksum: the CRC-32 of the image of the given size (32 bits) at the start of the raw NVRAM
                        {
                            int size = ReadInt32(body, ref position);
                            var image = new byte[size];
                            for (int i = 0; i < size; i++)
                            {
                                image[i] = NvramFileOf(i / NvramFileSize)[i % NvramFileSize];
                            }

                            results.Add(OperationOk);
                            uint checksum = CrcCalculator.CalculateCrc32(image);
                            results.AddRange([(byte)(checksum >> 24), (byte)(checksum >> 16), (byte)(checksum >> 8), (byte)checksum]);
                            break;
                        }
                    case 0x03: // read RAM (DMA)
                        {
                            var dma = DmaHeader.Parse(body, ref position);
                            AnalyzeFeedbackPath(dma.Route);
                            results.Add(OperationOk);
                            results.AddRange(RamOf(dma.Route).AsSpan(dma.ByteAddress, dma.Size));
                            break;
                        }
                    case 0x04: // write RAM (DMA)
                        {
                            var dma = DmaHeader.Parse(body, ref position);
                            results.Add(WriteDma(dma, body, ref position));
                            break;
                        }
                    case 0x70: // application command: verify instrument (serial number 32 bits, controlled state required 1 bit, 7 bits)
                        {
                            bool serialMatches = ReadInt32(body, ref position) == SerialNumber;
                            bool controlledStateRequired = (body[position++] & 0x80) != 0;
                            results.Add(serialMatches && (ControlledState || !controlledStateRequired) ? OperationOk : CommandRefused);
                            break;
                        }
                    case 0x71: // application command: enter controlled state (boot record 8 bits, serial number 32 bits)
                        {
                            int bootRecord = body[position++];
                            bool serialMatches = ReadInt32(body, ref position) == SerialNumber;
                            if (serialMatches)
                            {
                                ControlledState = true;
                                BootRecord = bootRecord;
                                if (BootScopePointerAddress is int pointerAddress && BootVectorAddress is int vectorAddress)
                                {
                                    byte[] ram = RamOf(ApplicationRamRoute);
                                    Array.Copy(NvramFileOf(bootRecord), 0, ram, vectorAddress, nvramFileLengths.GetValueOrDefault(bootRecord));
                                    ram[pointerAddress] = (byte)bootRecord;
                                }
                            }

                            results.Add(serialMatches ? OperationOk : CommandRefused);
                            break;
                        }
                    case 0x72: // application command: set controlled state timeout (seconds, 16 bits)
                        ReadUInt16(body, ref position);
                        results.Add(OperationOk);
                        break;
                    case 0x73: // application command: exit controlled state
                        ControlledState = false;
                        results.Add(OperationOk);
                        break;
                    case 0x7A: // application command: activate control vector (RAM vector address, NVRAM file of the record, RAM pointer address, 16 bits each)
                        {
                            int vectorAddress = ReadUInt16(body, ref position);
                            int file = ReadUInt16(body, ref position);
                            int pointerAddress = ReadUInt16(body, ref position);
                            // The record's file is the vector's RAM image; the parent scope's pointer names the record.
                            byte[] ram = RamOf(ApplicationRamRoute);
                            Array.Copy(NvramFileOf(file), 0, ram, vectorAddress, nvramFileLengths.GetValueOrDefault(file));
                            if (pointerAddress != 0xFFFF)
                            {
                                ram[pointerAddress] = (byte)file;
                            }

                            results.Add(OperationOk);
                            break;
                        }
                    case 0x7B: // application command: activate region (RAM control address, NVRAM file of the region instance, 16 bits each)
                        {
                            int controlAddress = ReadUInt16(body, ref position);
                            RamOf(ApplicationRamRoute)[controlAddress] = (byte)ReadUInt16(body, ref position);
                            results.Add(OperationOk);
                            break;
                        }
                    case 0x7C: // application command: demo notification (notification 8 bits)
                        Notification = body[position++];
                        results.Add(OperationOk);
                        break;
                    case 0x74: // device data update: open session (update token 16 bytes, package category 8 bits)
                        DeviceDataUpdateToken = body.AsSpan(position, 16).ToArray();
                        position += 17;
                        DeviceDataUpdateStatus = 2;
                        deviceDataUpdateData.Clear();
                        results.Add(OperationOk);
                        break;
                    case 0x75: // device data update: start transfer (update token, manifest length 16 bits, manifest); answers the chunk size
                        {
                            bool tokenMatches = body.AsSpan(position, 16).SequenceEqual(DeviceDataUpdateToken);
                            position += 16;
                            int length = ReadUInt16(body, ref position);
                            deviceDataUpdateManifest = body.AsSpan(position, length).ToArray();
                            position += length;
                            if (!tokenMatches || DeviceDataUpdateStatus != 2)
                            {
                                results.Add(CommandRefused);
                                break;
                            }

                            results.Add(OperationOk);
                            AddUInt16(results, DeviceDataUpdateChunkSize);
                            break;
                        }
                    case 0x76: // device data update: package chunk (length 16 bits, data)
                        {
                            int length = ReadUInt16(body, ref position);
                            deviceDataUpdateData.AddRange(body.AsSpan(position, length).ToArray());
                            position += length;
                            results.Add(DeviceDataUpdateStatus == 2 ? OperationOk : CommandRefused);
                            break;
                        }
                    case 0x77: // device data update: end transfer (update token): the data must match the manifest
                        {
                            bool tokenMatches = body.AsSpan(position, 16).SequenceEqual(DeviceDataUpdateToken);
                            position += 16;
                            byte[] data = deviceDataUpdateData.ToArray();
                            bool intact = tokenMatches && deviceDataUpdateManifest != null && System.Security.Cryptography.SHA256.HashData(data).AsSpan().SequenceEqual(deviceDataUpdateManifest);
                            if (intact)
                            {
                                InstalledDeviceDataPackage = data;
                            }

                            DeviceDataUpdateStatus = intact ? (byte)4 : (byte)3;
                            results.Add(intact ? OperationOk : CommandRefused);
                            break;
                        }
                    case 0x78: // device data update: close session (update token)
                        {
                            bool tokenMatches = body.AsSpan(position, 16).SequenceEqual(DeviceDataUpdateToken);
                            position += 16;
                            results.Add(tokenMatches ? OperationOk : CommandRefused);
                            break;
                        }
                    case 0x79: // device data update: status (8 bits) and update token
                        results.Add(OperationOk);
                        results.Add(DeviceDataUpdateStatus);
                        results.AddRange(DeviceDataUpdateToken);
                        break;
                    default:
                        // Not an operation this instrument knows: it cannot tell where the next one starts.
                        results.Add(OperationUnknown);
                        return results;
                }
            }
            while (position < body.Length);

            return results;
        }

        private byte WriteDma(DmaHeader dma, byte[] body, ref int position)
        {
            byte[] memory = RamOf(dma.Route);
            if (!dma.SpecialMode)
            {
                Array.Copy(body, position, memory, dma.ByteAddress, dma.Size);
                position += dma.Size;
                return OperationOk;
            }

            switch (dma.LowBits)
            {
                case 0x00: // fill with an 8-bit pattern
                    Array.Fill(memory, body[position], dma.ByteAddress, dma.Size);
                    position += 1;
                    return OperationOk;
                case 0x01: // fill with a 32-bit pattern
                    for (int i = 0; i < dma.Size; i++)
                    {
                        memory[dma.ByteAddress + i] = body[position + (i % 4)];
                    }

                    position += 4;
                    return OperationOk;
                case 0x02: // read-modify-write, mask and data bytes alternate
                case 0x03: // read-modify-write, four masks then four data bytes
                    int group = dma.LowBits == 0x02 ? 1 : 4;
                    int target = dma.ByteAddress;
                    for (int i = 0; i < dma.Size; i += 2 * group)
                    {
                        for (int k = 0; k < group; k++)
                        {
                            byte mask = body[position + i + k];
                            byte value = body[position + i + group + k];
                            memory[target] = (byte)((memory[target] & ~mask) | (value & mask));
                            target++;
                        }
                    }

                    position += dma.Size;
                    return OperationOk;
                default:
                    return OperationUnknown;
            }
        }

        /// <summary>While the analysis runs, the anti-feedback filter of the application holds the loop.</summary>
        private void AnalyzeFeedbackPath(byte[] route)
        {
            byte[] memory = RamOf(route);
            if (FeedbackPathAnalysisAddress is int analysis && route.AsSpan().SequenceEqual(ApplicationRamRoute) && memory[analysis] != 0)
            {
                FeedbackPath.CopyTo(memory, FeedbackPathFilterAddress);
            }
        }

        private byte[] RamOf(byte[] route)
        {
            string key = Convert.ToHexString(route ?? Array.Empty<byte>());
            if (!ram.TryGetValue(key, out var memory))
            {
                memory = new byte[0x40000];
                ram[key] = memory;
            }

            return memory;
        }

        /// <summary>Files have the length of what was written into them.</summary>
        private void Written(int index, int end) => nvramFileLengths[index] = Math.Max(nvramFileLengths.GetValueOrDefault(index), end);

        private byte[] NvramFileOf(int index)
        {
            if (!nvramFiles.TryGetValue(index, out var file))
            {
                file = new byte[NvramFileSize];
                nvramFiles[index] = file;
            }

            return file;
        }

        private static int ReadInt32(byte[] body, ref int position)
        {
            int value = body[position] << 24 | body[position + 1] << 16 | body[position + 2] << 8 | body[position + 3];
            position += 4;
            return value;
        }

        private static int ReadUInt16(byte[] body, ref int position)
        {
            int value = body[position] << 8 | body[position + 1];
            position += 2;
            return value;
        }

        private static void AddUInt16(List<byte> target, int value)
        {
            target.Add((byte)(value >> 8));
            target.Add((byte)value);
        }

        private static byte[] BuildReply(byte[] data, byte linkStatus, int readSize)
        {
            var reply = new byte[Math.Max(readSize, data.Length + 4)];
            Array.Copy(data, reply, data.Length);
            int statusIndex = reply.Length - 4;
            reply[statusIndex] = linkStatus;

            var crcInput = new byte[statusIndex + 2];
            crcInput[0] = I2cAddress | 0x01;
            Array.Copy(reply, 0, crcInput, 1, statusIndex + 1);
            ushort crc = CrcCalculator.CalculateCrc16(crcInput);
            reply[statusIndex + 1] = (byte)(crc >> 8);
            reply[statusIndex + 2] = (byte)crc;
            reply[statusIndex + 3] = Dummy;
            return reply;
        }

        /// <summary>Header of a DMA operation: mode, route with 16-bit address, and size.</summary>
        private readonly struct DmaHeader
        {
            private DmaHeader(byte mode, byte[] route, int address, int size)
            {
                Mode = mode;
                Route = route;
                Address = address;
                Size = size;
            }

            public byte Mode { get; }
            public byte[] Route { get; }
            public int Address { get; }
            public int Size { get; }
            public bool SpecialMode => (Mode & 0x80) != 0;
            public int LowBits => Mode & 0x07;
            private int Unit => !SpecialMode && LowBits == 0x07 || SpecialMode && LowBits is 0x01 or 0x03 ? 4 : 1;
            public int ByteAddress => Address * Unit;

            public static DmaHeader Parse(byte[] body, ref int position)
            {
                byte mode = body[position];
                int routeDataLength = body[position + 1];
                position += 2;
                var route = body.AsSpan(position, routeDataLength - 2).ToArray();
                int address = body[position + routeDataLength - 2] << 8 | body[position + routeDataLength - 1];
                position += routeDataLength;
                int sizeBytes = ((mode >> 5) & 0x03) + 1;
                int size = 0;
                for (int i = 0; i < sizeBytes; i++)
                {
                    size = size << 8 | body[position + i];
                }

                position += sizeBytes;
                return new DmaHeader(mode, route, address, size);
            }
        }
    }
}
