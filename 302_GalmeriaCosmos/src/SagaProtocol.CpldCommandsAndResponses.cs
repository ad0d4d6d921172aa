/*
 * Builds the byte messages for Aurora settings commands and CPLD programming commands, and decodes
 * asynchronous replies for the Saga protocol. Each Aurora settings method writes its opcode and
 * arguments into a ByteStream and hands it to Send, which yields a handle and a success flag
 * without waiting for a reply. Each Cpld method instead calls SendAndReceive with the number of
 * reply bytes it expects, then reads the reply fields in order and turns any read exception into
 * false. Replies that arrive later pass through OnNautilusResponse, which reads a protocol byte
 * and an opcode byte, decodes the payload for the pairs it knows and raises the corresponding Rsp
 * event with the handle it was given.
 */
using System;

namespace Galmeria.Cosmos 
{
    public partial class SagaProtocol : NautilusProtocol
    {
        /// <summary>
        /// The message is the opcode followed by frefcal as an int, then fref_tx and fref_external
        /// as single bytes. The message carries no field tags, so the order of the Put calls is the
        /// field order, and reordering them changes what is sent. A status for this command is
        /// decoded later under protocol 42, opcode 10, and raised as
        /// AuroraSettingsCommitRF3FrequencyTrimRsp.
        /// </summary>
        public virtual bool AuroraSettingsCommitRF3FrequencyTrim(int frefcal, byte fref_tx, byte fref_external, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsCommitRF3FrequencyTrim);
            stream.Put(frefcal);
            stream.Put(fref_tx);
            stream.Put(fref_external);
            // Send both assigns handle and reports success, and this branch only maps that result
            // to the return value. Returning Send's result directly would behave the same. handle
            // is assigned on both paths because it is an out parameter of Send.
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one array argument after the opcode. Its reply status is decoded under protocol
        /// 42, opcode 11, and raised as AuroraSettingsCommitDtmAutoTestRsp.
        /// </summary>
        public virtual bool AuroraSettingsCommitDtmAutoTest(byte[] DtmAutoTest, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsCommitDtmAutoTest);
            // The count given to Put is the constant 4, not DtmAutoTest.Length, so the payload
            // size is fixed by this call. Callers should supply an array sized for that count.
            stream.Put(DtmAutoTest, 4);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The message is the opcode alone, so the handle from Send is the only thing returned
        /// synchronously. The device status comes back later under protocol 42, opcode 12, through
        /// AuroraSettingsEnableContinuousTxRsp.
        /// </summary>
        public virtual bool AuroraSettingsEnableContinuousTx(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsEnableContinuousTx);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counterpart of AuroraSettingsEnableContinuousTx, again with no payload. Its status is
        /// decoded under protocol 42, opcode 13, and raised as
        /// AuroraSettingsDisableContinuousTxRsp.
        /// </summary>
        public virtual bool AuroraSettingsDisableContinuousTx(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsDisableContinuousTx);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no arguments. By its name, AuroraSettingsStopMicCalibrationAndCommit is the call
        /// that ends this calibration, but nothing here enforces that order. The start status is
        /// decoded under protocol 42, opcode 17.
        /// </summary>
        public virtual bool AuroraSettingsStartMicMatchCalibration(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStartMicMatchCalibration);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The only payload is the single byte LastBand after the opcode. The status for this
        /// command is decoded under protocol 42, opcode 18, and raised as
        /// AuroraSettingsStopMicCalibrationAndCommitRsp.
        /// </summary>
        public virtual bool AuroraSettingsStopMicCalibrationAndCommit(byte LastBand, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStopMicCalibrationAndCommit);
            stream.Put(LastBand);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the CoexValues array as the only argument. The reply is one status byte at
        /// protocol 42, opcode 21, raised as AuroraSettingsEnableBoundaryScanRsp.
        /// </summary>
        public virtual bool AuroraSettingsEnableBoundaryScan(byte[] CoexValues, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsEnableBoundaryScan);
            // The count passed with CoexValues is the constant 2, independent of the array's
            // actual length.
            stream.Put(CoexValues, 2);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the GeckoValues array after the opcode. Its one-byte status is decoded under
        /// protocol 42, opcode 22.
        /// </summary>
        public virtual bool AuroraSettingsSetGeckoDefaultParameters(byte[] GeckoValues, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsSetGeckoDefaultParameters);
            // The count 13 is fixed here, so every call passes the same count whatever the size of
            // GeckoValues.
            stream.Put(GeckoValues, 13);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Field order in the message is PaSettings, then PinSetup with a fixed count of 2, then
        /// Direction, then Value. The reply is one status byte under protocol 42, opcode 23, raised
        /// as AuroraSettingsUpdatePaRegisterRsp.
        /// </summary>
        public virtual bool AuroraSettingsUpdatePaRegister(byte PaSettings, byte[] PinSetup, byte Direction, byte Value, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsUpdatePaRegister);
            stream.Put(PaSettings);
            stream.Put(PinSetup, 2);
            stream.Put(Direction);
            stream.Put(Value);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes four single-byte fields in the order I2sWidth, I2sSampleRate, I2sOffset,
        /// MicChannel. Swapping the Put calls would send the values in the wrong positions, because
        /// the message is positional. The status is decoded under protocol 42, opcode 26.
        /// </summary>
        public virtual bool AuroraSettingsStartMICtoI2S(byte I2sWidth, byte I2sSampleRate, byte I2sOffset, byte MicChannel, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStartMICtoI2S);
            stream.Put(I2sWidth);
            stream.Put(I2sSampleRate);
            stream.Put(I2sOffset);
            stream.Put(MicChannel);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops what AuroraSettingsStartMICtoI2S started; the message is the opcode alone. The
        /// status is decoded under protocol 42, opcode 27.
        /// </summary>
        public virtual bool AuroraSettingsStopMICtoI2S(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStopMICtoI2S);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// TargetValue goes out as a uint, the widest argument among these Aurora commands. The
        /// status is decoded under protocol 42, opcode 28. AuroraSettingsReadMicLevelCalibResult
        /// and AuroraSettingsReadMicLevelIDXCalibResult are the separate calls whose replies carry
        /// the calibration data.
        /// </summary>
        public virtual bool AuroraSettingsStartMicLevelCalibration(uint TargetValue, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStartMicLevelCalibration);
            stream.Put(TargetValue);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Payload-free stop command for the level calibration. Its status is decoded under
        /// protocol 42, opcode 29, as AuroraSettingsStopMicLevelCalibrationAndCommitRsp.
        /// </summary>
        public virtual bool AuroraSettingsStopMicLevelCalibrationAndCommit(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Field order is MicConfig, OutputDriver, then Gain with the fixed count 3. The status
        /// comes back under protocol 42, opcode 30.
        /// </summary>
        public virtual bool AuroraSettingsConfigureAudioSPI(byte MicConfig, byte OutputDriver, byte[] Gain, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsConfigureAudioSPI);
            stream.Put(MicConfig);
            stream.Put(OutputDriver);
            stream.Put(Gain, 3);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends two single bytes, CoexDirections then CoexValues. The reply under protocol 42,
        /// opcode 33, carries two bytes in the same order, which reach
        /// AuroraSettingsControlCoexPinsRsp.
        /// </summary>
        public virtual bool AuroraSettingsControlCoexPins(byte CoexDirections, byte CoexValues, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsControlCoexPins);
            stream.Put(CoexDirections);
            stream.Put(CoexValues);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Band selects which result is requested. The reply under protocol 42, opcode 34, is laid
        /// out as a result byte, four bytes of data, then an attempt-count byte.
        /// </summary>
        public virtual bool AuroraSettingsReadMicMatchBandXCalibResult(byte Band, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsReadMicMatchBandXCalibResult);
            stream.Put(Band);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// No arguments. The reply under protocol 42, opcode 35, is a result byte, four bytes of
        /// data, then one byte that is passed on as microphoneChosen.
        /// </summary>
        public virtual bool AuroraSettingsReadMicLevelCalibResult(out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsReadMicLevelCalibResult);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IDX is the only payload byte. The reply under protocol 42, opcode 36, has no leading
        /// status: it is four bytes of data followed by calibration_table_idx.
        /// </summary>
        public virtual bool AuroraSettingsReadMicLevelIDXCalibResult(byte IDX, out object handle)
        {
            ByteStream stream = new ByteStream(Opcodes_AuroraSettingsReadMicLevelIDXCalibResult);
            stream.Put(IDX);
            if (!Send(stream, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the synchronous pattern shared by every Cpld method. Status is set to 0x00 first
        /// because C# requires each out parameter to be assigned on every return path, so any false
        /// return leaves 0x00. length is the number of reply bytes handed to SendAndReceive; here
        /// it is 1, for the single status byte read below. True means only that the byte arrived;
        /// the method never checks what the Status value means, so callers must inspect it.
        /// </summary>
        public virtual bool CpldOpen(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldOpen;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            // SendAndReceive gets the opcodes again alongside the message, and stream is read only
            // after it returns true.
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            // The catch turns any exception from reading the reply into false. A caller therefore
            // sees the same result for a failed exchange and an unreadable reply, and Status is
            // still 0x00 in both cases.
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// length is 0 and nothing is read from stream. Success means only that SendAndReceive
        /// returned true, and there is no status byte to inspect.
        /// </summary>
        public virtual bool CpldClose()
        {
            byte[] opcodes = Opcodes_CpldClose;
            int length = 0;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same one-byte exchange as CpldOpen. The returned byte is exposed as Status, and
        /// interpreting it is left entirely to the caller.
        /// </summary>
        public virtual bool CpldGetErrorType(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldGetErrorType;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request is Length as a ushort followed by Data with the fixed count 256. Length
        /// travels as its own field and is not used to size the Put of Data, so each call passes
        /// the count 256 however many bytes Length names. The reply is one status byte (length 1).
        /// </summary>
        public virtual bool CpldWriteFlashRaw(ushort Length, byte[] Data, out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldWriteFlashRaw;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            // Length (the ushort argument) and length (the local reply size of 1) differ only in
            // case. Editing one does not affect the other.
            msg.Put(Length);
            msg.Put(Data, 256);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply. CpldDisableInterface is the matching
        /// call with the same shape.
        /// </summary>
        public virtual bool CpldEnableInterface(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldEnableInterface;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request answered by one status byte. CpldWriteFeatureRow below has an
        /// identical body apart from the opcode.
        /// </summary>
        public virtual bool CpldResetFeatureRow(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldResetFeatureRow;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Carries no data of its own; only the opcode distinguishes it from CpldResetFeatureRow.
        /// The reply is one status byte.
        /// </summary>
        public virtual bool CpldWriteFeatureRow(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldWriteFeatureRow;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request; a true return with Status still needing inspection is the normal
        /// outcome.
        /// </summary>
        public virtual bool CpldEraseSram(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldEraseSram;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matching call to CpldEnableInterface, with the same one-byte reply handling.
        /// </summary>
        public virtual bool CpldDisableInterface(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldDisableInterface;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply.
        /// </summary>
        public virtual bool CpldBypass(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldBypass;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply. CpldFlashPostCommands and
        /// CpldFlashPostCommandsNoCheck are named as its counterparts.
        /// </summary>
        public virtual bool CpldFlashPreCommands(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashPreCommands;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same shape as CpldFlashPreCommands. Only the opcode differs from
        /// CpldFlashPostCommandsNoCheck, so any difference between the two lies in how the other
        /// end handles the opcode.
        /// </summary>
        public virtual bool CpldFlashPostCommands(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashPostCommands;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// By their names, this call opens reads for CpldFlashRead and CpldFlashCloseAfterRead ends
        /// them. No state in this class enforces that order, so callers must sequence the three
        /// calls themselves.
        /// </summary>
        public virtual bool CpldFlashOpenForRead(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashOpenForRead;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request carries Offset as a UInt32 followed by Length as a UInt16. The reply size is
        /// 257 bytes, 256 data bytes plus 1 status byte, read in that order.
        /// </summary>
        public virtual bool CpldFlashRead(UInt32 Offset, UInt16 Length, out byte[] Data, out byte Status)
        {
            // Data is null and Status is 0x00 on every false return, so callers should check the
            // bool before touching Data.
            Data = null;
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashRead;
            int length = 257;
            ByteStream msg = new ByteStream(opcodes);
            msg.Put(Offset);
            msg.Put(Length);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                // Always takes 256 bytes, whatever Length was requested. A caller asking for, say,
                // 64 bytes still receives a 256-byte array and must use only the part it asked
                // for. Status follows the data on the wire, so reading it first would misread both
                // fields.
                Data = stream.GetByte(256);
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool CpldFlashCloseAfterRead(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashCloseAfterRead;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The reply is 6 bytes: 4 bytes of Data, 1 byte Address, then 1 status byte (4 + 1 + 1 =
        /// 6). The reads below must keep that order.
        /// </summary>
        public virtual bool CpldIdentify(out byte[] Data, out byte Address, out byte Status)
        {
            Data = null;
            Address = 0x00;
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldIdentify;
            int length = 6;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Data = stream.GetByte(4);
                Address = stream.GetByte();
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply.
        /// </summary>
        public virtual bool CpldFlashProgramDone(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashProgramDone;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Identical to CpldFlashPostCommands except for its opcode. The reply is a single status
        /// byte.
        /// </summary>
        public virtual bool CpldFlashPostCommandsNoCheck(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldFlashPostCommandsNoCheck;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends Data with the fixed count 4 after the opcode. The reply is one status byte, and
        /// CpldReadUserCode is the matching read.
        /// </summary>
        public virtual bool CpldWriteUserCode(byte[] Data, out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldWriteUserCode;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            msg.Put(Data, 4);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The reply is 5 bytes, 4 for Data then 1 for Status (4 + 1 = 5). Data is null after any
        /// false return.
        /// </summary>
        public virtual bool CpldReadUserCode(out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldReadUserCode;
            int length = 5;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Data = stream.GetByte(4);
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply.
        /// </summary>
        public virtual bool CpldInitializeCpldAddress(out byte Status)
        {
            Status = 0x00;
            byte[] opcodes = Opcodes_CpldInitializeCpldAddress;
            int length = 1;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Status = stream.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the other Cpld calls, the reply has no status byte; it is only the 4 bytes of one
        /// UInt32, hence length 4. Attempts is 0 after any failure, so a genuine count of 0 is told
        /// apart only by the true return value.
        /// </summary>
        public virtual bool CpldReadAttemptsNeeded(out UInt32 Attempts)
        {
            Attempts = 0x00;
            byte[] opcodes = Opcodes_CpldReadAttemptsNeeded;
            int length = 4;
            ByteStream msg = new ByteStream(opcodes);
            ByteStream stream;
            if (!SendAndReceive(msg, out stream, opcodes, length))
            {
                return false;
            }
            try
            {
                Attempts = stream.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One event per decodable reply. Each is raised from OnNautilusResponse with the decoded
        /// payload fields followed by the handle that method received, and only when it has at
        /// least one subscriber.
        /// </summary>
        public event SagaProtocol.ServiceGetPairedDeviceListResponse ServiceGetPairedDeviceListRsp;

        public event SagaProtocol.ServiceGetLocalAddrResponse ServiceGetLocalAddrRsp;

        public event SagaProtocol.AudioManagerResetResponse AudioManagerResetRsp;

        public event SagaProtocol.AudioManagerStartResponse AudioManagerStartRsp;

        public event SagaProtocol.AudioManagerStopResponse AudioManagerStopRsp;

        public event SagaProtocol.AudioManagerConfigureResponse AudioManagerConfigureRsp;

        public event SagaProtocol.AudioManagerOpenResponse AudioManagerOpenRsp;

        public event SagaProtocol.AudioManagerCloseResponse AudioManagerCloseRsp;

        public event SagaProtocol.AudioManagerRequestResponse AudioManagerRequestRsp;

        /// <summary>
        /// Raised for protocol 39 with four separate bytes, id_0 to id_3, rather than an array.
        /// </summary>
        public event SagaProtocol.AuroraConnectionInfoAuroraFWVersionResponse AuroraConnectionInfoAuroraFWVersionRsp;

        public event SagaProtocol.AuroraSystemInfoVersionResponse AuroraSystemInfoVersionRsp;

        /// <summary>
        /// Despite its name, this event receives a status byte, a 120-byte array and a trailing
        /// byte, decoded under protocol 37, opcode 32.
        /// </summary>
        public event SagaProtocol.AuroraSystemTestEchoResponse AuroraSystemTestEchoRsp;

        public event SagaProtocol.AuroraSettingsInfoVersionResponse AuroraSettingsInfoVersionRsp;

        public event SagaProtocol.AuroraSettingsStartI2sLoopBackResponse AuroraSettingsStartI2sLoopBackRsp;

        public event SagaProtocol.AuroraSettingsStopI2sLoopBackResponse AuroraSettingsStopI2sLoopBackRsp;

        public event SagaProtocol.AuroraSettingsStartResponse AuroraSettingsStartRsp;

        public event SagaProtocol.AuroraSettingsStopResponse AuroraSettingsStopRsp;

        public event SagaProtocol.AuroraSettingsWriteBdAddrResponse AuroraSettingsWriteBdAddrRsp;

        public event SagaProtocol.AuroraSettingsPreReadBdAddrResponse AuroraSettingsPreReadBdAddrRsp;

        /// <summary>
        /// Receives a 6-byte array followed by a status byte, the only protocol 42 reply here whose
        /// status comes last.
        /// </summary>
        public event SagaProtocol.AuroraSettingsReadBdAddrResponse AuroraSettingsReadBdAddrRsp;

        public event SagaProtocol.AuroraSettingsCommitRF3FrequencyTrimResponse AuroraSettingsCommitRF3FrequencyTrimRsp;

        public event SagaProtocol.AuroraSettingsCommitDtmAutoTestResponse AuroraSettingsCommitDtmAutoTestRsp;

        public event SagaProtocol.AuroraSettingsEnableContinuousTxResponse AuroraSettingsEnableContinuousTxRsp;

        public event SagaProtocol.AuroraSettingsDisableContinuousTxResponse AuroraSettingsDisableContinuousTxRsp;

        public event SagaProtocol.AuroraSettingsStartMicMatchCalibrationResponse AuroraSettingsStartMicMatchCalibrationRsp;

        public event SagaProtocol.AuroraSettingsStopMicCalibrationAndCommitResponse AuroraSettingsStopMicCalibrationAndCommitRsp;

        public event SagaProtocol.AuroraSettingsEnableBoundaryScanResponse AuroraSettingsEnableBoundaryScanRsp;

        public event SagaProtocol.AuroraSettingsSetGeckoDefaultParametersResponse AuroraSettingsSetGeckoDefaultParametersRsp;

        public event SagaProtocol.AuroraSettingsUpdatePaRegisterResponse AuroraSettingsUpdatePaRegisterRsp;

        public event SagaProtocol.AuroraSettingsStartMICtoI2SResponse AuroraSettingsStartMICtoI2SRsp;

        public event SagaProtocol.AuroraSettingsStopMICtoI2SResponse AuroraSettingsStopMICtoI2SRsp;

        public event SagaProtocol.AuroraSettingsStartMicLevelCalibrationResponse AuroraSettingsStartMicLevelCalibrationRsp;

        public event SagaProtocol.AuroraSettingsStopMicLevelCalibrationAndCommitResponse AuroraSettingsStopMicLevelCalibrationAndCommitRsp;

        public event SagaProtocol.AuroraSettingsConfigureAudioSPIResponse AuroraSettingsConfigureAudioSPIRsp;

        public event SagaProtocol.AuroraSettingsControlCoexPinsResponse AuroraSettingsControlCoexPinsRsp;

        /// <summary>
        /// Receives a result byte, a 4-byte array and an attempt-count byte, decoded under protocol
        /// 42, opcode 34.
        /// </summary>
        public event SagaProtocol.AuroraSettingsReadMicMatchBandXCalibResultResponse AuroraSettingsReadMicMatchBandXCalibResultRsp;

        public event SagaProtocol.AuroraSettingsReadMicLevelCalibResultResponse AuroraSettingsReadMicLevelCalibResultRsp;

        public event SagaProtocol.AuroraSettingsReadMicLevelIDXCalibResultResponse AuroraSettingsReadMicLevelIDXCalibResultRsp;

        /// <summary>
        /// Reads two header bytes, protocol then opcode, and dispatches on them. Known pairs read
        /// their payload fields in wire order and raise the matching event with the handle
        /// unchanged. Unknown protocols, unknown opcodes and pairs deliberately listed without a
        /// body read nothing further and raise nothing. There is no try/catch here, unlike the Cpld
        /// methods.
        /// </summary>
        protected override void OnNautilusResponse(ByteStream message, object handle)
        {
            // These two reads must come first, because every case below starts reading its payload
            // right after them.
            byte protocol = message.GetByte();
            byte opcode = message.GetByte();
            // Every decode target is declared once at method scope, and each case assigns only the
            // variables it uses. value is shared by protocol 37 opcode 32 and protocol 42 opcode
            // 7, and devices by both protocol 128 cases; this works because only one case runs per
            // message.
            char[] devices;
            byte resetStatus;
            byte startStatus;
            byte stopStatus;
            byte configureStatus;
            byte openStatus;
            byte closeStatus;
            byte requestStatus;
            byte id_0;
            byte id_1;
            byte id_2;
            byte id_3;
            byte systemVersion_0;
            byte systemVersion_1;
            byte[] value;
            byte calib_status;
            byte target_applied;
            byte settingsVersion_0;
            byte settingsVersion_1;
            byte loopBackStartStatus;
            byte loopBackStopStatus;
            byte settingsStartStatus;
            byte settingsStopStatus;
            byte writeBdAddrStatus;
            byte preReadBdAddrStatus;
            byte readBdAddrStatus;
            byte freqTrimStatus;
            byte dtmAutoTestStatus;
            byte continuousTxEnableStatus;
            byte continuousTxDisableStatus;
            byte micMatchStartStatus;
            byte micMatchStopStatus;
            byte boundaryScanStatus;
            byte geckoDefaultsStatus;
            byte paRegisterStatus;
            byte micToI2sStartStatus;
            byte micToI2sStopStatus;
            byte micCalibStatus;
            byte micStopCalibStatus;
            byte configAudioStatus;
            byte coexDirAudio;
            byte coexValueAudio;
            byte micBandMatchCalibResult;
            byte[] micBandMatchResultReceived;
            byte noOfAttempteds;
            byte micLevelCalibResult;
            byte[] micLevelResultReceived;
            byte microphoneChosen;
            byte[] micLevelIndexResult0;
            byte calibration_table_idx;
            // The outer switch selects the protocol family and the inner switch selects the
            // message. Numbering is per protocol, so opcode 21 means boundary-scan status under 42
            // but the local-address reply under 128.
            switch (protocol)
            {
                // Protocol 41 carries audio manager replies, each a single status byte followed by
                // its event.
                case 41:
                {
                    switch (opcode)
                    {
                        case 0:
                        {
                            message.Get(out resetStatus);
                            // The null check skips the call when nobody subscribed. The payload
                            // byte has already been consumed by then, so subscribing or not does
                            // not change how the message is read.
                            if (this.AudioManagerResetRsp != null)
                            {
                                this.AudioManagerResetRsp(resetStatus, handle);
                            }
                            break;
                        }
                        case 1:
                        {
                            message.Get(out startStatus);
                            if (this.AudioManagerStartRsp != null)
                            {
                                this.AudioManagerStartRsp(startStatus, handle);
                            }
                            break;
                        }
                        case 2:
                        {
                            message.Get(out stopStatus);
                            if (this.AudioManagerStopRsp != null)
                            {
                                this.AudioManagerStopRsp(stopStatus, handle);
                            }
                            break;
                        }
                        // Opcodes 3, 4 and 5 are recognised but deliberately ignored: no payload
                        // is read and no event is raised.
                        case 3:
                        case 4:
                        case 5:
                        {
                            break;
                        }
                        case 6:
                        {
                            message.Get(out configureStatus);
                            if (this.AudioManagerConfigureRsp != null)
                            {
                                this.AudioManagerConfigureRsp(configureStatus, handle);
                            }
                            break;
                        }
                        case 7:
                        {
                            message.Get(out openStatus);
                            if (this.AudioManagerOpenRsp != null)
                            {
                                this.AudioManagerOpenRsp(openStatus, handle);
                            }
                            break;
                        }
                        case 8:
                        {
                            message.Get(out closeStatus);
                            if (this.AudioManagerCloseRsp != null)
                            {
                                this.AudioManagerCloseRsp(closeStatus, handle);
                            }
                            break;
                        }
                        case 9:
                        {
                            message.Get(out requestStatus);
                            if (this.AudioManagerRequestRsp != null)
                            {
                                this.AudioManagerRequestRsp(requestStatus, handle);
                            }
                            break;
                        }
                    }
                    break;
                }
                // Protocol 39 has a single accepted opcode, compared against
                // LengthRecv_Pif2GetTargetParams rather than a literal. Any other opcode leaves
                // the case without reading.
                case 39:
                {
                    if (opcode != LengthRecv_Pif2GetTargetParams)
                    {
                        break;
                    }
                    // Four bytes read in order and handed on separately as id_0 to id_3.
                    message.Get(out id_0);
                    message.Get(out id_1);
                    message.Get(out id_2);
                    message.Get(out id_3);
                    if (this.AuroraConnectionInfoAuroraFWVersionRsp != null)
                    {
                        this.AuroraConnectionInfoAuroraFWVersionRsp(id_0, id_1, id_2, id_3, handle);
                    }
                    break;
                }
                // Protocol 37 decodes opcodes 16 and 32; any other opcode falls out of the inner
                // switch without reading.
                case 37:
                {
                    switch (opcode)
                    {
                        case 16:
                        {
                            // Two version bytes, read in order and passed as systemVersion_0 then
                            // systemVersion_1.
                            message.Get(out systemVersion_0);
                            message.Get(out systemVersion_1);
                            if (this.AuroraSystemInfoVersionRsp != null)
                            {
                                this.AuroraSystemInfoVersionRsp(systemVersion_0, systemVersion_1, handle);
                            }
                            break;
                        }
                        case 32:
                        {
                            // The payload is 122 bytes: 1 status byte, 120 bytes into value, then
                            // 1 byte target_applied (1 + 120 + 1 = 122).
                            message.Get(out calib_status);
                            message.Get(out value, 120);
                            message.Get(out target_applied);
                            if (this.AuroraSystemTestEchoRsp != null)
                            {
                                this.AuroraSystemTestEchoRsp(calib_status, value, target_applied, handle);
                            }
                            break;
                        }
                    }
                    break;
                }
                // Protocols 38 and 40 are accepted and dropped after the two header bytes.
                case 38:
                case 40:
                {
                    break;
                }
                // Protocol 42 carries the Aurora settings replies. Opcodes without a case, such as
                // 8, 9, 14 to 16, 19, 20, 24, 25, 31 or 32, are dropped without reading.
                case 42:
                {
                    switch (opcode)
                    {
                        case 0:
                        {
                            // Two version bytes, passed on in read order.
                            message.Get(out settingsVersion_0);
                            message.Get(out settingsVersion_1);
                            if (this.AuroraSettingsInfoVersionRsp != null)
                            {
                                this.AuroraSettingsInfoVersionRsp(settingsVersion_0, settingsVersion_1, handle);
                            }
                            break;
                        }
                        case 1:
                        {
                            message.Get(out loopBackStartStatus);
                            if (this.AuroraSettingsStartI2sLoopBackRsp != null)
                            {
                                this.AuroraSettingsStartI2sLoopBackRsp(loopBackStartStatus, handle);
                            }
                            break;
                        }
                        case 2:
                        {
                            message.Get(out loopBackStopStatus);
                            if (this.AuroraSettingsStopI2sLoopBackRsp != null)
                            {
                                this.AuroraSettingsStopI2sLoopBackRsp(loopBackStopStatus, handle);
                            }
                            break;
                        }
                        case 3:
                        {
                            message.Get(out settingsStartStatus);
                            if (this.AuroraSettingsStartRsp != null)
                            {
                                this.AuroraSettingsStartRsp(settingsStartStatus, handle);
                            }
                            break;
                        }
                        case 4:
                        {
                            message.Get(out settingsStopStatus);
                            if (this.AuroraSettingsStopRsp != null)
                            {
                                this.AuroraSettingsStopRsp(settingsStopStatus, handle);
                            }
                            break;
                        }
                        case 5:
                        {
                            message.Get(out writeBdAddrStatus);
                            if (this.AuroraSettingsWriteBdAddrRsp != null)
                            {
                                this.AuroraSettingsWriteBdAddrRsp(writeBdAddrStatus, handle);
                            }
                            break;
                        }
                        case 6:
                        {
                            message.Get(out preReadBdAddrStatus);
                            if (this.AuroraSettingsPreReadBdAddrRsp != null)
                            {
                                this.AuroraSettingsPreReadBdAddrRsp(preReadBdAddrStatus, handle);
                            }
                            break;
                        }
                        case 7:
                        {
                            // Unlike the other protocol 42 replies, the 6-byte array comes before
                            // the status byte, so the two reads must stay in this order.
                            message.Get(out value, 6);
                            message.Get(out readBdAddrStatus);
                            if (this.AuroraSettingsReadBdAddrRsp != null)
                            {
                                this.AuroraSettingsReadBdAddrRsp(value, readBdAddrStatus, handle);
                            }
                            break;
                        }
                        case 10:
                        {
                            message.Get(out freqTrimStatus);
                            if (this.AuroraSettingsCommitRF3FrequencyTrimRsp != null)
                            {
                                this.AuroraSettingsCommitRF3FrequencyTrimRsp(freqTrimStatus, handle);
                            }
                            break;
                        }
                        case 11:
                        {
                            message.Get(out dtmAutoTestStatus);
                            if (this.AuroraSettingsCommitDtmAutoTestRsp != null)
                            {
                                this.AuroraSettingsCommitDtmAutoTestRsp(dtmAutoTestStatus, handle);
                            }
                            break;
                        }
                        case 12:
                        {
                            message.Get(out continuousTxEnableStatus);
                            if (this.AuroraSettingsEnableContinuousTxRsp != null)
                            {
                                this.AuroraSettingsEnableContinuousTxRsp(continuousTxEnableStatus, handle);
                            }
                            break;
                        }
                        case 13:
                        {
                            message.Get(out continuousTxDisableStatus);
                            if (this.AuroraSettingsDisableContinuousTxRsp != null)
                            {
                                this.AuroraSettingsDisableContinuousTxRsp(continuousTxDisableStatus, handle);
                            }
                            break;
                        }
                        case 17:
                        {
                            message.Get(out micMatchStartStatus);
                            if (this.AuroraSettingsStartMicMatchCalibrationRsp != null)
                            {
                                this.AuroraSettingsStartMicMatchCalibrationRsp(micMatchStartStatus, handle);
                            }
                            break;
                        }
                        case 18:
                        {
                            message.Get(out micMatchStopStatus);
                            if (this.AuroraSettingsStopMicCalibrationAndCommitRsp != null)
                            {
                                this.AuroraSettingsStopMicCalibrationAndCommitRsp(micMatchStopStatus, handle);
                            }
                            break;
                        }
                        case 21:
                        {
                            message.Get(out boundaryScanStatus);
                            if (this.AuroraSettingsEnableBoundaryScanRsp != null)
                            {
                                this.AuroraSettingsEnableBoundaryScanRsp(boundaryScanStatus, handle);
                            }
                            break;
                        }
                        case 22:
                        {
                            message.Get(out geckoDefaultsStatus);
                            if (this.AuroraSettingsSetGeckoDefaultParametersRsp != null)
                            {
                                this.AuroraSettingsSetGeckoDefaultParametersRsp(geckoDefaultsStatus, handle);
                            }
                            break;
                        }
                        case 23:
                        {
                            message.Get(out paRegisterStatus);
                            if (this.AuroraSettingsUpdatePaRegisterRsp != null)
                            {
                                this.AuroraSettingsUpdatePaRegisterRsp(paRegisterStatus, handle);
                            }
                            break;
                        }
                        case 26:
                        {
                            message.Get(out micToI2sStartStatus);
                            if (this.AuroraSettingsStartMICtoI2SRsp != null)
                            {
                                this.AuroraSettingsStartMICtoI2SRsp(micToI2sStartStatus, handle);
                            }
                            break;
                        }
                        case 27:
                        {
                            message.Get(out micToI2sStopStatus);
                            if (this.AuroraSettingsStopMICtoI2SRsp != null)
                            {
                                this.AuroraSettingsStopMICtoI2SRsp(micToI2sStopStatus, handle);
                            }
                            break;
                        }
                        case 28:
                        {
                            message.Get(out micCalibStatus);
                            if (this.AuroraSettingsStartMicLevelCalibrationRsp != null)
                            {
                                this.AuroraSettingsStartMicLevelCalibrationRsp(micCalibStatus, handle);
                            }
                            break;
                        }
                        case 29:
                        {
                            message.Get(out micStopCalibStatus);
                            if (this.AuroraSettingsStopMicLevelCalibrationAndCommitRsp != null)
                            {
                                this.AuroraSettingsStopMicLevelCalibrationAndCommitRsp(micStopCalibStatus, handle);
                            }
                            break;
                        }
                        case 30:
                        {
                            message.Get(out configAudioStatus);
                            if (this.AuroraSettingsConfigureAudioSPIRsp != null)
                            {
                                this.AuroraSettingsConfigureAudioSPIRsp(configAudioStatus, handle);
                            }
                            break;
                        }
                        case 33:
                        {
                            // Two bytes in the same order as AuroraSettingsControlCoexPins sends
                            // them: directions first, then values.
                            message.Get(out coexDirAudio);
                            message.Get(out coexValueAudio);
                            if (this.AuroraSettingsControlCoexPinsRsp != null)
                            {
                                this.AuroraSettingsControlCoexPinsRsp(coexDirAudio, coexValueAudio, handle);
                            }
                            break;
                        }
                        case 34:
                        {
                            // Payload is 6 bytes: result, 4 bytes of data, then the attempt count
                            // (1 + 4 + 1).
                            message.Get(out micBandMatchCalibResult);
                            message.Get(out micBandMatchResultReceived, 4);
                            message.Get(out noOfAttempteds);
                            if (this.AuroraSettingsReadMicMatchBandXCalibResultRsp != null)
                            {
                                this.AuroraSettingsReadMicMatchBandXCalibResultRsp(micBandMatchCalibResult, micBandMatchResultReceived, noOfAttempteds, handle);
                            }
                            break;
                        }
                        case 35:
                        {
                            // Same 1 + 4 + 1 layout as opcode 34. The last byte is passed as
                            // microphoneChosen.
                            message.Get(out micLevelCalibResult);
                            message.Get(out micLevelResultReceived, 4);
                            message.Get(out microphoneChosen);
                            if (this.AuroraSettingsReadMicLevelCalibResultRsp != null)
                            {
                                this.AuroraSettingsReadMicLevelCalibResultRsp(micLevelCalibResult, micLevelResultReceived, microphoneChosen, handle);
                            }
                            break;
                        }
                        case 36:
                        {
                            // This reply has no leading status byte: 4 bytes of data come first,
                            // then calibration_table_idx (4 + 1 = 5 bytes).
                            message.Get(out micLevelIndexResult0, 4);
                            message.Get(out calibration_table_idx);
                            if (this.AuroraSettingsReadMicLevelIDXCalibResultRsp != null)
                            {
                                this.AuroraSettingsReadMicLevelIDXCalibResultRsp(micLevelIndexResult0, calibration_table_idx, handle);
                            }
                            break;
                        }
                    }
                    break;
                }
                // Protocol 128 replies are read as char arrays through the shared devices
                // variable, not as byte arrays.
                case 128:
                {
                    switch (opcode)
                    {
                        case 20:
                        {
                            // Reads 256 chars for the paired-device list and passes the whole
                            // array to subscribers.
                            message.Get(out devices, 256);
                            if (this.ServiceGetPairedDeviceListRsp != null)
                            {
                                this.ServiceGetPairedDeviceListRsp(devices, handle);
                            }
                            break;
                        }
                        case 21:
                        {
                            // Reads 12 chars into the same devices variable used by opcode 20.
                            // Each case assigns it fresh, so the two values never mix.
                            message.Get(out devices, 12);
                            if (this.ServiceGetLocalAddrRsp != null)
                            {
                                this.ServiceGetLocalAddrRsp(devices, handle);
                            }
                            break;
                        }
                    }
                    break;
                }
                // Any protocol not listed is ignored after its two header bytes.
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Events for CsrBcsp link status, HCI events, VM messages and HQ commands.
        /// OnNautilusResponse does not raise them; their delegate types fix the arguments
        /// subscribers receive.
        /// </summary>
        public event SagaProtocol.CsrBcspLinkStatusEvent CsrBcspLinkStatus;

        public event SagaProtocol.CsrBcspHciEventEvent CsrBcspHciEvent;

        public event SagaProtocol.CsrBcspVmMsgEvent CsrBcspVmMsg;

        public event SagaProtocol.CsrBcspHqCmdEvent CsrBcspHqCmd;
    }
}
