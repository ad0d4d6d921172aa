/*
 * Carries out a set of CPLD requests and decodes two kinds of incoming traffic for the
 * LunaProtocol partial class, which derives from NautilusProtocol. Each request method builds a
 * ByteStream that starts with its opcode constant and appends any arguments. It passes the stream
 * to SendAndReceive with the opcode and a numeric cmdId, then reads the reply fields in a fixed
 * order. Any failure is reported as false rather than thrown. OnNautilusResponse and
 * OnNautilusEvent override base-class hooks: each reads a class byte and an opcode byte, picks a
 * payload layout through nested switches, reads fixed-size fields in wire order and raises the
 * matching C# event when it has subscribers. Class/opcode pairs that match no case are passed over
 * silently.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    public partial class LunaProtocol : NautilusProtocol
    {
        #region Request implementations
        /// <summary>
        /// Sends the flash-open request, whose only content is the opcode. It returns true only
        /// when the exchange succeeds and the single status byte is read. The method never checks
        /// the value of Status, so a true result means only that a well-formed reply arrived;
        /// callers must look at Status themselves.
        /// </summary>
        public virtual bool CpldFlashOpenForRead(out byte Status)
        {
            // C# requires every out parameter to be set on every return path, including the early
            // false returns, so Status is set first. On a false return it is still 0.
            Status = 0;
            var ocode = Opcodes_CpldFlashOpenForRead;
            // cmdId goes to SendAndReceive along with the opcode. Here it is 1, which matches the
            // single status byte read from the reply below.
            var cmdId = 1;
            // The opcode seeds the request stream, so it is written before anything else. Requests
            // with arguments append them after it.
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            // When SendAndReceive reports failure, the method returns false before any reply bytes
            // are read.
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // Only one byte is taken from the reply. Any bytes after it are left unread.
                Status = rspstr.GetByte();
            }
            catch
            {
                // An exception thrown while reading the reply is swallowed here and becomes a
                // false return, so reply-format problems never reach the caller as exceptions.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Requests a flash read by writing Offset and then Length after the opcode. The reply is
        /// always read as a fixed 256-byte block followed by one status byte, whatever Length value
        /// was sent.
        /// </summary>
        public virtual bool CpldFlashRead(uint Offset, ushort Length, out byte[] Data, out byte Status)
        {
            // Data starts as null so that a failure before parsing leaves it null. If the 256-byte
            // read succeeds but the status read then throws, Data stays filled while the method
            // returns false. Callers should therefore trust the return value, not whether Data is
            // non-null.
            Data = null;
            Status = 0;
            var ocode = Opcodes_CpldFlashRead;
            // 257 equals the 256 data bytes plus the one status byte read from the reply below.
            var cmdId = 257;
            var reqstr = new ByteStream(ocode);
            // The argument order is part of the request layout: a 4-byte uint Offset, then a
            // 2-byte ushort Length. Swapping these two lines would change the bytes sent.
            reqstr.Put(Offset);
            reqstr.Put(Length);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // The block must be read before the status byte because the reply is consumed in
                // sequence. Reversing the two reads would take the first data byte as Status.
                Data = rspstr.GetByte(256);
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Has the same shape as CpldFlashOpenForRead: the request is just the opcode, and the
        /// reply is one status byte whose value is passed back unchecked.
        /// </summary>
        public virtual bool CpldFlashCloseAfterRead(out byte Status)
        {
            // Set before anything else so that it holds 0 on every false return.
            Status = 0;
            var ocode = Opcodes_CpldFlashCloseAfterRead;
            var cmdId = 1;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            // A failed exchange returns false with Status still 0.
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // Only the status byte is read from the reply.
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends an identify request with no arguments and reads three reply fields in order: four
        /// data bytes, an address byte and a status byte. All three out parameters are set to
        /// defaults first, so a failed exchange returns false with Data null and both bytes 0.
        /// </summary>
        public virtual bool CpldIdentify(out byte[] Data, out byte Address, out byte Status)
        {
            Data = null;
            Address = 0;
            Status = 0;
            var ocode = Opcodes_CpldIdentify;
            // 6 equals 4 + 1 + 1, the sizes of Data, Address and Status as read below.
            var cmdId = 6;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // The read order must follow the reply layout. If Address or Status were read
                // before the four data bytes, every field would be shifted.
                Data = rspstr.GetByte(4);
                Address = rspstr.GetByte();
                Status = rspstr.GetByte();
            }
            catch
            {
                // If a later read throws, the earlier out parameters keep the values already read,
                // so a false return can still leave Data filled.
                return false;
            }
            return true;
        }
        /// <summary>
        /// A status-only request with no arguments; the pattern is the same as
        /// CpldFlashOpenForRead, with cmdId 1 for the single reply byte.
        /// </summary>
        public virtual bool CpldFlashProgramDone(out byte Status)
        {
            Status = 0;
            var ocode = Opcodes_CpldFlashProgramDone;
            var cmdId = 1;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // Status is returned as read; this method attaches no meaning to it.
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Another opcode-only request that gets back one status byte. It is checked neither for
        /// success nor for a particular Status value.
        /// </summary>
        public virtual bool CpldFlashPostCommandsNoCheck(out byte Status)
        {
            Status = 0;
            var ocode = Opcodes_CpldFlashPostCommandsNoCheck;
            var cmdId = 1;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // The one reply byte is stored in Status; any exception here turns into a false
                // return.
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the user code. Put is given an explicit count of 4 for Data, the same size that
        /// CpldReadUserCode reads back. The reply is a single status byte.
        /// </summary>
        public virtual bool CpldWriteUserCode(byte[] Data, out byte Status)
        {
            Status = 0;
            var ocode = Opcodes_CpldWriteUserCode;
            var cmdId = 1;
            var reqstr = new ByteStream(ocode);
            // The count is fixed at 4 whatever the length of the array the caller passes.
            reqstr.Put(Data, 4);
            ByteStream rspstr;
            // A failed exchange returns false, and nothing from the reply is read.
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the user code back as four bytes followed by a status byte. It mirrors the 4-byte
        /// payload that CpldWriteUserCode sends.
        /// </summary>
        public virtual bool CpldReadUserCode(out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0;
            var ocode = Opcodes_CpldReadUserCode;
            // 5 equals the four user-code bytes plus the status byte.
            var cmdId = 5;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // The four bytes come first in the reply and Status comes last, so these two reads
                // cannot be swapped.
                Data = rspstr.GetByte(4);
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// An opcode-only request that returns one status byte, built the same way as the other
        /// single-status methods in this region.
        /// </summary>
        public virtual bool CpldInitializeCpldAddress(out byte Status)
        {
            Status = 0;
            var ocode = Opcodes_CpldInitializeCpldAddress;
            var cmdId = 1;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // As in the other single-status methods, the value is stored but not checked.
                Status = rspstr.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike the other requests, the reply carries no status byte, only an unsigned 32-bit
        /// count. A true result therefore means only that the exchange and the read succeeded.
        /// </summary>
        public virtual bool CpldReadAttemptsNeeded(out uint Attempts)
        {
            // Attempts stays 0 on a false return, so 0 on its own does not tell a failed call
            // apart from a real zero count.
            Attempts = 0;
            var ocode = Opcodes_CpldReadAttemptsNeeded;
            // 4 equals the size of a C# uint, the only field read from this reply.
            var cmdId = 4;
            var reqstr = new ByteStream(ocode);
            ByteStream rspstr;
            if(!SendAndReceive(reqstr, out rspstr, ocode, cmdId))
                return false;
            try
            {
                // The whole payload is read as one uint; there is no trailing status.
                Attempts = rspstr.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
        #region Response handling
        /// <summary>
        /// Response events follow, one for each class/opcode pair that OnNautilusResponse decodes.
        /// Each is raised with the decoded fields in wire order, followed by the handle object
        /// given to OnNautilusResponse.
        /// </summary>
        public event ServiceGetPairedDeviceListResponse ServiceGetPairedDeviceListRsp;

        public event ServiceGetLocalAddrResponse ServiceGetLocalAddrRsp;

        public event AuroraSystemInfoVersionResponse AuroraSystemInfoVersionRsp;

        public event AuroraSystemTestEchoResponse AuroraSystemTestEchoRsp;

        public event AudioManagerResetResponse AudioManagerResetRsp;

        public event AudioManagerStartResponse AudioManagerStartRsp;

        public event AudioManagerStopResponse AudioManagerStopRsp;

        public event AudioManagerConfigureResponse AudioManagerConfigureRsp;

        public event AudioManagerOpenResponse AudioManagerOpenRsp;

        public event AudioManagerCloseResponse AudioManagerCloseRsp;

        public event AudioManagerRequestResponse AudioManagerRequestRsp;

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
        /// Raised with four bytes in the order they are read: BrVersion, BrBuild, EdrVersion,
        /// EdrBuild.
        /// </summary>
        public event AuroraConnectionInfoAuroraFWVersionResponse AuroraConnectionInfoAuroraFWVersionRsp;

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

        public event AuroraDTMTestStartTxTestResponse AuroraDTMTestStartTxTestRsp;

        public event AuroraDTMTestStartRxTestResponse AuroraDTMTestStartRxTestRsp;

        public event AuroraDTMTestEndTestResponse AuroraDTMTestEndTestRsp;

        public event AuroraDTMTestStartResponse AuroraDTMTestStartRsp;

        public event AuroraDTMTestStopResponse AuroraDTMTestStopRsp;

        /// <summary>
        /// Reads a class byte and then an opcode byte, and uses them to choose a payload layout. It
        /// reads that layout field by field and raises the matching event. The handle argument is
        /// never inspected and is forwarded unchanged to whichever event fires. No reads are
        /// wrapped in try/catch, so an exception from Get propagates to the caller. A pair that
        /// matches no case raises nothing and leaves its payload unread.
        /// </summary>
        protected override void OnNautilusResponse(ByteStream message, object handle)
        {
            // The header is always two bytes, class first and opcode second. Both are consumed
            // before dispatch, so each case's first Get reads the first payload field.
            byte MsgClass; byte MsgOpcode;
            message.Get(out MsgClass);
            message.Get(out MsgOpcode);
            // Seven classes are decoded: 128, 37, 41, 38, 39, 42 and 53. Any other class leaves
            // the switch without reading further or raising an event.
            switch(MsgClass) // Message Class
            {
                /* ---- Service ---- */

                case 128:
                    // In this class only opcodes 20 and 21 are decoded.
                    switch(MsgOpcode) // Opcode
                    {
                        case 20:
                        {// Get Paired Device List rsp
                            char[] DeviceList;
                            // Asks for a fixed count of 256 chars with no preceding length field,
                            // so the count sent to subscribers does not depend on how many devices
                            // the reply describes.
                            message.Get(out DeviceList, 256);
                            // The payload has already been read from message, whether or not
                            // anyone subscribes. The null check only avoids invoking an event with
                            // no handlers.
                            if(ServiceGetPairedDeviceListRsp != null)
                                ServiceGetPairedDeviceListRsp(DeviceList, handle);
                            break;
                        }
                        case 21:
                        {// Get Local Addr rsp
                            char[] LocalDevAddr;
                            // Read as a char array of fixed count 12, the same kind as the device
                            // list in opcode 20, rather than as bytes.
                            message.Get(out LocalDevAddr, 12);
                            if(ServiceGetLocalAddrRsp != null)
                                ServiceGetLocalAddrRsp(LocalDevAddr, handle);
                            break;
                        }
                    }
                    break;

                /* ------ Aurora System ----- */

                case 37:
                    // In class 37 only opcodes 16 and 32 are decoded.
                    switch(MsgOpcode)
                    {
                        case 16:
                        {// Aurora Get System Info Version rsp
                            // MajVersion is read before MinVersion. The same two-byte version
                            // layout appears for class 38 opcode 0 and class 42 opcode 0.
                            byte MajVersion;
                            message.Get(out MajVersion);
                            byte MinVersion;
                            message.Get(out MinVersion);
                            if(AuroraSystemInfoVersionRsp != null)
                                AuroraSystemInfoVersionRsp(MajVersion, MinVersion, handle);
                            break;
                        }
                        case 32:
                        {// Aurora Test Send & Receive String Echo rsp
                            byte Length;
                            // Length is read and passed to subscribers, but it does not bound the
                            // next read. For example, a Length of 5 still leads to a read of 120
                            // bytes, with Result taken from the byte after those 120.
                            message.Get(out Length);
                            byte[] String;
                            message.Get(out String, 120);
                            byte Result;
                            // Result is the last field, after the fixed 120-byte block.
                            message.Get(out Result);
                            if(AuroraSystemTestEchoRsp != null)
                                AuroraSystemTestEchoRsp(Length, String, Result, handle);
                            break;
                        }
                    }
                    break;

                /* ------ Audio Manager ------ */

                case 41:
                    // Every opcode decoded in class 41 (0, 1, 2, 6, 7, 8 and 9) has the same
                    // one-byte Result payload. Opcodes 3 to 5 have no case and are ignored.
                    switch(MsgOpcode)
                    {
                        case 0:
                        {// Audio Manager Reset rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerResetRsp != null)
                                AudioManagerResetRsp(Result, handle);
                            break;
                        }
                        case 1:
                        {// Audio Manager Start rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerStartRsp != null)
                                AudioManagerStartRsp(Result, handle);
                            break;
                        }
                        case 2:
                        {// Audio Manager Stop rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerStopRsp != null)
                                AudioManagerStopRsp(Result, handle);
                            break;
                        }
                        case 6:
                        {// Audio Manager Configure rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerConfigureRsp != null)
                                AudioManagerConfigureRsp(Result, handle);
                            break;
                        }
                        case 7:
                        {// Audio Manager Open rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerOpenRsp != null)
                                AudioManagerOpenRsp(Result, handle);
                            break;
                        }
                        case 8:
                        {// Audio Manager Close rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerCloseRsp != null)
                                AudioManagerCloseRsp(Result, handle);
                            break;
                        }
                        case 9:
                        {// Audio Manager Request rsp
                            byte Result;
                            message.Get(out Result);
                            if(AudioManagerRequestRsp != null)
                                AudioManagerRequestRsp(Result, handle);
                            break;
                        }
                    }
                    break;

                /* ---- Aurora Audio ---- */

                case 38:
                    // In class 38, opcodes 0 and 1 carry info fields, while opcodes 16 to 30,
                    // except 29, carry a Result byte. Some of those also carry an Id byte after
                    // the Result.
                    switch(MsgOpcode)
                    {
                        case 0:
                        {// Aurora Get Audio Info Version rsp
                            byte MajVersion;
                            message.Get(out MajVersion);
                            byte MinVersion;
                            message.Get(out MinVersion);
                            if(AuroraAudioInfoVersionRsp != null)
                                AuroraAudioInfoVersionRsp(MajVersion, MinVersion, handle);
                            break;
                        }
                        case 1:
                        {// Aurora Get Audio Info Compatibility rsp
                            // Three single bytes are read in this order: StackPresent,
                            // ColorMatches, Compatible. The event receives them in the same order.
                            byte StackPresent;
                            message.Get(out StackPresent);
                            byte ColorMatches;
                            message.Get(out ColorMatches);
                            byte Compatible;
                            message.Get(out Compatible);
                            if(AuroraAudioInfoCompatibilityRsp != null)
                                AuroraAudioInfoCompatibilityRsp(StackPresent, ColorMatches, Compatible, handle);
                            break;
                        }
                        case 16:
                        {// Aurora Audio Audio Reset rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioResetRsp != null)
                                AuroraAudioAudioResetRsp(Result, handle);
                            break;
                        }
                        case 17:
                        {// Aurora Audio Audio Setup Audio Input rsp
                            // Result comes before Id. The cases that carry an Id are 17, 19, 22,
                            // 24, 26 and 28; the others in this class read Result alone.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioSetupAudioInputRsp != null)
                                AuroraAudioAudioSetupAudioInputRsp(Result, Id, handle);
                            break;
                        }
                        case 18:
                        {// Aurora Audio Audio Clear Audio Input rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioClearAudioInputRsp != null)
                                AuroraAudioAudioClearAudioInputRsp(Result, handle);
                            break;
                        }
                        case 19:
                        {// Aurora Audio Audio Mixer Out Config rsp
                            // Same Result-then-Id layout as opcode 17.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioMixerOutConfigRsp != null)
                                AuroraAudioAudioMixerOutConfigRsp(Result, Id, handle);
                            break;
                        }
                        case 20:
                        {// Aurora Audio Audio Play rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioPlayRsp != null)
                                AuroraAudioAudioPlayRsp(Result, handle);
                            break;
                        }
                        case 21:
                        {// Aurora Audio Audio Mute rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioMuteRsp != null)
                                AuroraAudioAudioMuteRsp(Result, handle);
                            break;
                        }
                        case 22:
                        {// Aurora Audio Audio Start Output I2S rsp
                            // Same two-byte layout as opcodes 17 and 19: Result, then Id.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioStartOutputI2SRsp != null)
                                AuroraAudioAudioStartOutputI2SRsp(Result, Id, handle);
                            break;
                        }
                        case 23:
                        {// Aurora Audio Audio Stop Output I2S rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioStopOutputI2SRsp != null)
                                AuroraAudioAudioStopOutputI2SRsp(Result, handle);
                            break;
                        }
                        case 24:
                        {// Aurora Audio Audio Start Output OBLE rsp
                            // Result, then Id, as in the other output-start case, opcode 22.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioStartOutputOBLERsp != null)
                                AuroraAudioAudioStartOutputOBLERsp(Result, Id, handle);
                            break;
                        }
                        case 25:
                        {// Aurora Audio Audio Stop Output OBLE rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioStopOutputOBLERsp != null)
                                AuroraAudioAudioStopOutputOBLERsp(Result, handle);
                            break;
                        }
                        case 26:
                        {// Aurora Audio Audio Start Output DDC rsp
                            // Again Result then Id. The stop cases 23, 25 and 27 that pair with
                            // these start cases carry only Result.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioStartOutputDDCRsp != null)
                                AuroraAudioAudioStartOutputDDCRsp(Result, Id, handle);
                            break;
                        }
                        case 27:
                        {// Aurora Audio Audio Stop Output DDC rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioStopOutputDDCRsp != null)
                                AuroraAudioAudioStopOutputDDCRsp(Result, handle);
                            break;
                        }
                        case 28:
                        {// Aurora Audio Audio Set Sample Rate rsp
                            // Result then Id, the last Id-bearing opcode in this class.
                            byte Result;
                            message.Get(out Result);
                            byte Id;
                            message.Get(out Id);
                            if(AuroraAudioAudioSetSampleRateRsp != null)
                                AuroraAudioAudioSetSampleRateRsp(Result, Id, handle);
                            break;
                        }
                        // Opcode 30 follows 28 directly; 29 has no case and is ignored.
                        case 30:
                        {// Aurora Audio Audio Set Output Content rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraAudioAudioSetOutputContentRsp != null)
                                AuroraAudioAudioSetOutputContentRsp(Result, handle);
                            break;
                        }
                    }
                    break;

                /* ---- Aurora Connection ---- */

                case 39:
                    // In class 39 only opcode 10 is decoded.
                    switch(MsgOpcode)
                    {
                        case 10:
                        {// Aurora Get Aurora FW Version rsp
                            // Four single bytes in wire order. Each one must be read in turn
                            // because nothing in the payload marks where a field starts.
                            byte BrVersion;
                            message.Get(out BrVersion);
                            byte BrBuild;
                            message.Get(out BrBuild);
                            byte EdrVersion;
                            message.Get(out EdrVersion);
                            byte EdrBuild;
                            message.Get(out EdrBuild);
                            if(AuroraConnectionInfoAuroraFWVersionRsp != null)
                                AuroraConnectionInfoAuroraFWVersionRsp(BrVersion, BrBuild, EdrVersion, EdrBuild, handle);
                            break;
                        }
                    }
                    break;

                /* ---- Aurora Settings ---- */

                case 42:
                    // Class 42 decodes opcode 0 as a version pair. Most of the other decoded
                    // opcodes carry only Result; 7, 33, 34, 35 and 36 have wider payloads.
                    switch(MsgOpcode)
                    {
                        case 0:
                        {// Aurora Get Settings Info Version rsp
                            byte MajVersion;
                            message.Get(out MajVersion);
                            byte MinVersion;
                            message.Get(out MinVersion);
                            if(AuroraSettingsInfoVersionRsp != null)
                                AuroraSettingsInfoVersionRsp(MajVersion, MinVersion, handle);
                            break;
                        }
                        case 1:
                        {// Aurora Settings Start I2s Loop Back rsp
                            // Every Result-only case below reads exactly one byte after the
                            // header.
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStartI2sLoopBackRsp != null)
                                AuroraSettingsStartI2sLoopBackRsp(Result, handle);
                            break;
                        }
                        case 2:
                        {// Aurora Settings Stop I2s Loop Back rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStopI2sLoopBackRsp != null)
                                AuroraSettingsStopI2sLoopBackRsp(Result, handle);
                            break;
                        }
                        case 3:
                        {// Aurora Settings Start rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStartRsp != null)
                                AuroraSettingsStartRsp(Result, handle);
                            break;
                        }
                        case 4:
                        {// Aurora Settings Stop rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStopRsp != null)
                                AuroraSettingsStopRsp(Result, handle);
                            break;
                        }
                        case 5:
                        {// Aurora Settings Write Bd Addr rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsWriteBdAddrRsp != null)
                                AuroraSettingsWriteBdAddrRsp(Result, handle);
                            break;
                        }
                        case 6:
                        {// Aurora Settings Pre Read Bd Addr rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsPreReadBdAddrRsp != null)
                                AuroraSettingsPreReadBdAddrRsp(Result, handle);
                            break;
                        }
                        case 7:
                        {// Aurora Settings Read Bd Addr rsp
                            // The six address bytes come first and Result follows them. Reading
                            // Result first would take the first address byte as the result.
                            byte[] Addr;
                            message.Get(out Addr, 6);
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsReadBdAddrRsp != null)
                                AuroraSettingsReadBdAddrRsp(Addr, Result, handle);
                            break;
                        }
                        // Opcodes 8 and 9 have no case and are skipped.
                        case 10:
                        {// Aurora Settings Commit RF3 Frequency Trim rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsCommitRF3FrequencyTrimRsp != null)
                                AuroraSettingsCommitRF3FrequencyTrimRsp(Result, handle);
                            break;
                        }
                        case 11:
                        {// Aurora Settings Commit Dtm Auto Test rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsCommitDtmAutoTestRsp != null)
                                AuroraSettingsCommitDtmAutoTestRsp(Result, handle);
                            break;
                        }
                        case 12:
                        {// Aurora Settings Enable Continuous Tx rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsEnableContinuousTxRsp != null)
                                AuroraSettingsEnableContinuousTxRsp(Result, handle);
                            break;
                        }
                        case 13:
                        {// Aurora Settings Disable Continuous Tx rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsDisableContinuousTxRsp != null)
                                AuroraSettingsDisableContinuousTxRsp(Result, handle);
                            break;
                        }
                        // Opcodes 14 to 16 have no case; the next decoded opcode is 17.
                        case 17:
                        {// Aurora Settings Start Mic Match Calibration rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStartMicMatchCalibrationRsp != null)
                                AuroraSettingsStartMicMatchCalibrationRsp(Result, handle);
                            break;
                        }
                        case 18:
                        {// Aurora Settings Stop Mic Match Calibration And Commit rsp
                            byte Result;
                            message.Get(out Result);
                            // Opcode 18 raises AuroraSettingsStopMicCalibrationAndCommitRsp, so a
                            // subscriber must use that event name.
                            if(AuroraSettingsStopMicCalibrationAndCommitRsp != null)
                                AuroraSettingsStopMicCalibrationAndCommitRsp(Result, handle);
                            break;
                        }
                        // 19 and 20 are not decoded; this case handles 21.
                        case 21:
                        {// Aurora Settings Enable Boundary Scan rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsEnableBoundaryScanRsp != null)
                                AuroraSettingsEnableBoundaryScanRsp(Result, handle);
                            break;
                        }
                        case 22:
                        {// Aurora Settings Set Gecko Default Parameters rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsSetGeckoDefaultParametersRsp != null)
                                AuroraSettingsSetGeckoDefaultParametersRsp(Result, handle);
                            break;
                        }
                        case 23:
                        {// Aurora Settings Update Pa Register rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsUpdatePaRegisterRsp != null)
                                AuroraSettingsUpdatePaRegisterRsp(Result, handle);
                            break;
                        }
                        // 24 and 25 are not decoded; this case handles 26.
                        case 26:
                        {// Aurora Settings Start MICtoI2S rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStartMICtoI2SRsp != null)
                                AuroraSettingsStartMICtoI2SRsp(Result, handle);
                            break;
                        }
                        case 27:
                        {// Aurora Settings Stop MICtoI2S rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStopMICtoI2SRsp != null)
                                AuroraSettingsStopMICtoI2SRsp(Result, handle);
                            break;
                        }
                        case 28:
                        {// Aurora Settings Start Mic Level Calibration rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStartMicLevelCalibrationRsp != null)
                                AuroraSettingsStartMicLevelCalibrationRsp(Result, handle);
                            break;
                        }
                        case 29:
                        {// Aurora Settings Stop Mic Level Calibration And Commit rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsStopMicLevelCalibrationAndCommitRsp != null)
                                AuroraSettingsStopMicLevelCalibrationAndCommitRsp(Result, handle);
                            break;
                        }
                        case 30:
                        {// Aurora Settings Configure Audio SPI rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsConfigureAudioSPIRsp != null)
                                AuroraSettingsConfigureAudioSPIRsp(Result, handle);
                            break;
                        }
                        // Opcodes 31 and 32 have no case. This opcode carries two single bytes,
                        // Result followed by Status, and both are passed to the event.
                        case 33:
                        {// Aurora Settings Control Coex Pins rsp
                            byte Result;
                            message.Get(out Result);
                            byte Status;
                            message.Get(out Status);
                            if(AuroraSettingsControlCoexPinsRsp != null)
                                AuroraSettingsControlCoexPinsRsp(Result, Status, handle);
                            break;
                        }
                        case 34:
                        {// Aurora Settings Read Mic Match BandX Calib Result rsp
                            // The layout is a Channel byte, four data bytes and then Result, six
                            // bytes in all. Opcode 35 uses the same layout.
                            byte Channel;
                            message.Get(out Channel);
                            byte[] Data;
                            message.Get(out Data, 4);
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsReadMicMatchBandXCalibResultRsp != null)
                                AuroraSettingsReadMicMatchBandXCalibResultRsp(Channel, Data, Result, handle);
                            break;
                        }
                        case 35:
                        {// Aurora Settings Read Mic Level Calib Result rsp
                            // Same six-byte layout as opcode 34: Channel, four data bytes, Result.
                            byte Channel;
                            message.Get(out Channel);
                            byte[] Data;
                            message.Get(out Data, 4);
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsReadMicLevelCalibResultRsp != null)
                                AuroraSettingsReadMicLevelCalibResultRsp(Channel, Data, Result, handle);
                            break;
                        }
                        case 36:
                        {// Aurora Settings Read Mic Level IDX Calib Result rsp
                            // Same as opcode 35 without the leading Channel byte, so the four data
                            // bytes start right after the header and Result is the fifth payload
                            // byte.
                            byte[] Data;
                            message.Get(out Data, 4);
                            byte Result;
                            message.Get(out Result);
                            if(AuroraSettingsReadMicLevelIDXCalibResultRsp != null)
                                AuroraSettingsReadMicLevelIDXCalibResultRsp(Data, Result, handle);
                            break;
                        }
                    }
                    break;

                /* ---- Aurora DTMTest ---- */

                case 53:
                    // In class 53, opcodes 1, 2, 3, 5 and 6 are decoded; opcode 4 has no case.
                    switch(MsgOpcode)
                    {
                        case 1:
                        {// Aurora DTM Test Start Tx Test rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraDTMTestStartTxTestRsp != null)
                                AuroraDTMTestStartTxTestRsp(Result, handle);
                            break;
                        }
                        case 2:
                        {// Aurora DTM Test Start Rx Test rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraDTMTestStartRxTestRsp != null)
                                AuroraDTMTestStartRxTestRsp(Result, handle);
                            break;
                        }
                        case 3:
                        {// Aurora DTM Test End Test rsp
                            // The payload is 64 bytes of Bondinfo, then 6 bytes of BdAddr, then
                            // Result, so Result is payload byte 71 (64 + 6 + 1). Any change to
                            // either block size moves Result.
                            byte[] Bondinfo;
                            message.Get(out Bondinfo, 64);
                            byte[] BdAddr;
                            message.Get(out BdAddr, 6);
                            byte Result;
                            message.Get(out Result);
                            if(AuroraDTMTestEndTestRsp != null)
                                AuroraDTMTestEndTestRsp(Bondinfo, BdAddr, Result, handle);
                            break;
                        }
                        case 5:
                        {// Aurora DTM Test Start rsp
                            // Result-only, like opcodes 1 and 2.
                            byte Result;
                            message.Get(out Result);
                            if(AuroraDTMTestStartRsp != null)
                                AuroraDTMTestStartRsp(Result, handle);
                            break;
                        }
                        case 6:
                        {// Aurora DTM Test Stop rsp
                            byte Result;
                            message.Get(out Result);
                            if(AuroraDTMTestStopRsp != null)
                                AuroraDTMTestStopRsp(Result, handle);
                            break;
                        }
                    }
                    break;
            }
        }
        #endregion
        #region Event handling
        /// <summary>
        /// Events raised from OnNautilusEvent. Unlike the response events, they receive no handle
        /// argument, only the decoded fields.
        /// </summary>
        public event MfiRequestAuthentificationChallengeResponseEventEvent MfiRequestAuthentificationChallengeResponseEvent;

        public event CsrBcspLinkStatusEvent CsrBcspLinkStatus; // 25.04

        public event CsrBcspHciEventEvent CsrBcspHciEvent; // 25.07

        public event CsrBcspVmMsgEvent CsrBcspVmMsg; // 25.11

        public event CsrBcspHqCmdEvent CsrBcspHqCmd; // 25.13

        /// <summary>
        /// Reads the class and opcode, copies both into a new stream, and then dispatches on them.
        /// Class 25 decodes opcodes 4, 7, 11 and 13; class 33 decodes opcode 12. The returned
        /// stream holds only the two header bytes, whether or not the pair is recognised; no
        /// payload field is ever added to it. Exceptions from Get are not caught and propagate.
        /// </summary>
        protected override ByteStream OnNautilusEvent(ByteStream message)
        {
            ByteStream ret = new ByteStream();
            byte MsgClass; byte MsgOpcode;
            message.Get(out MsgClass);
            message.Get(out MsgOpcode);
            // The header bytes are copied before the switch, so the returned stream is the same
            // for recognised and unrecognised pairs.
            ret.Put(MsgClass);
            ret.Put(MsgOpcode);
            switch(MsgClass)
            {
                case 25:
                    switch(MsgOpcode)
                    {
                        case 4: // Csr Bcsp Link Status
                        {
                            // Each payload is read into locals and passed to the event only if it
                            // has subscribers. The bytes are consumed from message either way.
                            byte LinkStatus = 0;
                            message.Get(out LinkStatus);
                            if(CsrBcspLinkStatus != null)
                                CsrBcspLinkStatus(LinkStatus);
                            break;
                        }
                        case 7: // Csr Bcsp Hci Event
                        {
                            // The layout is a Channel byte, a length byte and then a fixed
                            // 255-byte block. HciDataLength is passed on but does not size the
                            // read; a length of 10 still leads to a read of 255 bytes.
                            byte Channel = 0;
                            message.Get(out Channel);
                            byte HciDataLength = 0;
                            message.Get(out HciDataLength);
                            byte[] HciData = null;
                            message.Get(out HciData, 255);
                            if(CsrBcspHciEvent != null)
                                CsrBcspHciEvent(Channel, HciDataLength, HciData);
                            break;
                        }
                        case 11: // Csr Bcsp VmMsg
                        {
                            // Every field here is a ushort, and DataLength comes before Channel,
                            // the reverse of the HCI event case, where Channel is read first.
                            ushort DataLength = 0;
                            message.Get(out DataLength);
                            ushort Channel = 0;
                            message.Get(out Channel);
                            ushort[] Data = null;
                            // The count of 128 refers to ushort elements, not bytes, and
                            // DataLength does not change it.
                            message.Get(out Data, 128);
                            if(CsrBcspVmMsg != null)
                                CsrBcspVmMsg(DataLength, Channel, Data);
                            break;
                        }
                        case 13: // Csr Bcsp HqCmd
                        {
                            // Five ushort fields come in a fixed order (Cmd, Param, DataLength,
                            // Channel, RspTransId), followed by 128 ushorts. Reading any of them
                            // out of order would shift every later value.
                            ushort Cmd = 0;
                            message.Get(out Cmd);
                            ushort Param = 0;
                            message.Get(out Param);
                            ushort DataLength = 0;
                            message.Get(out DataLength);
                            ushort Channel = 0;
                            message.Get(out Channel);
                            ushort RspTransId = 0;
                            message.Get(out RspTransId);
                            ushort[] Data = null;
                            message.Get(out Data, 128);
                            if(CsrBcspHqCmd != null)
                                CsrBcspHqCmd(Cmd, Param, DataLength, Channel, RspTransId, Data);
                            break;
                        }
                    }
                    break;

                // In class 33 only opcode 12 is decoded.
                case 33: // Event from Accessory Coprocessor
                    switch(MsgOpcode) // Opcode
                    {
                        case 12: // MFI request auth challenge response event
                        {
                            // The fields have mixed widths: a CpRevision byte, 128 challenge
                            // bytes, a ushort ResponseLengthMax and a uint timeout. The order and
                            // the declared types must both match the wire layout, or every later
                            // field is misread.
                            byte CpRevision = 0;
                            message.Get(out CpRevision);
                            byte[] Challenge = null;
                            message.Get(out Challenge, 128);
                            ushort ResponseLengthMax = 0;
                            message.Get(out ResponseLengthMax);
                            uint TimeoutInMsSinceAuthRequest = 0;
                            message.Get(out TimeoutInMsSinceAuthRequest);

                            if(MfiRequestAuthentificationChallengeResponseEvent != null)
                                MfiRequestAuthentificationChallengeResponseEvent(CpRevision, Challenge, ResponseLengthMax, TimeoutInMsSinceAuthRequest);
                            break;
                        }
                    }
                    break;
            }
            // Returns the stream built at the start, which holds only the class and opcode bytes
            // copied from the incoming message.
            return ret;
        }
        #endregion
    }
}
