/*
 * Exposes device commands as request-reply methods on LunaProtocol, covering CSR DFU transfer and
 * PS keys, BCSP links, a PIF2 file and memory interface, DTM radio tests and CPLD programming.
 * Each request-reply method first zeroes its out parameters and builds a ByteStream that starts
 * with that command's opcode bytes. It then appends its arguments in wire order and calls
 * SendAndReceive with the reply length it expects. Reply fields are read in the same fixed order
 * inside a try block, so a failed send or any failing read makes the method return false. The DTM
 * start, end and stop methods instead call Send and return only an object handle.
 */
using System;
using System.IO;
using Galmeria;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
    public partial class LunaProtocol : NautilusProtocol
    {
        /// <summary>
        /// Asks the device for its DFU descriptor fields, sending only the opcode. A true result
        /// means only that the exchange and parsing succeeded; Error carries the device's own
        /// result and is left for the caller to check.
        /// </summary>
        public virtual bool CsrDfuUpload(out UInt32 Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device)
        {
            // C# requires out parameters to be assigned before any return, so all of them start at
            // zero; a failed send therefore leaves every one of them zero.
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;


            // The same opcode array both seeds the request stream and is passed to SendAndReceive
            // alongside it.
            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuUpload;
            // 16 bytes is the sum of the reply fields read below: one UInt32 (4) plus six UInt16
            // values (6 × 2 = 12).
            int LengthRecv = 16;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            // If a read throws, for example on a reply shorter than expected, the fields already
            // assigned keep their parsed values while the method returns false, so callers should
            // ignore the outputs on false.
            try
            {
                // Reads must follow the wire order exactly; swapping two of them would shift every
                // later field.
                Error = RecvStream.GetUInt();
                DeviceClass = RecvStream.GetUShort();
                DeviceSubClass = RecvStream.GetUShort();
                DeviceProtocol = RecvStream.GetUShort();
                Vendor = RecvStream.GetUShort();
                Product = RecvStream.GetUShort();
                Device = RecvStream.GetUShort();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Announces a DFU download of DfuSize bytes and gets back the same descriptor fields as
        /// CsrDfuUpload, plus a TransferSize read last.
        /// </summary>
        public virtual bool CsrDfuDownload(UInt32 DfuSize, out UInt32 Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device, out UInt16 TransferSize)
        {
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;
            TransferSize = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuDownload;
            // The reply length comes from a class constant; by type sizes the fields read below
            // take 4 + 7 × 2 = 18 bytes, so the constant and this read list must change together.
            int LengthRecv = LunaProtocol.LengthRecv_CsrDfuDownload;


            ByteStream SendStream = new ByteStream(opcodes);

            // DfuSize goes out as a UInt32 right after the opcode bytes and is the only request
            // argument.
            SendStream.Put(DfuSize);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Error = RecvStream.GetUInt();
                DeviceClass = RecvStream.GetUShort();
                DeviceSubClass = RecvStream.GetUShort();
                DeviceProtocol = RecvStream.GetUShort();
                Vendor = RecvStream.GetUShort();
                Product = RecvStream.GetUShort();
                Device = RecvStream.GetUShort();
                TransferSize = RecvStream.GetUShort();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends one chunk of DFU data and returns in Written how many bytes the device reports.
        /// Count and Data travel as separate fields, and Count is not derived from Data.Length
        /// here.
        /// </summary>
        public virtual bool CsrDfuWrite(UInt32 Count, byte[] Data, out UInt32 Written)
        {
            Written = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuWrite;
            // The reply is a single UInt32, hence 4 bytes.
            int LengthRecv = 4;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Count);
            // Data is put with a width of 256, the same width CsrDfuRead reads back, while Count
            // goes as its own field before it.
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Written = RecvStream.GetUInt();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Requests up to Count bytes of DFU data; the reply carries a 256-byte data field followed
        /// by the count the device reports.
        /// </summary>
        public virtual bool CsrDfuRead(UInt32 Count, out byte[] Data, out UInt32 Read)
        {
            Data = null;
            Read = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuRead;
            // 260 = 256 bytes of data + 4 bytes for the UInt32 Read count.
            int LengthRecv = 260;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Count);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                // Data is read with a width of 256 regardless of Count; Read, which follows it on
                // the wire, is the device's own count and must be read after it.
                Data = RecvStream.GetByte(256);
                Read = RecvStream.GetUInt();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Ends a DFU session with an opcode-only request and returns the device's status byte as
        /// is.
        /// </summary>
        public virtual bool CsrDfuClose(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuClose;
            // One status byte is the whole reply.
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Polls DFU progress as two UInt32 counters, Completed then Total, 8 bytes in all; a reply
        /// of 512 and 2048, for example, would mean a quarter done.
        /// </summary>
        public virtual bool CsrDfuProgress(out UInt32 Completed, out UInt32 Total)
        {
            Completed = 0;
            Total = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuProgress;
            int LengthRecv = 8;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Completed = RecvStream.GetUInt();
                Total = RecvStream.GetUInt();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads the version as 16 chars from a 16-byte reply, so each char comes from one byte.
        /// </summary>
        public virtual bool CsrDfuGetCsrVersion(out char[] CsrVersion)
        {
            CsrVersion = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrDfuGetCsrVersion;
            int LengthRecv = 16;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                // Callers get a raw char array rather than a string, so any conversion or trimming
                // is up to them.
                CsrVersion = RecvStream.GetChar(16);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads one Mode byte, sending only the opcode.
        /// </summary>
        public virtual bool CsrPsGetStatus(out byte Mode)
        {
            Mode = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrPsGetStatus;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Mode = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Returns the device's status byte for the open; the method still returns true when that
        /// byte reports a failure, because true depends only on transport and parsing.
        /// </summary>
        public virtual bool CsrPsOpen(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrPsOpen;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Takes no arguments and returns one status byte, the same exchange shape as CsrPsOpen
        /// with a different opcode.
        /// </summary>
        public virtual bool CsrPsClose(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrPsClose;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes a PS key: Pskey selects the key, Length is sent as given and Data is sent with a
        /// width of 128 UInt16 values. The reply is a one-byte Status followed by a UInt16
        /// BccmdStatus, 1 + 2 = 3 bytes.
        /// </summary>
        public virtual bool CsrPsSet(UInt16 Pskey, UInt16 Length, UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Status = 0;
            BccmdStatus = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrPsSet;
            int LengthRecv = 3;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Pskey);
            SendStream.Put(Length);
            // Nothing here checks Length against Data.Length; callers keep the two consistent.
            SendStream.Put(Data, 128);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                BccmdStatus = RecvStream.GetUShort();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads a PS key; the reply returns the length, a 128-value UInt16 data field, then Status
        /// and BccmdStatus, whereas the CsrPsSet reply has only the last two.
        /// </summary>
        public virtual bool CsrPsGet(UInt16 Pskey, out UInt16 Length, out UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Length = 0;
            Data = null;
            Status = 0;
            BccmdStatus = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrPsGet;
            // By type sizes the reply fields take 2 + 128 × 2 + 1 + 2 = 261 bytes, which the class
            // constant for this command has to cover.
            int LengthRecv = LunaProtocol.LengthRecv_CsrPsGet;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Pskey);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Length = RecvStream.GetUShort();
                // Data is read with a width of 128 UInt16 values; Length, read just before it, is
                // the count the device reports.
                Data = RecvStream.GetUShort(128);
                Status = RecvStream.GetByte();
                BccmdStatus = RecvStream.GetUShort();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opens a BCSP link. The expected reply length is zero, so RecvStream is never read and
        /// success means only that SendAndReceive returned true.
        /// </summary>
        public virtual bool CsrBcspOpen()
        {

            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspOpen;
            int LengthRecv = 0;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            // Reached only when SendAndReceive returned true; there is no reply to parse.
            return true;
        }

        /// <summary>
        /// Closes the BCSP link with the same opcode-only, no-payload exchange as CsrBcspOpen.
        /// </summary>
        public virtual bool CsrBcspClose()
        {

            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspClose;
            int LengthRecv = 0;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            return true;
        }

        /// <summary>
        /// Returns the BCSP link status as one byte after an opcode-only request.
        /// </summary>
        public virtual bool CsrBcspGetLinkStatus(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspGetLinkStatus;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends an HCI command over BCSP: the request is Opcode, ParamsLengthIn, a 255-wide
        /// parameter field and a Wait value. The reply is Status, EventCode, ParamsLengthOut and a
        /// 255-byte parameter field.
        /// </summary>
        public virtual bool CsrBcspHciCmd(UInt16 Opcode, byte ParamsLengthIn, byte[] ParamsIn, UInt16 Wait, out byte Status, out byte EventCode, out byte ParamsLengthOut, out byte[] ParamsOut)
        {
            Status = 0;
            EventCode = 0;
            ParamsLengthOut = 0;
            ParamsOut = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspHciCmd;
            // 258 = 1 (Status) + 1 (EventCode) + 1 (ParamsLengthOut) + 255 (ParamsOut).
            int LengthRecv = 258;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Opcode);
            SendStream.Put(ParamsLengthIn);
            // The 255 width equals the largest value a byte length field can hold, so
            // ParamsLengthIn can describe any fill of this field.
            SendStream.Put(ParamsIn, 255);
            SendStream.Put(Wait);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                EventCode = RecvStream.GetByte();
                ParamsLengthOut = RecvStream.GetByte();
                // ParamsOut is read with a width of 255 regardless of ParamsLengthOut, so the
                // caller uses ParamsLengthOut to know how much of it applies.
                ParamsOut = RecvStream.GetByte(255);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends only Wait, with no command. The reply matches CsrBcspHciCmd's without its leading
        /// Status byte: 1 + 1 + 255 = 257 bytes.
        /// </summary>
        public virtual bool CsrBcspHciGetEvent(UInt16 Wait, out byte EventCode, out byte ParamsLengthOut, out byte[] ParamsOut)
        {
            EventCode = 0;
            ParamsLengthOut = 0;
            ParamsOut = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspHciGetEvent;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Wait);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                EventCode = RecvStream.GetByte();
                ParamsLengthOut = RecvStream.GetByte();
                ParamsOut = RecvStream.GetByte(255);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends a BC command built from five UInt16 header fields and a 128-value UInt16 payload.
        /// It reads back a Status byte followed by the same header-and-payload layout.
        /// </summary>
        public virtual bool CsrBcspBcCmd(UInt16 TypeIn, UInt16 LengthIn, UInt16 SeqnoIn, UInt16 VaridIn, UInt16 StatusIn, UInt16[] PayloadIn, out byte Status, out UInt16 TypeOut, out UInt16 LengthOut, out UInt16 SeqnoOut, out UInt16 VaridOut, out UInt16 StatusOut, out UInt16[] PayloadOut)
        {
            Status = 0;
            TypeOut = 0;
            LengthOut = 0;
            SeqnoOut = 0;
            VaridOut = 0;
            StatusOut = 0;
            PayloadOut = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspBcCmd;
            // By type sizes the reply takes 1 + 5 × 2 + 128 × 2 = 267 bytes, matching the fields
            // read below.
            int LengthRecv = LunaProtocol.LengthRecv_CsrBcspBcCmd;


            ByteStream SendStream = new ByteStream(opcodes);

            // Header fields go out in the order Type, Length, Seqno, Varid, Status, the same order
            // they are read back in.
            SendStream.Put(TypeIn);
            SendStream.Put(LengthIn);
            SendStream.Put(SeqnoIn);
            SendStream.Put(VaridIn);
            SendStream.Put(StatusIn);
            SendStream.Put(PayloadIn, 128);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                TypeOut = RecvStream.GetUShort();
                LengthOut = RecvStream.GetUShort();
                SeqnoOut = RecvStream.GetUShort();
                VaridOut = RecvStream.GetUShort();
                StatusOut = RecvStream.GetUShort();
                PayloadOut = RecvStream.GetUShort(128);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends a VM message as Length, Type and a 128-wide UInt16 data field; the reply is one
        /// status byte.
        /// </summary>
        public virtual bool CsrBcspVmSendMsg(UInt16 Length, UInt16 Type, UInt16[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspVmSendMsg;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Length);
            SendStream.Put(Type);
            SendStream.Put(Data, 128);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends Wait and reads back a VM message in the same Length, Type, Data layout that
        /// CsrBcspVmSendMsg sends.
        /// </summary>
        public virtual bool CsrBcspVmGetMsg(UInt16 Wait, out UInt16 Length, out UInt16 Type, out UInt16[] Data)
        {
            Length = 0;
            Type = 0;
            Data = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspVmGetMsg;
            // 260 = 2 (Length) + 2 (Type) + 128 × 2 (Data).
            int LengthRecv = 260;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Wait);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Length = RecvStream.GetUShort();
                Type = RecvStream.GetUShort();
                Data = RecvStream.GetUShort(128);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends Wait and reads back a command laid out like the BC command header and payload,
        /// without the leading Status byte that the CsrBcspBcCmd reply has.
        /// </summary>
        public virtual bool CsrBcspHqGetCmd(UInt16 Wait, out UInt16 Type, out UInt16 Length, out UInt16 Seqno, out UInt16 Varid, out UInt16 Status, out UInt16[] Payload)
        {
            Type = 0;
            Length = 0;
            Seqno = 0;
            Varid = 0;
            Status = 0;
            Payload = null;


            byte[] opcodes = LunaProtocol.Opcodes_CsrBcspHqGetCmd;
            // By type sizes the fields read below take 5 × 2 + 128 × 2 = 266 bytes.
            int LengthRecv = LunaProtocol.LengthRecv_CsrBcspHqGetCmd;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Wait);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Type = RecvStream.GetUShort();
                Length = RecvStream.GetUShort();
                Seqno = RecvStream.GetUShort();
                Varid = RecvStream.GetUShort();
                Status = RecvStream.GetUShort();
                Payload = RecvStream.GetUShort(128);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opens the PIF2 interface with an opcode-only request and returns its status byte.
        /// </summary>
        public virtual bool Pif2Open(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2Open;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Closes PIF2; nothing is read back because the expected length is zero.
        /// </summary>
        public virtual bool Pif2Close()
        {

            byte[] opcodes = LunaProtocol.Opcodes_Pif2Close;
            int LengthRecv = 0;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            return true;
        }

        /// <summary>
        /// Sends a Command byte and a Boot byte, in that order, and returns one status byte.
        /// </summary>
        public virtual bool Pif2ControlCommand(byte Command, byte Boot, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2ControlCommand;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Command);
            SendStream.Put(Boot);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads a Status byte followed by an 11-byte ID, 12 bytes in all.
        /// </summary>
        public virtual bool Pif2GetId(out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetId;
            int LengthRecv = 12;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                // The ID is read with a width of 11, which together with the Status byte fills the
                // 12-byte reply.
                Data = RecvStream.GetByte(11);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads two separate bytes, Status first and Pif2Status second, so a caller checks each on
        /// its own.
        /// </summary>
        public virtual bool Pif2GetStatus(out byte Status, out byte Pif2Status)
        {
            Status = 0;
            Pif2Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetStatus;
            int LengthRecv = 2;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Pif2Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads NVRAM starting at Address for Length bytes; the reply is Status then a 256-byte
        /// data field, 257 bytes.
        /// </summary>
        public virtual bool Pif2ReadNvramRaw(UInt32 Address, UInt16 Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2ReadNvramRaw;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Address);
            // Length is a UInt16, but the reply's data field is 256 bytes wide, so one call
            // returns at most that much.
            SendStream.Put(Length);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Data = RecvStream.GetByte(256);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes Length bytes from Data to NVRAM at Address; Data is sent with a width of 256 and
        /// the reply is one status byte.
        /// </summary>
        public virtual bool Pif2WriteNvramRaw(UInt32 Address, UInt16 Length, byte[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2WriteNvramRaw;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Address);
            SendStream.Put(Length);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes into file File at Offset; the file, offset and length go out as UInt16 values,
        /// followed by a 256-wide data field.
        /// </summary>
        public virtual bool Pif2WriteFileData(UInt16 File, UInt16 Offset, UInt16 Length, byte[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2WriteFileData;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(File);
            SendStream.Put(Offset);
            SendStream.Put(Length);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads Length bytes from file File at Offset, returning Status and then a 256-byte data
        /// field in a 257-byte reply.
        /// </summary>
        public virtual bool Pif2ReadFileData(UInt16 File, UInt16 Offset, UInt16 Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2ReadFileData;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(File);
            SendStream.Put(Offset);
            SendStream.Put(Length);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Data = RecvStream.GetByte(256);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes into RAM reached through Route: RouteLength and a 16-wide Route field come first,
        /// then Offset, Length and a 256-wide data field.
        /// </summary>
        public virtual bool Pif2WriteRamData(byte RouteLength, byte[] Route, UInt16 Offset, UInt16 Length, byte[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2WriteRamData;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(RouteLength);
            // Route uses a fixed width of 16, while RouteLength travels as its own byte before it.
            SendStream.Put(Route, 16);
            SendStream.Put(Offset);
            SendStream.Put(Length);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads RAM through the same Route, Offset and Length layout as Pif2WriteRamData,
        /// returning Status and then 256 bytes.
        /// </summary>
        public virtual bool Pif2ReadRamData(byte RouteLength, byte[] Route, UInt16 Offset, UInt16 Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2ReadRamData;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(RouteLength);
            SendStream.Put(Route, 16);
            SendStream.Put(Offset);
            SendStream.Put(Length);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Data = RecvStream.GetByte(256);
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends Enable as one byte and returns one status byte; any meaning of the value is left
        /// to the device.
        /// </summary>
        public virtual bool Pif2WriteProtect(byte Enable, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2WriteProtect;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Enable);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends File and returns only a status byte; no CRC value is read back.
        /// </summary>
        public virtual bool Pif2CheckFileCrc(UInt16 File, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2CheckFileCrc;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(File);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads file information: Status, Type, Size and Address, 1 + 1 + 2 + 4 = 8 bytes.
        /// </summary>
        public virtual bool Pif2GetFileInfo(UInt16 File, out byte Status, out byte Type, out UInt16 Size, out UInt32 Address)
        {
            Status = 0;
            Type = 0;
            Size = 0;
            Address = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetFileInfo;
            int LengthRecv = 8;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(File);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Type = RecvStream.GetByte();
                Size = RecvStream.GetUShort();
                // Address is a full UInt32 while Size is only a UInt16, so a size above 65535
                // cannot be reported.
                Address = RecvStream.GetUInt();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads file-system information in 7 bytes: Status, Version and Revision as bytes, Files
        /// as a UInt16, then NvRamSize and PageSize as bytes (1 + 1 + 1 + 2 + 1 + 1).
        /// </summary>
        public virtual bool Pif2GetFileSystemInfo(out byte Status, out byte Version, out byte Revision, out UInt16 Files, out byte NvRamSize, out byte PageSize)
        {
            Status = 0;
            Version = 0;
            Revision = 0;
            Files = 0;
            NvRamSize = 0;
            PageSize = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetFileSystemInfo;
            int LengthRecv = 7;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                Version = RecvStream.GetByte();
                Revision = RecvStream.GetByte();
                // Files is the only two-byte field here; reading it as a byte would misalign
                // NvRamSize and PageSize.
                Files = RecvStream.GetUShort();
                NvRamSize = RecvStream.GetByte();
                PageSize = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads target parameters in 10 bytes: Status (1), CyclicMemSize (2), NSequences (1),
        /// ScratchpadSize (2), TxBufferSize (2), RxBufferSize (2).
        /// </summary>
        public virtual bool Pif2GetTargetParams(out byte Status, out UInt16 CyclicMemSize, out byte NSequences, out UInt16 ScratchpadSize, out UInt16 TxBufferSize, out UInt16 RxBufferSize)
        {
            Status = 0;
            CyclicMemSize = 0;
            NSequences = 0;
            ScratchpadSize = 0;
            TxBufferSize = 0;
            RxBufferSize = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetTargetParams;
            int LengthRecv = 10;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
                CyclicMemSize = RecvStream.GetUShort();
                NSequences = RecvStream.GetByte();
                ScratchpadSize = RecvStream.GetUShort();
                TxBufferSize = RecvStream.GetUShort();
                RxBufferSize = RecvStream.GetUShort();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends only the opcode and returns one status byte.
        /// </summary>
        public virtual bool Pif2ClearOpQueue(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2ClearOpQueue;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Same opcode-only, one-status-byte exchange as Pif2ClearOpQueue, with its own opcode
        /// constant.
        /// </summary>
        public virtual bool Pif2GetLastFwOpStatus(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2GetLastFwOpStatus;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Reads Length bytes over I2C. Unlike the NVRAM, file and RAM reads, the reply puts the
        /// 256-byte data field before the status byte.
        /// </summary>
        public virtual bool Pif2I2CRead(UInt16 Length, out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2I2CRead;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Length);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                // Data is read before Status here; this order is what makes Status the final byte
                // of the 257-byte reply.
                Data = RecvStream.GetByte(256);
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes over I2C: Length as a UInt16, then Data with a width of 256; the reply is one
        /// status byte.
        /// </summary>
        public virtual bool Pif2I2CWrite(UInt16 Length, byte[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2I2CWrite;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Length);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Performs a combined I2C write and read: WriteLength and ReadLength precede a 256-wide
        /// data field. The reply is a 256-byte Response followed by Status, 257 bytes.
        /// </summary>
        public virtual bool Pif2I2CWriteRead(UInt16 WriteLength, UInt16 ReadLength, byte[] Data, out byte[] Response, out byte Status)
        {
            Response = null;
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_Pif2I2CWriteRead;
            int LengthRecv = 257;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(WriteLength);
            SendStream.Put(ReadLength);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                // Response is read with a width of 256 regardless of ReadLength; Status follows it
                // in the last byte.
                Response = RecvStream.GetByte(256);
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Starts a DTM transmit test by sending three bytes after the opcode. It uses Send rather
        /// than SendAndReceive, so no reply is parsed and the out handle is whatever Send returns.
        /// </summary>
        public virtual bool AuroraDTMTestStartTxTest(byte fref_tx, byte payload_length, byte payload_pattern, out object handle)
        {
            ByteStream SendStream = new ByteStream(LunaProtocol.Opcodes_AuroraDTMTestStartTxTest);

            SendStream.Put(fref_tx);
            SendStream.Put(payload_length);
            SendStream.Put(payload_pattern);
            // send command and get reply
            if (false == this.Send(SendStream, out handle)) { return false; }


            return true;
        }

        /// <summary>
        /// Starts a DTM receive test with one parameter byte; like the transmit start, it only
        /// sends and passes back the handle.
        /// </summary>
        public virtual bool AuroraDTMTestStartRxTest(byte fref_rx, out object handle)
        {
            ByteStream SendStream = new ByteStream(LunaProtocol.Opcodes_AuroraDTMTestStartRxTest);

            SendStream.Put(fref_rx);
            // send command and get reply
            if (false == this.Send(SendStream, out handle)) { return false; }


            return true;
        }

        /// <summary>
        /// Ends a DTM test with an opcode-only message and no parsed reply.
        /// </summary>
        public virtual bool AuroraDTMTestEndTest(out object handle)
        {
            ByteStream SendStream = new ByteStream(LunaProtocol.Opcodes_AuroraDTMTestEndTest);

            // send command and get reply
            if (false == this.Send(SendStream, out handle)) { return false; }


            return true;
        }

        /// <summary>
        /// Unlike the DTM start, end and stop methods, this one waits for a one-byte status reply
        /// through SendAndReceive.
        /// </summary>
        public virtual bool AuroraDTMTestSetGeckoParameters(byte Inf_tx, byte Inf_rx, byte MaxPacketSize, byte Tx_rf_bank, byte Rx_rf_bank, byte[] AccessAddr, byte PreambleType, byte PreambleLength, byte PreamblePattern, byte Ext_PA_power_mode, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_AuroraDTMTestSetGeckoParameters;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // Fields go out in parameter order: Inf_tx, Inf_rx, MaxPacketSize, the two RF banks,
            // AccessAddr, then the three preamble bytes and Ext_PA_power_mode.
            SendStream.Put(Inf_tx);
            SendStream.Put(Inf_rx);
            SendStream.Put(MaxPacketSize);
            SendStream.Put(Tx_rf_bank);
            SendStream.Put(Rx_rf_bank);
            // AccessAddr is sent with a width of 4, between the RF bank bytes and the preamble
            // bytes.
            SendStream.Put(AccessAddr, 4);
            SendStream.Put(PreambleType);
            SendStream.Put(PreambleLength);
            SendStream.Put(PreamblePattern);
            SendStream.Put(Ext_PA_power_mode);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opcode-only start message sent through Send, returning the handle with no reply read.
        /// </summary>
        public virtual bool AuroraDTMTestStart(out object handle)
        {
            ByteStream SendStream = new ByteStream(LunaProtocol.Opcodes_AuroraDTMTestStart);

            // send command and get reply
            if (false == this.Send(SendStream, out handle)) { return false; }


            return true;
        }

        /// <summary>
        /// Opcode-only stop message, taking the same send-only path as AuroraDTMTestStart.
        /// </summary>
        public virtual bool AuroraDTMTestStop(out object handle)
        {
            ByteStream SendStream = new ByteStream(LunaProtocol.Opcodes_AuroraDTMTestStop);

            // send command and get reply
            if (false == this.Send(SendStream, out handle)) { return false; }


            return true;
        }

        /// <summary>
        /// Opens the CPLD interface with an opcode-only request and returns one status byte.
        /// </summary>
        public virtual bool CpldOpen(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldOpen;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Closes the CPLD interface with a zero-length reply, so only the transport result
        /// matters.
        /// </summary>
        public virtual bool CpldClose()
        {

            byte[] opcodes = LunaProtocol.Opcodes_CpldClose;
            int LengthRecv = 0;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            return true;
        }

        /// <summary>
        /// Reads one byte after an opcode-only request; it is returned through an out parameter
        /// named Status.
        /// </summary>
        public virtual bool CpldGetErrorType(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldGetErrorType;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Writes raw flash data: Length as a UInt16, then Data with a width of 256, so one call
        /// carries a single 256-wide data field.
        /// </summary>
        public virtual bool CpldWriteFlashRaw(UInt16 Length, byte[] Data, out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldWriteFlashRaw;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            SendStream.Put(Length);
            SendStream.Put(Data, 256);
            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// This and the CPLD methods below share one shape: opcode only, one status byte back. They
        /// differ only in the opcode constant, so editing one leaves the others unchanged.
        /// </summary>
        public virtual bool CpldEnableInterface(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldEnableInterface;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends only its opcode; the returned byte is the device's status for this step.
        /// </summary>
        public virtual bool CpldResetFeatureRow(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldResetFeatureRow;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Same opcode-only exchange as CpldResetFeatureRow, using its own opcode constant.
        /// </summary>
        public virtual bool CpldWriteFeatureRow(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldWriteFeatureRow;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends only its opcode and returns one status byte; true still means only that the
        /// exchange succeeded.
        /// </summary>
        public virtual bool CpldEraseSram(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldEraseSram;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Counterpart of CpldEnableInterface, with the same request and reply shape.
        /// </summary>
        public virtual bool CpldDisableInterface(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldDisableInterface;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply.
        /// </summary>
        public virtual bool CpldBypass(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldBypass;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Opcode-only request; the status byte is passed back without interpretation.
        /// </summary>
        public virtual bool CpldFlashPreCommands(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldFlashPreCommands;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Same shape as CpldFlashPreCommands with a different opcode constant.
        /// </summary>
        public virtual bool CpldFlashPostCommands(out byte Status)
        {
            Status = 0;


            byte[] opcodes = LunaProtocol.Opcodes_CpldFlashPostCommands;
            int LengthRecv = 1;


            ByteStream SendStream = new ByteStream(opcodes);

            // send command and get reply
            ByteStream RecvStream; if (false == this.SendAndReceive(SendStream, out RecvStream, opcodes, LengthRecv)) { return false; }


            try
            {
                Status = RecvStream.GetByte();
            }
            catch { return false; }
            return true;
        }



    }


}
