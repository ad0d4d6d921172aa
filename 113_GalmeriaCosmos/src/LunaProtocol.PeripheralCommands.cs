/*
 * Wraps device commands for GPIO pins, a codec, self tests, SPI, a settings store, external flash,
 * text streams and a DFU channel as request/reply methods on LunaProtocol. Each method follows one
 * pattern. It first sets any out parameters to zero or null. It then builds a ByteStream from its
 * opcode bytes, appends any arguments in a fixed order, and passes the stream, the same opcodes
 * and an expected reply length to SendAndReceive. Reply fields are read in wire order from the
 * returned stream. A false result means SendAndReceive failed or a read threw; device-level
 * outcomes come back separately in Status or State outputs.
 */
using System;
using System.Runtime.CompilerServices;

namespace Galmeria.Cosmos
{
    public partial class LunaProtocol : NautilusProtocol
    {
        #region Methods


        /// <summary>
        /// Asks for the pin byte of one port. The request is the opcode bytes followed by the port
        /// byte, and the one-byte reply becomes Pins. Returns false, with Pins left at 0, when
        /// SendAndReceive fails or the reply cannot be read.
        /// </summary>
        public virtual bool NautilusGPIOGetPins(byte Port, out byte Pins)
        {
            // C# requires every out parameter to be assigned before any return, so this zero is
            // what callers see on each failure path.
            Pins = (byte)00;

            // The same opcode array starts the request and is passed to SendAndReceive, so the two
            // always match within one call.
            byte[] opcodesToSend = Opcodes_NautilusGPIOGetPins;
            // One byte is expected back because the reply carries only the pin byte; this count
            // has to stay in step with the reads below.
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            // Arguments follow the opcode bytes in the order they are put.
            tx.Put((byte)Port);

            ByteStream rx;

            // A transport or framing failure is reported only as false; no exception escapes from
            // here.
            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            // The bare catch turns any exception from the reply reads, such as a reply shorter
            // than the fields requested, into a false return.
            try
            {
                Pins = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            // True means the reply was received and parsed; this reply has no status byte to
            // check.
            return (true);

        }

        /// <summary>
        /// Clears one output pin. The request carries Port then Pin, and the device answers with a
        /// single status byte. A true return says only that the exchange completed; the meaning of
        /// Status is left to the caller.
        /// </summary>
        public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOClearOutputPin;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            // Port must go before Pin, since the arguments are read back by position.
            tx.Put((byte)Port);
            tx.Put((byte)Pin);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Mirrors NautilusGPIOClearOutputPin with its own opcode: the same Port-then-Pin request
        /// and the same one-byte Status reply.
        /// </summary>
        public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOSetOutputPin;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads one pin and returns a status byte and a value byte. The reply is two bytes with
        /// Status first, so lengthExpected is 2.
        /// </summary>
        public virtual bool NautilusGPIOReadPin(byte Port, byte Pin, out byte Status, out byte Value)
        {
            Status = (byte)00;
            Value = (byte)0;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPin;
            int lengthExpected = 2;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // Status is read before Value. If the second read throws, Status keeps the byte
                // already read while the method returns false.
                Status = rx.GetByte();
                Value = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads a whole port as two 32-byte arrays. On failure both arrays stay null rather than
        /// empty, so callers must test the return value before indexing.
        /// </summary>
        public virtual bool NautilusGPIOReadPort(byte Port, out byte[] Status, out byte[] Value)
        {
            Status = null;
            Value = null;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPort;
            // 32 status bytes plus 32 value bytes, 64 in all, matching the two GetByte(32) reads.
            int lengthExpected = (32 + 32);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // The split is purely positional: the first 32 reply bytes are Status and the next
                // 32 are Value.
                Status = rx.GetByte(32);
                Value = rx.GetByte(32);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Configures one pin. The request carries Port, Pin and Config, three bytes after the
        /// opcodes, and the reply is one status byte.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePin(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOConfigurePin;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);
            // Config is passed through unchanged; no value is checked here before sending.
            tx.Put((byte)Config);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads the configuration of one pin as two reply bytes, Status then Config.
        /// </summary>
        public virtual bool NautilusGPIOReadPinConfig(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = (byte)00;
            Config = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPinConfig;
            int lengthExpected = 2;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // As in NautilusGPIOReadPin, a throw on the second read leaves Status holding its
                // read value while false is returned.
                Status = rx.GetByte();
                Config = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Port-wide counterpart of NautilusGPIOReadPinConfig: 32 status bytes then 32 config
        /// bytes, each array null on failure.
        /// </summary>
        public virtual bool NautilusGPIOReadPortConfig(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPortConfig;
            // 32 + 32 = 64 expected bytes, one 32-byte block per output array.
            int lengthExpected = (32 + 32);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte(32);
                Config = rx.GetByte(32);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Uses the same three-byte Port, Pin, Config request layout as NautilusGPIOConfigurePin,
        /// sent under the Periph opcode, with a one-byte status reply.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePinPeriph(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOConfigurePinPeriph;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);
            tx.Put((byte)Config);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Uses the same two-byte Status-then-Config reply as NautilusGPIOReadPinConfig, under its
        /// own opcode.
        /// </summary>
        public virtual bool NautilusGPIOReadPinPeriph(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = (byte)00;
            Config = (byte)00;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPinPeriph;
            int lengthExpected = 2;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);
            tx.Put((byte)Pin);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
                Config = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Port-wide read under the Periph opcode, with the same 64-byte reply split into 32 status
        /// and 32 config bytes.
        /// </summary>
        public virtual bool NautilusGPIOReadPortPeriph(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;

            byte[] opcodesToSend = Opcodes_NautilusGPIOReadPortPeriph;
            int lengthExpected = (32 + 32);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Port);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte(32);
                Config = rx.GetByte(32);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads one codec register addressed by Page and Address. Unlike the GPIO readers, this
        /// reply puts Value first and Status second.
        /// </summary>
        public virtual bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status)
        {
            Value = (byte)00;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CodecControlRead;
            int lengthExpected = 2;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Page);
            tx.Put((byte)Address);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // This order is the reverse of NautilusGPIOReadPin; swapping these two lines would
                // silently exchange the two fields.
                Value = rx.GetByte();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Writes one byte to a codec register. Page, Address and Value go out in that order, and
        /// one status byte comes back.
        /// </summary>
        public virtual bool CodecControlWrite(byte Page, byte Address, byte Value, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CodecControlWrite;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Page);
            tx.Put((byte)Address);
            tx.Put((byte)Value);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads a block of codec registers. Length travels in the request, but the reply is always
        /// parsed as a fixed 16-byte field plus a status byte. For example, with Length 4,
        /// lengthExpected is still 17 and 16 bytes are still requested for Value.
        /// </summary>
        public virtual bool CodecControlReadArray(byte Page, byte Address, byte Length, out byte[] Value, out byte Status)
        {
            Value = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CodecControlReadArray;
            // 16 data bytes plus 1 status byte gives 17.
            int lengthExpected = (16 + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Page);
            tx.Put((byte)Address);
            tx.Put((byte)Length);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // In this reply the array field comes before the status byte.
                Value = rx.GetByte(16);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Writes a block of codec registers. Value is put with a field size of 16 after Page,
        /// Address and Length, and the reply is one status byte.
        /// </summary>
        public virtual bool CodecControlWriteArray(byte Page, byte Address, byte Length, byte[] Value, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CodecControlWriteArray;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Page);
            tx.Put((byte)Address);
            tx.Put((byte)Length);
            // The field size stays 16 whatever Length says, matching the 16 read back by
            // CodecControlReadArray.
            tx.Put(Value, 16);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends the bare opcode with no arguments and returns the one-byte status.
        /// </summary>
        public virtual bool CodecControlReset(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CodecControlReset;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads watchdog information as Timeout and Delta, two uints, followed by a State byte.
        /// </summary>
        public virtual bool SelfTestWatchdogInfo(out uint Timeout, out uint Delta, out byte State)
        {
            Timeout = (uint)0;
            Delta = (uint)0;
            State = (byte)00;

            byte[] opcodesToSend = Opcodes_SelfTestWatchdogInfo;
            // Two 4-byte uints plus one byte: 4 + 4 + 1 = 9.
            int lengthExpected = 9;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // The two uints differ only by position: Timeout is the first four bytes, Delta
                // the next four.
                Timeout = rx.GetUInt();
                Delta = rx.GetUInt();
                State = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends Duration as a uint and expects no reply payload, so true means only that
        /// SendAndReceive succeeded.
        /// </summary>
        public virtual bool SelfTestWatchdogTest(uint Duration)
        {
            byte[] opcodesToSend = Opcodes_SelfTestWatchdogTest;
            // Zero expected bytes is why this method has no read block at all.
            int lengthExpected = 0;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Duration);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            return (true);

        }

        /// <summary>
        /// Reads the safe-mode State byte followed by a char array for Cause. On failure Cause
        /// stays null.
        /// </summary>
        public virtual bool SelfTestSafeModeInfo(out byte State, out char[] Cause)
        {
            State = (byte)00;
            Cause = null;

            byte[] opcodesToSend = Opcodes_SelfTestSafeModeInfo;
            // 81 is passed as the expected reply length; the Cause field size comes separately
            // from LengthRecv_InfoBuild.
            int lengthExpected = 81;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // State is read first, so Cause starts at the second reply byte.
                State = rx.GetByte();
                Cause = rx.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Takes no arguments and expects no reply payload, so true means only that the exchange
        /// completed.
        /// </summary>
        public virtual bool SelfTestSafeModeTest()
        {
            byte[] opcodesToSend = Opcodes_SelfTestSafeModeTest;
            int lengthExpected = 0;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            return (true);

        }

        /// <summary>
        /// The expected length and the char count read both come from
        /// LengthRecv_SelfTestDeviceLastResetType, so the reply is parsed as one char field of that
        /// length.
        /// </summary>
        public virtual bool SelfTestDeviceLastResetType(out char[] Type)
        {
            Type = null;

            byte[] opcodesToSend = Opcodes_SelfTestDeviceLastResetType;
            int lengthExpected = LengthRecv_SelfTestDeviceLastResetType;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Type = rx.GetChar(LengthRecv_SelfTestDeviceLastResetType);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Asks for one device's firmware name and version, with the Device byte selecting which
        /// device. The reply is parsed as Name (32 chars), Version (32 chars), then a status byte.
        /// </summary>
        public virtual bool SelfTestDeviceFirmwareVersion(byte Device, out char[] Name, out char[] Version, out byte Status)
        {
            Name = null;
            Version = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SelfTestDeviceFirmwareVersion;
            // The expected length comes from LengthRecv_SelfTestDeviceFirmwareVersion, while the
            // reads below take 32, 32 and 1 by position from the start of the reply.
            int lengthExpected = LengthRecv_SelfTestDeviceFirmwareVersion;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Device);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Name = rx.GetChar(32);
                Version = rx.GetChar(32);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends a no-argument integrity request and returns one status byte.
        /// </summary>
        public virtual bool SelfTestDeviceIntegrity(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SelfTestDeviceIntegrity;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Same request and reply shape as SelfTestSafeModeInfo: 81 bytes expected, a State byte,
        /// then LengthRecv_InfoBuild chars. It is sent under its own opcode.
        /// </summary>
        public virtual bool SelfTestRunAwayTest(out byte State, out char[] Cause)
        {
            State = (byte)00;
            Cause = null;

            byte[] opcodesToSend = Opcodes_SelfTestRunAwayTest;
            int lengthExpected = 81;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                State = rx.GetByte();
                Cause = rx.GetChar(LengthRecv_InfoBuild);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Opens SPI with BitRate as a 4-byte uint followed by the Mode byte; one status byte comes
        /// back.
        /// </summary>
        public virtual bool SpiOpen(uint BitRate, byte Mode, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SpiOpen;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            // BitRate precedes Mode, so the request body is 4 + 1 = 5 bytes after the opcodes.
            tx.Put((uint)BitRate);
            tx.Put((byte)Mode);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Closes SPI; it takes no arguments and expects no reply payload.
        /// </summary>
        public virtual bool SpiClose()
        {
            byte[] opcodesToSend = Opcodes_SpiClose;
            int lengthExpected = 0;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            return (true);

        }

        /// <summary>
        /// Asks whether SPI is open; the answer comes back only as the Status byte.
        /// </summary>
        public virtual bool SpiIsOpen(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SpiIsOpen;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends Length, Partial and a DataTx field, and receives a DataRx field plus a status
        /// byte. Length does not change the field sizes used here. For example, Length 10 still
        /// puts a 256-size field and still reads 256 bytes back.
        /// </summary>
        public virtual bool SpiTransfer(byte Length, byte Partial, byte[] DataTx, out byte[] DataRx, out byte Status)
        {
            DataRx = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SpiTransfer;
            // 256 data bytes plus 1 status byte gives 257.
            int lengthExpected = (256 + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Length);
            tx.Put((byte)Partial);
            // The field size is fixed at 256 regardless of Length.
            tx.Put(DataTx, 256);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // In this reply the data comes before the status byte, the opposite of
                // ExternalFlashRead.
                DataRx = rx.GetByte(256);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Send-only variant of SpiTransfer. It uses the same Length, Partial and 256-size DataTx
        /// request, but only a status byte comes back.
        /// </summary>
        public virtual bool SpiTransmit(byte Length, byte Partial, byte[] DataTx, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SpiTransmit;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Length);
            tx.Put((byte)Partial);
            tx.Put(DataTx, 256);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Receive-only variant. It sends Length and Partial with no data field, then reads 256
        /// bytes followed by a status byte, 257 in all.
        /// </summary>
        public virtual bool SpiReceive(byte Length, byte Partial, out byte[] DataRx, out byte Status)
        {
            DataRx = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SpiReceive;
            int lengthExpected = (256 + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Length);
            tx.Put((byte)Partial);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                DataRx = rx.GetByte(256);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Takes no arguments and expects no reply payload.
        /// </summary>
        public virtual bool SpiEndPartial()
        {
            byte[] opcodesToSend = Opcodes_SpiEndPartial;
            int lengthExpected = 0;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            return (true);

        }

        /// <summary>
        /// Writes one setting addressed by Target, Collection and a ushort Key, with Value sent as
        /// a 4-byte int. The request body is 1 + 1 + 2 + 4 = 8 bytes after the opcodes, and one
        /// status byte comes back.
        /// </summary>
        public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, ushort Key, int Value, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceWrite;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);
            tx.Put((int)Value);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Writes an int-array setting. After Target, Collection and Key come Offset and Count as
        /// ushorts, then Value with a field size of 64.
        /// </summary>
        public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, int[] Value, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceWriteArray;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);
            tx.Put((ushort)Offset);
            tx.Put((ushort)Count);
            // Here 64 is an element count for an int array, matching GetInt(64) in
            // SettingsInterfaceReadArray.
            tx.Put(Value, 64);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Byte-array counterpart of SettingsInterfaceWriteArray: the header fields are the same,
        /// and Value is put as a 256-size byte field.
        /// </summary>
        public virtual bool SettingsInterfaceWriteByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, byte[] Value, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceWriteByteArray;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);
            tx.Put((ushort)Offset);
            tx.Put((ushort)Count);
            tx.Put(Value, 256);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads one int setting. The reply is the int then a status byte, 4 + 1 = 5.
        /// </summary>
        public virtual bool SettingsInterfaceRead(byte Target, byte Collection, ushort Key, out int Value, out byte Status)
        {
            Value = (int)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceRead;
            int lengthExpected = 5;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Value = rx.GetInt();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads an int-array setting using the same Target, Collection, Key, Offset and Count
        /// header as the writer. Count travels in the request, but the read is fixed at 64 ints.
        /// </summary>
        public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out int[] Value, out byte Status)
        {
            Value = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceReadArray;
            // 64 ints of 4 bytes each is 256 bytes, plus 1 status byte: 257.
            int lengthExpected = ((64 * 4) + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);
            tx.Put((ushort)Offset);
            tx.Put((ushort)Count);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // On failure Value is null, even if some bytes arrived.
                Value = rx.GetInt(64);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Byte-array reader with the same header. The reply is 256 bytes then a status byte, 257
        /// in all.
        /// </summary>
        public virtual bool SettingsInterfaceReadByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out byte[] Value, out byte Status)
        {
            Value = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceReadByteArray;
            int lengthExpected = (256 + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);
            tx.Put((ushort)Offset);
            tx.Put((ushort)Count);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Value = rx.GetByte(256);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends the bare opcode and returns one status byte; no Target or Collection goes in the
        /// request.
        /// </summary>
        public virtual bool SettingsInterfaceRestoreFactory(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceRestoreFactory;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends Target and Collection and returns one status byte.
        /// </summary>
        public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceValidate;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends only Target and returns a status byte. SettingsInterfaceClose takes the same
        /// single argument under its own opcode.
        /// </summary>
        public virtual bool SettingsInterfaceOpen(byte Target, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceOpen;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Close counterpart with the same one-byte request and one-byte reply.
        /// </summary>
        public virtual bool SettingsInterfaceClose(byte Target, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceClose;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads the size of one collection as a uint followed by a status byte, 5 bytes.
        /// </summary>
        public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status)
        {
            Size = (uint)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceReadCollectionSize;
            int lengthExpected = 5;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Size = rx.GetUInt();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads two sizes for one key, ExpectedSize then ActualSize, each a uint, then a status
        /// byte: 4 + 4 + 1 = 9.
        /// </summary>
        public virtual bool SettingsInterfaceReadKeySize(byte Target, byte Collection, ushort Key, out uint ExpectedSize, out uint ActualSize, out byte Status)
        {
            ExpectedSize = (uint)0;
            ActualSize = (uint)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_SettingsInterfaceReadKeySize;
            int lengthExpected = 9;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Target);
            tx.Put((byte)Collection);
            tx.Put((ushort)Key);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // The two uints differ only by position; ExpectedSize is the first.
                ExpectedSize = rx.GetUInt();
                ActualSize = rx.GetUInt();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Returns the page count as a single uint; this reply has no status byte.
        /// </summary>
        public virtual bool ExternalFlashPageCount(out uint Pages)
        {
            Pages = (uint)0;

            byte[] opcodesToSend = Opcodes_ExternalFlashPageCount;
            int lengthExpected = 4;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Pages = rx.GetUInt();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// For the given page, reads PageSize, SegmentCount and SegmentSize: three uints, 12 bytes,
        /// no status byte.
        /// </summary>
        public virtual bool ExternalFlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize)
        {
            PageSize = (uint)0;
            SegmentCount = (uint)0;
            SegmentSize = (uint)0;

            byte[] opcodesToSend = Opcodes_ExternalFlashPageInfo;
            int lengthExpected = 12;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Page);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                PageSize = rx.GetUInt();
                SegmentCount = rx.GetUInt();
                SegmentSize = rx.GetUInt();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Writes data into one page segment. Page, Segment and Size go out as uints, followed by
        /// Data with a field size of 256, and one status byte comes back.
        /// </summary>
        public virtual bool ExternalFlashWrite(uint Page, uint Segment, uint Size, byte[] Data, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashWrite;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Page);
            tx.Put((uint)Segment);
            tx.Put((uint)Size);
            // Size is sent on its own; the field put here uses 256 whatever Size says.
            tx.Put(Data, 256);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads one page segment. Here Status precedes the 256 data bytes, unlike the SPI and
        /// settings readers.
        /// </summary>
        public virtual bool ExternalFlashRead(uint Page, uint Segment, out byte Status, out byte[] Data)
        {
            Status = (byte)00;
            Data = null;

            byte[] opcodesToSend = Opcodes_ExternalFlashRead;
            // 1 status byte plus 256 data bytes gives 257.
            int lengthExpected = (256 + 1);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Page);
            tx.Put((uint)Segment);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // If the data read throws after Status has been read, Status keeps its value and
                // Data stays null while false is returned.
                Status = rx.GetByte();
                Data = rx.GetByte(256);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Erases one page by number and returns a status byte.
        /// </summary>
        public virtual bool ExternalFlashErasePage(uint Page, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashErasePage;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Page);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// No-argument erase request; one status byte comes back.
        /// </summary>
        public virtual bool ExternalFlashEraseAll(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashEraseAll;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends a flat Address and reads Page, Segment and Offset, each a uint, followed by a
        /// status byte: 4 × 3 + 1 = 13.
        /// </summary>
        public virtual bool ExternalFlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status)
        {
            Page = (uint)0;
            Segment = (uint)0;
            Offset = (uint)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashAddressInfo;
            int lengthExpected = 13;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Address);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Page = rx.GetUInt();
                Segment = rx.GetUInt();
                Offset = rx.GetUInt();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads a uint Crc for one page, then a status byte: 4 + 1 = 5.
        /// </summary>
        public virtual bool ExternalFlashGetPageCrc(uint Page, out uint Crc, out byte Status)
        {
            Crc = (uint)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashGetPageCrc;
            int lengthExpected = 5;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((uint)Page);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Crc = rx.GetUInt();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads three bytes into Jedec and then a status byte, 3 + 1 = 4.
        /// </summary>
        public virtual bool ExternalFlashReadJedec(out byte[] Jedec, out byte Status)
        {
            Jedec = null;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_ExternalFlashReadJedec;
            int lengthExpected = 4;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Jedec = rx.GetByte(3);
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Returns the number of text streams as one byte, with no status byte.
        /// </summary>
        public virtual bool TextStreamCount(out byte Count)
        {
            Count = (byte)00;

            byte[] opcodesToSend = Opcodes_TextStreamCount;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Count = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads one stream's State byte and a 16-char Descriptor, 1 + 16 = 17.
        /// </summary>
        public virtual bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor)
        {
            State = (byte)00;
            Descriptor = null;

            byte[] opcodesToSend = Opcodes_TextStreamInfo;
            int lengthExpected = (1 + 16);

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Id);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                State = rx.GetByte();
                Descriptor = rx.GetChar(16);
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Sends the stream Id and an Enable byte, passed unchanged, and returns a status byte.
        /// </summary>
        public virtual bool TextStreamEnable(byte Id, byte Enable, out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_TextStreamEnable;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Id);
            tx.Put((byte)Enable);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Writes to a text stream. The request is Id, then Data as a 48-size field, then Size, so
        /// Size follows the data block. The reply is the ushort Written and a status byte, 2 + 1 =
        /// 3.
        /// </summary>
        public virtual bool TextStreamWrite(byte Id, byte[] Data, ushort Size, out ushort Written, out byte Status)
        {
            Written = (ushort)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_TextStreamWrite;
            int lengthExpected = 3;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Id);
            // Data goes before Size; moving Size ahead of it would shift every later byte of the
            // request.
            tx.Put(Data, 48);
            tx.Put((ushort)Size);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Written = rx.GetUShort();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads from a text stream. The request is Id then a ushort Size. The reply is parsed as a
        /// 48-byte Data field, a ushort Read and a status byte, in that order, and its expected
        /// length comes from LengthRecv_TextStreamRead.
        /// </summary>
        public virtual bool TextStreamRead(byte Id, ushort Size, out byte[] Data, out ushort Read, out byte Status)
        {
            Data = null;
            Read = (ushort)0;
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_TextStreamRead;
            int lengthExpected = LengthRecv_TextStreamRead;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            tx.Put((byte)Id);
            tx.Put((ushort)Size);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                // 48 bytes are requested for Data whatever Size was asked for, and Read is read
                // from the bytes that follow.
                Data = rx.GetByte(48);
                Read = rx.GetUShort();
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// Reads three 4-byte fields: Mode as a uint, then WriteFree and ReadAvailable as signed
        /// ints, 3 × 4 = 12. This reply has no status byte.
        /// </summary>
        public virtual bool CsrDfuGetStatus(out uint Mode, out int WriteFree, out int ReadAvailable)
        {
            Mode = (uint)0;
            WriteFree = (int)0;
            ReadAvailable = (int)0;

            byte[] opcodesToSend = Opcodes_CsrDfuGetStatus;
            int lengthExpected = 12;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Mode = rx.GetUInt();
                WriteFree = rx.GetInt();
                ReadAvailable = rx.GetInt();
            }
            catch
            {
                return (false);
            }

            return (true);

        }

        /// <summary>
        /// No-argument open request that returns a status byte.
        /// </summary>
        public virtual bool CsrDfuOpen(out byte Status)
        {
            Status = (byte)00;

            byte[] opcodesToSend = Opcodes_CsrDfuOpen;
            int lengthExpected = 1;

            // create the message to send
            ByteStream tx = new ByteStream(opcodesToSend);

            ByteStream rx;

            if (!SendAndReceive(tx, out rx, opcodesToSend, lengthExpected))
                return (false);

            try
            {
                Status = rx.GetByte();
            }
            catch
            {
                return (false);
            }

            return (true);

        }
        #endregion
    }

}
