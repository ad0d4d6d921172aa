/*
 * Wraps the device's commands for state-machine inspection, debug loggers, flash pages, analog
 * inputs and outputs, GPIO ports, codec registers, self-tests and SPI as typed methods on
 * OlympusProtocol. Every method follows one pattern. It resets its out values, builds a ByteStream
 * seeded with the command's static opcode bytes, appends the request arguments in parameter order,
 * and passes that stream to the base SendAndReceive together with the same opcodes and an expected
 * reply length. When the exchange succeeds, the reply stream is read field by field in a fixed
 * order, and any exception during reading is turned into a false return. This code keeps no state
 * of its own between calls. The bool result reports only whether the exchange and parsing
 * succeeded; any Status byte from the device is passed back uninterpreted.
 */
using System;
namespace Galmeria.Cosmos
{
    public partial class OlympusProtocol : NautilusProtocol // Olympus class
{
        ////////////////////////////
// Generated source for class FsmInfo

/// <param name="Id">I_TYPE_UINT16</param>
/// <param name="Name">O_TYPE_CHAR</param>
/// <param name="StateCount">O_TYPE_UINT16</param>
/// <param name="TransitionCount">O_TYPE_UINT16</param>
/// <param name="TriggerCount">O_TYPE_UINT16</param>
        public virtual bool FsmInfo(ushort Id,
        out char[] Name,
        out ushort StateCount,
        out ushort TransitionCount,
        out ushort TriggerCount)
        {
            // C# requires every out parameter to be assigned before any return. These null and
            // zero values are what a caller sees when the send fails.
            Name = null;
            StateCount = 0x0;
            TransitionCount = 0x0;
            TriggerCount = 0x0;
            // The opcode bytes and the expected reply length are static members of the class. The
            // same opcode array both seeds the request stream and is passed to SendAndReceive, so
            // the two must stay the same object.
            byte[] Opcodes_FsmInfo = OlympusProtocol.Opcodes_FsmInfo;
            int LengthRecv = OlympusProtocol.LengthRecv_FsmInfo;
            // The request is the opcode bytes followed by Id. The order of Put calls defines the
            // request layout on the wire.
            ByteStream sStream = new ByteStream(Opcodes_FsmInfo);
            sStream.Put(Id);
            ByteStream rStream;
            // On a false result rStream is never read, and the caller gets the defaults set above.
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FsmInfo, LengthRecv))
                return false;
            try
            {
                // Each Get advances through the reply, so the reads must follow the device's field
                // order. The order is 32 name characters, then the state, transition and trigger
                // counts as 16-bit values.
                Name = rStream.GetChar(32);
                StateCount = rStream.GetUShort();
                TransitionCount = rStream.GetUShort();
                TriggerCount = rStream.GetUShort();
            }
            catch
            {
                // Any exception while reading turns into false, for example when the reply is
                // shorter than the fields requested. Fields assigned before the failing read keep
                // their parsed values; they are not reset to the defaults.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FsmStateInfo

        public virtual bool FsmStateInfo(ushort Id,
        ushort State,
        out char[] Name,
        out ushort Initial,
        out ushort Parent,
        out ushort Sibling,
        out byte Parallel)
        {
            // Same default-before-send rule as FsmInfo: null name and zero numeric fields on any
            // false return from the send step.
            Name = null;
            Initial = 0x0;
            Parent = 0x0;
            Sibling = 0x0;
            Parallel = 0x0;
            byte[] Opcodes_FsmStateInfo = OlympusProtocol.Opcodes_FsmStateInfo;
            // The literal 71 matches the reads below exactly: 64 name characters, plus three
            // 16-bit values (6 bytes), plus one byte for Parallel, gives 71.
            int LengthRecv = 71;
            ByteStream sStream = new ByteStream(Opcodes_FsmStateInfo);
            // The machine Id comes first, then State; both are 16-bit. Swapping these two Put
            // calls would address a different state.
            sStream.Put(Id);
            sStream.Put(State);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FsmStateInfo, LengthRecv))
                return false;
            try
            {
                // Name is taken at a fixed width of 64 characters, twice the width used by
                // FsmInfo. No trimming is done here, so any padding in the reply stays in the
                // array.
                Name = rStream.GetChar(64);
                Initial = rStream.GetUShort();
                Parent = rStream.GetUShort();
                Sibling = rStream.GetUShort();
                // Parallel is the final single byte. Reading it before the three ushorts would
                // shift every field.
                Parallel = rStream.GetByte();
            }
            catch
            {
                // A failure here can leave Name and the ushort fields filled while Parallel stays
                // zero.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FsmActiveStateNames

        public virtual bool FsmActiveStateNames(ushort Id,
        out char[] Name)
        {
            Name = null;
            byte[] Opcodes_FsmActiveStateNames = OlympusProtocol.Opcodes_FsmActiveStateNames;
            // The same constant sets both the requested reply length and the number of characters
            // read, so the whole reply body becomes one character array.
            int LengthRecv = OlympusProtocol.LengthRecv_FsmActiveStateNames;
            ByteStream sStream = new ByteStream(Opcodes_FsmActiveStateNames);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FsmActiveStateNames, LengthRecv))
                return false;
            try
            {
                // The width is LengthRecv itself, so changing LengthRecv_FsmActiveStateNames
                // changes both what is requested and what is parsed.
                Name = rStream.GetChar(LengthRecv);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FsmActiveStates

        public virtual bool FsmActiveStates(ushort Id,
        out byte[] States)
        {
            States = null;
            byte[] Opcodes_FsmActiveStates = OlympusProtocol.Opcodes_FsmActiveStates;
            // 64 bytes are expected, and the same 64 are read below as one raw array with no
            // further decoding.
            int LengthRecv = 64;
            ByteStream sStream = new ByteStream(Opcodes_FsmActiveStates);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FsmActiveStates, LengthRecv))
                return false;
            try
            {
                // States is returned exactly as received. Interpreting the bytes is left to the
                // caller.
                States = rStream.GetByte(64);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FsmReadLog

        public virtual bool FsmReadLog(ushort Id,
        out byte Status,
        out byte Entries,
        out byte[] Data)
        {
            Status = 0x0;
            Entries = 0x0;
            Data = null;
            byte[] Opcodes_FsmReadLog = OlympusProtocol.Opcodes_FsmReadLog;
            // 258 bytes are requested. Status and Entries take the first two, and the rest is read
            // as a data block.
            int LengthRecv = 258;
            ByteStream sStream = new ByteStream(Opcodes_FsmReadLog);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FsmReadLog, LengthRecv))
                return false;
            try
            {
                // The order is status, entries, then data. DebugLoggerReadEntries reads the same
                // kinds of fields in the reverse order, so the two parsers cannot be swapped.
                Status = rStream.GetByte();
                Entries = rStream.GetByte();
                // The block width comes from LengthRecv_FsmActiveStateNames, a constant shared by
                // several bulk fields in this file. Changing it affects every command that uses
                // it.
                Data = rStream.GetByte(LengthRecv_FsmActiveStateNames);
            }
            catch
            {
                // A short reply can leave Status and Entries set and Data null.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerCount

        public virtual bool DebugLoggerCount(out byte Count)
        {
            // There are no request arguments: the request holds only the opcode bytes.
            Count = 0x0;
            byte[] Opcodes_DebugLoggerCount = OlympusProtocol.Opcodes_DebugLoggerCount;
            // The reply is a single byte, and that byte is the count.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerCount);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerCount, LengthRecv))
                return false;
            try
            {
                // Count is a byte, so at most 255 can be reported.
                Count = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerInfo

        public virtual bool DebugLoggerInfo(byte Id,
        out char[] Descriptor)
        {
            Descriptor = null;
            byte[] Opcodes_DebugLoggerInfo = OlympusProtocol.Opcodes_DebugLoggerInfo;
            // 32 bytes are expected, and all of them are consumed as descriptor characters.
            int LengthRecv = 32;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerInfo);
            // The logger Id is a single byte here, unlike the 16-bit Id used by the state-machine
            // commands.
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerInfo, LengthRecv))
                return false;
            try
            {
                // A fixed width of 32 characters; the result is not trimmed.
                Descriptor = rStream.GetChar(32);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerSourceCount

        public virtual bool DebugLoggerSourceCount(byte Id,
        out byte SourceCount)
        {
            SourceCount = 0x0;
            byte[] Opcodes_DebugLoggerSourceCount = OlympusProtocol.Opcodes_DebugLoggerSourceCount;
            // A one-byte reply carries the source count for the given logger.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerSourceCount);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerSourceCount, LengthRecv))
                return false;
            try
            {
                // The source count is a byte, so valid source ids passed to DebugLoggerSourceInfo
                // fit in a byte too.
                SourceCount = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerSourceInfo

        public virtual bool DebugLoggerSourceInfo(byte Id,
        byte SourceId,
        out char[] Descriptor)
        {
            Descriptor = null;
            byte[] Opcodes_DebugLoggerSourceInfo = OlympusProtocol.Opcodes_DebugLoggerSourceInfo;
            int LengthRecv = 32;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerSourceInfo);
            // The logger Id goes first, then SourceId. Reversing them would query a different
            // source.
            sStream.Put(Id);
            sStream.Put(SourceId);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerSourceInfo, LengthRecv))
                return false;
            try
            {
                // Descriptor width is 32 characters, the same as DebugLoggerInfo.
                Descriptor = rStream.GetChar(32);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerTimeResolution

        public virtual bool DebugLoggerTimeResolution(byte Id,
        out uint TicksPerSecond)
        {
            TicksPerSecond = 0x00000000;
            byte[] Opcodes_DebugLoggerTimeResolution = OlympusProtocol.Opcodes_DebugLoggerTimeResolution;
            // Four bytes are expected, one 32-bit unsigned value.
            int LengthRecv = 4;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerTimeResolution);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerTimeResolution, LengthRecv))
                return false;
            try
            {
                // TicksPerSecond is returned as read. Nothing in this method scales or validates
                // it.
                TicksPerSecond = rStream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerReadEntries

        public virtual bool DebugLoggerReadEntries(byte Id,
        out byte[] Data,
        out byte Entries,
        out byte Status)
        {
            Data = null;
            Entries = 0x0;
            Status = 0x0;
            byte[] Opcodes_DebugLoggerReadEntries = OlympusProtocol.Opcodes_DebugLoggerReadEntries;
            // This reply is also 258 bytes, the same size as FsmReadLog, but the fields are laid
            // out in a different order.
            int LengthRecv = 258;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerReadEntries);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerReadEntries, LengthRecv))
                return false;
            try
            {
                // The data block comes first, then Entries, then Status. The out parameters are
                // declared in that same order.
                Data = rStream.GetByte(LengthRecv_FsmActiveStateNames);
                Entries = rStream.GetByte();
                Status = rStream.GetByte();
            }
            catch
            {
                // A failure after the data block is read leaves Data set while Entries and Status
                // stay zero.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerDeleteEntry

        public virtual bool DebugLoggerDeleteEntry(byte Id,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_DebugLoggerDeleteEntry = OlympusProtocol.Opcodes_DebugLoggerDeleteEntry;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerDeleteEntry);
            // Only the logger Id is sent; the request carries no entry index.
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerDeleteEntry, LengthRecv))
                return false;
            try
            {
                // Status is returned raw. A true result only means the exchange and the read
                // succeeded, whatever value Status carries.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class DebugLoggerTime

        public virtual bool DebugLoggerTime(byte Id,
        out uint Time)
        {
            Time = 0x00000000;
            byte[] Opcodes_DebugLoggerTime = OlympusProtocol.Opcodes_DebugLoggerTime;
            // Four bytes are expected for one unsigned 32-bit time value.
            int LengthRecv = 4;
            ByteStream sStream = new ByteStream(Opcodes_DebugLoggerTime);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_DebugLoggerTime, LengthRecv))
                return false;
            try
            {
                // Time is read as a uint, so it wraps at 2^32 on the device side if it counts
                // upward; this method does not handle wrapping.
                Time = rStream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashOpen

        public virtual bool FlashOpen(char[] Password,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_FlashOpen = OlympusProtocol.Opcodes_FlashOpen;
            // A single status byte answers the open request.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_FlashOpen);
            // Password is written as a fixed-width field of 12 characters. How shorter or longer
            // arrays are fitted to that width is decided by ByteStream.Put.
            sStream.Put(Password, 12);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashOpen, LengthRecv))
                return false;
            try
            {
                // Status is the only result. A true return does not by itself mean the device
                // accepted the password.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashPageCount

        public virtual bool FlashPageCount(out uint Pages)
        {
            Pages = 0x00000000;
            byte[] Opcodes_FlashPageCount = OlympusProtocol.Opcodes_FlashPageCount;
            // Four bytes carry the page count as a uint.
            int LengthRecv = 4;
            ByteStream sStream = new ByteStream(Opcodes_FlashPageCount);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashPageCount, LengthRecv))
                return false;
            try
            {
                // Pages bounds the Page argument of the other flash commands only by convention;
                // none of them checks it here.
                Pages = rStream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashPageInfo

        public virtual bool FlashPageInfo(uint Page,
        out uint PageSize,
        out uint SegmentCount,
        out uint SegmentSize)
        {
            PageSize = 0x00000000;
            SegmentCount = 0x00000000;
            SegmentSize = 0x00000000;
            byte[] Opcodes_FlashPageInfo = OlympusProtocol.Opcodes_FlashPageInfo;
            // 12 bytes hold three unsigned 32-bit fields, 3 × 4 = 12.
            int LengthRecv = 12;
            ByteStream sStream = new ByteStream(Opcodes_FlashPageInfo);
            // Page is sent as a 32-bit value.
            sStream.Put(Page);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashPageInfo, LengthRecv))
                return false;
            try
            {
                // The fields are read in the order PageSize, SegmentCount, SegmentSize, and each
                // one consumes four bytes.
                PageSize = rStream.GetUInt();
                SegmentCount = rStream.GetUInt();
                SegmentSize = rStream.GetUInt();
            }
            catch
            {
                // A short reply can leave some of the three sizes set and the rest zero.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashWrite

        public virtual bool FlashWrite(uint Page,
        uint Segment,
        byte[] Data,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_FlashWrite = OlympusProtocol.Opcodes_FlashWrite;
            // The reply is only a status byte; no data is echoed back.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_FlashWrite);
            // Page and then Segment, each 32-bit, precede the payload.
            sStream.Put(Page);
            sStream.Put(Segment);
            // Data is written at the width of LengthRecv_FsmActiveStateNames. FlashRead reads its
            // data block with the same constant, so a segment is written and read at one width.
            sStream.Put(Data, LengthRecv_FsmActiveStateNames);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashWrite, LengthRecv))
                return false;
            try
            {
                // Status is returned uninterpreted.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashRead

        public virtual bool FlashRead(uint Page,
        uint Segment,
        out byte Status,
        out byte[] Data)
        {
            Status = 0x0;
            Data = null;
            byte[] Opcodes_FlashRead = OlympusProtocol.Opcodes_FlashRead;
            // 257 bytes are expected: one status byte followed by the data block.
            int LengthRecv = 257;
            ByteStream sStream = new ByteStream(Opcodes_FlashRead);
            // The request is Page followed by Segment, the same order FlashWrite uses.
            sStream.Put(Page);
            sStream.Put(Segment);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashRead, LengthRecv))
                return false;
            try
            {
                // Status comes before the data here. SpiReceive puts its data first, so the two
                // layouts differ.
                Status = rStream.GetByte();
                Data = rStream.GetByte(LengthRecv_FsmActiveStateNames);
            }
            catch
            {
                // A failure after Status is read leaves Status set and Data null.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashErasePage

        public virtual bool FlashErasePage(uint Page,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_FlashErasePage = OlympusProtocol.Opcodes_FlashErasePage;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_FlashErasePage);
            // Only the page number is sent; no segment is named for an erase.
            sStream.Put(Page);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashErasePage, LengthRecv))
                return false;
            try
            {
                // The erase outcome is returned only through Status.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class FlashAddressInfo

        public virtual bool FlashAddressInfo(uint Address,
        out uint Page,
        out uint Segment,
        out uint Offset,
        out byte Status)
        {
            Page = 0x00000000;
            Segment = 0x00000000;
            Offset = 0x00000000;
            Status = 0x0;
            byte[] Opcodes_FlashAddressInfo = OlympusProtocol.Opcodes_FlashAddressInfo;
            // 13 bytes: three 32-bit fields (12 bytes) plus one status byte.
            int LengthRecv = 13;
            ByteStream sStream = new ByteStream(Opcodes_FlashAddressInfo);
            // A single 32-bit address is sent, and the device answers with how it maps onto page,
            // segment and offset.
            sStream.Put(Address);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_FlashAddressInfo, LengthRecv))
                return false;
            try
            {
                // Page, Segment and Offset are read first and Status last. In FlashRead, Status is
                // read first.
                Page = rStream.GetUInt();
                Segment = rStream.GetUInt();
                Offset = rStream.GetUInt();
                Status = rStream.GetByte();
            }
            catch
            {
                // If the reply stops early, the fields already read keep their values.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputCount

        public virtual bool InputOutputAnalogOutputCount(out uint Count)
        {
            Count = 0x00000000;
            byte[] Opcodes_InputOutputAnalogOutputCount = OlympusProtocol.Opcodes_InputOutputAnalogOutputCount;
            // Four bytes hold the output count as a uint.
            int LengthRecv = 4;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputCount);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputCount, LengthRecv))
                return false;
            try
            {
                // Count is returned as read and is not checked against anything.
                Count = rStream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputGet

        public virtual bool InputOutputAnalogOutputGet(uint Id,
        out int Value,
        out int Min,
        out int Max,
        out byte Type,
        out byte State,
        out char[] Descriptor)
        {
            Value = 0x0;
            Min = 0x0;
            Max = 0x0;
            Type = 0x0;
            State = 0x0;
            Descriptor = null;
            byte[] Opcodes_InputOutputAnalogOutputGet = OlympusProtocol.Opcodes_InputOutputAnalogOutputGet;
            // The expected length comes from a class constant. The reads below total 30 bytes:
            // three 4-byte ints, two single bytes and 16 descriptor characters, counting one byte
            // per character as in the 32-byte descriptor replies above.
            int LengthRecv = OlympusProtocol.LengthRecv_InputOutputAnalogOutputGet;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputGet);
            // Id is a 32-bit value for the analog commands, wider than the GPIO port and pin
            // bytes.
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputGet, LengthRecv))
                return false;
            try
            {
                // Value, Min and Max are signed 32-bit values, read in that order.
                Value = rStream.GetInt();
                Min = rStream.GetInt();
                Max = rStream.GetInt();
                Type = rStream.GetByte();
                State = rStream.GetByte();
                // The descriptor is 16 characters wide, half the width of the logger descriptors.
                Descriptor = rStream.GetChar(16);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputSet

        public virtual bool InputOutputAnalogOutputSet(uint Id,
        int Value,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogOutputSet = OlympusProtocol.Opcodes_InputOutputAnalogOutputSet;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputSet);
            // The uint Id goes first, then the signed Value. This method does no check against the
            // Min or Max reported by InputOutputAnalogOutputGet.
            sStream.Put(Id);
            sStream.Put(Value);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputSet, LengthRecv))
                return false;
            try
            {
                // Status is the only indication of how the device handled the value.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputEnable

        public virtual bool InputOutputAnalogOutputEnable(uint Id,
        byte Enable,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogOutputEnable = OlympusProtocol.Opcodes_InputOutputAnalogOutputEnable;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputEnable);
            sStream.Put(Id);
            // Enable is sent as the raw byte given; no bool conversion happens here.
            sStream.Put(Enable);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputEnable, LengthRecv))
                return false;
            try
            {
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogInputCount

        public virtual bool InputOutputAnalogInputCount(out uint Count)
        {
            Count = 0x00000000;
            byte[] Opcodes_InputOutputAnalogInputCount = OlympusProtocol.Opcodes_InputOutputAnalogInputCount;
            // Four bytes carry the input count as a uint.
            int LengthRecv = 4;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogInputCount);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogInputCount, LengthRecv))
                return false;
            try
            {
                // Count is returned as read.
                Count = rStream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogInputInfo

        public virtual bool InputOutputAnalogInputInfo(uint Id,
        out int Min,
        out int Max,
        out byte Type,
        out byte State,
        out char[] Descriptor)
        {
            Min = 0x0;
            Max = 0x0;
            Type = 0x0;
            State = 0x0;
            Descriptor = null;
            byte[] Opcodes_InputOutputAnalogInputInfo = OlympusProtocol.Opcodes_InputOutputAnalogInputInfo;
            // Same layout as InputOutputAnalogOutputGet minus the leading Value field: 4 + 4 + 1 +
            // 1 + 16 = 26 bytes when each character takes one byte.
            int LengthRecv = OlympusProtocol.LengthRecv_InputOutputAnalogInputInfo;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogInputInfo);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogInputInfo, LengthRecv))
                return false;
            try
            {
                // Min and Max are signed ints, followed by the Type and State bytes and then the
                // 16-character descriptor.
                Min = rStream.GetInt();
                Max = rStream.GetInt();
                Type = rStream.GetByte();
                State = rStream.GetByte();
                Descriptor = rStream.GetChar(16);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogInputGet

        public virtual bool InputOutputAnalogInputGet(uint Id,
        out int Value,
        out byte Status)
        {
            Value = 0x0;
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogInputGet = OlympusProtocol.Opcodes_InputOutputAnalogInputGet;
            // 5 bytes: a 4-byte signed value plus a status byte.
            int LengthRecv = 5;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogInputGet);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogInputGet, LengthRecv))
                return false;
            try
            {
                // Value is read before Status. If reading Status fails, Value keeps the parsed
                // reading.
                Value = rStream.GetInt();
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogInputEnable

        public virtual bool InputOutputAnalogInputEnable(uint Id,
        byte Enable,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogInputEnable = OlympusProtocol.Opcodes_InputOutputAnalogInputEnable;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogInputEnable);
            sStream.Put(Id);
            // Enable is passed through as a raw byte after the 32-bit Id.
            sStream.Put(Enable);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogInputEnable, LengthRecv))
                return false;
            try
            {
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputScalingGet

        public virtual bool InputOutputAnalogOutputScalingGet(uint Id,
        out ushort Scaling,
        out byte Status)
        {
            // Scaling is a 16-bit value, so it defaults to zero like the others.
            Scaling = 0x00;
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogOutputScalingGet = OlympusProtocol.Opcodes_InputOutputAnalogOutputScalingGet;
            // 3 bytes: a 2-byte Scaling value plus a status byte.
            int LengthRecv = 3;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputScalingGet);
            sStream.Put(Id);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputScalingGet, LengthRecv))
                return false;
            try
            {
                // Scaling is read first, then Status.
                Scaling = rStream.GetUShort();
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class InputOutputAnalogOutputScalingSet

        public virtual bool InputOutputAnalogOutputScalingSet(uint Id,
        ushort Scaling,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_InputOutputAnalogOutputScalingSet = OlympusProtocol.Opcodes_InputOutputAnalogOutputScalingSet;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_InputOutputAnalogOutputScalingSet);
            sStream.Put(Id);
            // The 16-bit Scaling follows the 32-bit Id; the layout mirrors the reply of
            // InputOutputAnalogOutputScalingGet.
            sStream.Put(Scaling);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_InputOutputAnalogOutputScalingSet, LengthRecv))
                return false;
            try
            {
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOGetPorts

        public virtual bool NautilusGPIOGetPorts(out byte Ports)
        {
            Ports = 0x0;
            byte[] Opcodes_NautilusGPIOGetPorts = OlympusProtocol.Opcodes_NautilusGPIOGetPorts;
            // One byte is expected: the number of ports.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOGetPorts);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOGetPorts, LengthRecv))
                return false;
            try
            {
                // Ports is a byte, so at most 255 ports can be reported.
                Ports = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOGetPins

        public virtual bool NautilusGPIOGetPins(byte Port,
        out byte Pins)
        {
            Pins = 0x0;
            byte[] Opcodes_NautilusGPIOGetPins = OlympusProtocol.Opcodes_NautilusGPIOGetPins;
            // One byte is expected: the number of pins on the given port.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOGetPins);
            // Port is a single byte, matching the count returned by NautilusGPIOGetPorts.
            sStream.Put(Port);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOGetPins, LengthRecv))
                return false;
            try
            {
                Pins = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOClearOutputPin

        public virtual bool NautilusGPIOClearOutputPin(byte Port,
        byte Pin,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_NautilusGPIOClearOutputPin = OlympusProtocol.Opcodes_NautilusGPIOClearOutputPin;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOClearOutputPin);
            // The request is Port followed by Pin. NautilusGPIOSetOutputPin uses the same layout,
            // and only the opcode tells the two apart.
            sStream.Put(Port);
            sStream.Put(Pin);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOClearOutputPin, LengthRecv))
                return false;
            try
            {
                // Status is returned raw.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOSetOutputPin

        public virtual bool NautilusGPIOSetOutputPin(byte Port,
        byte Pin,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_NautilusGPIOSetOutputPin = OlympusProtocol.Opcodes_NautilusGPIOSetOutputPin;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOSetOutputPin);
            sStream.Put(Port);
            sStream.Put(Pin);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOSetOutputPin, LengthRecv))
                return false;
            try
            {
                // Status is returned raw; true only means the exchange and read completed.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPin

        public virtual bool NautilusGPIOReadPin(byte Port,
        byte Pin,
        out byte Status,
        out byte Value)
        {
            Status = 0x0;
            Value = 0x0;
            byte[] Opcodes_NautilusGPIOReadPin = OlympusProtocol.Opcodes_NautilusGPIOReadPin;
            // 2 bytes: a status byte followed by the pin value.
            int LengthRecv = 2;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPin);
            sStream.Put(Port);
            sStream.Put(Pin);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPin, LengthRecv))
                return false;
            try
            {
                // Status precedes Value here. CodecControlRead returns Value first, so the two
                // readers are not interchangeable.
                Status = rStream.GetByte();
                Value = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPort

        public virtual bool NautilusGPIOReadPort(byte Port,
        out byte[] Status,
        out byte[] Value)
        {
            Status = null;
            Value = null;
            byte[] Opcodes_NautilusGPIOReadPort = OlympusProtocol.Opcodes_NautilusGPIOReadPort;
            // 64 bytes: two arrays of 32 bytes each.
            int LengthRecv = 64;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPort);
            sStream.Put(Port);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPort, LengthRecv))
                return false;
            try
            {
                // The first 32 bytes go to Status and the next 32 to Value, taken in that order.
                Status = rStream.GetByte(32);
                Value = rStream.GetByte(32);
            }
            catch
            {
                // A short reply can leave Status filled and Value null.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOConfigurePin

        public virtual bool NautilusGPIOConfigurePin(byte Port,
        byte Pin,
        byte Config,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_NautilusGPIOConfigurePin = OlympusProtocol.Opcodes_NautilusGPIOConfigurePin;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOConfigurePin);
            // Three bytes are sent in order: port, pin, config.
            sStream.Put(Port);
            sStream.Put(Pin);
            sStream.Put(Config);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOConfigurePin, LengthRecv))
                return false;
            try
            {
                // Status is the only result of the configuration.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPinConfig

        public virtual bool NautilusGPIOReadPinConfig(byte Port,
        byte Pin,
        out byte Status,
        out byte Config)
        {
            Status = 0x0;
            Config = 0x0;
            byte[] Opcodes_NautilusGPIOReadPinConfig = OlympusProtocol.Opcodes_NautilusGPIOReadPinConfig;
            // 2 bytes: status, then the pin's config byte.
            int LengthRecv = 2;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPinConfig);
            sStream.Put(Port);
            sStream.Put(Pin);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPinConfig, LengthRecv))
                return false;
            try
            {
                // Status is read before Config, matching NautilusGPIOReadPin.
                Status = rStream.GetByte();
                Config = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPortConfig

        public virtual bool NautilusGPIOReadPortConfig(byte Port,
        out byte[] Status,
        out byte[] Config)
        {
            Status = null;
            Config = null;
            byte[] Opcodes_NautilusGPIOReadPortConfig = OlympusProtocol.Opcodes_NautilusGPIOReadPortConfig;
            // 64 bytes split evenly between a status array and a config array.
            int LengthRecv = 64;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPortConfig);
            sStream.Put(Port);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPortConfig, LengthRecv))
                return false;
            try
            {
                // Each array is 32 bytes, so up to 32 entries per port can be carried.
                Status = rStream.GetByte(32);
                Config = rStream.GetByte(32);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOConfigurePinPeriph

        public virtual bool NautilusGPIOConfigurePinPeriph(byte Port,
        byte Pin,
        byte Config,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_NautilusGPIOConfigurePinPeriph = OlympusProtocol.Opcodes_NautilusGPIOConfigurePinPeriph;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOConfigurePinPeriph);
            // Same port, pin, config request layout as NautilusGPIOConfigurePin; the two differ
            // only by opcode.
            sStream.Put(Port);
            sStream.Put(Pin);
            sStream.Put(Config);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOConfigurePinPeriph, LengthRecv))
                return false;
            try
            {
                // Status is returned raw.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPinPeriph

        public virtual bool NautilusGPIOReadPinPeriph(byte Port,
        byte Pin,
        out byte Status,
        out byte Config)
        {
            Status = 0x0;
            Config = 0x0;
            byte[] Opcodes_NautilusGPIOReadPinPeriph = OlympusProtocol.Opcodes_NautilusGPIOReadPinPeriph;
            // 2 bytes: status, then config.
            int LengthRecv = 2;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPinPeriph);
            sStream.Put(Port);
            sStream.Put(Pin);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPinPeriph, LengthRecv))
                return false;
            try
            {
                // Status is read first, matching NautilusGPIOReadPinConfig.
                Status = rStream.GetByte();
                Config = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class NautilusGPIOReadPortPeriph

        public virtual bool NautilusGPIOReadPortPeriph(byte Port,
        out byte[] Status,
        out byte[] Config)
        {
            Status = null;
            Config = null;
            byte[] Opcodes_NautilusGPIOReadPortPeriph = OlympusProtocol.Opcodes_NautilusGPIOReadPortPeriph;
            // 64 bytes split into two 32-byte arrays, the same layout as
            // NautilusGPIOReadPortConfig.
            int LengthRecv = 64;
            ByteStream sStream = new ByteStream(Opcodes_NautilusGPIOReadPortPeriph);
            sStream.Put(Port);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_NautilusGPIOReadPortPeriph, LengthRecv))
                return false;
            try
            {
                // The first 32 bytes go to Status and the remaining 32 to Config.
                Status = rStream.GetByte(32);
                Config = rStream.GetByte(32);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class CodecControlRead

        public virtual bool CodecControlRead(byte Page,
        byte Address,
        out byte Value,
        out byte Status)
        {
            Value = 0x0;
            Status = 0x0;
            byte[] Opcodes_CodecControlRead = OlympusProtocol.Opcodes_CodecControlRead;
            // 2 bytes: the register value, then a status byte.
            int LengthRecv = 2;
            ByteStream sStream = new ByteStream(Opcodes_CodecControlRead);
            // Page and then Address, one byte each, select the codec register.
            sStream.Put(Page);
            sStream.Put(Address);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_CodecControlRead, LengthRecv))
                return false;
            try
            {
                // Value is read before Status, which is the reverse of the GPIO pin reads.
                Value = rStream.GetByte();
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class CodecControlWrite

        public virtual bool CodecControlWrite(byte Page,
        byte Address,
        byte Value,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_CodecControlWrite = OlympusProtocol.Opcodes_CodecControlWrite;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_CodecControlWrite);
            // The request is page, address, then the value byte to write.
            sStream.Put(Page);
            sStream.Put(Address);
            sStream.Put(Value);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_CodecControlWrite, LengthRecv))
                return false;
            try
            {
                // Status is the only feedback on the write.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class CodecControlReadArray

        public virtual bool CodecControlReadArray(byte Page,
        byte Address,
        byte Length,
        out byte[] Value,
        out byte Status)
        {
            Value = null;
            Status = 0x0;
            byte[] Opcodes_CodecControlReadArray = OlympusProtocol.Opcodes_CodecControlReadArray;
            // 17 bytes: a fixed 16-byte value block plus a status byte.
            int LengthRecv = 17;
            ByteStream sStream = new ByteStream(Opcodes_CodecControlReadArray);
            sStream.Put(Page);
            sStream.Put(Address);
            // Length is sent to the device, but the reply is always parsed as 16 bytes. For
            // example, a Length of 4 still returns a 16-element Value array.
            sStream.Put(Length);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_CodecControlReadArray, LengthRecv))
                return false;
            try
            {
                // Value is read first and Status last.
                Value = rStream.GetByte(16);
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class CodecControlWriteArray

        public virtual bool CodecControlWriteArray(byte Page,
        byte Address,
        byte Length,
        byte[] Value,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_CodecControlWriteArray = OlympusProtocol.Opcodes_CodecControlWriteArray;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_CodecControlWriteArray);
            sStream.Put(Page);
            sStream.Put(Address);
            // Length is sent ahead of the data.
            sStream.Put(Length);
            // Value is written at a fixed width of 16, independent of the Length byte, mirroring
            // the fixed 16-byte block of CodecControlReadArray.
            sStream.Put(Value, 16);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_CodecControlWriteArray, LengthRecv))
                return false;
            try
            {
                // Status is returned raw.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class CodecControlReset

        public virtual bool CodecControlReset(out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_CodecControlReset = OlympusProtocol.Opcodes_CodecControlReset;
            // A one-byte status reply to a request that carries no arguments.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_CodecControlReset);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_CodecControlReset, LengthRecv))
                return false;
            try
            {
                // Status is the only result of the reset.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestWatchdogInfo

        public virtual bool SelfTestWatchdogInfo(out uint Timeout,
        out uint Delta,
        out byte State)
        {
            Timeout = 0x00000000;
            Delta = 0x00000000;
            State = 0x0;
            byte[] Opcodes_SelfTestWatchdogInfo = OlympusProtocol.Opcodes_SelfTestWatchdogInfo;
            // 9 bytes: two 32-bit values (8 bytes) plus a state byte.
            int LengthRecv = 9;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestWatchdogInfo);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestWatchdogInfo, LengthRecv))
                return false;
            try
            {
                // Timeout, then Delta, then State, in that order.
                Timeout = rStream.GetUInt();
                Delta = rStream.GetUInt();
                State = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestWatchdogTest

        public virtual bool SelfTestWatchdogTest(uint Duration)
        {
            byte[] Opcodes_SelfTestWatchdogTest = OlympusProtocol.Opcodes_SelfTestWatchdogTest;
            // A zero expected reply length means nothing is parsed. Success rests entirely on
            // SendAndReceive, which is why there is no try block.
            int LengthRecv = 0;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestWatchdogTest);
            // Duration is sent as an unsigned 32-bit value.
            sStream.Put(Duration);
            ByteStream rStream;
            // With no reply fields, true means only that the exchange completed.
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestWatchdogTest, LengthRecv))
                return false;
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestSafeModeInfo

        public virtual bool SelfTestSafeModeInfo(out byte State,
        out char[] Cause)
        {
            State = 0x0;
            Cause = null;
            byte[] Opcodes_SelfTestSafeModeInfo = OlympusProtocol.Opcodes_SelfTestSafeModeInfo;
            // 81 bytes are expected: the state byte is read first and the cause text after it.
            int LengthRecv = 81;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestSafeModeInfo);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestSafeModeInfo, LengthRecv))
                return false;
            try
            {
                // The Cause width comes from LengthRecv_InfoBuild, a constant shared with another
                // command, so changing it also changes this parse.
                State = rStream.GetByte();
                Cause = rStream.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestSafeModeTest

        public virtual bool SelfTestSafeModeTest()
        {
            byte[] Opcodes_SelfTestSafeModeTest = OlympusProtocol.Opcodes_SelfTestSafeModeTest;
            // Zero reply bytes are expected, so there is nothing to parse.
            int LengthRecv = 0;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestSafeModeTest);
            ByteStream rStream;
            // The result depends only on SendAndReceive.
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestSafeModeTest, LengthRecv))
                return false;
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestDeviceLastResetType

        public virtual bool SelfTestDeviceLastResetType(out char[] Type)
        {
            Type = null;
            byte[] Opcodes_SelfTestDeviceLastResetType = OlympusProtocol.Opcodes_SelfTestDeviceLastResetType;
            // One constant serves as both the requested reply length and the character width read
            // below.
            int LengthRecv = LengthRecv_SelfTestDeviceLastResetType;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestDeviceLastResetType);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestDeviceLastResetType, LengthRecv))
                return false;
            try
            {
                // The whole reply body becomes the Type character array.
                Type = rStream.GetChar(LengthRecv_SelfTestDeviceLastResetType);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestDeviceFirmwareVersion

        public virtual bool SelfTestDeviceFirmwareVersion(byte Device,
        out char[] Name,
        out char[] Version,
        out byte Status)
        {
            Name = null;
            Version = null;
            Status = 0x0;
            byte[] Opcodes_SelfTestDeviceFirmwareVersion = OlympusProtocol.Opcodes_SelfTestDeviceFirmwareVersion;
            // The expected length comes from a class constant. The reads below consume 32 + 32
            // characters plus one status byte.
            int LengthRecv = LengthRecv_SelfTestDeviceFirmwareVersion;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestDeviceFirmwareVersion);
            // Device selects which component's firmware is reported.
            sStream.Put(Device);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestDeviceFirmwareVersion, LengthRecv))
                return false;
            try
            {
                // Name and Version are each 32 characters, read in that order before Status.
                Name = rStream.GetChar(32);
                Version = rStream.GetChar(32);
                Status = rStream.GetByte();
            }
            catch
            {
                // A short reply can leave Name and Version filled and Status zero.
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestDeviceIntegrity

        public virtual bool SelfTestDeviceIntegrity(out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_SelfTestDeviceIntegrity = OlympusProtocol.Opcodes_SelfTestDeviceIntegrity;
            // A one-byte status reply; the request has no arguments.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestDeviceIntegrity);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestDeviceIntegrity, LengthRecv))
                return false;
            try
            {
                // Status is returned raw.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SelfTestRunAwayTest

        public virtual bool SelfTestRunAwayTest(out byte State,
        out char[] Cause)
        {
            State = 0x0;
            Cause = null;
            byte[] Opcodes_SelfTestRunAwayTest = OlympusProtocol.Opcodes_SelfTestRunAwayTest;
            // The 81-byte reply layout is the same as SelfTestSafeModeInfo: a state byte, then
            // cause text.
            int LengthRecv = 81;
            ByteStream sStream = new ByteStream(Opcodes_SelfTestRunAwayTest);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SelfTestRunAwayTest, LengthRecv))
                return false;
            try
            {
                // State is read first, then Cause at the LengthRecv_InfoBuild width.
                State = rStream.GetByte();
                Cause = rStream.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiOpen

        public virtual bool SpiOpen(uint BitRate,
        byte Mode,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_SpiOpen = OlympusProtocol.Opcodes_SpiOpen;
            // A one-byte status reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_SpiOpen);
            // BitRate is sent as a uint, followed by the Mode byte.
            sStream.Put(BitRate);
            sStream.Put(Mode);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiOpen, LengthRecv))
                return false;
            try
            {
                // Status is the only indication of whether the open took effect.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiClose

        public virtual bool SpiClose()
        {
            byte[] Opcodes_SpiClose = OlympusProtocol.Opcodes_SpiClose;
            // Zero reply bytes are expected, so there is no parsing step.
            int LengthRecv = 0;
            ByteStream sStream = new ByteStream(Opcodes_SpiClose);
            ByteStream rStream;
            // True only means the exchange itself succeeded.
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiClose, LengthRecv))
                return false;
            return true;
        }

        ////////////////////////////
// Generated source for class SpiIsOpen

        public virtual bool SpiIsOpen(out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_SpiIsOpen = OlympusProtocol.Opcodes_SpiIsOpen;
            // A one-byte reply.
            int LengthRecv = 1;
            ByteStream sStream = new ByteStream(Opcodes_SpiIsOpen);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiIsOpen, LengthRecv))
                return false;
            try
            {
                // Status is passed through as a raw byte; it is not converted to a bool.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiTransfer

        public virtual bool SpiTransfer(byte Length,
        byte Partial,
        byte[] DataTx,
        out byte[] DataRx,
        out byte Status)
        {
            DataRx = null;
            Status = 0x0;
            byte[] Opcodes_SpiTransfer = OlympusProtocol.Opcodes_SpiTransfer;
            // 257 bytes are expected: a data block followed by one status byte.
            int LengthRecv = 257;
            ByteStream sStream = new ByteStream(Opcodes_SpiTransfer);
            // Length and Partial come before the payload in the request.
            sStream.Put(Length);
            sStream.Put(Partial);
            // DataTx is written at the full LengthRecv_FsmActiveStateNames width, whatever the
            // Length byte says.
            sStream.Put(DataTx, LengthRecv_FsmActiveStateNames);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiTransfer, LengthRecv))
                return false;
            try
            {
                // The received data is read first and the status byte last; FlashRead uses the
                // opposite order.
                DataRx = rStream.GetByte(LengthRecv_FsmActiveStateNames);
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiTransmit

        public virtual bool SpiTransmit(byte Length,
        byte Partial,
        byte[] DataTx,
        out byte Status)
        {
            Status = 0x0;
            byte[] Opcodes_SpiTransmit = OlympusProtocol.Opcodes_SpiTransmit;
            // A one-byte status reply; no received data comes back.
            int LengthRecv = 1; 
            ByteStream sStream = new ByteStream(Opcodes_SpiTransmit);
            sStream.Put(Length);
            sStream.Put(Partial);
            // The payload is written at the same shared width as SpiTransfer.
            sStream.Put(DataTx, LengthRecv_FsmActiveStateNames);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiTransmit, LengthRecv))
                return false;
            try
            {
                // Status is returned raw.
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiReceive

        public virtual bool SpiReceive(byte Length,
        byte Partial,
        out byte[] DataRx,
        out byte Status)
        {
            DataRx = null;
            Status = 0x0;
            byte[] Opcodes_SpiReceive = OlympusProtocol.Opcodes_SpiReceive;
            // 257 bytes are expected: the received block plus a status byte, the same size as
            // SpiTransfer's reply.
            int LengthRecv = 257;
            ByteStream sStream = new ByteStream(Opcodes_SpiReceive);
            // Only Length and Partial are sent; this command carries no payload.
            sStream.Put(Length);
            sStream.Put(Partial);
            ByteStream rStream;
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiReceive, LengthRecv))
                return false;
            try
            {
                // The data block is read first, then Status, the same layout as SpiTransfer.
                DataRx = rStream.GetByte(LengthRecv_FsmActiveStateNames);
                Status = rStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        ////////////////////////////
// Generated source for class SpiEndPartial

        public virtual bool SpiEndPartial()
        {
            byte[] Opcodes_SpiEndPartial = OlympusProtocol.Opcodes_SpiEndPartial;
            // Zero reply bytes are expected, so only the exchange result is reported.
            int LengthRecv = 0;
            ByteStream sStream = new ByteStream(Opcodes_SpiEndPartial);
            ByteStream rStream;
            // True means the request went out and SendAndReceive accepted the empty reply.
            if (!base.SendAndReceive(sStream, out rStream, Opcodes_SpiEndPartial, LengthRecv))
                return false;
            return true;
        }
    }
}
