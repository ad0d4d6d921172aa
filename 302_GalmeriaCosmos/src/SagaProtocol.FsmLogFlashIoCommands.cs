/*
 * Wraps device commands as request and reply exchanges over the base class's SendAndReceive, with
 * one public virtual method per command, grouped by region. Every method takes the same path: it
 * sets its out values to zero or null, builds a ByteStream that starts with the command's opcode
 * bytes from a static field on SagaProtocol, and appends its arguments in wire order. It then
 * sends the stream with the expected reply length and reads the reply fields in a fixed order. A
 * false return means the exchange failed or reading the reply threw. The methods keep no fields of
 * their own, and nothing here enforces an order between commands.
 */
using System;

namespace Galmeria.Cosmos
{
    public partial class SagaProtocol : NautilusProtocol
    {
#region NautilusHandlers

        /// <summary>
        /// Sends the bare opcode with no arguments and expects a one-byte reply, which it returns
        /// as Status without interpreting it. The next six methods have exactly this shape and
        /// differ only in the opcode field they send.
        /// </summary>
        public virtual bool BtControlFSMRequestBoot(out byte Status)
        {
            // An out parameter must be assigned before any return, so Status starts at 0. A caller
            // that ignores the return value sees 0 after a failed exchange.
            Status = 0;

            // Opcodes is used twice: it seeds the request stream, and it is passed on to
            // SendAndReceive together with the reply length.
            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMRequestBoot;
            // One reply byte is expected, which matches the single GetByte call below.
            int LengthRecv = 1;

            // The stream is seeded with the opcode bytes, so anything added with Put afterwards
            // follows the opcode in the request.
            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            // If the base exchange fails, the method returns before the try block and never
            // touches Recv.
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            // Any exception thrown while reading the reply is caught here and reported as false,
            // so it never reaches the caller.
            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same exchange as the boot request under a different opcode: no payload and one reply
        /// byte. The byte is passed through raw, and this method does not decide what any
        /// particular value means.
        /// </summary>
        public virtual bool BtControlFSMIsIdle(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMIsIdle;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No-argument command with a one-byte Status reply. It differs from BtControlFSMOff only
        /// in the opcode it sends.
        /// </summary>
        public virtual bool BtControlFSMOn(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMOn;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counterpart of BtControlFSMOn with its own opcode. The request has no payload and the
        /// reply is one Status byte.
        /// </summary>
        public virtual bool BtControlFSMOff(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMOff;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No-argument query that returns the single reply byte as Status. The caller must
        /// interpret that byte, because no boolean is derived from it here.
        /// </summary>
        public virtual bool BtControlFSMIsOn(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMIsOn;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No-argument command with a one-byte Status reply. Nothing beyond the opcode is sent.
        /// </summary>
        public virtual bool BtControlFSMPairing(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMPairing;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends no address. Clearing a single entry by address is done by
        /// BtControlFSMClearPairing, which uses a different opcode and has no reply payload.
        /// </summary>
        public virtual bool BtControlFSMClearPairings(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMClearPairings;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The only command in this region that carries a one-byte argument. Command follows the
        /// opcode, and the reply is again a single Status byte.
        /// </summary>
        public virtual bool BtControlFSMConfigure(byte Command, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMConfigure;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            // The argument follows the opcode directly, so reordering or adding Put calls here
            // changes the request layout the device receives.
            Send.Put(Command);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike its neighbours, this method has no out parameters and reads no Status. With
        /// LengthRecv set to 0, a true result only means the base exchange succeeded.
        /// </summary>
        public virtual bool BtControlFSMClearPairing(char[] Addr)
        {
            byte[] Opcodes = SagaProtocol.Opcodes_BtControlFSMClearPairing;
            int LengthRecv = 0;

            ByteStream Send = new ByteStream(Opcodes);
            // Addr is written through the Put overload that takes a width, here 12. FlashOpen uses
            // the same width for its Password.
            Send.Put(Addr, 12);

            ByteStream Recv = null;
            // Because no reply bytes are expected, the result of this call is the whole result of
            // the method.
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            return true;
        }
#endregion
#region Log

        /// <summary>
        /// Expects two reply bytes and reads them as one ushort Count, so the largest count that
        /// can be reported is 65535. The FSM Id arguments of the following methods are ushort as
        /// well.
        /// </summary>
        public virtual bool FsmCount(out ushort Count)
        {
            Count = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmCount;
            int LengthRecv = 2;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Count = Recv.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends the ushort Id after the opcode. The reply is read as a 32-char Name followed by
        /// three ushort counts in the order state, transition, trigger.
        /// </summary>
        public virtual bool FsmInfo(ushort Id, out char[] Name, out ushort StateCount, out ushort TransitionCount, out ushort TriggerCount)
        {
            // All four outs are reset first. If reading fails partway through, fields read before
            // the failure keep their values even though false is returned.
            Name = null;
            StateCount = 0;
            TransitionCount = 0;
            TriggerCount = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmInfo;
            // The expected length comes from the shared LengthRecv_FsmInfo constant rather than a
            // literal. If the read layout below changes, that constant has to change with it.
            int LengthRecv = SagaProtocol.LengthRecv_FsmInfo;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // Name is taken as a fixed 32-char block, and no trimming happens here, so any
                // padding inside it stays in the array.
                Name = Recv.GetChar(32);
                StateCount = Recv.GetUShort();
                TransitionCount = Recv.GetUShort();
                TriggerCount = Recv.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Addresses one state within one machine by appending Id and then State, both ushort. The
        /// reply holds a 64-char Name, the ushorts Initial, Parent and Sibling, and a one-byte
        /// Parallel.
        /// </summary>
        public virtual bool FsmStateInfo(ushort Id, ushort State, out char[] Name, out ushort Initial, out ushort Parent, out ushort Sibling, out byte Parallel)
        {
            Name = null;
            Initial = 0;
            Parent = 0;
            Sibling = 0;
            // Every out is reset before the exchange, so a transport failure leaves zeros and a
            // null Name.
            Parallel = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmStateInfo;
            // The reply length again comes from a shared constant, LengthRecv_FsmStateInfo, and it
            // must cover the five fields read below.
            int LengthRecv = SagaProtocol.LengthRecv_FsmStateInfo;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            // The Puts run in Id-then-State order. Swapping them would query a different state, or
            // a different machine.
            Send.Put(State);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // Name here is 64 chars wide, twice the width FsmInfo uses. If this width does not
                // match the reply layout, every field after it shifts.
                Name = Recv.GetChar(64);
                Initial = Recv.GetUShort();
                Parent = Recv.GetUShort();
                Sibling = Recv.GetUShort();
                Parallel = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a single 256-char block, and the expected length of 256 matches the GetChar count.
        /// The names come back as one array and are not split here.
        /// </summary>
        public virtual bool FsmActiveStateNames(ushort Id, out char[] Name)
        {
            Name = null;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmActiveStateNames;
            int LengthRecv = 256;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Name = Recv.GetChar(256);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the raw 64-byte block as States. The expected length and the GetByte count are
        /// both 64 and must change together.
        /// </summary>
        public virtual bool FsmActiveStates(ushort Id, out byte[] States)
        {
            States = null;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmActiveStates;
            int LengthRecv = 64;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                States = Recv.GetByte(64);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Status, then Entries, then a 256-byte Data block, which gives 1 + 1 + 256 = 258,
        /// the LengthRecv value. Data is always requested at the full 256 bytes, whatever Entries
        /// reports.
        /// </summary>
        public virtual bool FsmReadLog(ushort Id, out byte Status, out byte Entries, out byte[] Data)
        {
            Status = 0;
            Entries = 0;
            Data = null;

            byte[] Opcodes = SagaProtocol.Opcodes_FsmReadLog;
            int LengthRecv = 258;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // Status comes first here, whereas DebugLoggerReadEntries reads its Data block
                // first and its Status last.
                Status = Recv.GetByte();
                Entries = Recv.GetByte();
                Data = Recv.GetByte(256);
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region Debug_service

        /// <summary>
        /// Returns the logger count as one byte, so at most 255 can be reported. The logger Id
        /// arguments of the methods below are bytes too.
        /// </summary>
        public virtual bool DebugLoggerCount(out byte Count)
        {
            Count = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerCount;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Count = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes one logger Id byte and reads a 32-char Descriptor. The expected length of 32
        /// matches the GetChar width.
        /// </summary>
        public virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor)
        {
            Descriptor = null;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerInfo;
            int LengthRecv = 32;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Descriptor = Recv.GetChar(32);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-logger query: the Id byte selects the logger, and the single reply byte is its
        /// source count.
        /// </summary>
        public virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount)
        {
            SourceCount = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerSourceCount;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                SourceCount = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Two selector bytes go out, the logger Id first and then SourceId. Swapping the Put calls
        /// would address a different source. The reply is a 32-char Descriptor, the same as in
        /// DebugLoggerInfo.
        /// </summary>
        public virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor)
        {
            Descriptor = null;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerSourceInfo;
            int LengthRecv = 32;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            Send.Put(SourceId);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Descriptor = Recv.GetChar(32);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the logger Id byte and reads four reply bytes as one uint TicksPerSecond. No
        /// conversion is applied here.
        /// </summary>
        public virtual bool DebugLoggerTimeResolution(byte Id, out uint TicksPerSecond)
        {
            TicksPerSecond = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerTimeResolution;
            int LengthRecv = 4;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                TicksPerSecond = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reply layout differs from FsmReadLog: 256 Data bytes come first, then Entries, then
        /// Status, for 256 + 1 + 1 = 258 bytes. The out parameters are declared in that same order.
        /// </summary>
        public virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte Status)
        {
            Data = null;
            Entries = 0;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerReadEntries;
            int LengthRecv = 258;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // Data is read first, so if this read throws, Entries and Status are left at 0.
                Data = Recv.GetByte(256);
                Entries = Recv.GetByte();
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The request carries only the logger Id and no entry index. The reply is a single Status
        /// byte.
        /// </summary>
        public virtual bool DebugLoggerDeleteEntry(byte Id, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerDeleteEntry;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same request shape as DebugLoggerTimeResolution, a single Id byte, with the four-byte
        /// uint reply returned as Time.
        /// </summary>
        public virtual bool DebugLoggerTime(byte Id, out uint Time)
        {
            Time = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_DebugLoggerTime;
            int LengthRecv = 4;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Time = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region FlashLog

        /// <summary>
        /// Sends Password through the width-12 Put, the same width used for Addr in
        /// BtControlFSMClearPairing, and returns one Status byte. Nothing in this method checks the
        /// password.
        /// </summary>
        public virtual bool FlashOpen(char[] Password, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashOpen;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            // Password is the only payload, so the request is the opcode followed by this
            // fixed-width field.
            Send.Put(Password, 12);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes no arguments and reads one uint Pages. The page numbers passed to the other flash
        /// methods are uints as well.
        /// </summary>
        public virtual bool FlashPageCount(out uint Pages)
        {
            Pages = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashPageCount;
            int LengthRecv = 4;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Pages = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes a uint Page and reads three uints, PageSize, SegmentCount and SegmentSize, so
        /// LengthRecv is 3 × 4 = 12. The values are returned as read, and none is derived from the
        /// others.
        /// </summary>
        public virtual bool FlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize)
        {
            PageSize = 0;
            SegmentCount = 0;
            SegmentSize = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashPageInfo;
            int LengthRecv = 12;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                PageSize = Recv.GetUInt();
                SegmentCount = Recv.GetUInt();
                SegmentSize = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The request is the opcode, Page, Segment, and then Data written with a width of 256, the
        /// same block size FlashRead returns. The reply is one Status byte.
        /// </summary>
        public virtual bool FlashWrite(uint Page, uint Segment, byte[] Data, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashWrite;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Segment);
            // Data goes through the width-256 Put overload, so the caller's array length does not
            // set the request's block width.
            Send.Put(Data, 256);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Status and then a 256-byte Data block, which gives 1 + 256 = 257. Data is read
        /// whatever value Status has, so interpreting Status is left to the caller.
        /// </summary>
        public virtual bool FlashRead(uint Page, uint Segment, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashRead;
            int LengthRecv = 257;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Segment);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
                // If this read throws, Status has already been set, yet the method still returns
                // false and Data stays null.
                Data = Recv.GetByte(256);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Erases a whole page: the request carries Page with no segment, and one Status byte comes
        /// back.
        /// </summary>
        public virtual bool FlashErasePage(uint Page, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashErasePage;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps one uint Address to Page, Segment and Offset. These are three uints followed by a
        /// Status byte, for 3 × 4 + 1 = 13 reply bytes.
        /// </summary>
        public virtual bool FlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status)
        {
            Page = 0;
            Segment = 0;
            Offset = 0;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_FlashAddressInfo;
            int LengthRecv = 13;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Address);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Page = Recv.GetUInt();
                Segment = Recv.GetUInt();
                Offset = Recv.GetUInt();
                // Status comes last in this reply, unlike FlashRead, which reads it first. Getting
                // the order wrong would swap the meaning of the bytes.
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region InputOutput

        /// <summary>
        /// Count is a four-byte uint here, wider than the byte-sized counts in the debug region.
        /// The analog Id arguments are uint to match.
        /// </summary>
        public virtual bool InputOutputAnalogOutputCount(out uint Count)
        {
            Count = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputCount;
            int LengthRecv = 4;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Count = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reply holds signed Value, Min and Max, then Type and State bytes, then a 16-char
        /// Descriptor. The expected length comes from the shared
        /// LengthRecv_InputOutputAnalogOutputGet constant.
        /// </summary>
        public virtual bool InputOutputAnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor)
        {
            Value = 0;
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            // Outs are reset first. A failure partway through the six reads leaves the earlier
            // fields filled while false is returned.
            Descriptor = null;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputGet;
            int LengthRecv = SagaProtocol.LengthRecv_InputOutputAnalogOutputGet;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // Value is read first. InputOutputAnalogInputInfo reads the same layout without
                // this leading field.
                Value = Recv.GetInt();
                Min = Recv.GetInt();
                Max = Recv.GetInt();
                Type = Recv.GetByte();
                State = Recv.GetByte();
                Descriptor = Recv.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends Id and then the signed Value. Nothing here compares Value with the Min and Max
        /// that InputOutputAnalogOutputGet reports.
        /// </summary>
        public virtual bool InputOutputAnalogOutputSet(uint Id, int Value, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputSet;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            Send.Put(Value);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enable is a raw byte appended after Id and sent as given. The method returns the
        /// one-byte Status.
        /// </summary>
        public virtual bool InputOutputAnalogOutputEnable(uint Id, byte Enable, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputEnable;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            Send.Put(Enable);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counterpart of InputOutputAnalogOutputCount: it takes no arguments and reads a four-byte
        /// uint reply.
        /// </summary>
        public virtual bool InputOutputAnalogInputCount(out uint Count)
        {
            Count = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogInputCount;
            int LengthRecv = 4;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Count = Recv.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Has the same tail as InputOutputAnalogOutputGet (Min, Max, Type, State and a 16-char
        /// Descriptor) but no leading Value. Current input values come from
        /// InputOutputAnalogInputGet.
        /// </summary>
        public virtual bool InputOutputAnalogInputInfo(uint Id, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor)
        {
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            Descriptor = null;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogInputInfo;
            // The length comes from its own shared constant, which is separate from the
            // output-side one even though the field list overlaps.
            int LengthRecv = SagaProtocol.LengthRecv_InputOutputAnalogInputInfo;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Min = Recv.GetInt();
                Max = Recv.GetInt();
                Type = Recv.GetByte();
                State = Recv.GetByte();
                Descriptor = Recv.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reply is a signed int Value followed by Status, 4 + 1 = 5 bytes. Value is assigned
        /// before Status is read, so a throw on Status returns false with Value already filled.
        /// </summary>
        public virtual bool InputOutputAnalogInputGet(uint Id, out int Value, out byte Status)
        {
            Value = 0;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogInputGet;
            int LengthRecv = 5;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Value = Recv.GetInt();
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same request shape as InputOutputAnalogOutputEnable, Id then a raw Enable byte, sent
        /// under the input-side opcode.
        /// </summary>
        public virtual bool InputOutputAnalogInputEnable(uint Id, byte Enable, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogInputEnable;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            Send.Put(Enable);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scaling is a ushort, so the reply is 2 + 1 = 3 bytes with Status last. Id is a uint, as
        /// in the other analog methods.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingGet(uint Id, out ushort Scaling, out byte Status)
        {
            Scaling = 0;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputScalingGet;
            int LengthRecv = 3;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Scaling = Recv.GetUShort();
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends Id and then the ushort Scaling, so the parameter type limits the sendable range
        /// to 0 through 65535.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingSet(uint Id, ushort Scaling, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_InputOutputAnalogOutputScalingSet;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Id);
            Send.Put(Scaling);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the port count as one byte. Ports are addressed by a single byte in every GPIO
        /// method below.
        /// </summary>
        public virtual bool NautilusGPIOGetPorts(out byte Ports)
        {
            Ports = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOGetPorts;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Ports = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the pin count of the given port as one byte, selected by the Port byte.
        /// </summary>
        public virtual bool NautilusGPIOGetPins(byte Port, out byte Pins)
        {
            Pins = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOGetPins;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Pins = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Port and Pin are appended in that order. Clearing and setting a pin differ only in the
        /// opcode sent.
        /// </summary>
        public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOClearOutputPin;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same request as NautilusGPIOClearOutputPin under its own opcode. The reply is one Status
        /// byte.
        /// </summary>
        public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOSetOutputPin;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Status and then Value, one byte each. This is the reverse of CodecControlRead,
        /// which reads Value first.
        /// </summary>
        public virtual bool NautilusGPIOReadPin(byte Port, byte Pin, out byte Status, out byte Value)
        {
            Status = 0;
            Value = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPin;
            int LengthRecv = 2;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
                Value = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads two 32-byte arrays, Status then Value, for 32 + 32 = 64 bytes. The split point is
        /// fixed at 32, so the first half of the reply always lands in Status.
        /// </summary>
        public virtual bool NautilusGPIOReadPort(byte Port, out byte[] Status, out byte[] Value)
        {
            Status = null;
            Value = null;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPort;
            int LengthRecv = 64;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte(32);
                Value = Recv.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends three bytes: Port, Pin, then Config. The Config byte goes out as given, and one
        /// Status byte is returned.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePin(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOConfigurePin;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);
            Send.Put(Config);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Status first and then Config, one byte each, for the pin selected by Port and Pin.
        /// </summary>
        public virtual bool NautilusGPIOReadPinConfig(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = 0;
            Config = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPinConfig;
            int LengthRecv = 2;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
                Config = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same 32 + 32 split as NautilusGPIOReadPort, with Config in the second half of
        /// the reply.
        /// </summary>
        public virtual bool NautilusGPIOReadPortConfig(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPortConfig;
            int LengthRecv = 64;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte(32);
                Config = Recv.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same request shape as NautilusGPIOConfigurePin but with its own opcode, so the same
        /// Config byte goes to a different command.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePinPeriph(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOConfigurePinPeriph;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);
            Send.Put(Config);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads Status and then Config for one pin, like NautilusGPIOReadPinConfig, but under the
        /// Periph opcode.
        /// </summary>
        public virtual bool NautilusGPIOReadPinPeriph(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = 0;
            Config = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPinPeriph;
            int LengthRecv = 2;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);
            Send.Put(Pin);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
                Config = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same 32 + 32 split as the other port reads, with Status first and Config second.
        /// </summary>
        public virtual bool NautilusGPIOReadPortPeriph(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;

            byte[] Opcodes = SagaProtocol.Opcodes_NautilusGPIOReadPortPeriph;
            int LengthRecv = 64;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Port);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte(32);
                Config = Recv.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region codec_control

        /// <summary>
        /// Reads a register addressed by Page and then Address. The reply is Value first, then
        /// Status.
        /// </summary>
        public virtual bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status)
        {
            Value = 0;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_CodecControlRead;
            int LengthRecv = 2;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Address);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Value = Recv.GetByte();
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends Page, Address and Value in that order and reads a single Status byte.
        /// </summary>
        public virtual bool CodecControlWrite(byte Page, byte Address, byte Value, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_CodecControlWrite;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Address);
            Send.Put(Value);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length is sent, but the reply is always read as 16 Value bytes plus Status, 16 + 1 = 17.
        /// Value therefore has 16 entries whatever Length asks for.
        /// </summary>
        public virtual bool CodecControlReadArray(byte Page, byte Address, byte Length, out byte[] Value, out byte Status)
        {
            Value = null;
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_CodecControlReadArray;
            int LengthRecv = 17;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Address);
            Send.Put(Length);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                // The width of 16 is fixed here and in CodecControlWriteArray, and it must agree
                // with LengthRecv minus the trailing Status byte.
                Value = Recv.GetByte(16);
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length travels as its own byte before Value, and Value is written with a width of 16,
        /// which matches the read side.
        /// </summary>
        public virtual bool CodecControlWriteArray(byte Page, byte Address, byte Length, byte[] Value, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_CodecControlWriteArray;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Page);
            Send.Put(Address);
            Send.Put(Length);
            Send.Put(Value, 16);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes no arguments and returns a single Status byte.
        /// </summary>
        public virtual bool CodecControlReset(out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_CodecControlReset;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region LedTest

        /// <summary>
        /// The Index byte selects an LED. Like every method in this region, it answers with one
        /// Status byte.
        /// </summary>
        public virtual bool LedTestServiceSelectLED(byte Index, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_LedTestServiceSelectLED;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Index);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Enable byte is sent as given after the opcode.
        /// </summary>
        public virtual bool LedTestServiceSetLEDStatus(byte Enable, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_LedTestServiceSetLEDStatus;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Enable);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Index byte selects an RGB entry. The request shape matches LedTestServiceSelectLED,
        /// but the opcode differs.
        /// </summary>
        public virtual bool LedTestServiceSelectRgb(byte Index, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_LedTestServiceSelectRgb;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Index);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Level is a single byte, so only 0 through 255 can be sent.
        /// </summary>
        public virtual bool LedTestServiceSetColorLevel(byte Level, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_LedTestServiceSetColorLevel;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Level);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Duration is a ushort, the only two-byte argument in this region.
        /// </summary>
        public virtual bool LedTestServiceSetDuration(ushort Duration, out byte Status)
        {
            Status = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_LedTestServiceSetDuration;
            int LengthRecv = 1;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Duration);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Status = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
#endregion
#region CoronaSelfTest

        /// <summary>
        /// Reads Timeout and Delta as uints and State as one byte, for 4 + 4 + 1 = 9 reply bytes. A
        /// failure after the first read leaves the earlier outs filled.
        /// </summary>
        public virtual bool SelfTestWatchdogInfo(out uint Timeout, out uint Delta, out byte State)
        {
            Timeout = 0;
            Delta = 0;
            State = 0;

            byte[] Opcodes = SagaProtocol.Opcodes_SelfTestWatchdogInfo;
            int LengthRecv = 9;

            ByteStream Send = new ByteStream(Opcodes);
            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            try
            {
                Timeout = Recv.GetUInt();
                Delta = Recv.GetUInt();
                State = Recv.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a uint Duration and expects no reply payload, like BtControlFSMClearPairing. The
        /// return value reports only whether the base exchange succeeded, and Recv is never read.
        /// </summary>
        public virtual bool SelfTestWatchdogTest(uint Duration)
        {
            byte[] Opcodes = SagaProtocol.Opcodes_SelfTestWatchdogTest;
            int LengthRecv = 0;

            ByteStream Send = new ByteStream(Opcodes);
            Send.Put(Duration);

            ByteStream Recv = null;
            if (!base.SendAndReceive(Send, out Recv, Opcodes, LengthRecv))
                return false;

            return true;
        }
#endregion
    }
}
