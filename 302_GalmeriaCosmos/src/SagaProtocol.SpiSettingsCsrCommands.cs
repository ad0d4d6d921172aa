/*
 * Wraps each command of the Saga protocol in one method that builds a request and decodes a
 * fixed-size reply, covering self tests, an SPI bus, settings storage, external flash, text
 * streams, and CSR DFU, persistent store and BCSP access. Every method follows the same path. It
 * sets every out value to zero or null, starts a ByteStream from the command's opcode bytes,
 * appends the arguments in wire order, and calls the inherited SendAndReceive with the opcode and
 * the expected reply length. It then reads the reply fields in order. A false return means the
 * exchange or the parsing failed, while status bytes from the other side are handed back for the
 * caller to judge.
 */
using System;

namespace Galmeria.Cosmos
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using CosmosInterfaces;

    public partial class SagaProtocol : NautilusProtocol
    {
        #region Cmd

        /// <summary>
        /// Reads a one-byte state followed by a character array whose length is taken from
        /// LengthRecv_InfoBuild rather than written here.
        /// </summary>
        public virtual bool SelfTestSafeModeInfo(out byte State, out char[] Cause)
        {
            // Out values must be assigned before any return, so these zero and null defaults are
            // what the caller sees whenever the method returns false early.
            State = (byte)0;
            Cause = null;

            byte[] opcode = Opcodes_SelfTestSafeModeInfo;
            // Expected reply size in bytes, passed to SendAndReceive together with the opcode so
            // the exchange knows how much to collect.
            int lengthRcv = 81;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            // On a failed exchange the method returns false at once, leaving State at 0 and Cause
            // null.
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            // Any exception while reading the reply becomes a false return. State is read first,
            // so if reading Cause throws, State can already hold the received value while Cause
            // stays null.
            try
            {
                State = rsp.GetByte();
                Cause = rsp.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the bare opcode with no arguments and a reply length of 0, so success means only
        /// that SendAndReceive reported true.
        /// </summary>
        public virtual bool SelfTestSafeModeTest()
        {
            byte[] opcode = Opcodes_SelfTestSafeModeTest;
            int lengthRcv = 0;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            // rsp is filled by SendAndReceive but never read here, since this command has no reply
            // payload.
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reset type arrives as a 20-character block with no status byte; the requested reply
        /// length and the count read below are both 20.
        /// </summary>
        public virtual bool SelfTestDeviceLastResetType(out char[] Type)
        {
            Type = null;

            byte[] opcode = Opcodes_SelfTestDeviceLastResetType;
            int lengthRcv = 20;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Type = rsp.GetChar(20);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// In the self-test group only this method sends an argument: the Device byte follows the
        /// opcode. The reply length comes from LengthRecv_SelfTestDeviceFirmwareVersion instead of
        /// a literal.
        /// </summary>
        public virtual bool SelfTestDeviceFirmwareVersion(byte Device, out char[] Name, out char[] Version, out byte Status)
        {
            Name = null;
            Version = null;
            Status = (byte)0;

            byte[] opcode = Opcodes_SelfTestDeviceFirmwareVersion;
            int lengthRcv = LengthRecv_SelfTestDeviceFirmwareVersion;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Device);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // Reply layout is 32 characters of name, 32 of version, then one status byte, read
                // in that order; each read starts where the previous one stopped, so reordering
                // them would misassign the fields.
                Name = rsp.GetChar(32);
                Version = rsp.GetChar(32);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One status byte is the whole reply, hence a reply length of 1.
        /// </summary>
        public virtual bool SelfTestDeviceIntegrity(out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SelfTestDeviceIntegrity;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same request and reply shape as SelfTestSafeModeInfo: no arguments, a state byte, then a
        /// character block sized by LengthRecv_InfoBuild, with 81 requested as the reply length.
        /// </summary>
        public virtual bool SelfTestRunAwayTest(out byte State, out char[] Cause)
        {
            State = (byte)0;
            Cause = null;

            byte[] opcode = Opcodes_SelfTestRunAwayTest;
            int lengthRcv = 81;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                State = rsp.GetByte();
                Cause = rsp.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Request layout is the opcode, the 32-bit BitRate, then the Mode byte; the reply is a
        /// single status byte.
        /// </summary>
        public virtual bool SpiOpen(uint BitRate, byte Mode, out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SpiOpen;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            // The Put overload is chosen by the static argument type, so BitRate goes out as a
            // uint; changing the parameter type would change what is encoded.
            cmd.Put(BitRate);
            cmd.Put(Mode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // Status is passed back unchecked; a true return covers only the exchange and the
                // parsing, not the meaning of the byte.
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No arguments and no reply payload; the result is whatever SendAndReceive reports.
        /// </summary>
        public virtual bool SpiClose()
        {
            byte[] opcode = Opcodes_SpiClose;
            int lengthRcv = 0;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The single reply byte is read into Status without interpretation.
        /// </summary>
        public virtual bool SpiIsOpen(out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SpiIsOpen;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length and Partial precede a 256-element DataTx field. The reply is a 256-byte receive
        /// block plus one status byte, 256 + 1 = 257, which is the length requested.
        /// </summary>
        public virtual bool SpiTransfer(byte Length, byte Partial, byte[] DataTx, out byte[] DataRx, out byte Status)
        {
            DataRx = null;
            Status = (byte)0;

            byte[] opcode = Opcodes_SpiTransfer;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Length);
            cmd.Put(Partial);
            // DataTx is passed with a fixed count of 256 whatever Length holds, so the request
            // field has the same size on every call and Length travels as its own byte ahead of
            // it.
            cmd.Put(DataTx, 256);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // DataRx receives the full 256-element block as read, whatever Length was; the
                // method does not trim it. Data is read before Status, matching the reply layout.
                DataRx = rsp.GetByte(256);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the request exactly like SpiTransfer, but the reply is only one status byte, so
        /// no receive block is parsed.
        /// </summary>
        public virtual bool SpiTransmit(byte Length, byte Partial, byte[] DataTx, out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SpiTransmit;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Length);
            cmd.Put(Partial);
            cmd.Put(DataTx, 256);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends Length and Partial with no data field and reads back the 256-byte block and a
        /// status byte, 257 bytes in total; DataRx again holds the whole block.
        /// </summary>
        public virtual bool SpiReceive(byte Length, byte Partial, out byte[] DataRx, out byte Status)
        {
            DataRx = null;
            Status = (byte)0;

            byte[] opcode = Opcodes_SpiReceive;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Length);
            cmd.Put(Partial);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                DataRx = rsp.GetByte(256);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No arguments and a zero-length reply; as with SpiClose, success reflects only
        /// SendAndReceive.
        /// </summary>
        public virtual bool SpiEndPartial()
        {
            byte[] opcode = Opcodes_SpiEndPartial;
            int lengthRcv = 0;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            return true;
        }





        /// <summary>
        /// Writes one 32-bit value addressed by Target, Collection and Key. The request is the
        /// opcode, two bytes, a 16-bit key and the 32-bit value in that order, and the reply is one
        /// status byte.
        /// </summary>
        public virtual bool SettingsInterfaceWrite(byte Target,
                                                   byte Collection,
                                                   UInt16 Key,
                                                   Int32 Value,
                                                   out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceWrite;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            // Key is UInt16 and Value is Int32, so each is encoded by its own overload; the order
            // of these Put calls is the request layout.
            cmd.Put(Key);
            cmd.Put(Value);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the addressing header plus Offset and Count as 16-bit values, then the Value array
        /// with a fixed count of 64, so the field size stays the same whatever Count says.
        /// </summary>
        public virtual bool SettingsInterfaceWriteArray(byte Target,
                                                        byte Collection,
                                                        UInt16 Key,
                                                        UInt16 Offset,
                                                        UInt16 Count,
                                                        Int32[] Value,
                                                        out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceWriteArray;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);
            cmd.Put(Offset);
            cmd.Put(Count);
            // With 64 Int32 entries of four bytes each, the field spans 256 bytes, the same span
            // as the byte-array variant below.
            cmd.Put(Value, 64);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Byte-array counterpart of SettingsInterfaceWriteArray: the same header fields, then
        /// Value with a fixed count of 256, and one status byte back.
        /// </summary>
        public virtual bool SettingsInterfaceWriteByteArray(byte Target,
                                                            byte Collection,
                                                            UInt16 Key,
                                                            UInt16 Offset,
                                                            UInt16 Count,
                                                            byte[] Value,
                                                            out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceWriteByteArray;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);
            cmd.Put(Offset);
            cmd.Put(Count);
            cmd.Put(Value, 256);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply is the 32-bit value then the status byte, 4 + 1 = 5 bytes. Value is read first, so
        /// a failure reading Status can leave Value set while the method returns false.
        /// </summary>
        public virtual bool SettingsInterfaceRead(byte Target,
                                                  byte Collection,
                                                  UInt16 Key,
                                                  out Int32 Value,
                                                  out byte Status)
        {
            Value = 0;
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceRead;
            int lengthRcv = 5;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Value = rsp.GetInt();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the same header as the write variant without data. The reply is always parsed as
        /// 64 Int32 values then a status byte, 64 × 4 + 1 = 257 bytes, and Value gets all 64
        /// entries regardless of Count.
        /// </summary>
        public virtual bool SettingsInterfaceReadArray(byte Target,
                                                       byte Collection,
                                                       UInt16 Key,
                                                       UInt16 Offset,
                                                       UInt16 Count,
                                                       out Int32[] Value,
                                                       out byte Status)
        {
            Value = null;
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceReadArray;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);
            cmd.Put(Offset);
            cmd.Put(Count);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Value = rsp.GetInt(64);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Byte form of SettingsInterfaceReadArray: 256 bytes then status, again 257 in total, with
        /// Value holding the whole block.
        /// </summary>
        public virtual bool SettingsInterfaceReadByteArray(byte Target,
                                                           byte Collection,
                                                           UInt16 Key,
                                                           UInt16 Offset,
                                                           UInt16 Count,
                                                           out byte[] Value,
                                                           out byte Status)
        {
            Value = null;
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceReadByteArray;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);
            cmd.Put(Offset);
            cmd.Put(Count);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Value = rsp.GetByte(256);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes no target or collection; only the opcode is sent, and a single status byte comes
        /// back.
        /// </summary>
        public virtual bool SettingsInterfaceRestoreFactory(out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceRestoreFactory;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends Target and Collection and returns the single status byte without interpreting it.
        /// </summary>
        public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceValidate;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Open and Close share one shape: the Target byte goes out and one status byte comes back.
        /// These methods keep no open or closed state of their own, so call order is left to the
        /// caller.
        /// </summary>
        public virtual bool SettingsInterfaceOpen(byte Target, out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceOpen;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counterpart of SettingsInterfaceOpen with the same request and reply layout.
        /// </summary>
        public virtual bool SettingsInterfaceClose(byte Target, out byte Status)
        {
            Status = (byte)0;

            byte[] opcode = Opcodes_SettingsInterfaceClose;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply is a 32-bit size then a status byte, 4 + 1 = 5 bytes.
        /// </summary>
        public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status)
        {
            Size = 0;
            Status = 0;

            byte[] opcode = Opcodes_SettingsInterfaceReadCollectionSize;
            int lengthRcv = 5;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Size = rsp.GetUInt();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply carries two 32-bit sizes, expected then actual, and a status byte, 4 + 4 + 1 = 9
        /// bytes; the reads must follow that order.
        /// </summary>
        public virtual bool SettingsInterfaceReadKeySize(byte Target, byte Collection, UInt16 Key, out uint ExpectedSize, out uint ActualSize, out byte Status)
        {
            ExpectedSize = 0;
            ActualSize = 0;
            Status = 0;

            byte[] opcode = Opcodes_SettingsInterfaceReadKeySize;
            int lengthRcv = 9;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Target);
            cmd.Put(Collection);
            cmd.Put(Key);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                ExpectedSize = rsp.GetUInt();
                ActualSize = rsp.GetUInt();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reply is a single 32-bit page count with no status byte, hence a length of 4.
        /// </summary>
        public virtual bool ExternalFlashPageCount(out uint Pages)
        {
            Pages = 0;

            byte[] opcode = Opcodes_ExternalFlashPageCount;
            int lengthRcv = 4;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Pages = rsp.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the 32-bit page index and reads three 32-bit values, page size, segment count and
        /// segment size, 3 × 4 = 12 bytes, with no status byte.
        /// </summary>
        public virtual bool ExternalFlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize)
        {
            PageSize = 0;
            SegmentCount = 0;
            SegmentSize = 0;

            byte[] opcode = Opcodes_ExternalFlashPageInfo;
            int lengthRcv = 12;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Page);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                PageSize = rsp.GetUInt();
                SegmentCount = rsp.GetUInt();
                SegmentSize = rsp.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Request is Page, Segment and Size as 32-bit values, then Data with a fixed count of 256,
        /// so the field size does not follow Size; the reply is one status byte.
        /// </summary>
        public virtual bool ExternalFlashWrite(uint Page, uint Segment, uint Size, byte[] Data, out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashWrite;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Page);
            cmd.Put(Segment);
            cmd.Put(Size);
            cmd.Put(Data, 256);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the SPI and settings reads, the status byte comes first here and the 256-byte
        /// data block second; the reply is still 1 + 256 = 257 bytes.
        /// </summary>
        public virtual bool ExternalFlashRead(uint Page, uint Segment, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;

            byte[] opcode = Opcodes_ExternalFlashRead;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Page);
            cmd.Put(Segment);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // If Status parses and the data read then throws, Status keeps the received value,
                // Data stays null, and false is returned.
                Status = rsp.GetByte();
                Data = rsp.GetByte(256);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends one 32-bit page index; the reply is a status byte.
        /// </summary>
        public virtual bool ExternalFlashErasePage(uint Page, out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashErasePage;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Page);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No arguments; only the opcode is sent and one status byte is read.
        /// </summary>
        public virtual bool ExternalFlashEraseAll(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashEraseAll;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a 32-bit address and reads back page, segment and offset as three 32-bit values
        /// plus a status byte, 3 × 4 + 1 = 13 bytes.
        /// </summary>
        public virtual bool ExternalFlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status)
        {
            Page = 0;
            Segment = 0;
            Offset = 0;
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashAddressInfo;
            int lengthRcv = 13;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Address);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Page = rsp.GetUInt();
                Segment = rsp.GetUInt();
                Offset = rsp.GetUInt();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply is a 32-bit CRC then a status byte, 4 + 1 = 5 bytes; this method only reads the
        /// value back and computes nothing.
        /// </summary>
        public virtual bool ExternalFlashGetPageCrc(uint Page, out uint Crc, out byte Status)
        {
            Crc = 0;
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashGetPageCrc;
            int lengthRcv = 5;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Page);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Crc = rsp.GetUInt();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a 3-byte identifier followed by a status byte, 3 + 1 = 4 bytes.
        /// </summary>
        public virtual bool ExternalFlashReadJedec(out byte[] Jedec, out byte Status)
        {
            Jedec = null;
            Status = 0;

            byte[] opcode = Opcodes_ExternalFlashReadJedec;
            int lengthRcv = 4;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Jedec = rsp.GetByte(3);
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        

        /// <summary>
        /// Reads one byte into Count, which limits the reported value to the range 0 to 255.
        /// </summary>
        public virtual bool TextStreamCount(out byte Count)
        {
            Count = 0;

            byte[] opcode = Opcodes_TextStreamCount;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Count = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the Id byte; the reply is a state byte and a 16-character descriptor, 1 + 16 = 17
        /// bytes.
        /// </summary>
        public virtual bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor)
        {
            State = 0;
            Descriptor = null;

            byte[] opcode = Opcodes_TextStreamInfo;
            int lengthRcv = 17;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Id);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                State = rsp.GetByte();
                Descriptor = rsp.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enable is sent as a raw byte after Id; the method applies no mapping of its own to it.
        /// </summary>
        public virtual bool TextStreamEnable(byte Id, byte Enable, out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_TextStreamEnable;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Id);
            cmd.Put(Enable);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Request order is Id, Data, then Size, so Size follows the data field. The reply gives
        /// the 16-bit Written count and a status byte, 2 + 1 = 3 bytes.
        /// </summary>
        public virtual bool TextStreamWrite(byte Id, byte[] Data, UInt16 Size, out UInt16 Written, out byte Status)
        {
            Written = 0;
            Status = 0;

            byte[] opcode = Opcodes_TextStreamWrite;
            int lengthRcv = 3;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Id);
            // Data is passed with a fixed count of 48 whatever Size holds; Size is the separate
            // field that follows.
            cmd.Put(Data, 48);
            cmd.Put(Size);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Written = rsp.GetUShort();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends Id and a 16-bit Size. The reply is parsed as a 48-byte block, a 16-bit Read count
        /// and a status byte, and Data gets the whole block regardless of Read.
        /// </summary>
        public virtual bool TextStreamRead(byte Id, UInt16 Size, out byte[] Data, out UInt16 Read, out byte Status)
        {
            Data = null;
            Read = 0;
            Status = 0;

            byte[] opcode = Opcodes_TextStreamRead;
            // The reply length comes from LengthRecv_TextStreamRead rather than a literal; the
            // reads below consume 48 + 2 + 1 bytes.
            int lengthRcv = LengthRecv_TextStreamRead;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Id);
            cmd.Put(Size);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Data = rsp.GetByte(48);
                Read = rsp.GetUShort();
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads three 32-bit fields, 3 × 4 = 12 bytes: an unsigned Mode, then WriteFree and
        /// ReadAvailable as signed ints.
        /// </summary>
        public virtual bool CsrDfuGetStatus(out uint Mode, out int WriteFree, out int ReadAvailable)
        {
            Mode = 0;
            WriteFree = 0;
            ReadAvailable = 0;

            byte[] opcode = Opcodes_CsrDfuGetStatus;
            int lengthRcv = 12;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Mode = rsp.GetUInt();
                WriteFree = rsp.GetInt();
                ReadAvailable = rsp.GetInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the opcode is sent; one status byte comes back.
        /// </summary>
        public virtual bool CsrDfuOpen(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_CsrDfuOpen;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply is a 32-bit Error then six 16-bit identifiers, 4 + 6 × 2 = 16 bytes, read in the
        /// same order as the out parameters.
        /// </summary>
        public virtual bool CsrDfuUpload(out uint Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device)
        {
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;

            byte[] opcode = Opcodes_CsrDfuUpload;
            int lengthRcv = 16;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Error = rsp.GetUInt();
                DeviceClass = rsp.GetUShort();
                DeviceSubClass = rsp.GetUShort();
                DeviceProtocol = rsp.GetUShort();
                Vendor = rsp.GetUShort();
                Product = rsp.GetUShort();
                Device = rsp.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the 32-bit DfuSize and reads the same fields as CsrDfuUpload plus a trailing
        /// 16-bit TransferSize; the reply length comes from LengthRecv_CsrDfuDownload.
        /// </summary>
        public virtual bool CsrDfuDownload(uint DfuSize, out uint Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device, out UInt16 TransferSize)
        {
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;
            TransferSize = 0;

            byte[] opcode = Opcodes_CsrDfuDownload;
            int lengthRcv = LengthRecv_CsrDfuDownload;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(DfuSize);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // These reads must stay in this order, because each field is taken from the stream
                // position the previous read left.
                Error = rsp.GetUInt();
                DeviceClass = rsp.GetUShort();
                DeviceSubClass = rsp.GetUShort();
                DeviceProtocol = rsp.GetUShort();
                Vendor = rsp.GetUShort();
                Product = rsp.GetUShort();
                Device = rsp.GetUShort();
                TransferSize = rsp.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends Count and then Data with a fixed count of 256. The reply is the 32-bit Written
        /// value alone, with no status byte.
        /// </summary>
        public virtual bool CsrDfuWrite(uint Count, byte[] Data, out uint Written)
        {
            Written = 0;

            byte[] opcode = Opcodes_CsrDfuWrite;
            int lengthRcv = 4;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Count);
            cmd.Put(Data, 256);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Written = rsp.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the 32-bit Count and parses a 256-byte block followed by the 32-bit Read value,
        /// 256 + 4 = 260 bytes; Data holds the full block whatever Read says.
        /// </summary>
        public virtual bool CsrDfuRead(uint Count, out byte[] Data, out uint Read)
        {
            Data = null;
            Read = 0;

            byte[] opcode = Opcodes_CsrDfuRead;
            int lengthRcv = 260;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Count);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Data = rsp.GetByte(256);
                Read = rsp.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the opcode is sent; one status byte comes back.
        /// </summary>
        public virtual bool CsrDfuClose(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_CsrDfuClose;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads two 32-bit values, Completed then Total, 2 × 4 = 8 bytes; no ratio or percentage
        /// is computed here.
        /// </summary>
        public virtual bool CsrDfuProgress(out uint Completed, out uint Total)
        {
            Completed = 0;
            Total = 0;

            byte[] opcode = Opcodes_CsrDfuProgress;
            int lengthRcv = 8;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Completed = rsp.GetUInt();
                Total = rsp.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The reply is a 16-character block with no status byte; the requested length and the
        /// count read are both 16.
        /// </summary>
        public virtual bool CsrDfuGetCsrVersion(out char[] CsrVersion)
        {
            CsrVersion = null;

            byte[] opcode = Opcodes_CsrDfuGetCsrVersion;
            int lengthRcv = 16;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                CsrVersion = rsp.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mode comes from a one-byte reply, unlike CsrDfuGetStatus, which reads its Mode as a
        /// 32-bit value.
        /// </summary>
        public virtual bool CsrPsGetStatus(out byte Mode)
        {
            Mode = 0;

            byte[] opcode = Opcodes_CsrPsGetStatus;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Mode = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same shape as CsrDfuOpen: the bare opcode goes out and one status byte comes back.
        /// </summary>
        public virtual bool CsrPsOpen(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_CsrPsOpen;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counterpart of CsrPsOpen with the same bare request and one-byte reply.
        /// </summary>
        public virtual bool CsrPsClose(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_CsrPsClose;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Request is Pskey, Length, then Data. The reply holds two statuses, a byte and a 16-bit
        /// BccmdStatus, 1 + 2 = 3 bytes, and both are returned unchecked.
        /// </summary>
        public virtual bool CsrPsSet(UInt16 Pskey, UInt16 Length, UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Status = 0;
            BccmdStatus = 0;

            byte[] opcode = Opcodes_CsrPsSet;
            int lengthRcv = 3;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Pskey);
            cmd.Put(Length);
            // Data is passed with a fixed count of 128 regardless of Length; with 16-bit entries
            // that field spans 256 bytes.
            cmd.Put(Data, 128);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
                BccmdStatus = rsp.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reply is parsed as a 16-bit Length, a 128-element UInt16 block, a status byte and a
        /// 16-bit BccmdStatus, in that order; Data always holds all 128 entries whatever Length
        /// says.
        /// </summary>
        public virtual bool CsrPsGet(UInt16 Pskey, out UInt16 Length, out UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Length = 0;
            Data = null;
            Status = 0;
            BccmdStatus = 0;

            byte[] opcode = Opcodes_CsrPsGet;
            // The reply length comes from LengthRecv_CsrPsGet; the reads below consume 2 + 128 × 2
            // + 1 + 2 bytes.
            int lengthRcv = LengthRecv_CsrPsGet;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Pskey);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Length = rsp.GetUShort();
                Data = rsp.GetUShort(128);
                Status = rsp.GetByte();
                BccmdStatus = rsp.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No arguments and a zero-length reply; success reflects only SendAndReceive.
        /// </summary>
        public virtual bool CsrBcspOpen()
        {
            byte[] opcode = Opcodes_CsrBcspOpen;
            int lengthRcv = 0;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counterpart of CsrBcspOpen, again with no arguments and no reply payload.
        /// </summary>
        public virtual bool CsrBcspClose()
        {
            byte[] opcode = Opcodes_CsrBcspClose;
            int lengthRcv = 0;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One status byte is the whole reply.
        /// </summary>
        public virtual bool CsrBcspGetLinkStatus(out byte Status)
        {
            Status = 0;

            byte[] opcode = Opcodes_CsrBcspGetLinkStatus;
            int lengthRcv = 1;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                Status = rsp.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a 16-bit Opcode, the parameter length, ParamsIn and a 16-bit Wait, in that order.
        /// The local opcode variable selects the protocol command, while the Opcode argument is
        /// data carried inside the request.
        /// </summary>
        public virtual bool CsrBcspHciCmd(UInt16 Opcode,
                                          byte ParamsLengthIn,
                                          byte[] ParamsIn,
                                          ushort Wait,
                                          out byte Status,
                                          out byte EventCode,
                                          out byte ParamsLengthOut,
                                          out byte[] ParamsOut)
        {
            Status = 0;
            EventCode = 0;
            ParamsLengthOut = 0;
            ParamsOut = null;

            byte[] opcode = Opcodes_CsrBcspHciCmd;
            int lengthRcv = 258;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Opcode);
            cmd.Put(ParamsLengthIn);
            // ParamsIn is passed with a fixed count of 255 whatever ParamsLengthIn holds; since
            // that length is a byte, its largest value also equals 255.
            cmd.Put(ParamsIn, 255);
            cmd.Put(Wait);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                // Reply layout is status, event code, parameter length, then a 255-byte parameter
                // block, 1 + 1 + 1 + 255 = 258. ParamsOut holds all 255 bytes, and ParamsLengthOut
                // is not used to trim it.
                Status = rsp.GetByte();
                EventCode = rsp.GetByte();
                ParamsLengthOut = rsp.GetByte();
                ParamsOut = rsp.GetByte(255);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends only the 16-bit Wait value. The reply has the same layout as CsrBcspHciCmd without
        /// the leading status byte, 1 + 1 + 255 = 257 bytes, and ParamsOut again holds the whole
        /// 255-byte block.
        /// </summary>
        public virtual bool CsrBcspHciGetEvent(UInt16 Wait, out byte EventCode, out byte ParamsLengthOut, out byte[] ParamsOut)
        {
            EventCode = 0;
            ParamsLengthOut = 0;
            ParamsOut = null;

            byte[] opcode = Opcodes_CsrBcspHciGetEvent;
            int lengthRcv = 257;

            // compose cmd
            ByteStream cmd = new ByteStream(opcode);
            cmd.Put(Wait);

            // send and receive
            ByteStream rsp;
            if (!SendAndReceive(cmd, out rsp, opcode, lengthRcv))
            {
                return false;
            }

            try
            {
                EventCode = rsp.GetByte();
                ParamsLengthOut = rsp.GetByte();
                ParamsOut = rsp.GetByte(255);
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion // Cmd
    }
}
