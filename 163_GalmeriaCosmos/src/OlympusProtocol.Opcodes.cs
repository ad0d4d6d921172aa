/*
 * Declares part of the OlympusProtocol class, which derives from NautilusProtocol, and gives it a
 * table of two-byte opcode arrays plus a set of void response delegates. Within each group of
 * opcode fields that share a name prefix, every entry has the same first byte and a different
 * second byte. No first byte is used by two prefixes, so no two fields anywhere in the table hold
 * the same ordered pair. Every delegate takes zero or more reply values, then a byte Status, then
 * an object handle, always in that order. Nothing in this part sends, receives or parses data.
 */
namespace Galmeria.Cosmos {
    public partial class OlympusProtocol : NautilusProtocol {

        /// <summary>
        /// Each opcode is a static readonly array of exactly two bytes, and one instance is shared
        /// by all users of the class. The readonly modifier fixes the reference but not the
        /// elements, so any code that writes into one of these arrays changes it for every later
        /// reader; treat them as read-only. The AudioManager group uses first byte 0x29, and its
        /// second byte runs 0x00 through 0x09 without gaps, in declaration order.
        /// </summary>
        private static readonly byte[] Opcodes_AudioManagerReset = { 0x29, 0x00 };
        private static readonly byte[] Opcodes_AudioManagerStart = { 0x29, 0x01 };
        private static readonly byte[] Opcodes_AudioManagerStop = { 0x29, 0x02 };
        private static readonly byte[] Opcodes_AudioManagerMute = { 0x29, 0x03 };
        private static readonly byte[] Opcodes_AudioManagerPlay = { 0x29, 0x04 };
        private static readonly byte[] Opcodes_AudioManagerReady = { 0x29, 0x05 };
        private static readonly byte[] Opcodes_AudioManagerConfigure = { 0x29, 0x06 };
        private static readonly byte[] Opcodes_AudioManagerOpen = { 0x29, 0x07 };
        private static readonly byte[] Opcodes_AudioManagerClose = { 0x29, 0x08 };
        private static readonly byte[] Opcodes_AudioManagerRequest = { 0x29, 0x09 };
        /// <summary>
        /// AuroraControlFSM entries use first byte 0x32, with second bytes 0x00 to 0x08. This group
        /// sits in the source between AudioManager (0x29) and AuroraSettings (0x2A), so declaration
        /// order does not follow the first byte. Look entries up by name, never by position in the
        /// file.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraControlFSMOpen = { 0x32, 0x00 };
        private static readonly byte[] Opcodes_AuroraControlFSMClose = { 0x32, 0x01 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestBoot = { 0x32, 0x02 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsReady = { 0x32, 0x03 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestConnectHI = { 0x32, 0x04 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsConnected = { 0x32, 0x05 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestOff = { 0x32, 0x06 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsOff = { 0x32, 0x07 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsOpen = { 0x32, 0x08 };
        /// <summary>
        /// AuroraSettings uses first byte 0x2A. Unlike the groups above, its second bytes are not
        /// contiguous: after 0x07 the next value is 0x0A, so {0x2A, 0x08} and {0x2A, 0x09} match no
        /// field in this table.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsInfoVersion = { 0x2A, 0x00 };
        private static readonly byte[] Opcodes_AuroraSettingsStartI2sLoopBack = { 0x2A, 0x01 };
        private static readonly byte[] Opcodes_AuroraSettingsStopI2sLoopBack = { 0x2A, 0x02 };
        private static readonly byte[] Opcodes_AuroraSettingsStart = { 0x2A, 0x03 };
        private static readonly byte[] Opcodes_AuroraSettingsStop = { 0x2A, 0x04 };
        private static readonly byte[] Opcodes_AuroraSettingsWriteBdAddr = { 0x2A, 0x05 };
        private static readonly byte[] Opcodes_AuroraSettingsPreReadBdAddr = { 0x2A, 0x06 };
        private static readonly byte[] Opcodes_AuroraSettingsReadBdAddr = { 0x2A, 0x07 };
        /// <summary>
        /// The run 0x0A to 0x0D is contiguous. The following entries then jump to 0x11, so 0x0E
        /// through 0x10 are unused under 0x2A.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsCommitRF3FrequencyTrim = { 0x2A, 0x0A };
        private static readonly byte[] Opcodes_AuroraSettingsCommitDtmAutoTest = { 0x2A, 0x0B };
        private static readonly byte[] Opcodes_AuroraSettingsEnableContinuousTx = { 0x2A, 0x0C };
        private static readonly byte[] Opcodes_AuroraSettingsDisableContinuousTx = { 0x2A, 0x0D };
        /// <summary>
        /// The pattern of gaps continues here with jumps to 0x11, 0x15, 0x1A and 0x21. A second
        /// byte absent from the list, such as 0x13 or 0x1F, matches none of the AuroraSettings
        /// fields.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsStartMicMatchCalibration = { 0x2A, 0x11 };
        private static readonly byte[] Opcodes_AuroraSettingsStopMicCalibrationAndCommit = { 0x2A, 0x12 };
        private static readonly byte[] Opcodes_AuroraSettingsEnableBoundaryScan = { 0x2A, 0x15 };
        private static readonly byte[] Opcodes_AuroraSettingsSetGeckoDefaultParameters = { 0x2A, 0x16 };
        private static readonly byte[] Opcodes_AuroraSettingsUpdatePaRegister = { 0x2A, 0x17 };
        private static readonly byte[] Opcodes_AuroraSettingsStartMICtoI2S = { 0x2A, 0x1A };
        private static readonly byte[] Opcodes_AuroraSettingsStopMICtoI2S = { 0x2A, 0x1B };
        /// <summary>
        /// The MicLevel calibration start and stop entries are adjacent values 0x1C and 0x1D. The
        /// MicMatch pair above, at 0x11 and 0x12, is likewise adjacent, though the two pairs are
        /// not next to each other.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsStartMicLevelCalibration = { 0x2A, 0x1C };
        private static readonly byte[] Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit = { 0x2A, 0x1D };
        private static readonly byte[] Opcodes_AuroraSettingsConfigureAudioSPI = { 0x2A, 0x1E };
        /// <summary>
        /// The last three AuroraSettings entries, 0x22 to 0x24, are the highest second bytes in the
        /// group. With 26 entries spread over the 37 values 0x00 to 0x24, eleven values inside that
        /// range are unused.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsControlCoexPins = { 0x2A, 0x21 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicMatchBandXCalibResult = { 0x2A, 0x22 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicLevelCalibResult = { 0x2A, 0x23 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicLevelIDXCalibResult = { 0x2A, 0x24 };
        /// <summary>
        /// Info entries use first byte 0x00 and run from 0x00 to 0x0a without gaps. The case of a
        /// hex letter does not change its value, so 0x0a here equals the 0x0A written elsewhere in
        /// this table.
        /// </summary>
        private static readonly byte[] Opcodes_InfoPing = { 0x00, 0x00 };
        private static readonly byte[] Opcodes_InfoVendor = { 0x00, 0x01 };
        private static readonly byte[] Opcodes_InfoProduct = { 0x00, 0x02 };
        private static readonly byte[] Opcodes_InfoVersion = { 0x00, 0x03 };
        private static readonly byte[] Opcodes_InfoBoard = { 0x00, 0x04 };
        private static readonly byte[] Opcodes_InfoReadUniqueId = { 0x00, 0x05 };
        private static readonly byte[] Opcodes_InfoWriteUniqueId = { 0x00, 0x06 };
        private static readonly byte[] Opcodes_InfoName = { 0x00, 0x07 };
        private static readonly byte[] Opcodes_InfoProtocolVersion = { 0x00, 0x08 };
        private static readonly byte[] Opcodes_InfoBootloaderVersion = { 0x00, 0x09 };
        private static readonly byte[] Opcodes_InfoBuild = { 0x00, 0x0a };
        /// <summary>
        /// Boot entries use first byte 0x01, and their second bytes run 0x00 to 0x07 without gaps.
        /// BootRunImageArgs is therefore the highest value in the group, not an entry placed next
        /// to BootRunImage.
        /// </summary>
        private static readonly byte[] Opcodes_BootReset = { 0x01, 0x00 };
        private static readonly byte[] Opcodes_BootRunImage = { 0x01, 0x01 };
        private static readonly byte[] Opcodes_BootVerifyImage = { 0x01, 0x02 };
        private static readonly byte[] Opcodes_BootRunAddress = { 0x01, 0x03 };
        private static readonly byte[] Opcodes_BootVerifyAddress = { 0x01, 0x04 };
        private static readonly byte[] Opcodes_BootReadBootFlags = { 0x01, 0x05 };
        private static readonly byte[] Opcodes_BootWriteBootFlags = { 0x01, 0x06 };
        private static readonly byte[] Opcodes_BootRunImageArgs = { 0x01, 0x07 };
        /// <summary>
        /// BtControlFSM pairs first byte 0x33 with second bytes 0x00 to 0x0a. Its first byte lies
        /// between 0x32 (AuroraControlFSM) and 0x34 (Cpld), but the groups never overlap because
        /// each first byte belongs to one prefix only.
        /// </summary>
        private static readonly byte[] Opcodes_BtControlFSMOpen = { 0x33, 0x00 };
        private static readonly byte[] Opcodes_BtControlFSMClose = { 0x33, 0x01 };
        private static readonly byte[] Opcodes_BtControlFSMRequestBoot = { 0x33, 0x02 };
        private static readonly byte[] Opcodes_BtControlFSMIsIdle = { 0x33, 0x03 };
        private static readonly byte[] Opcodes_BtControlFSMOn = { 0x33, 0x04 };
        private static readonly byte[] Opcodes_BtControlFSMOff = { 0x33, 0x05 };
        private static readonly byte[] Opcodes_BtControlFSMIsOn = { 0x33, 0x06 };
        private static readonly byte[] Opcodes_BtControlFSMPairing = { 0x33, 0x07 };
        private static readonly byte[] Opcodes_BtControlFSMClearPairings = { 0x33, 0x08 };
        private static readonly byte[] Opcodes_BtControlFSMConfigure = { 0x33, 0x09 };
        private static readonly byte[] Opcodes_BtControlFSMClearPairing = { 0x33, 0x0a };
        /// <summary>
        /// Button entries use first byte 0x0B with second bytes 0x00 to 0x03. This is the smallest
        /// group in the table except CsrPs, which has five entries.
        /// </summary>
        private static readonly byte[] Opcodes_ButtonCount = { 0x0B, 0x00 };
        private static readonly byte[] Opcodes_ButtonGet = { 0x0B, 0x01 };
        private static readonly byte[] Opcodes_ButtonSet = { 0x0B, 0x02 };
        private static readonly byte[] Opcodes_ButtonSetMultiple = { 0x0B, 0x03 };
        /// <summary>
        /// Fsm uses first byte 0x10, with second bytes 0x00 to 0x05. This is separate from
        /// AuroraControlFSM and BtControlFSM at 0x32 and 0x33; sharing a word in the name does not
        /// mean sharing a first byte.
        /// </summary>
        private static readonly byte[] Opcodes_FsmCount = { 0x10, 0x00 };
        private static readonly byte[] Opcodes_FsmInfo = { 0x10, 0x01 };
        private static readonly byte[] Opcodes_FsmStateInfo = { 0x10, 0x02 };
        private static readonly byte[] Opcodes_FsmActiveStateNames = { 0x10, 0x03 };
        private static readonly byte[] Opcodes_FsmActiveStates = { 0x10, 0x04 };
        private static readonly byte[] Opcodes_FsmReadLog = { 0x10, 0x05 };
        /// <summary>
        /// DebugLogger entries use first byte 0x0C, with second bytes 0x00 to 0x07 and no gaps.
        /// </summary>
        private static readonly byte[] Opcodes_DebugLoggerCount = { 0x0C, 0x00 };
        private static readonly byte[] Opcodes_DebugLoggerInfo = { 0x0C, 0x01 };
        private static readonly byte[] Opcodes_DebugLoggerSourceCount = { 0x0C, 0x02 };
        private static readonly byte[] Opcodes_DebugLoggerSourceInfo = { 0x0C, 0x03 };
        private static readonly byte[] Opcodes_DebugLoggerTimeResolution = { 0x0C, 0x04 };
        private static readonly byte[] Opcodes_DebugLoggerReadEntries = { 0x0C, 0x05 };
        private static readonly byte[] Opcodes_DebugLoggerDeleteEntry = { 0x0C, 0x06 };
        private static readonly byte[] Opcodes_DebugLoggerTime = { 0x0C, 0x07 };
        /// <summary>
        /// Flash (0x05) and ExternalFlash (0x09, further down) have similar entry names but
        /// different first bytes and different layouts. For example, FlashWrite is {0x05, 0x03}
        /// while ExternalFlashWrite is {0x09, 0x02}, so a value from one group cannot be reused for
        /// the other.
        /// </summary>
        private static readonly byte[] Opcodes_FlashOpen = { 0x05, 0x00 };
        private static readonly byte[] Opcodes_FlashPageCount = { 0x05, 0x01 };
        private static readonly byte[] Opcodes_FlashPageInfo = { 0x05, 0x02 };
        private static readonly byte[] Opcodes_FlashWrite = { 0x05, 0x03 };
        private static readonly byte[] Opcodes_FlashRead = { 0x05, 0x04 };
        private static readonly byte[] Opcodes_FlashErasePage = { 0x05, 0x05 };
        private static readonly byte[] Opcodes_FlashAddressInfo = { 0x05, 0x06 };
        /// <summary>
        /// InputOutput uses first byte 0x07. Its second byte runs 0x00 to 0x0A but skips 0x05:
        /// AnalogInputCount is 0x04 and AnalogInputInfo is 0x06, so {0x07, 0x05} matches no field.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputCount = { 0x07, 0x00 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = { 0x07, 0x01 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = { 0x07, 0x02 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = { 0x07, 0x03 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputCount = { 0x07, 0x04 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = { 0x07, 0x06 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputGet = { 0x07, 0x07 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputEnable = { 0x07, 0x08 };
        /// <summary>
        /// The two scaling entries take 0x09 and 0x0A, after the analog input entries rather than
        /// beside the other analog output entries at 0x00 to 0x03.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = { 0x07, 0x09 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = { 0x07, 0x0A };
        /// <summary>
        /// NautilusGPIO starts at second byte 0x01, not 0x00, so {0x02, 0x00} is not in the table.
        /// From there the entries run without gaps to 0x0C.
        /// </summary>
        private static readonly byte[] Opcodes_NautilusGPIOGetPorts = { 0x02, 0x01 };
        private static readonly byte[] Opcodes_NautilusGPIOGetPins = { 0x02, 0x02 };
        private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = { 0x02, 0x03 };
        private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = { 0x02, 0x04 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPin = { 0x02, 0x05 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPort = { 0x02, 0x06 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePin = { 0x02, 0x07 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = { 0x02, 0x08 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = { 0x02, 0x09 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = { 0x02, 0x0A };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = { 0x02, 0x0B };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = { 0x02, 0x0C };
        /// <summary>
        /// CodecControl also starts at second byte 0x01 under first byte 0x03, and runs to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_CodecControlRead = { 0x03, 0x01 };
        private static readonly byte[] Opcodes_CodecControlWrite = { 0x03, 0x02 };
        private static readonly byte[] Opcodes_CodecControlReadArray = { 0x03, 0x03 };
        private static readonly byte[] Opcodes_CodecControlWriteArray = { 0x03, 0x04 };
        private static readonly byte[] Opcodes_CodecControlReset = { 0x03, 0x05 };
        /// <summary>
        /// SelfTest entries use first byte 0x11, with second bytes 0x00 to 0x07 and no gaps.
        /// </summary>
        private static readonly byte[] Opcodes_SelfTestWatchdogInfo = { 0x11, 0x00 };
        private static readonly byte[] Opcodes_SelfTestWatchdogTest = { 0x11, 0x01 };
        private static readonly byte[] Opcodes_SelfTestSafeModeInfo = { 0x11, 0x02 };
        private static readonly byte[] Opcodes_SelfTestSafeModeTest = { 0x11, 0x03 };
        private static readonly byte[] Opcodes_SelfTestDeviceLastResetType = { 0x11, 0x04 };
        private static readonly byte[] Opcodes_SelfTestDeviceFirmwareVersion = { 0x11, 0x05 };
        private static readonly byte[] Opcodes_SelfTestDeviceIntegrity = { 0x11, 0x06 };
        private static readonly byte[] Opcodes_SelfTestRunAwayTest = { 0x11, 0x07 };
        /// <summary>
        /// Spi uses first byte 0x0D, with second bytes 0x00 to 0x06.
        /// </summary>
        private static readonly byte[] Opcodes_SpiOpen = { 0x0D, 0x00 };
        private static readonly byte[] Opcodes_SpiClose = { 0x0D, 0x01 };
        private static readonly byte[] Opcodes_SpiIsOpen = { 0x0D, 0x02 };
        private static readonly byte[] Opcodes_SpiTransfer = { 0x0D, 0x03 };
        private static readonly byte[] Opcodes_SpiTransmit = { 0x0D, 0x04 };
        private static readonly byte[] Opcodes_SpiReceive = { 0x0D, 0x05 };
        private static readonly byte[] Opcodes_SpiEndPartial = { 0x0D, 0x06 };
        /// <summary>
        /// SettingsInterface uses first byte 0x0A, which is also the second byte of other pairs,
        /// such as InfoBuild {0x00, 0x0a}. A single byte on its own therefore does not identify an
        /// entry; only the full ordered pair does. Second bytes here run 0x00 to 0x0B.
        /// </summary>
        private static readonly byte[] Opcodes_SettingsInterfaceWrite = { 0x0A, 0x00 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteArray = { 0x0A, 0x01 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = { 0x0A, 0x02 };
        private static readonly byte[] Opcodes_SettingsInterfaceRead = { 0x0A, 0x03 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadArray = { 0x0A, 0x04 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = { 0x0A, 0x05 };
        private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = { 0x0A, 0x06 };
        private static readonly byte[] Opcodes_SettingsInterfaceValidate = { 0x0A, 0x07 };
        private static readonly byte[] Opcodes_SettingsInterfaceOpen = { 0x0A, 0x08 };
        private static readonly byte[] Opcodes_SettingsInterfaceClose = { 0x0A, 0x09 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = { 0x0A, 0x0A };
        private static readonly byte[] Opcodes_SettingsInterfaceReadKeySize = { 0x0A, 0x0B };
        /// <summary>
        /// ExternalFlash entries use first byte 0x09, with second bytes 0x00 to 0x08 and no gaps.
        /// </summary>
        private static readonly byte[] Opcodes_ExternalFlashPageCount = { 0x09, 0x00 };
        private static readonly byte[] Opcodes_ExternalFlashPageInfo = { 0x09, 0x01 };
        private static readonly byte[] Opcodes_ExternalFlashWrite = { 0x09, 0x02 };
        private static readonly byte[] Opcodes_ExternalFlashRead = { 0x09, 0x03 };
        private static readonly byte[] Opcodes_ExternalFlashErasePage = { 0x09, 0x04 };
        private static readonly byte[] Opcodes_ExternalFlashEraseAll = { 0x09, 0x05 };
        private static readonly byte[] Opcodes_ExternalFlashAddressInfo = { 0x09, 0x06 };
        private static readonly byte[] Opcodes_ExternalFlashGetPageCrc = { 0x09, 0x07 };
        private static readonly byte[] Opcodes_ExternalFlashReadJedec = { 0x09, 0x08 };
        /// <summary>
        /// TextStream uses first byte 0x08, with second bytes 0x00 to 0x04.
        /// </summary>
        private static readonly byte[] Opcodes_TextStreamCount = { 0x08, 0x00 };
        private static readonly byte[] Opcodes_TextStreamInfo = { 0x08, 0x01 };
        private static readonly byte[] Opcodes_TextStreamEnable = { 0x08, 0x02 };
        private static readonly byte[] Opcodes_TextStreamWrite = { 0x08, 0x03 };
        private static readonly byte[] Opcodes_TextStreamRead = { 0x08, 0x04 };
        /// <summary>
        /// CsrDfu uses first byte 0x17 and starts at second byte 0x01. It jumps from 0x08 to 0x0D,
        /// leaving 0x09 to 0x0C without a field.
        /// </summary>
        private static readonly byte[] Opcodes_CsrDfuGetStatus = { 0x17, 0x01 };
        private static readonly byte[] Opcodes_CsrDfuOpen = { 0x17, 0x02 };
        private static readonly byte[] Opcodes_CsrDfuUpload = { 0x17, 0x03 };
        private static readonly byte[] Opcodes_CsrDfuDownload = { 0x17, 0x04 };
        private static readonly byte[] Opcodes_CsrDfuWrite = { 0x17, 0x05 };
        private static readonly byte[] Opcodes_CsrDfuRead = { 0x17, 0x06 };
        private static readonly byte[] Opcodes_CsrDfuClose = { 0x17, 0x07 };
        private static readonly byte[] Opcodes_CsrDfuProgress = { 0x17, 0x08 };
        private static readonly byte[] Opcodes_CsrDfuGetCsrVersion = { 0x17, 0x0D };
        /// <summary>
        /// CsrPs uses first byte 0x18, with five entries at second bytes 0x01 to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_CsrPsGetStatus = { 0x18, 0x01 };
        private static readonly byte[] Opcodes_CsrPsOpen = { 0x18, 0x02 };
        private static readonly byte[] Opcodes_CsrPsClose = { 0x18, 0x03 };
        private static readonly byte[] Opcodes_CsrPsSet = { 0x18, 0x04 };
        private static readonly byte[] Opcodes_CsrPsGet = { 0x18, 0x05 };
        /// <summary>
        /// CsrBcsp uses first byte 0x19 and has nine entries between 0x01 and 0x0C. Second bytes
        /// 0x04, 0x07 and 0x0B are skipped, so for example {0x19, 0x04} matches no field.
        /// </summary>
        private static readonly byte[] Opcodes_CsrBcspOpen = { 0x19, 0x01 };
        private static readonly byte[] Opcodes_CsrBcspClose = { 0x19, 0x02 };
        private static readonly byte[] Opcodes_CsrBcspGetLinkStatus = { 0x19, 0x03 };
        private static readonly byte[] Opcodes_CsrBcspHciCmd = { 0x19, 0x05 };
        private static readonly byte[] Opcodes_CsrBcspHciGetEvent = { 0x19, 0x06 };
        private static readonly byte[] Opcodes_CsrBcspBcCmd = { 0x19, 0x08 };
        private static readonly byte[] Opcodes_CsrBcspVmSendMsg = { 0x19, 0x09 };
        private static readonly byte[] Opcodes_CsrBcspVmGetMsg = { 0x19, 0x0A };
        private static readonly byte[] Opcodes_CsrBcspHqGetCmd = { 0x19, 0x0C };
        /// <summary>
        /// AuroraConnection uses first byte 0x27, with a contiguous run from 0x01 to 0x0A.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChange = { 0x27, 0x01 };
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChangeRel = { 0x27, 0x02 };
        private static readonly byte[] Opcodes_AuroraConnectionMasterStart = { 0x27, 0x03 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEStart = { 0x27, 0x04 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEStop = { 0x27, 0x05 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingEnable = { 0x27, 0x06 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingClear = { 0x27, 0x07 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLESystemModeChange = { 0x27, 0x08 };
        private static readonly byte[] Opcodes_AuroraConnectionHISendBasicControlCommand = { 0x27, 0x09 };
        private static readonly byte[] Opcodes_AuroraConnectionInfoAuroraFWVersion = { 0x27, 0x0A };
        /// <summary>
        /// Second byte 0x80 stands apart from the 0x01 to 0x0A run. AuroraAudio ends with the same
        /// second byte under its own first byte, so {0x27, 0x80} and {0x26, 0x80} differ only in
        /// their first byte.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionDebugOutput = { 0x27, 0x80 };
        /// <summary>
        /// AuroraAudio uses first byte 0x26. It has three separate ranges: 0x00 and 0x01, then 0x10
        /// through 0x1E, then 0x80.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraAudioInfoVersion = { 0x26, 0x00 };
        private static readonly byte[] Opcodes_AuroraAudioInfoCompatibility = { 0x26, 0x01 };
        /// <summary>
        /// The 0x10 to 0x1E range is contiguous and holds fifteen entries. Within it, each
        /// Start/Stop pair for an output sits on adjacent values, for example 0x16 and 0x17.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraAudioAudioReset = { 0x26, 0x10 };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetupAudioInput = { 0x26, 0x11 };
        private static readonly byte[] Opcodes_AuroraAudioAudioClearAudioInput = { 0x26, 0x12 };
        private static readonly byte[] Opcodes_AuroraAudioAudioMixerOutConfig = { 0x26, 0x13 };
        private static readonly byte[] Opcodes_AuroraAudioAudioPlay = { 0x26, 0x14 };
        private static readonly byte[] Opcodes_AuroraAudioAudioMute = { 0x26, 0x15 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputI2S = { 0x26, 0x16 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputI2S = { 0x26, 0x17 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputOBLE = { 0x26, 0x18 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputOBLE = { 0x26, 0x19 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputDDC = { 0x26, 0x1A };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputDDC = { 0x26, 0x1B };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetSampleRate = { 0x26, 0x1C };
        private static readonly byte[] Opcodes_AuroraAudioAudioGetErrorEventCode = { 0x26, 0x1D };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetOutputContent = { 0x26, 0x1E };
        private static readonly byte[] Opcodes_AuroraAudioDebugOutput = { 0x26, 0x80 };
        /// <summary>
        /// The entries with the bare Aurora prefix use first byte 0x24 and run 0x00 to 0x0F with no
        /// gaps, sixteen entries in all. Their first byte differs from every longer Aurora prefix,
        /// such as AuroraSystem at 0x25.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraReadChipId = { 0x24, 0x00 };
        private static readonly byte[] Opcodes_AuroraReadStatus = { 0x24, 0x01 };
        private static readonly byte[] Opcodes_AuroraWriteClearInterrupt = { 0x24, 0x02 };
        private static readonly byte[] Opcodes_AuroraWriteCmdDataWritten = { 0x24, 0x03 };
        private static readonly byte[] Opcodes_AuroraWriteReqFreeSize = { 0x24, 0x04 };
        private static readonly byte[] Opcodes_AuroraWriteReqMaxSize = { 0x24, 0x05 };
        private static readonly byte[] Opcodes_AuroraWriteFifo = { 0x24, 0x06 };
        private static readonly byte[] Opcodes_AuroraReadFifo = { 0x24, 0x07 };
        private static readonly byte[] Opcodes_AuroraStart = { 0x24, 0x08 };
        private static readonly byte[] Opcodes_AuroraStop = { 0x24, 0x09 };
        private static readonly byte[] Opcodes_AuroraWriteMessage = { 0x24, 0x0A };
        private static readonly byte[] Opcodes_AuroraWriteEndpoint = { 0x24, 0x0B };
        private static readonly byte[] Opcodes_AuroraReadEndpoint = { 0x24, 0x0C };
        private static readonly byte[] Opcodes_AuroraSetSpiBitRate = { 0x24, 0x0D };
        private static readonly byte[] Opcodes_AuroraSetSpiResetEnable = { 0x24, 0x0E };
        private static readonly byte[] Opcodes_AuroraSpiReset = { 0x24, 0x0F };
        /// <summary>
        /// AuroraSystem uses first byte 0x25 with second bytes 0x00, 0x10 and 0x20, which are 0x10
        /// apart, so no other value under 0x25 matches a field.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSystemGetStatus = { 0x25, 0x00 };
        private static readonly byte[] Opcodes_AuroraSystemInfoVersion = { 0x25, 0x10 };
        private static readonly byte[] Opcodes_AuroraSystemTestEcho = { 0x25, 0x20 };
        /// <summary>
        /// Pif2 uses first byte 0x30. It starts at second byte 0x01 and runs without gaps to 0x15,
        /// twenty-one entries in all.
        /// </summary>
        private static readonly byte[] Opcodes_Pif2Open = { 0x30, 0x01 };
        private static readonly byte[] Opcodes_Pif2Close = { 0x30, 0x02 };
        private static readonly byte[] Opcodes_Pif2ControlCommand = { 0x30, 0x03 };
        private static readonly byte[] Opcodes_Pif2GetId = { 0x30, 0x04 };
        private static readonly byte[] Opcodes_Pif2GetStatus = { 0x30, 0x05 };
        private static readonly byte[] Opcodes_Pif2ReadNvramRaw = { 0x30, 0x06 };
        private static readonly byte[] Opcodes_Pif2WriteNvramRaw = { 0x30, 0x07 };
        private static readonly byte[] Opcodes_Pif2WriteFileData = { 0x30, 0x08 };
        private static readonly byte[] Opcodes_Pif2ReadFileData = { 0x30, 0x09 };
        private static readonly byte[] Opcodes_Pif2WriteRamData = { 0x30, 0x0A };
        private static readonly byte[] Opcodes_Pif2ReadRamData = { 0x30, 0x0B };
        private static readonly byte[] Opcodes_Pif2WriteProtect = { 0x30, 0x0C };
        private static readonly byte[] Opcodes_Pif2CheckFileCrc = { 0x30, 0x0D };
        private static readonly byte[] Opcodes_Pif2GetFileInfo = { 0x30, 0x0E };
        private static readonly byte[] Opcodes_Pif2GetFileSystemInfo = { 0x30, 0x0F };
        private static readonly byte[] Opcodes_Pif2GetTargetParams = { 0x30, 0x10 };
        private static readonly byte[] Opcodes_Pif2ClearOpQueue = { 0x30, 0x11 };
        private static readonly byte[] Opcodes_Pif2GetLastFwOpStatus = { 0x30, 0x12 };
        private static readonly byte[] Opcodes_Pif2I2CRead = { 0x30, 0x13 };
        private static readonly byte[] Opcodes_Pif2I2CWrite = { 0x30, 0x14 };
        private static readonly byte[] Opcodes_Pif2I2CWriteRead = { 0x30, 0x15 };
        /// <summary>
        /// AuroraDTMTest uses first byte 0x35, with second bytes 0x01 to 0x06.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraDTMTestStartTxTest = { 0x35, 0x01 };
        private static readonly byte[] Opcodes_AuroraDTMTestStartRxTest = { 0x35, 0x02 };
        private static readonly byte[] Opcodes_AuroraDTMTestEndTest = { 0x35, 0x03 };
        private static readonly byte[] Opcodes_AuroraDTMTestSetGeckoParameters = { 0x35, 0x04 };
        private static readonly byte[] Opcodes_AuroraDTMTestStart = { 0x35, 0x05 };
        private static readonly byte[] Opcodes_AuroraDTMTestStop = { 0x35, 0x06 };
        /// <summary>
        /// Cpld uses first byte 0x34. It starts at second byte 0x01 and runs without gaps to 0x16,
        /// twenty-two entries, making it the largest contiguous group in the table.
        /// </summary>
        private static readonly byte[] Opcodes_CpldOpen = { 0x34, 0x01 };
        private static readonly byte[] Opcodes_CpldClose = { 0x34, 0x02 };
        private static readonly byte[] Opcodes_CpldGetErrorType = { 0x34, 0x03 };
        private static readonly byte[] Opcodes_CpldWriteFlashRaw = { 0x34, 0x04 };
        private static readonly byte[] Opcodes_CpldEnableInterface = { 0x34, 0x05 };
        private static readonly byte[] Opcodes_CpldResetFeatureRow = { 0x34, 0x06 };
        private static readonly byte[] Opcodes_CpldWriteFeatureRow = { 0x34, 0x07 };
        private static readonly byte[] Opcodes_CpldEraseSram = { 0x34, 0x08 };
        private static readonly byte[] Opcodes_CpldDisableInterface = { 0x34, 0x09 };
        private static readonly byte[] Opcodes_CpldBypass = { 0x34, 0x0A };
        private static readonly byte[] Opcodes_CpldFlashPreCommands = { 0x34, 0x0B };
        private static readonly byte[] Opcodes_CpldFlashPostCommands = { 0x34, 0x0C };
        private static readonly byte[] Opcodes_CpldFlashOpenForRead = { 0x34, 0x0D };
        private static readonly byte[] Opcodes_CpldFlashRead = { 0x34, 0x0E };
        private static readonly byte[] Opcodes_CpldFlashCloseAfterRead = { 0x34, 0x0F };
        private static readonly byte[] Opcodes_CpldIdentify = { 0x34, 0x10 };
        private static readonly byte[] Opcodes_CpldFlashProgramDone = { 0x34, 0x11 };
        private static readonly byte[] Opcodes_CpldFlashPostCommandsNoCheck = { 0x34, 0x12 };
        private static readonly byte[] Opcodes_CpldWriteUserCode = { 0x34, 0x13 };
        private static readonly byte[] Opcodes_CpldReadUserCode = { 0x34, 0x14 };
        private static readonly byte[] Opcodes_CpldInitializeCpldAddress = { 0x34, 0x15 };
        private static readonly byte[] Opcodes_CpldReadAttemptsNeeded = { 0x34, 0x16 };

        /// <summary>
        /// The response delegates are declared in alphabetical order, not in opcode order, and all
        /// of them return void. Since handle is typed object, any reference or boxed value can be
        /// passed through it. A handler must cast it back to the type it expects, and an explicit
        /// cast to the wrong type throws InvalidCastException at run time.
        /// </summary>
        public delegate void AudioManagerCloseResponse(byte Status, object handle);
        public delegate void AudioManagerConfigureResponse(byte Status, object handle);
        public delegate void AudioManagerOpenResponse(byte Status, object handle);
        public delegate void AudioManagerRequestResponse(byte Status, object handle);
        public delegate void AudioManagerResetResponse(byte Status, object handle);
        public delegate void AudioManagerStartResponse(byte Status, object handle);
        public delegate void AudioManagerStopResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioClearAudioInputResponse(byte Status, object handle);
        /// <summary>
        /// Some delegates, this one included, take InStatus before Status. These are two
        /// independent byte parameters and the signature ties neither to the other, so a handler
        /// that reads only one of them ignores the other.
        /// </summary>
        public delegate void AuroraAudioAudioMixerOutConfigResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioMuteResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioPlayResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioResetResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioSetOutputContentResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioSetSampleRateResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioSetupAudioInputResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioStartOutputDDCResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioStartOutputI2SResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioStartOutputOBLEResponse(byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioAudioStopOutputDDCResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioStopOutputI2SResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioStopOutputOBLEResponse(byte Status, object handle);
        /// <summary>
        /// Arguments bind by position. If a caller invokes AuroraAudioInfoCompatibilityResponse
        /// with (1, 2, 3, h), InVersion is 1, InStatus is 2 and Status is 3. Because all three are
        /// byte, swapping two of them still compiles.
        /// </summary>
        public delegate void AuroraAudioInfoCompatibilityResponse(byte InVersion, byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioInfoVersionResponse(byte InVersion, byte Status, object handle);
        /// <summary>
        /// Major, Minor and Revision are each a byte, limited to 0 through 255, so a version part
        /// above 255 cannot be carried by this delegate.
        /// </summary>
        public delegate void AuroraConnectionInfoAuroraFWVersionResponse(byte Major, byte Minor, byte Revision, byte Status, object handle);
        /// <summary>
        /// This is the only delegate here that takes arrays. The signature fixes neither array's
        /// length and accepts null for either one, so a handler should check both before indexing.
        /// </summary>
        public delegate void AuroraDTMTestEndTestResponse(byte[] DTMTestResult1, byte[] DTMTestResult2, byte Status, object handle);
        public delegate void AuroraDTMTestStartResponse(byte Status, object handle);
        public delegate void AuroraDTMTestStartRxTestResponse(byte Status, object handle);
        public delegate void AuroraDTMTestStartTxTestResponse(byte Status, object handle);
        public delegate void AuroraDTMTestStopResponse(byte Status, object handle);
        public delegate void AuroraSettingsCommitDtmAutoTestResponse(byte Status, object handle);
        public delegate void AuroraSettingsCommitRF3FrequencyTrimResponse(byte Status, object handle);
        public delegate void AuroraSettingsConfigureAudioSPIResponse(byte Status, object handle);
        /// <summary>
        /// CoexStatus is a separate byte ahead of Status. As with InStatus, nothing in the
        /// signature relates the two values.
        /// </summary>
        public delegate void AuroraSettingsControlCoexPinsResponse(byte CoexStatus, byte Status, object handle);
        public delegate void AuroraSettingsDisableContinuousTxResponse(byte Status, object handle);
        public delegate void AuroraSettingsEnableBoundaryScanResponse(byte Status, object handle);
        public delegate void AuroraSettingsEnableContinuousTxResponse(byte Status, object handle);
        /// <summary>
        /// This has the same parameter list as AuroraAudioInfoVersionResponse, but the two are
        /// distinct delegate types. A method group converts to either one, but an instance of one
        /// cannot be assigned to a variable of the other without wrapping it.
        /// </summary>
        public delegate void AuroraSettingsInfoVersionResponse(byte InVersion, byte Status, object handle);
        /// <summary>
        /// AuroraSettingsPreReadBdAddrResponse carries only Status and handle, with no parameter
        /// for returned data.
        /// </summary>
        public delegate void AuroraSettingsPreReadBdAddrResponse(byte Status, object handle);
    }
}
