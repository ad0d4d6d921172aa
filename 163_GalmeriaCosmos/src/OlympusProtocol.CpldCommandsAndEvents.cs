/*
 * Wraps each CPLD command of the device protocol as a blocking request and response call, and
 * declares the response events for the audio manager and Aurora command groups. Every command
 * seeds a ByteStream with its opcode, appends any arguments in order, and passes it to the
 * inherited SendAndReceive together with the opcode and a ReceiveSize that matches the bytes its
 * try block reads back. A false from SendAndReceive, or any exception while reading the reply,
 * becomes a false return. Out values are set to 0 or null first, so they hold defined values on
 * every path. A true return means only that the exchange and the parsing finished: the device's
 * Status byte is handed back unchecked, and the caller must interpret it.
 */
using System;

namespace Galmeria.Cosmos
{
    public partial class OlympusProtocol : NautilusProtocol
    {
        /// <summary>
        /// Opens the CPLD with no arguments and a one-byte reply that becomes Status. C# requires
        /// out parameters to be assigned before any return, so Status is set to 0 first; a failed
        /// exchange therefore yields false with Status 0.
        /// </summary>
        public virtual bool CpldOpen(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldOpen;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            // ReceiveSize must equal what the try block reads, here one GetByte. If the reply
            // layout changes, change this value and the reads together.
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            // The bare catch swallows any exception from reading the reply and returns false.
            // Because the throwing read never completes its assignment, Status keeps the 0 set
            // above.
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Close is the only command here with ReceiveSize 0 and no parsing. Its result is exactly
        /// the SendAndReceive outcome, and there is no status byte to report.
        /// </summary>
        public virtual bool CpldClose()
        {
            byte[] Opcode = Opcodes_CpldClose;
            int ReceiveSize = 0;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            return true;
        }

        /// <summary>
        /// Same one-byte exchange as CpldOpen under the error-type opcode. The byte is returned
        /// raw, with no mapping to a named error.
        /// </summary>
        public virtual bool CpldGetErrorType(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldGetErrorType;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request is the opcode, then Length, then the data bytes. The reply is a single
        /// status byte.
        /// </summary>
        public virtual bool CpldWriteFlashRaw(
            ushort Length,
            byte[] Data,
            out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldWriteFlashRaw;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            // Data members:
            packetIn.Put(Length);
            // The number of Data bytes appended comes from LengthRecv_FsmActiveStateNames, not
            // from Length or Data.Length. CpldFlashRead uses the same field for its read size, so
            // writes and reads share one block size.
            packetIn.Put(Data, LengthRecv_FsmActiveStateNames);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends only the opcode and returns the one-byte status. CpldDisableInterface is the
        /// matching command, but nothing here enforces their pairing or order.
        /// </summary>
        public virtual bool CpldEnableInterface(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldEnableInterface;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply. No row contents are sent from the host
        /// side.
        /// </summary>
        public virtual bool CpldResetFeatureRow(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldResetFeatureRow;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Despite writing a feature row, this sends no data bytes, only the opcode. Whatever row
        /// content the device applies is not supplied by this call.
        /// </summary>
        public virtual bool CpldWriteFeatureRow(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldWriteFeatureRow;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only erase request. A true return does not confirm the erase; only the returned
        /// Status byte reports the device's outcome.
        /// </summary>
        public virtual bool CpldEraseSram(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldEraseSram;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counterpart of CpldEnableInterface with the same one-byte status exchange.
        /// </summary>
        public virtual bool CpldDisableInterface(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldDisableInterface;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply, parsed the same way as the other
        /// single-status commands.
        /// </summary>
        public virtual bool CpldBypass(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldBypass;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Paired by name with CpldFlashPostCommands and CpldFlashPostCommandsNoCheck. The calls
        /// are independent, and any sequencing around flash writes is left to the caller.
        /// </summary>
        public virtual bool CpldFlashPreCommands(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashPreCommands;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One-byte status exchange like CpldFlashPreCommands, under its own opcode.
        /// </summary>
        public virtual bool CpldFlashPostCommands(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashPostCommands;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the flash for CpldFlashRead, and CpldFlashCloseAfterRead follows. Each call is a
        /// separate exchange, and no open or closed state is tracked on this side.
        /// </summary>
        public virtual bool CpldFlashOpenForRead(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashOpenForRead;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the opcode, Offset and Length, and expects a data block of
        /// LengthRecv_FsmActiveStateNames bytes followed by a status byte.
        /// </summary>
        public virtual bool CpldFlashRead(
            UInt32 Offset,
            ushort Length,
            out byte[] Data,
            out byte Status)
        {
            Data = null;
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashRead;
            // Worked example: if LengthRecv_FsmActiveStateNames were 64, ReceiveSize would be 65.
            // The first 64 reply bytes become Data and the byte after them becomes Status.
            int ReceiveSize = 1 + LengthRecv_FsmActiveStateNames;
            ByteStream packetIn = new ByteStream(Opcode);
            // Data members:
            packetIn.Put(Offset);
            // Length is transmitted, but the bytes parsed here are set by
            // LengthRecv_FsmActiveStateNames. A different Length does not change how much is read
            // into Data.
            packetIn.Put(Length);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Data = packetOut.GetByte(LengthRecv_FsmActiveStateNames);
                // Status comes after the data block. If this read throws, Data is already assigned
                // but the method still returns false, so callers must ignore Data on a false
                // return.
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the read session opened by CpldFlashOpenForRead, with a one-byte status reply.
        /// </summary>
        public virtual bool CpldFlashCloseAfterRead(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashCloseAfterRead;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads an identification block and the device's address, with no request arguments.
        /// </summary>
        public virtual bool CpldIdentify(
            out byte[] Data,
            out byte Address,
            out byte Status)
        {
            Data = null;
            Address = (byte)0;
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldIdentify;
            // The reply is 4 + 1 + 1 = 6 bytes: a 4-byte data block, then the address byte, then
            // status, read in that order.
            int ReceiveSize = 4 + 1 + 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Data = packetOut.GetByte(4);
                // Reads run in reply order. A failure at the address or status byte leaves Data
                // filled even though false is returned.
                Address = packetOut.GetByte();
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One-byte status exchange under the program-done opcode. Nothing here checks that
        /// programming ever happened.
        /// </summary>
        public virtual bool CpldFlashProgramDone(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashProgramDone;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Differs from CpldFlashPostCommands only in its opcode. On this side both are handled
        /// identically, and neither inspects the returned Status.
        /// </summary>
        public virtual bool CpldFlashPostCommandsNoCheck(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldFlashPostCommandsNoCheck;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a user code taken from Data, and the reply is only a status byte.
        /// </summary>
        public virtual bool CpldWriteUserCode(
            byte[] Data,
            out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldWriteUserCode;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            // Data members:
            packetIn.Put(Data, 4);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual bool CpldReadUserCode(
            out byte[] Data,
            out byte Status)
        {
            Data = null;
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldReadUserCode;
            // 4 + 1 = 5 reply bytes: the four user-code bytes, then status.
            int ReceiveSize = 4 + 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Data = packetOut.GetByte(4);
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opcode-only request with a one-byte status reply, like the other argument-free commands.
        /// </summary>
        public virtual bool CpldInitializeCpldAddress(out byte Status)
        {
            Status = (byte)0;
            byte[] Opcode = Opcodes_CpldInitializeCpldAddress;
            int ReceiveSize = 1;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Status = packetOut.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The only command here without a Status byte. The 4-byte reply is read as one UInt32 by
        /// GetUInt.
        /// </summary>
        public virtual bool CpldReadAttemptsNeeded(out UInt32 Attempts)
        {
            // On failure Attempts stays 0, the same value a device reporting zero attempts would
            // give, so the bool return is the only way to tell the two apart.
            Attempts = (UInt32)0;
            byte[] Opcode = Opcodes_CpldReadAttemptsNeeded;
            int ReceiveSize = 4;
            ByteStream packetIn = new ByteStream(Opcode);
            ByteStream packetOut;
            bool success = SendAndReceive(packetIn, out packetOut, Opcode, ReceiveSize);
            if (!success)
                return false;
            try
            {
                // Data Members:
                Attempts = packetOut.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Response events follow, one per response kind, each with its own delegate type. As
        /// field-like events they are null until a handler subscribes with +=, so code raising them
        /// has to allow for no subscribers.
        /// </summary>
        public event AudioManagerResetResponse AudioManagerResetRsp;
        public event AudioManagerStartResponse AudioManagerStartRsp;
        public event AudioManagerStopResponse AudioManagerStopRsp;
        public event AudioManagerConfigureResponse AudioManagerConfigureRsp;
        public event AudioManagerOpenResponse AudioManagerOpenRsp;
        public event AudioManagerCloseResponse AudioManagerCloseRsp;
        public event AudioManagerRequestResponse AudioManagerRequestRsp;
        /// <summary>
        /// Aurora settings responses: versioning, loopback and MIC-to-I2S start/stop, address read
        /// and write, RF and DTM commits, continuous TX, mic calibration and its result reads, and
        /// pin, register and SPI configuration.
        /// </summary>
        public event AuroraSettingsInfoVersionResponse AuroraSettingsInfoVersionRsp;
        public event AuroraSettingsStartI2sLoopBackResponse AuroraSettingsStartI2sLoopBackRsp;
        public event AuroraSettingsStopI2sLoopBackResponse AuroraSettingsStopI2sLoopBackRsp;
        public event AuroraSettingsStartResponse AuroraSettingsStartRsp;
        public event AuroraSettingsStopResponse AuroraSettingsStopRsp;
        public event AuroraSettingsWriteBdAddrResponse AuroraSettingsWriteBdAddrRsp;
        public event AuroraSettingsPreReadBdAddrResponse AuroraSettingsPreReadBdAddrRsp;
        public event AuroraSettingsReadBdAddrResponse AuroraSettingsReadBdAddrRsp;
        public event AuroraSettingsCommitRF3FrequencyTrimResponse AuroraSettingsCommitRF3FrequencyTrimRsp;
        public event AuroraSettingsCommitDtmAutoTestResponse AuroraSettingsCommitDtmAutoTestRsp;
        public event AuroraSettingsEnableContinuousTxResponse AuroraSettingsEnableContinuousTxRsp;
        public event AuroraSettingsDisableContinuousTxResponse AuroraSettingsDisableContinuousTxRsp;
        public event AuroraSettingsStartMicMatchCalibrationResponse AuroraSettingsStartMicMatchCalibrationRsp;
        public event AuroraSettingsStopMicCalibrationAndCommitResponse AuroraSettingsStopMicCalibrationAndCommitRsp;
        public event AuroraSettingsEnableBoundaryScanResponse AuroraSettingsEnableBoundaryScanRsp;
        public event AuroraSettingsSetGeckoDefaultParametersResponse AuroraSettingsSetGeckoDefaultParametersRsp;
        public event AuroraSettingsUpdatePaRegisterResponse AuroraSettingsUpdatePaRegisterRsp;
        public event AuroraSettingsStartMICtoI2SResponse AuroraSettingsStartMICtoI2SRsp;
        public event AuroraSettingsStopMICtoI2SResponse AuroraSettingsStopMICtoI2SRsp;
        public event AuroraSettingsStartMicLevelCalibrationResponse AuroraSettingsStartMicLevelCalibrationRsp;
        public event AuroraSettingsStopMicLevelCalibrationAndCommitResponse AuroraSettingsStopMicLevelCalibrationAndCommitRsp;
        public event AuroraSettingsConfigureAudioSPIResponse AuroraSettingsConfigureAudioSPIRsp;
        public event AuroraSettingsControlCoexPinsResponse AuroraSettingsControlCoexPinsRsp;
        public event AuroraSettingsReadMicMatchBandXCalibResultResponse AuroraSettingsReadMicMatchBandXCalibResultRsp;
        public event AuroraSettingsReadMicLevelCalibResultResponse AuroraSettingsReadMicLevelCalibResultRsp;
        public event AuroraSettingsReadMicLevelIDXCalibResultResponse AuroraSettingsReadMicLevelIDXCalibResultRsp;
        /// <summary>
        /// Aurora connection info exposes a single firmware version response.
        /// </summary>
        public event AuroraConnectionInfoAuroraFWVersionResponse AuroraConnectionInfoAuroraFWVersionRsp;
        /// <summary>
        /// Aurora audio responses: version and compatibility info, reset, input setup and clear,
        /// mixer, play and mute, output start/stop per output type, sample rate and output content.
        /// </summary>
        public event AuroraAudioInfoVersionResponse AuroraAudioInfoVersionRsp;
        public event AuroraAudioInfoCompatibilityResponse AuroraAudioInfoCompatibilityRsp;
        public event AuroraAudioAudioResetResponse AuroraAudioAudioResetRsp;
        public event AuroraAudioAudioSetupAudioInputResponse AuroraAudioAudioSetupAudioInputRsp;
        public event AuroraAudioAudioClearAudioInputResponse AuroraAudioAudioClearAudioInputRsp;
        public event AuroraAudioAudioMixerOutConfigResponse AuroraAudioAudioMixerOutConfigRsp;
        public event AuroraAudioAudioPlayResponse AuroraAudioAudioPlayRsp;
        public event AuroraAudioAudioMuteResponse AuroraAudioAudioMuteRsp;
        public event AuroraAudioAudioStartOutputI2SResponse AuroraAudioAudioStartOutputI2SRsp;
        public event AuroraAudioAudioStopOutputI2SResponse AuroraAudioAudioStopOutputI2SRsp;
        public event AuroraAudioAudioStartOutputOBLEResponse AuroraAudioAudioStartOutputOBLERsp;
        public event AuroraAudioAudioStopOutputOBLEResponse AuroraAudioAudioStopOutputOBLERsp;
        public event AuroraAudioAudioStartOutputDDCResponse AuroraAudioAudioStartOutputDDCRsp;
        public event AuroraAudioAudioStopOutputDDCResponse AuroraAudioAudioStopOutputDDCRsp;
        public event AuroraAudioAudioSetSampleRateResponse AuroraAudioAudioSetSampleRateRsp;
        public event AuroraAudioAudioSetOutputContentResponse AuroraAudioAudioSetOutputContentRsp;
        /// <summary>
        /// Aurora system responses: version info and a test echo.
        /// </summary>
        public event AuroraSystemInfoVersionResponse AuroraSystemInfoVersionRsp;
        public event AuroraSystemTestEchoResponse AuroraSystemTestEchoRsp;
        /// <summary>
        /// Aurora DTM test responses: TX and RX test start, end test, and overall start and stop.
        /// </summary>
        public event AuroraDTMTestStartTxTestResponse AuroraDTMTestStartTxTestRsp;
        public event AuroraDTMTestStartRxTestResponse AuroraDTMTestStartRxTestRsp;
        public event AuroraDTMTestEndTestResponse AuroraDTMTestEndTestRsp;
        public event AuroraDTMTestStartResponse AuroraDTMTestStartRsp;
        public event AuroraDTMTestStopResponse AuroraDTMTestStopRsp;
    }
}
