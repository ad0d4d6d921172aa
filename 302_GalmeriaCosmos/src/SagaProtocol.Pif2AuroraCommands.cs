/*
 * Wraps device commands as methods of one protocol class, with one method per command. Every
 * method either calls SendAndReceive with an expected reply length and decodes the reply, or calls
 * Send and hands back only the handle Send yields, without waiting or decoding. The opcode bytes
 * and some reply lengths come from the class's Opcodes_ and LengthRecv_ members. The methods keep
 * no state between calls, so they can be called in any order the device accepts. Variable-length
 * data always travels in fixed-width blocks whose width is set in code, with any length value
 * carried as a separate field.
 */
using System;
using System.ComponentModel.Composition;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    public partial class SagaProtocol : NautilusProtocol
    {
        /// <summary>
        /// Every call in this class follows one pattern. It zeroes its out values, builds the
        /// request as the opcode followed by the fields in wire order, passes SendAndReceive the
        /// reply length in bytes, and decodes the reply in the order it arrives. A true result
        /// means only that the exchange completed and the reply decoded. The device status values
        /// are handed back unchecked, so the caller has to inspect them.
        /// </summary>
        public virtual bool CsrBcspBcCmd(ushort TypeIn, ushort LengthIn, ushort SeqnoIn, ushort VaridIn, ushort StatusIn, ushort[] PayloadIn, out Byte Status, out ushort TypeOut, out ushort LengthOut, out ushort SeqnoOut, out ushort VaridOut, out ushort StatusOut, out ushort[] PayloadOut)
        {
            // Outputs are set before any exit because C# requires it for out parameters. A failed
            // transfer therefore hands back zeros and a null payload rather than stale values.
            Status = 0;
            TypeOut = 0;
            LengthOut = 0;
            SeqnoOut = 0;
            VaridOut = 0;
            StatusOut = 0;
            PayloadOut = null;
            // The same op array seeds the request and is passed again to SendAndReceive with the
            // reply length, so the request and the exchange always refer to the same opcode.
            byte[] op = Opcodes_CsrBcspBcCmd;
            // The expected reply length has to cover the 267 bytes decoded below, or the reads
            // fail and the call returns false.
            int len = LengthRecv_CsrBcspBcCmd;
            // Every later Put appends after the opcode bytes, so the order of the Put calls is the
            // order of fields on the wire.
            ByteStream txStream = new ByteStream(op);
            // The five header fields go out as Type, Length, Seqno, Varid, Status. The reply
            // header below is read in that same order, so a sent and a received header line up
            // field by field.
            txStream.Put(TypeIn);
            txStream.Put(LengthIn);
            txStream.Put(SeqnoIn);
            txStream.Put(VaridIn);
            txStream.Put(StatusIn);
            // The payload field width comes from the fixed count 128, not from LengthIn. LengthIn
            // travels only as its own header field.
            txStream.Put(PayloadIn, 128);
            ByteStream recvStream;
            // On false the method leaves before any decoding, so every out value is still the zero
            // or null set at the top.
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            // A reply too short for the reads below throws, and the throw becomes false. Values
            // decoded before the throw stay in their out parameters, so on false none of them
            // should be relied on.
            try
            {
                {
                    // Reads must follow wire order: one status byte, five ushort header fields,
                    // then 128 ushorts. That is 1 + 5*2 + 128*2 = 267 bytes of reply.
                    Status = recvStream.GetByte();
                    // The header is read right after the leading status byte. This is the only
                    // command here whose reply puts a byte-wide status in front of a five-field
                    // ushort header.
                    TypeOut = recvStream.GetUShort();
                    LengthOut = recvStream.GetUShort();
                    SeqnoOut = recvStream.GetUShort();
                    VaridOut = recvStream.GetUShort();
                    StatusOut = recvStream.GetUShort();
                    // GetUShort(128) consumes 256 bytes and yields a 128-entry array, whatever
                    // value LengthOut decoded to just above.
                    PayloadOut = recvStream.GetUShort(128);
                }
            }
            catch
            {
                // The catch has no filter, so any exception raised while decoding ends here too. A
                // short reply and any other decode fault both give the same false.
                return false;
            }
            // Reaching this point means all 267 bytes were decoded. The StatusOut and Status
            // values still have to be checked by the caller.
            return true;
        }

        /// <summary>
        /// Sends a message of two ushort header fields followed by a fixed-width ushort data block,
        /// and reads back one status byte.
        /// </summary>
        public virtual bool CsrBcspVmSendMsg(ushort Length, ushort Type, ushort[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_CsrBcspVmSendMsg;
            // A reply length of 1 covers exactly the single status byte decoded below. It is the
            // same 1-byte reply used by every status-only command in the class.
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            // Length is sent before Type. This is the reverse of the Type-first order used by the
            // BcCmd header, so the two layouts cannot share code without swapping these Puts.
            txStream.Put(Length);
            txStream.Put(Type);
            // The data field width is the fixed count 128 ushorts. Length and Type go out as
            // separate fields ahead of it.
            txStream.Put(Data, 128);
            ByteStream recvStream;
            // With a 1-byte reply, the request body size here is 2 + 2 + 256 = 260 bytes after the
            // opcode.
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                // The status byte is the only value returned. True therefore says nothing about
                // whether the device accepted the message.
                Status = recvStream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads back a message whose fields, Length, Type and a 128-ushort block, have the same
        /// order and widths as the request body of CsrBcspVmSendMsg. A block written by one can be
        /// compared with one read by the other field for field.
        /// </summary>
        public virtual bool CsrBcspVmGetMsg(ushort Wait, out ushort Length, out ushort Type, out ushort[] Data)
        {
            Length = 0;
            Type = 0;
            Data = null;
            byte[] op = Opcodes_CsrBcspVmGetMsg;
            // 260 bytes = Length (2) + Type (2) + 128 ushorts (256). This reply has no leading
            // status byte.
            int len = 260;
            ByteStream txStream = new ByteStream(op);
            // Wait is the only request field, a single ushort after the opcode bytes.
            txStream.Put(Wait);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Length = recvStream.GetUShort();
                    Type = recvStream.GetUShort();
                    // Data is decoded as 128 ushorts whatever Length holds. With Length 10, for
                    // example, the caller still gets 128 entries and has to pick out the part it
                    // needs.
                    Data = recvStream.GetUShort(128);
                }
            }
            catch
            {
                // A reply that breaks off inside the data block leaves Length and Type already set
                // while Data stays null.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike CsrBcspBcCmd, the reply here has no byte-wide status before the header. Status is
        /// the ushort header field.
        /// </summary>
        public virtual bool CsrBcspHqGetCmd(ushort Wait, out ushort Type, out ushort Length, out ushort Seqno, out ushort Varid, out ushort Status, out ushort[] Payload)
        {
            Type = 0;
            Length = 0;
            Seqno = 0;
            Varid = 0;
            Status = 0;
            Payload = null;
            byte[] op = Opcodes_CsrBcspHqGetCmd;
            // The reply decoded below carries no status byte ahead of the header: 5 ushorts + 128
            // ushorts = 10 + 256 = 266 bytes.
            int len = LengthRecv_CsrBcspHqGetCmd;
            ByteStream txStream = new ByteStream(op);
            // As in CsrBcspVmGetMsg, a single ushort Wait is the whole request body.
            txStream.Put(Wait);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // The header order Type, Length, Seqno, Varid, Status is the same as in
                    // CsrBcspBcCmd's reply. That reply is this layout with one status byte in
                    // front, which is why it is 267 = 266 + 1 bytes long.
                    Type = recvStream.GetUShort();
                    Length = recvStream.GetUShort();
                    Seqno = recvStream.GetUShort();
                    Varid = recvStream.GetUShort();
                    // Status is the only outcome value this call reports, and it is a full ushort
                    // rather than a byte.
                    Status = recvStream.GetUShort();
                    // The payload count is fixed at 128 entries, not taken from the Length field
                    // decoded above.
                    Payload = recvStream.GetUShort(128);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the interface with a request that is the opcode alone, and returns the device's
        /// one status byte.
        /// </summary>
        public virtual bool Pif2Open(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2Open;
            // The reply is the single status byte. Every status-only command in this class uses
            // the same 1-byte reply.
            int len = 1;
            // No Put follows, so the bytes sent are exactly the opcode array.
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method has no out parameters, so there is nothing to zero first. It has no try
        /// block because no reply field is decoded that could throw.
        /// </summary>
        public virtual bool Pif2Close()
        {
            byte[] op = Opcodes_Pif2Close;
            // A reply length of 0 means no reply fields are expected. True says only that the
            // exchange completed.
            int len = 0;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            // With nothing decoded, only a failed exchange can produce false here.
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is two bytes, Command then Boot, each sent as a single byte.
        /// </summary>
        public virtual bool Pif2ControlCommand(Byte Command, Byte Boot, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2ControlCommand;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            // Command must precede Boot on the wire. Swapping these two Puts would exchange the
            // meaning of the two bytes at the device.
            txStream.Put(Command);
            txStream.Put(Boot);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the status byte and an 11-byte identity block read in one reply.
        /// </summary>
        public virtual bool Pif2GetId(out Byte Status, out Byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] op = Opcodes_Pif2GetId;
            // 12 bytes = status byte + 11 identity bytes.
            int len = 12;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // GetByte(11) yields an array rather than a single byte. This overload is
                    // chosen by the count argument.
                    Data = recvStream.GetByte(11);
                }
            }
            catch
            {
                return false;
            }
            // Data holds the 11 bytes only when true is returned. On false it may still be null.
            return true;
        }

        /// <summary>
        /// The reply is two separate bytes. The first is the command's own status and the second is
        /// the interface status asked for.
        /// </summary>
        public virtual bool Pif2GetStatus(out Byte Status, out Byte Pif2Status)
        {
            Status = 0;
            Pif2Status = 0;
            byte[] op = Opcodes_Pif2GetStatus;
            // len 2 covers Status followed by Pif2Status, in that order.
            int len = 2;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // Pif2Status is read second. Reading it first would hand the command status to
                    // the caller in its place.
                    Pif2Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is Address as a uint (4 bytes) then Length as a ushort (2 bytes), so 6
        /// bytes follow the opcode.
        /// </summary>
        public virtual bool Pif2ReadNvramRaw(uint Address, ushort Length, out Byte Status, out Byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] op = Opcodes_Pif2ReadNvramRaw;
            // 257 bytes = status byte + a 256-byte data field. Data is decoded with the fixed
            // count 256 whatever Length asked for.
            int len = 257;
            ByteStream txStream = new ByteStream(op);
            // Address is sent as the full 32-bit value. Its width is set by the uint overload of
            // Put.
            txStream.Put(Address);
            txStream.Put(Length);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // Data is decoded as 256 bytes even when Length asked for fewer. A request
                    // with Length 16, for example, still returns 256 bytes, and the caller keeps
                    // only the span it asked for.
                    Data = recvStream.GetByte(256);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same Address and Length header as Pif2ReadNvramRaw, followed by the data block,
        /// so the request body is 4 + 2 + 256 = 262 bytes.
        /// </summary>
        public virtual bool Pif2WriteNvramRaw(uint Address, ushort Length, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2WriteNvramRaw;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Address);
            // Length is written before the data block. The block itself is written with the count
            // 256 regardless of this value.
            txStream.Put(Length);
            // The data field is written with the fixed count 256. Length goes ahead of it as a
            // separate field.
            txStream.Put(Data, 256);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // The single status byte is the only sign of whether the write took effect.
                    // The bool result reflects only the exchange and the decode.
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// File, Offset and Length are three ushorts, 6 bytes in all, followed by the 256-byte
        /// block, for a 262-byte request body.
        /// </summary>
        public virtual bool Pif2WriteFileData(ushort File, ushort Offset, ushort Length, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2WriteFileData;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            // The field order File, Offset, Length is shared with Pif2ReadFileData, so a read and
            // a write of the same region take the same three values.
            txStream.Put(File);
            txStream.Put(Offset);
            txStream.Put(Length);
            // Data width is fixed at 256 elements. File, Offset and Length precede it in that
            // order.
            txStream.Put(Data, 256);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request is the same three-ushort header as Pif2WriteFileData without the data block,
        /// 6 bytes in all.
        /// </summary>
        public virtual bool Pif2ReadFileData(ushort File, ushort Offset, ushort Length, out Byte Status, out Byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] op = Opcodes_Pif2ReadFileData;
            // Same 257-byte layout as the NVRAM read: status byte, then 256 data bytes decoded
            // with a fixed count regardless of Length.
            int len = 257;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(File);
            txStream.Put(Offset);
            txStream.Put(Length);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // As with the other 256-byte reads, the Length sent does not change how many
                    // bytes are decoded here.
                    Data = recvStream.GetByte(256);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is 1 + 16 + 2 + 2 + 256 = 277 bytes: RouteLength, the route block,
        /// Offset, Length and the data block.
        /// </summary>
        public virtual bool Pif2WriteRamData(Byte RouteLength, Byte[] Route, ushort Offset, ushort Length, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2WriteRamData;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(RouteLength);
            // Route is written with the fixed count 16. RouteLength is sent separately ahead of
            // it.
            txStream.Put(Route, 16);
            // Offset and Length come after the fixed 16-byte route block. A change to the route
            // width would move every field after it.
            txStream.Put(Offset);
            txStream.Put(Length);
            // Data width is fixed at 256. It follows the route block, Offset and Length.
            txStream.Put(Data, 256);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request repeats the first 21 bytes of Pif2WriteRamData, namely RouteLength, the
        /// 16-byte route, Offset and Length, but carries no data block.
        /// </summary>
        public virtual bool Pif2ReadRamData(Byte RouteLength, Byte[] Route, ushort Offset, ushort Length, out Byte Status, out Byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] op = Opcodes_Pif2ReadRamData;
            // 257 bytes = status byte + 256 data bytes, independent of the Length sent.
            int len = 257;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(RouteLength);
            // Route is written with the count 16, matching the write command, with RouteLength
            // sent separately ahead of it.
            txStream.Put(Route, 16);
            txStream.Put(Offset);
            txStream.Put(Length);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // Data is decoded as 256 bytes after the status byte, the same reply layout as
                    // the NVRAM and file reads.
                    Data = recvStream.GetByte(256);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enable is the only request field, sent as a single byte.
        /// </summary>
        public virtual bool Pif2WriteProtect(Byte Enable, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2WriteProtect;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Enable);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends only the file number. The outcome of the check comes back solely as the status
        /// byte, with no CRC value decoded.
        /// </summary>
        public virtual bool Pif2CheckFileCrc(ushort File, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2CheckFileCrc;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(File);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The reply mixes widths. In order, the status byte is at offset 0, Type at 1, Size at 2-3
        /// and Address at 4-7.
        /// </summary>
        public virtual bool Pif2GetFileInfo(ushort File, out Byte Status, out Byte Type, out ushort Size, out uint Address)
        {
            Status = 0;
            Type = 0;
            Size = 0;
            Address = 0;
            byte[] op = Opcodes_Pif2GetFileInfo;
            // 8 bytes = status (1) + type (1) + size (2) + address (4).
            int len = 8;
            ByteStream txStream = new ByteStream(op);
            // File is the only request field, the same ushort file number used by the file read,
            // write and CRC commands.
            txStream.Put(File);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    Type = recvStream.GetByte();
                    // Size is a ushort and Address a uint, so reading either with a narrower
                    // getter would shift the fields that follow.
                    Size = recvStream.GetUShort();
                    Address = recvStream.GetUInt();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no request fields and returns a fixed 7-byte description of the file system.
        /// </summary>
        public virtual bool Pif2GetFileSystemInfo(out Byte Status, out Byte Version, out Byte Revision, out ushort Files, out Byte NvRamSize, out Byte PageSize)
        {
            Status = 0;
            Version = 0;
            Revision = 0;
            Files = 0;
            NvRamSize = 0;
            PageSize = 0;
            byte[] op = Opcodes_Pif2GetFileSystemInfo;
            // 7 bytes = status, version and revision (1 each) + file count (2) + NVRAM size and
            // page size (1 each).
            int len = 7;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    Version = recvStream.GetByte();
                    Revision = recvStream.GetByte();
                    // Files is the only two-byte field, at offsets 3-4 between single-byte fields.
                    // Reading it as a byte would shift NvRamSize and PageSize by one.
                    Files = recvStream.GetUShort();
                    NvRamSize = recvStream.GetByte();
                    PageSize = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns buffer and memory sizes in a single reply with no request fields.
        /// </summary>
        public virtual bool Pif2GetTargetParams(out Byte Status, out ushort CyclicMemSize, out Byte NSequences, out ushort ScratchpadSize, out ushort TxBufferSize, out ushort RxBufferSize)
        {
            Status = 0;
            CyclicMemSize = 0;
            NSequences = 0;
            ScratchpadSize = 0;
            TxBufferSize = 0;
            RxBufferSize = 0;
            byte[] op = Opcodes_Pif2GetTargetParams;
            // The expected length comes from LengthRecv_Pif2GetTargetParams rather than a literal
            // here, so it has to agree with the 10 bytes decoded below.
            int len = LengthRecv_Pif2GetTargetParams;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // The fields read here add up to 1 + 2 + 1 + 2 + 2 + 2 = 10 bytes. The
                    // expected reply length has to cover them.
                    Status = recvStream.GetByte();
                    CyclicMemSize = recvStream.GetUShort();
                    // NSequences is the only one-byte field after Status, at offset 3, between the
                    // two-byte CyclicMemSize and ScratchpadSize.
                    NSequences = recvStream.GetByte();
                    ScratchpadSize = recvStream.GetUShort();
                    TxBufferSize = recvStream.GetUShort();
                    RxBufferSize = recvStream.GetUShort();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A status-only command with an opcode-only request and the usual 1-byte reply.
        /// </summary>
        public virtual bool Pif2ClearOpQueue(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2ClearOpQueue;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Also opcode-only with a 1-byte reply. The status it returns is the only value, and no
        /// separate result field is decoded.
        /// </summary>
        public virtual bool Pif2GetLastFwOpStatus(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2GetLastFwOpStatus;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The out parameters are declared Data first, Status second, which matches the reply
        /// order. Most other methods in the class list Status first.
        /// </summary>
        public virtual bool Pif2I2CRead(ushort Length, out Byte[] Data, out Byte Status)
        {
            Data = null;
            Status = 0;
            byte[] op = Opcodes_Pif2I2CRead;
            // In this reply the data comes first and the status byte last: 256 + 1 = 257 bytes.
            // Swapping the two reads would shift every decoded byte.
            int len = 257;
            ByteStream txStream = new ByteStream(op);
            // Length is the only request field. It does not change the fixed 256-byte count
            // decoded from the reply.
            txStream.Put(Length);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Data is read at offsets 0-255 and the status byte at offset 256.
                    Data = recvStream.GetByte(256);
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is the 2-byte Length followed by the 256-byte block, 258 bytes in all.
        /// </summary>
        public virtual bool Pif2I2CWrite(ushort Length, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_Pif2I2CWrite;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Length);
            // Data is written with the fixed count 256. Length travels as its own field before it.
            txStream.Put(Data, 256);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Only a status byte comes back. No count of bytes written is decoded.
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is WriteLength (2), ReadLength (2) and the 256-byte block, 260 bytes in
        /// all.
        /// </summary>
        public virtual bool Pif2I2CWriteRead(ushort WriteLength, ushort ReadLength, Byte[] Data, out Byte[] Response, out Byte Status)
        {
            Response = null;
            Status = 0;
            byte[] op = Opcodes_Pif2I2CWriteRead;
            // Same reply layout as the I2C read: 256 response bytes, then the status byte, 257 in
            // all.
            int len = 257;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(WriteLength);
            txStream.Put(ReadLength);
            // Data is written with the fixed count 256. WriteLength and ReadLength are sent ahead
            // of it as separate fields.
            txStream.Put(Data, 256);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Response is decoded as 256 bytes whatever ReadLength was. With ReadLength 4,
                    // for example, the caller still gets 256 bytes.
                    Response = recvStream.GetByte(256);
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no request fields and reads back twelve single-byte fields in one reply.
        /// </summary>
        public virtual bool AuroraReadChipId(out Byte Status, out Byte SpiRevision, out Byte SpiCompatibility, out Byte ChipFamily, out Byte ChipRevision, out Byte NvramFileNo, out Byte IfFwVersion, out Byte IfFwState, out Byte AccessCount, out Byte FwVersion, out Byte FwState0, out Byte FwState1)
        {
            Status = 0;
            SpiRevision = 0;
            SpiCompatibility = 0;
            ChipFamily = 0;
            ChipRevision = 0;
            NvramFileNo = 0;
            IfFwVersion = 0;
            IfFwState = 0;
            AccessCount = 0;
            FwVersion = 0;
            FwState0 = 0;
            FwState1 = 0;
            byte[] op = Opcodes_AuroraReadChipId;
            // Twelve one-byte fields with status first, 12 bytes in all.
            int len = 12;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Offsets run in declaration order, from Status at 0 through FwState1 at 11.
                    // Every field is one byte, so inserting a wider field would move all later
                    // ones.
                    Status = recvStream.GetByte();
                    SpiRevision = recvStream.GetByte();
                    SpiCompatibility = recvStream.GetByte();
                    ChipFamily = recvStream.GetByte();
                    ChipRevision = recvStream.GetByte();
                    NvramFileNo = recvStream.GetByte();
                    IfFwVersion = recvStream.GetByte();
                    IfFwState = recvStream.GetByte();
                    AccessCount = recvStream.GetByte();
                    FwVersion = recvStream.GetByte();
                    FwState0 = recvStream.GetByte();
                    FwState1 = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns two 32-bit registers followed by the status byte, with no request fields.
        /// </summary>
        public virtual bool AuroraReadStatus(out uint StatusRegister0, out uint StatusRegister1, out Byte Status)
        {
            StatusRegister0 = 0;
            StatusRegister1 = 0;
            Status = 0;
            byte[] op = Opcodes_AuroraReadStatus;
            // 9 bytes: two 4-byte status registers, then the status byte at the end rather than
            // the start.
            int len = 9;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // StatusRegister0 takes offsets 0-3 and StatusRegister1 offsets 4-7. The
                    // status byte is at offset 8.
                    StatusRegister0 = recvStream.GetUInt();
                    StatusRegister1 = recvStream.GetUInt();
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mask is sent as a 4-byte uint, the same width as the status registers read by
        /// AuroraReadStatus.
        /// </summary>
        public virtual bool AuroraWriteClearInterrupt(uint Mask, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteClearInterrupt;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Mask);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is two bytes, Fifo then Size.
        /// </summary>
        public virtual bool AuroraWriteCmdDataWritten(Byte Fifo, Byte Size, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteCmdDataWritten;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Fifo);
            txStream.Put(Size);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the status byte is decoded. No free-size value is read from the reply by this
        /// method.
        /// </summary>
        public virtual bool AuroraWriteReqFreeSize(Byte Fifo, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteReqFreeSize;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Fifo);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method has the same request and reply shape as AuroraWriteReqFreeSize and differs
        /// only in the opcode it sends.
        /// </summary>
        public virtual bool AuroraWriteReqMaxSize(Byte Fifo, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteReqMaxSize;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Fifo);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is Fifo (1), Size (1) and a 128-byte block, 130 bytes in all.
        /// </summary>
        public virtual bool AuroraWriteFifo(Byte Fifo, Byte Size, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteFifo;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Fifo);
            txStream.Put(Size);
            // Data width is fixed at 128. Fifo and Size precede it.
            txStream.Put(Data, 128);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request uses the same Fifo and Size header as AuroraWriteFifo, with no data block.
        /// </summary>
        public virtual bool AuroraReadFifo(Byte Fifo, Byte Size, out Byte[] Data, out Byte Status)
        {
            Data = null;
            Status = 0;
            byte[] op = Opcodes_AuroraReadFifo;
            // The reply decoded below is 128 data bytes followed by the status byte, 129 bytes in
            // total.
            int len = LengthRecv_AuroraReadFifo;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Fifo);
            txStream.Put(Size);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Data is decoded as 128 bytes whatever Size asked for. The status byte
                    // follows at offset 128.
                    Data = recvStream.GetByte(128);
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A status-only command with an opcode-only request.
        /// </summary>
        public virtual bool AuroraStart(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraStart;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// It has the same shape as AuroraStart and differs only in the opcode sent.
        /// </summary>
        public virtual bool AuroraStop(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraStop;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is Size (1) plus a 128-byte block, 129 bytes in all.
        /// </summary>
        public virtual bool AuroraWriteMessage(Byte Size, Byte[] Data, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraWriteMessage;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Size);
            // Data width is fixed at 128, after the one-byte Size field.
            txStream.Put(Data, 128);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two outcome bytes come back. Status and Error are separate values, so a zero in one says
        /// nothing about the other.
        /// </summary>
        public virtual bool AuroraWriteEndpoint(Byte Endpoint, Byte Size, Byte[] Payload, out Byte Status, out Byte Error)
        {
            Status = 0;
            Error = 0;
            byte[] op = Opcodes_AuroraWriteEndpoint;
            // 2 bytes: the status byte, then an error byte.
            int len = 2;
            ByteStream txStream = new ByteStream(op);
            // Endpoint comes first, so the device learns the target endpoint before the size and
            // payload.
            txStream.Put(Endpoint);
            txStream.Put(Size);
            // Payload width is fixed at 123. Together with Endpoint and Size the request body is
            // 125 bytes.
            txStream.Put(Payload, 123);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                    // Error is read second, at offset 1. Swapping the reads would exchange the two
                    // outcome values.
                    Error = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no request fields. Everything comes back in the reply, including which endpoint
        /// the payload belongs to.
        /// </summary>
        public virtual bool AuroraReadEndpoint(out Byte Endpoint, out Byte Size, out Byte[] Payload, out Byte Status, out Byte NextStatus)
        {
            Endpoint = 0;
            Size = 0;
            Payload = null;
            Status = 0;
            NextStatus = 0;
            byte[] op = Opcodes_AuroraReadEndpoint;
            // The length comes from LengthRecv_AuroraReadEndpoint, so that member has to cover the
            // 127 bytes decoded below.
            int len = LengthRecv_AuroraReadEndpoint;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    // Layout: endpoint (1) + size (1) + 123 payload bytes + status (1) + next
                    // status (1) = 127 bytes. Status sits after the payload here, so the read
                    // order must stay as is.
                    Endpoint = recvStream.GetByte();
                    Size = recvStream.GetByte();
                    // Payload is decoded as 123 bytes whatever Size holds, the same width
                    // AuroraWriteEndpoint sends.
                    Payload = recvStream.GetByte(123);
                    Status = recvStream.GetByte();
                    NextStatus = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// SpiBitRate is the only request field, sent as a 4-byte value.
        /// </summary>
        public virtual bool AuroraSetSpiBitRate(uint SpiBitRate, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraSetSpiBitRate;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            // The bit rate goes out as a uint field, wider than the byte fields used by the other
            // SPI settings.
            txStream.Put(SpiBitRate);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// SpiResetEnable is sent as a single byte.
        /// </summary>
        public virtual bool AuroraSetSpiResetEnable(Byte SpiResetEnable, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraSetSpiResetEnable;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(SpiResetEnable);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only request. Whether the reset happened is reported only through the status
        /// byte.
        /// </summary>
        public virtual bool AuroraSpiReset(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraSpiReset;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Volume is sent as one unsigned byte, so only values from 0 to 255 can be expressed.
        /// </summary>
        public virtual bool AuroraConnectionMicVolChange(Byte Volume, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionMicVolChange;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Volume);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Volume is a signed short so a relative change can be negative. The absolute variant
        /// sends a single unsigned byte instead.
        /// </summary>
        public virtual bool AuroraConnectionMicVolChangeRel(short Volume, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionMicVolChangeRel;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            // The short overload of Put is chosen by the parameter type, so two bytes go out for
            // this field.
            txStream.Put(Volume);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A status-only command with an opcode-only request.
        /// </summary>
        public virtual bool AuroraConnectionMasterStart(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionMasterStart;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only request with the 1-byte status reply.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEStart(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionLinksBLEStart;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// It has the same shape as AuroraConnectionLinksBLEStart and differs only in the opcode
        /// sent.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEStop(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionLinksBLEStop;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is DeviceTypeListSize (1) plus a 5-byte list, 6 bytes in all.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEPairingEnable(Byte DeviceTypeListSize, Byte[] DeviceTypeList, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionLinksBLEPairingEnable;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(DeviceTypeListSize);
            // The device type list is always written as 5 entries. DeviceTypeListSize is sent
            // separately ahead of it.
            txStream.Put(DeviceTypeList, 5);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only request with the 1-byte status reply.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEPairingClear(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionLinksBLEPairingClear;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mode is the only request field, sent as a single byte.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLESystemModeChange(Byte Mode, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionLinksBLESystemModeChange;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Mode);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is two bytes, CommandID then CommandParameter, in that order.
        /// </summary>
        public virtual bool AuroraConnectionHISendBasicControlCommand(Byte CommandID, Byte CommandParameter, out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraConnectionHISendBasicControlCommand;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            txStream.Put(CommandID);
            txStream.Put(CommandParameter);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This call and the other Send-only calls below do not wait for a reply and decode
        /// nothing. The handle from Send is passed back to the caller as is.
        /// </summary>
        public virtual bool AuroraConnectionInfoAuroraFWVersion(out object handle)
        {
            // The opcode goes straight into the ByteStream with no op local, because neither an
            // opcode nor a length is passed separately to Send.
            ByteStream txStream = new ByteStream(Opcodes_AuroraConnectionInfoAuroraFWVersion);
            // Send assigns handle through its out parameter on every path, which also covers the
            // false return here.
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no out parameters and returns no device value. Only the exchange result decides
        /// the bool.
        /// </summary>
        public virtual bool AuroraConnectionDebugOutput(Byte Enable)
        {
            byte[] op = Opcodes_AuroraConnectionDebugOutput;
            // No reply fields are read. True means only that the exchange completed, not that
            // debug output changed state.
            int len = 0;
            // Enable is the only request field, a single byte.
            ByteStream txStream = new ByteStream(op);
            txStream.Put(Enable);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A status-only command with an opcode-only request.
        /// </summary>
        public virtual bool AuroraSystemGetStatus(out Byte Status)
        {
            Status = 0;
            byte[] op = Opcodes_AuroraSystemGetStatus;
            int len = 1;
            ByteStream txStream = new ByteStream(op);
            ByteStream recvStream;
            if (!SendAndReceive(txStream, out recvStream, op, len))
            {
                return false;
            }
            try
            {
                {
                    Status = recvStream.GetByte();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Version is sent as a one-byte request field. Nothing is decoded, and the caller gets
        /// only Send's handle.
        /// </summary>
        public virtual bool AuroraSystemInfoVersion(Byte Version, out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSystemInfoVersion);
            txStream.Put(Version);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ResponseSize and DataSize are sent ahead of the data block as separate bytes. Neither
        /// changes the 119-byte width used for Data.
        /// </summary>
        public virtual bool AuroraSystemTestEcho(Byte ResponseSize, Byte DataSize, Byte[] Data, out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSystemTestEcho);
            txStream.Put(ResponseSize);
            txStream.Put(DataSize);
            // Data is written with the fixed count 119. With ResponseSize and DataSize the request
            // body is 121 bytes.
            txStream.Put(Data, 119);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// It has the same shape as AuroraSystemInfoVersion: one Version byte sent through Send
        /// with only the handle returned.
        /// </summary>
        public virtual bool AuroraSettingsInfoVersion(Byte Version, out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsInfoVersion);
            txStream.Put(Version);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// I2sWidth is the only request field, a single byte.
        /// </summary>
        public virtual bool AuroraSettingsStartI2sLoopBack(Byte I2sWidth, out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsStartI2sLoopBack);
            txStream.Put(I2sWidth);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only request sent through Send. It takes no width argument, unlike the start
        /// call.
        /// </summary>
        public virtual bool AuroraSettingsStopI2sLoopBack(out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsStopI2sLoopBack);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only send that returns only the handle.
        /// </summary>
        public virtual bool AuroraSettingsStart(out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsStart);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// It has the same shape as AuroraSettingsStart and differs only in the opcode.
        /// </summary>
        public virtual bool AuroraSettingsStop(out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsStop);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request body is exactly the 6 address bytes, with no length field ahead of them.
        /// </summary>
        public virtual bool AuroraSettingsWriteBdAddr(Byte[] BdAddr, out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsWriteBdAddr);
            // The address is written with the fixed count 6.
            txStream.Put(BdAddr, 6);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An opcode-only send. It takes no arguments and returns only the handle.
        /// </summary>
        public virtual bool AuroraSettingsPreReadBdAddr(out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsPreReadBdAddr);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// No address is decoded by this method. It sends the opcode alone and returns only the
        /// handle from Send.
        /// </summary>
        public virtual bool AuroraSettingsReadBdAddr(out object handle)
        {
            ByteStream txStream = new ByteStream(Opcodes_AuroraSettingsReadBdAddr);
            if (!Send(txStream, out handle))
            {
                return false;
            }
            return true;
        }
    }
}
