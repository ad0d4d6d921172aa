/*
 * Wraps each device command in a request-and-reply exchange. Each method builds a ByteStream that
 * starts with a two-byte opcode, appends its arguments in a fixed order, and calls the inherited
 * SendAndReceive with that opcode and a minimum reply length. If the exchange fails, the method
 * returns false and leaves its out values at their zeroed or null defaults. On success it reads
 * the reply fields in sequence. Each minimum length is the sum of the field sizes the method then
 * reads, so the read order and those constants must change together.
 */
namespace Galmeria.Cosmos.Streamer1
{
    /// <summary>
    /// Adds no state of its own; every request goes through the NautilusProtocol base built from
    /// the endpoint given to the constructor.
    /// </summary>
    internal class DFUProtocol : NautilusProtocol
    {
        internal DFUProtocol(ProtocolEndpoint t) : base(t) { }

        public virtual bool DfuStatus(out uint Mode, out int WriteFree, out int ReadAvailable)
        {
            // Out values are cleared before any I/O, so a false return always leaves callers with
            // zeros rather than partial results.
            Mode = 0;
            WriteFree = 0;
            ReadAvailable = 0;

            byte[] sendOpcodes = Opcodes_DfuStatus;
            int expectMinLength = LengthRecv_DfuStatus;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            // On failure, nothing in the reply is read and the method exits before touching the
            // answer stream.
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            // The reply layout is uint, int, int; three 4-byte fields give the 12-byte minimum in
            // LengthRecv_DfuStatus.
            Mode = answer.GetUInt();
            WriteFree = answer.GetInt();
            ReadAvailable = answer.GetInt();

            return true;
        }

        /// <summary>
        /// Sends the bare opcode with no arguments and expects no reply payload, so the result only
        /// reports whether the exchange succeeded.
        /// </summary>
        public virtual bool DfuArchive()
        {
            byte[] sendOpcodes = Opcodes_DfuArchive;
            int expectMinLength = LengthRecv_DfuArchive;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            return true;
        }

        public virtual bool DfuUpgrade(uint DfuSize, out uint Error)
        {
            Error = 0;

            byte[] sendOpcodes = Opcodes_DfuUpgrade;
            int expectMinLength = LengthRecv_DfuUpgrade;

            var stream = new ByteStream(sendOpcodes);
            // The requested size follows the opcode; the 4-byte reply holds a single error code
            // read as uint.
            stream.Put(DfuSize);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Error = answer.GetUInt();

            return true;
        }

        /// <summary>
        /// Request layout is opcode, Index, Count, then the data buffer; the reply is a single
        /// 4-byte status.
        /// </summary>
        public virtual bool DfuWrite(uint Index, uint Count, byte[] Data, out uint Status)
        {
            Status = 0;

            byte[] sendOpcodes = Opcodes_DfuWrite;
            int expectMinLength = LengthRecv_DfuWrite;

            var stream = new ByteStream(sendOpcodes);
            stream.Put(Index);
            stream.Put(Count);
            // The buffer is passed with a fixed size of 256, independent of Count, so the request
            // size does not shrink with a shorter Count.
            stream.Put(Data, 256);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Status = answer.GetUInt();

            return true;
        }

        /// <summary>
        /// Sends only Count, but the reply parsing does not depend on it: 256 data bytes plus a
        /// 4-byte status give the 260-byte minimum.
        /// </summary>
        public virtual bool DfuRead(uint Count, out byte[] Data, out uint Status)
        {
            Data = null;
            Status = 0;

            byte[] sendOpcodes = Opcodes_DfuRead;
            int expectMinLength = LengthRecv_DfuRead;

            var stream = new ByteStream(sendOpcodes);
            stream.Put(Count);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            // Always reads 256 bytes whatever Count was, then the status that follows them;
            // callers must use Count themselves to know how much of Data is meaningful.
            Data = answer.GetByte(256);
            Status = answer.GetUInt();

            return true;
        }

        public virtual bool DfuClose()
        {
            byte[] sendOpcodes = Opcodes_DfuClose;
            int expectMinLength = LengthRecv_DfuClose;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Two 4-byte counters make up the 8-byte reply, read as Completed then Total.
        /// </summary>
        public virtual bool DfuProgress(out uint Completed, out uint Total)
        {
            Completed = 0;
            Total = 0;

            byte[] sendOpcodes = Opcodes_DfuProgress;
            int expectMinLength = LengthRecv_DfuProgress;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Completed = answer.GetUInt();
            Total = answer.GetUInt();

            return true;
        }

        /// <summary>
        /// Request layout is opcode, 16-bit Address, 16-bit Length, then Data passed with a fixed
        /// size of 128 elements; the reply is one status byte.
        /// </summary>
        public virtual bool DfuRequestPsKeyWrite(System.UInt16 Address, System.UInt16 Length, System.UInt16[] Data, out byte Status)
        {
            Status = 0;

            byte[] sendOpcodes = Opcodes_DfuRequestPsKeyWrite;
            int expectMinLength = LengthRecv_DfuRequestPsKeyWrite;

            var stream = new ByteStream(sendOpcodes);
            stream.Put(Address);
            stream.Put(Length);
            stream.Put(Data, 128);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Status = answer.GetByte();

            return true;
        }

        /// <summary>
        /// Sends only the 16-bit address and gets back one status byte; no key contents come back
        /// in this reply.
        /// </summary>
        public virtual bool DfuRequestPsKeyRead(System.UInt16 Address, out byte Status)
        {
            Status = 0;

            byte[] sendOpcodes = Opcodes_DfuRequestPsKeyRead;
            int expectMinLength = LengthRecv_DfuRequestPsKeyRead;

            var stream = new ByteStream(sendOpcodes);
            stream.Put(Address);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Status = answer.GetByte();

            return true;
        }

        /// <summary>
        /// Reply layout is Address, Length, then 128 ushort values: 2 + 2 + 128 × 2 = 260 bytes,
        /// matching LengthRecv_DfuReadPsKeyBuffer.
        /// </summary>
        public virtual bool DfuReadPsKeyBuffer(out System.UInt16 Address, out System.UInt16 Length, out ushort[] Data)
        {
            Address = 0;
            Length = 0;
            Data = null;

            byte[] sendOpcodes = Opcodes_DfuReadPsKeyBuffer;
            int expectMinLength = LengthRecv_DfuReadPsKeyBuffer;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            Address = answer.GetUShort();
            Length = answer.GetUShort();
            // Reads all 128 entries regardless of the Length just read, so callers must trim Data
            // by Length themselves.
            Data = answer.GetUShort(128);

            return true;
        }

        /// <summary>
        /// Four consecutive uints give the 16-byte minimum and are read as heap size, heap usage,
        /// then the two stack figures.
        /// </summary>
        public virtual bool DfuDebug(out uint HeapSize, out uint HeapUsage, out uint StackUsageApp, out uint StackUsageDfu)
        {
            HeapSize = 0;
            HeapUsage = 0;
            StackUsageApp = 0;
            StackUsageDfu = 0;

            byte[] sendOpcodes = Opcodes_DfuDebug;
            int expectMinLength = LengthRecv_DfuDebug;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            HeapSize = answer.GetUInt();
            HeapUsage = answer.GetUInt();
            StackUsageApp = answer.GetUInt();
            StackUsageDfu = answer.GetUInt();

            return true;
        }

        public virtual bool DfuGetCsrVersion(out char[] CsrVersion)
        {
            CsrVersion = null;

            byte[] sendOpcodes = Opcodes_DfuGetCsrVersion;
            int expectMinLength = LengthRecv_DfuGetCsrVersion;

            var stream = new ByteStream(sendOpcodes);
            ByteStream answer;
            if (!this.SendAndReceive(stream, out answer, sendOpcodes, expectMinLength))
            {
                return false;
            }

            // Reads a fixed 16-element char array, sized to the 16-byte minimum reply; any padding
            // in it is left to the caller.
            CsrVersion = answer.GetChar(16);

            return true;
        }

        /// <summary>
        /// All opcodes share the first byte; the second byte numbers the commands from 0x00 to 0x0B
        /// in the same order as the methods above.
        /// </summary>
        private static readonly byte[] Opcodes_DfuStatus = { 0x17, 0x00 };
        private static readonly byte[] Opcodes_DfuArchive = { 0x17, 0x01 };
        private static readonly byte[] Opcodes_DfuUpgrade = { 0x17, 0x02 };
        private static readonly byte[] Opcodes_DfuWrite = { 0x17, 0x03 };
        private static readonly byte[] Opcodes_DfuRead = { 0x17, 0x04 };
        private static readonly byte[] Opcodes_DfuClose = { 0x17, 0x05 };
        private static readonly byte[] Opcodes_DfuProgress = { 0x17, 0x06 };
        private static readonly byte[] Opcodes_DfuRequestPsKeyWrite = { 0x17, 0x07 };
        private static readonly byte[] Opcodes_DfuRequestPsKeyRead = { 0x17, 0x08 };
        private static readonly byte[] Opcodes_DfuReadPsKeyBuffer = { 0x17, 0x09 };
        private static readonly byte[] Opcodes_DfuDebug = { 0x17, 0x0A };
        private static readonly byte[] Opcodes_DfuGetCsrVersion = { 0x17, 0x0B };
        /// <summary>
        /// Minimum reply lengths passed to SendAndReceive. Each equals the total size of the fields
        /// its method reads, and 0 marks commands whose reply carries no payload.
        /// </summary>
        private const int LengthRecv_DfuStatus = 12;
        private const int LengthRecv_DfuArchive = 0;
        private const int LengthRecv_DfuUpgrade = 4;
        private const int LengthRecv_DfuWrite = 4;
        private const int LengthRecv_DfuRead = 260;
        private const int LengthRecv_DfuClose = 0;
        private const int LengthRecv_DfuProgress = 8;
        private const int LengthRecv_DfuRequestPsKeyWrite = 1;
        private const int LengthRecv_DfuRequestPsKeyRead = 1;
        private const int LengthRecv_DfuReadPsKeyBuffer = 260;
        private const int LengthRecv_DfuDebug = 16;
        private const int LengthRecv_DfuGetCsrVersion = 16;
    }
}
