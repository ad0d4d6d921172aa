/*
 * Defines the command codes that LunaProtocol works with as private static byte arrays, one per
 * named command, shared by every instance and reachable from every part of the partial class. Each
 * array is built once when the type is initialized. Readonly fixes only the reference, so any code
 * that writes into one of these arrays changes it for every later user. Most codes are two bytes:
 * entries with the same name prefix share the first byte and differ in the second. Two groups use
 * three-, four- or five-byte codes instead. No two arrays hold the same bytes, and none is a
 * prefix of another, so comparing from the first byte matches at most one entry.
 */
namespace Galmeria.Cosmos
{
    public partial class LunaProtocol : NautilusProtocol
    {
		/// <summary>
		/// The UsageLogger codes share first byte 0x71 and take second bytes 0x00 to 0x02 in order.
		/// The fields are private, so only members of LunaProtocol, in any of its partial files,
		/// can use them by name. Code in NautilusProtocol or in other classes cannot reach these
		/// arrays directly.
		/// </summary>
		static readonly byte[] Opcodes_UsageLoggerLogCount = new byte[] {0x71, 0x00};
		static readonly byte[] Opcodes_UsageLoggerReadLog = new byte[] {0x71, 0x01};
		static readonly byte[] Opcodes_UsageLoggerClearLog = new byte[] {0x71, 0x02};
		/// <summary>
		/// The Service codes share first byte 0x80 and start at second byte 0x01, so there is no
		/// {0x80, 0x00} entry. Values run from 0x01 to 0x08 and then resume at 0x11, which leaves
		/// 0x09 through 0x10 with no field under this prefix. To choose a new Service code, check
		/// the whole range rather than adding one to the last entry.
		/// </summary>
		static readonly byte[] Opcodes_ServiceSetAutoPowerOff = new byte[] {0x80, 0x01};
		static readonly byte[] Opcodes_ServiceGetAutoPowerOff = new byte[] {0x80, 0x02};
		static readonly byte[] Opcodes_ServiceBluecoreReset = new byte[] {0x80, 0x03};
		static readonly byte[] Opcodes_ServiceIndicateFirmwareUpgrade = new byte[] {0x80, 0x04};
		static readonly byte[] Opcodes_ServiceGetBluecoreBootStatus = new byte[] {0x80, 0x05};
		static readonly byte[] Opcodes_ServiceChargerControl = new byte[] {0x80, 0x06};
		static readonly byte[] Opcodes_ServiceLoadTest = new byte[] {0x80, 0x07};
		static readonly byte[] Opcodes_ServiceSetProfiling = new byte[] {0x80, 0x08};
		/// <summary>
		/// From here the second byte jumps, so ServiceI2cRead is {0x80, 0x11}, which is 17 decimal,
		/// not 9. Code that walks Service second bytes as one dense range from 0x01 would miss or
		/// misread the six codes 0x11 through 0x16.
		/// </summary>
		static readonly byte[] Opcodes_ServiceI2cRead = new byte[] {0x80, 0x11};
		static readonly byte[] Opcodes_ServiceI2cWrite = new byte[] {0x80, 0x12};
		static readonly byte[] Opcodes_ServiceEnableJackAudio = new byte[] {0x80, 0x13};
		static readonly byte[] Opcodes_ServiceGetPairedDeviceList = new byte[] {0x80, 0x14};
		static readonly byte[] Opcodes_ServiceGetLocalAddr = new byte[] {0x80, 0x15};
		static readonly byte[] Opcodes_ServiceIsBluecoreReady = new byte[] {0x80, 0x16};
		/// <summary>
		/// The Mfi codes share first byte 0x21, and their second bytes skip 0x03, 0x07 and 0x0C.
		/// For example, the entry at 0x02 is followed by the one at 0x04. The order of declaration
		/// follows the numeric order within this group, but the values are not contiguous.
		/// </summary>
		static readonly byte[] Opcodes_MfiReset = new byte[] {0x21, 0x00};
		static readonly byte[] Opcodes_MfiInfo = new byte[] {0x21, 0x01};
		static readonly byte[] Opcodes_MfiRequestAuthentificationCertificate = new byte[] {0x21, 0x02};
		static readonly byte[] Opcodes_MfiRequestAuthentificationChallengeResponse = new byte[] {0x21, 0x04};
		static readonly byte[] Opcodes_MfiGenerateChallenge = new byte[] {0x21, 0x05};
		static readonly byte[] Opcodes_MfiGenerateSignature = new byte[] {0x21, 0x06};
		static readonly byte[] Opcodes_MfiWriteDeviceCertificate = new byte[] {0x21, 0x08};
		static readonly byte[] Opcodes_MfiValidateDeviceCertificate = new byte[] {0x21, 0x09};
		static readonly byte[] Opcodes_MfiVerifySignature = new byte[] {0x21, 0x0A};
		/// <summary>
		/// This code is {0x21, 0x0B}, separate from the {0x21, 0x04} of the entry whose name lacks
		/// the Async suffix. The two are told apart only by their second byte, so they cannot be
		/// swapped for each other.
		/// </summary>
		static readonly byte[] Opcodes_MfiRequestAuthentificationChallengeResponseAsync = new byte[] {0x21, 0x0B};
		static readonly byte[] Opcodes_MfiLingoInfo = new byte[] {0x21, 0x0D};
		static readonly byte[] Opcodes_MfiGetAppBundleId = new byte[] {0x21, 0x0E};
		/// <summary>
		/// The AuthMcramMd5 codes are three bytes long: Begin is {0x22, 0x00, 0x00} and End is
		/// {0x22, 0x00, 0x01}. They share their first two bytes and differ only in the third. Code
		/// that assumes every opcode is two bytes, such as copying a fixed two-byte header or
		/// comparing only two bytes, would treat Begin and End as the same code. Use the array's
		/// Length when copying or comparing.
		/// </summary>
		static readonly byte[] Opcodes_AuthMcramMd5Begin = new byte[] {0x22, 0x00, 0x00};
		static readonly byte[] Opcodes_AuthMcramMd5End = new byte[] {0x22, 0x00, 0x01};
		/// <summary>
		/// These two are the only codes under first byte 0x23, at second bytes 0x00 and 0x01.
		/// </summary>
		static readonly byte[] Opcodes_AppRequestNode = new byte[] {0x23, 0x00};
		static readonly byte[] Opcodes_AppGatewayInfo = new byte[] {0x23, 0x01};
		/// <summary>
		/// The Aurora codes under first byte 0x24 fill every second byte from 0x00 to 0x0F with no
		/// gap, sixteen entries in all. Other groups whose names begin with Aurora each use a
		/// different first byte: 0x25, 0x26, 0x27, 0x2A, 0x32 and 0x35. A shared name prefix
		/// therefore does not mean a shared first byte.
		/// </summary>
		static readonly byte[] Opcodes_AuroraReadChipId = new byte[] {0x24, 0x00};
		static readonly byte[] Opcodes_AuroraReadStatus = new byte[] {0x24, 0x01};
		static readonly byte[] Opcodes_AuroraWriteClearInterrupt = new byte[] {0x24, 0x02};
		static readonly byte[] Opcodes_AuroraWriteCmdDataWritten = new byte[] {0x24, 0x03};
		static readonly byte[] Opcodes_AuroraWriteReqFreeSize = new byte[] {0x24, 0x04};
		static readonly byte[] Opcodes_AuroraWriteReqMaxSize = new byte[] {0x24, 0x05};
		static readonly byte[] Opcodes_AuroraWriteFifo = new byte[] {0x24, 0x06};
		static readonly byte[] Opcodes_AuroraReadFifo = new byte[] {0x24, 0x07};
		static readonly byte[] Opcodes_AuroraStart = new byte[] {0x24, 0x08};
		static readonly byte[] Opcodes_AuroraStop = new byte[] {0x24, 0x09};
		static readonly byte[] Opcodes_AuroraWriteMessage = new byte[] {0x24, 0x0A};
		static readonly byte[] Opcodes_AuroraWriteEndpoint = new byte[] {0x24, 0x0B};
		static readonly byte[] Opcodes_AuroraReadEndpoint = new byte[] {0x24, 0x0C};
		static readonly byte[] Opcodes_AuroraSetSpiBitRate = new byte[] {0x24, 0x0D};
		static readonly byte[] Opcodes_AuroraSetSpiResetEnable = new byte[] {0x24, 0x0E};
		static readonly byte[] Opcodes_AuroraSpiReset = new byte[] {0x24, 0x0F};
		/// <summary>
		/// AuroraSystem second bytes step by 0x10 rather than by one: 0x00, 0x10 and 0x20. A value
		/// between them, such as 0x01, has no field under first byte 0x25.
		/// </summary>
		static readonly byte[] Opcodes_AuroraSystemGetStatus = new byte[] {0x25, 0x00};
		static readonly byte[] Opcodes_AuroraSystemInfoVersion = new byte[] {0x25, 0x10};
		static readonly byte[] Opcodes_AuroraSystemTestEcho = new byte[] {0x25, 0x20};
		/// <summary>
		/// The AudioManager codes share first byte 0x29 and run without gaps from 0x00 to 0x09, ten
		/// entries.
		/// </summary>
		static readonly byte[] Opcodes_AudioManagerReset = new byte[] {0x29, 0x00};
		static readonly byte[] Opcodes_AudioManagerStart = new byte[] {0x29, 0x01};
		static readonly byte[] Opcodes_AudioManagerStop = new byte[] {0x29, 0x02};
		static readonly byte[] Opcodes_AudioManagerMute = new byte[] {0x29, 0x03};
		static readonly byte[] Opcodes_AudioManagerPlay = new byte[] {0x29, 0x04};
		static readonly byte[] Opcodes_AudioManagerReady = new byte[] {0x29, 0x05};
		static readonly byte[] Opcodes_AudioManagerConfigure = new byte[] {0x29, 0x06};
		static readonly byte[] Opcodes_AudioManagerOpen = new byte[] {0x29, 0x07};
		static readonly byte[] Opcodes_AudioManagerClose = new byte[] {0x29, 0x08};
		static readonly byte[] Opcodes_AudioManagerRequest = new byte[] {0x29, 0x09};
		/// <summary>
		/// The ToneGeneratorCSR codes are the longest in the file: ConfigI2S has four bytes and the
		/// two WaveformSine codes have five. SineStart and SineStop share their first four bytes,
		/// {0x31, 0x00, 0x01, 0x00}, and differ only in the last byte, 0x00 against 0x01. ConfigI2S
		/// differs from both at the third byte, 0x00 against 0x01. It is not a prefix of either
		/// longer code, so a match that checks bytes from the start picks out only one of the
		/// three.
		/// </summary>
		static readonly byte[] Opcodes_ToneGeneratorCSRConfigI2S = new byte[] {0x31, 0x00, 0x00, 0x00};
		static readonly byte[] Opcodes_ToneGeneratorCSRWaveformSineStart = new byte[] {0x31, 0x00, 0x01, 0x00, 0x00};
		static readonly byte[] Opcodes_ToneGeneratorCSRWaveformSineStop = new byte[] {0x31, 0x00, 0x01, 0x00, 0x01};
		/// <summary>
		/// The Application codes share first byte 0x81 and run from 0x00 to 0x06 with no gaps. This
		/// sits between the Service group at 0x80 and the TestModule group at 0x82. Equal second
		/// bytes recur across all three groups, so only the first byte keeps them apart.
		/// </summary>
		static readonly byte[] Opcodes_ApplicationCsrTestMode = new byte[] {0x81, 0x00};
		static readonly byte[] Opcodes_ApplicationAuroraTestMode = new byte[] {0x81, 0x01};
		static readonly byte[] Opcodes_ApplicationCsrSelfTest = new byte[] {0x81, 0x02};
		static readonly byte[] Opcodes_ApplicationGetButtonEventCounts = new byte[] {0x81, 0x03};
		static readonly byte[] Opcodes_ApplicationClearButtonEventCounts = new byte[] {0x81, 0x04};
		static readonly byte[] Opcodes_ApplicationReadEventTimes = new byte[] {0x81, 0x05};
		static readonly byte[] Opcodes_ApplicationResetEventTimes = new byte[] {0x81, 0x06};
		/// <summary>
		/// The TestModule codes use first byte 0x82 and second bytes 0x00 to 0x06.
		/// TestModuleSetProfiling {0x82, 0x04} and ServiceSetProfiling {0x80, 0x08} have the same
		/// name ending but different bytes, so they are not interchangeable.
		/// </summary>
		static readonly byte[] Opcodes_TestModuleGetBatteryChargingStatus = new byte[] {0x82, 0x00};
		static readonly byte[] Opcodes_TestModuleGetBatteryPercentage = new byte[] {0x82, 0x01};
		static readonly byte[] Opcodes_TestModuleSetBatteryChargerControl = new byte[] {0x82, 0x02};
		static readonly byte[] Opcodes_TestModuleBluecoreFillPs = new byte[] {0x82, 0x03};
		static readonly byte[] Opcodes_TestModuleSetProfiling = new byte[] {0x82, 0x04};
		static readonly byte[] Opcodes_TestModuleGetNoOfConnectedHIs = new byte[] {0x82, 0x05};
		static readonly byte[] Opcodes_TestModuleLastNumberRedial = new byte[] {0x82, 0x06};
		/// <summary>
		/// The AuroraAudio codes use first byte 0x26 but are declared after the 0x82 group, so the
		/// order of declaration in this file does not follow numeric order. Their second bytes form
		/// three bands: 0x00 to 0x01, then 0x10 to 0x1E with no gaps, then 0x80 alone.
		/// </summary>
		static readonly byte[] Opcodes_AuroraAudioInfoVersion = new byte[] {0x26, 0x00};
		static readonly byte[] Opcodes_AuroraAudioInfoCompatibility = new byte[] {0x26, 0x01};
		static readonly byte[] Opcodes_AuroraAudioAudioReset = new byte[] {0x26, 0x10};
		static readonly byte[] Opcodes_AuroraAudioAudioSetupAudioInput = new byte[] {0x26, 0x11};
		static readonly byte[] Opcodes_AuroraAudioAudioClearAudioInput = new byte[] {0x26, 0x12};
		static readonly byte[] Opcodes_AuroraAudioAudioMixerOutConfig = new byte[] {0x26, 0x13};
		static readonly byte[] Opcodes_AuroraAudioAudioPlay = new byte[] {0x26, 0x14};
		static readonly byte[] Opcodes_AuroraAudioAudioMute = new byte[] {0x26, 0x15};
		static readonly byte[] Opcodes_AuroraAudioAudioStartOutputI2S = new byte[] {0x26, 0x16};
		static readonly byte[] Opcodes_AuroraAudioAudioStopOutputI2S = new byte[] {0x26, 0x17};
		static readonly byte[] Opcodes_AuroraAudioAudioStartOutputOBLE = new byte[] {0x26, 0x18};
		static readonly byte[] Opcodes_AuroraAudioAudioStopOutputOBLE = new byte[] {0x26, 0x19};
		static readonly byte[] Opcodes_AuroraAudioAudioStartOutputDDC = new byte[] {0x26, 0x1A};
		static readonly byte[] Opcodes_AuroraAudioAudioStopOutputDDC = new byte[] {0x26, 0x1B};
		static readonly byte[] Opcodes_AuroraAudioAudioSetSampleRate = new byte[] {0x26, 0x1C};
		static readonly byte[] Opcodes_AuroraAudioAudioGetErrorEventCode = new byte[] {0x26, 0x1D};
		static readonly byte[] Opcodes_AuroraAudioAudioSetOutputContent = new byte[] {0x26, 0x1E};
		/// <summary>
		/// This entry uses second byte 0x80. AuroraConnectionDebugOutput below has the same second
		/// byte under first byte 0x27, so the two differ only in their first byte.
		/// </summary>
		static readonly byte[] Opcodes_AuroraAudioDebugOutput = new byte[] {0x26, 0x80};
		/// <summary>
		/// The AuroraConnection codes use first byte 0x27 and begin at second byte 0x01, so there
		/// is no {0x27, 0x00}. They run from 0x01 to 0x0A and then jump to 0x80 for the last entry.
		/// </summary>
		static readonly byte[] Opcodes_AuroraConnectionMicVolChange = new byte[] {0x27, 0x01};
		static readonly byte[] Opcodes_AuroraConnectionMicVolChangeRel = new byte[] {0x27, 0x02};
		static readonly byte[] Opcodes_AuroraConnectionMasterStart = new byte[] {0x27, 0x03};
		static readonly byte[] Opcodes_AuroraConnectionLinksBLEStart = new byte[] {0x27, 0x04};
		static readonly byte[] Opcodes_AuroraConnectionLinksBLEStop = new byte[] {0x27, 0x05};
		static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingEnable = new byte[] {0x27, 0x06};
		static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingClear = new byte[] {0x27, 0x07};
		static readonly byte[] Opcodes_AuroraConnectionLinksBLESystemModeChange = new byte[] {0x27, 0x08};
		static readonly byte[] Opcodes_AuroraConnectionHISendBasicControlCommand = new byte[] {0x27, 0x09};
		static readonly byte[] Opcodes_AuroraConnectionInfoAuroraFWVersion = new byte[] {0x27, 0x0A};
		static readonly byte[] Opcodes_AuroraConnectionDebugOutput = new byte[] {0x27, 0x80};
		/// <summary>
		/// The AuroraSettings codes use first byte 0x2A and form the largest and most scattered
		/// group here, twenty-six entries in the bands 0x00–0x07, 0x0A–0x0D, 0x11–0x12, 0x15–0x17,
		/// 0x1A–0x1E and 0x21–0x24. Values such as 0x08, 0x09 and 0x0E have no field. Before adding
		/// a code under this first byte, check the full list rather than taking the value after the
		/// last entry.
		/// </summary>
		static readonly byte[] Opcodes_AuroraSettingsInfoVersion = new byte[] {0x2A, 0x00};
		static readonly byte[] Opcodes_AuroraSettingsStartI2sLoopBack = new byte[] {0x2A, 0x01};
		static readonly byte[] Opcodes_AuroraSettingsStopI2sLoopBack = new byte[] {0x2A, 0x02};
		static readonly byte[] Opcodes_AuroraSettingsStart = new byte[] {0x2A, 0x03};
		static readonly byte[] Opcodes_AuroraSettingsStop = new byte[] {0x2A, 0x04};
		static readonly byte[] Opcodes_AuroraSettingsWriteBdAddr = new byte[] {0x2A, 0x05};
		static readonly byte[] Opcodes_AuroraSettingsPreReadBdAddr = new byte[] {0x2A, 0x06};
		static readonly byte[] Opcodes_AuroraSettingsReadBdAddr = new byte[] {0x2A, 0x07};
		static readonly byte[] Opcodes_AuroraSettingsCommitRF3FrequencyTrim = new byte[] {0x2A, 0x0A};
		static readonly byte[] Opcodes_AuroraSettingsCommitDtmAutoTest = new byte[] {0x2A, 0x0B};
		static readonly byte[] Opcodes_AuroraSettingsEnableContinuousTx = new byte[] {0x2A, 0x0C};
		static readonly byte[] Opcodes_AuroraSettingsDisableContinuousTx = new byte[] {0x2A, 0x0D};
		/// <summary>
		/// The mic calibration codes come in start and stop pairs: 0x11 with 0x12, and 0x1C with
		/// 0x1D. The three read-result codes sit together at 0x22 to 0x24, apart from both pairs.
		/// </summary>
		static readonly byte[] Opcodes_AuroraSettingsStartMicMatchCalibration = new byte[] {0x2A, 0x11};
		static readonly byte[] Opcodes_AuroraSettingsStopMicCalibrationAndCommit = new byte[] {0x2A, 0x12};
		static readonly byte[] Opcodes_AuroraSettingsEnableBoundaryScan = new byte[] {0x2A, 0x15};
		static readonly byte[] Opcodes_AuroraSettingsSetGeckoDefaultParameters = new byte[] {0x2A, 0x16};
		static readonly byte[] Opcodes_AuroraSettingsUpdatePaRegister = new byte[] {0x2A, 0x17};
		static readonly byte[] Opcodes_AuroraSettingsStartMICtoI2S = new byte[] {0x2A, 0x1A};
		static readonly byte[] Opcodes_AuroraSettingsStopMICtoI2S = new byte[] {0x2A, 0x1B};
		static readonly byte[] Opcodes_AuroraSettingsStartMicLevelCalibration = new byte[] {0x2A, 0x1C};
		static readonly byte[] Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit = new byte[] {0x2A, 0x1D};
		static readonly byte[] Opcodes_AuroraSettingsConfigureAudioSPI = new byte[] {0x2A, 0x1E};
		static readonly byte[] Opcodes_AuroraSettingsControlCoexPins = new byte[] {0x2A, 0x21};
		static readonly byte[] Opcodes_AuroraSettingsReadMicMatchBandXCalibResult = new byte[] {0x2A, 0x22};
		static readonly byte[] Opcodes_AuroraSettingsReadMicLevelCalibResult = new byte[] {0x2A, 0x23};
		static readonly byte[] Opcodes_AuroraSettingsReadMicLevelIDXCalibResult = new byte[] {0x2A, 0x24};
		/// <summary>
		/// AuroraControlFSM (first byte 0x32) and BtControlFSM (first byte 0x33) both use 0x00 for
		/// Open, 0x01 for Close and 0x02 for RequestBoot, so only the first byte tells those
		/// entries apart. From 0x03 on, the two groups give different names to the same second
		/// bytes. For example, 0x03 is IsReady under 0x32 and IsIdle under 0x33.
		/// </summary>
		static readonly byte[] Opcodes_AuroraControlFSMOpen = new byte[] {0x32, 0x00};
		static readonly byte[] Opcodes_AuroraControlFSMClose = new byte[] {0x32, 0x01};
		static readonly byte[] Opcodes_AuroraControlFSMRequestBoot = new byte[] {0x32, 0x02};
		static readonly byte[] Opcodes_AuroraControlFSMIsReady = new byte[] {0x32, 0x03};
		static readonly byte[] Opcodes_AuroraControlFSMRequestConnectHI = new byte[] {0x32, 0x04};
		static readonly byte[] Opcodes_AuroraControlFSMIsConnected = new byte[] {0x32, 0x05};
		static readonly byte[] Opcodes_AuroraControlFSMRequestOff = new byte[] {0x32, 0x06};
		static readonly byte[] Opcodes_AuroraControlFSMIsOff = new byte[] {0x32, 0x07};
		static readonly byte[] Opcodes_AuroraControlFSMIsOpen = new byte[] {0x32, 0x08};
		/// <summary>
		/// BtControlFSM runs from 0x00 to 0x0A with no gaps. ClearPairings {0x33, 0x08} and
		/// ClearPairing {0x33, 0x0A} differ in name by one letter but are separate codes two apart.
		/// </summary>
		static readonly byte[] Opcodes_BtControlFSMOpen = new byte[] {0x33, 0x00};
		static readonly byte[] Opcodes_BtControlFSMClose = new byte[] {0x33, 0x01};
		static readonly byte[] Opcodes_BtControlFSMRequestBoot = new byte[] {0x33, 0x02};
		static readonly byte[] Opcodes_BtControlFSMIsIdle = new byte[] {0x33, 0x03};
		static readonly byte[] Opcodes_BtControlFSMOn = new byte[] {0x33, 0x04};
		static readonly byte[] Opcodes_BtControlFSMOff = new byte[] {0x33, 0x05};
		static readonly byte[] Opcodes_BtControlFSMIsOn = new byte[] {0x33, 0x06};
		static readonly byte[] Opcodes_BtControlFSMPairing = new byte[] {0x33, 0x07};
		static readonly byte[] Opcodes_BtControlFSMClearPairings = new byte[] {0x33, 0x08};
		static readonly byte[] Opcodes_BtControlFSMConfigure = new byte[] {0x33, 0x09};
		static readonly byte[] Opcodes_BtControlFSMClearPairing = new byte[] {0x33, 0x0A};
        /// <summary>
        /// The Info codes use first byte 0x00 and second bytes 0x00 through 0x0A, eleven entries
        /// with no gaps.
        /// </summary>
        static readonly byte[] Opcodes_InfoPing = new byte[] {0x00, 0x00};
		static readonly byte[] Opcodes_InfoVendor = new byte[] {0x00, 0x01};
		static readonly byte[] Opcodes_InfoProduct = new byte[] {0x00, 0x02};
		static readonly byte[] Opcodes_InfoVersion = new byte[] {0x00, 0x03};
		static readonly byte[] Opcodes_InfoBoard = new byte[] {0x00, 0x04};
		static readonly byte[] Opcodes_InfoReadUniqueId = new byte[] {0x00, 0x05};
		static readonly byte[] Opcodes_InfoWriteUniqueId = new byte[] {0x00, 0x06};
		static readonly byte[] Opcodes_InfoName = new byte[] {0x00, 0x07};
		static readonly byte[] Opcodes_InfoProtocolVersion = new byte[] {0x00, 0x08};
		static readonly byte[] Opcodes_InfoBootloaderVersion = new byte[] {0x00, 0x09};
		static readonly byte[] Opcodes_InfoBuild = new byte[] {0x00, 0x0A};
		/// <summary>
		/// The Boot codes use first byte 0x01 and second bytes 0x00 to 0x07. BootRunImage {0x01,
		/// 0x01} and BootRunImageArgs {0x01, 0x07} share a name stem but are six apart, so one
		/// cannot be derived from the other.
		/// </summary>
		static readonly byte[] Opcodes_BootReset = new byte[] {0x01, 0x00};
		static readonly byte[] Opcodes_BootRunImage = new byte[] {0x01, 0x01};
		static readonly byte[] Opcodes_BootVerifyImage = new byte[] {0x01, 0x02};
		static readonly byte[] Opcodes_BootRunAddress = new byte[] {0x01, 0x03};
		static readonly byte[] Opcodes_BootVerifyAddress = new byte[] {0x01, 0x04};
		static readonly byte[] Opcodes_BootReadBootFlags = new byte[] {0x01, 0x05};
		static readonly byte[] Opcodes_BootWriteBootFlags = new byte[] {0x01, 0x06};
		static readonly byte[] Opcodes_BootRunImageArgs = new byte[] {0x01, 0x07};
		/// <summary>
		/// The Button (0x0B), Fsm (0x10) and DebugLogger (0x0C) groups each start at second byte
		/// 0x00 and have no gaps. The file declares 0x10 before 0x0C, again out of numeric order.
		/// </summary>
		static readonly byte[] Opcodes_ButtonCount = new byte[] {0x0B, 0x00};
		static readonly byte[] Opcodes_ButtonGet = new byte[] {0x0B, 0x01};
		static readonly byte[] Opcodes_ButtonSet = new byte[] {0x0B, 0x02};
		static readonly byte[] Opcodes_ButtonSetMultiple = new byte[] {0x0B, 0x03};
		static readonly byte[] Opcodes_FsmCount = new byte[] {0x10, 0x00};
		static readonly byte[] Opcodes_FsmInfo = new byte[] {0x10, 0x01};
		static readonly byte[] Opcodes_FsmStateInfo = new byte[] {0x10, 0x02};
		static readonly byte[] Opcodes_FsmActiveStateNames = new byte[] {0x10, 0x03};
		static readonly byte[] Opcodes_FsmActiveStates = new byte[] {0x10, 0x04};
		static readonly byte[] Opcodes_FsmReadLog = new byte[] {0x10, 0x05};
		static readonly byte[] Opcodes_DebugLoggerCount = new byte[] {0x0C, 0x00};
		static readonly byte[] Opcodes_DebugLoggerInfo = new byte[] {0x0C, 0x01};
		static readonly byte[] Opcodes_DebugLoggerSourceCount = new byte[] {0x0C, 0x02};
		static readonly byte[] Opcodes_DebugLoggerSourceInfo = new byte[] {0x0C, 0x03};
		static readonly byte[] Opcodes_DebugLoggerTimeResolution = new byte[] {0x0C, 0x04};
		static readonly byte[] Opcodes_DebugLoggerReadEntries = new byte[] {0x0C, 0x05};
		static readonly byte[] Opcodes_DebugLoggerDeleteEntry = new byte[] {0x0C, 0x06};
		static readonly byte[] Opcodes_DebugLoggerTime = new byte[] {0x0C, 0x07};
		/// <summary>
		/// The Flash codes use first byte 0x05 and second bytes 0x00 to 0x06, starting with Open.
		/// ExternalFlash uses first byte 0x09 and has no Open entry, so most like-named commands
		/// are shifted by one. FlashPageCount is {0x05, 0x01}, while ExternalFlashPageCount is
		/// {0x09, 0x00}, so equal second bytes across the two groups do not pair like-named
		/// commands.
		/// </summary>
		static readonly byte[] Opcodes_FlashOpen = new byte[] {0x05, 0x00};
		static readonly byte[] Opcodes_FlashPageCount = new byte[] {0x05, 0x01};
		static readonly byte[] Opcodes_FlashPageInfo = new byte[] {0x05, 0x02};
		static readonly byte[] Opcodes_FlashWrite = new byte[] {0x05, 0x03};
		static readonly byte[] Opcodes_FlashRead = new byte[] {0x05, 0x04};
		static readonly byte[] Opcodes_FlashErasePage = new byte[] {0x05, 0x05};
		static readonly byte[] Opcodes_FlashAddressInfo = new byte[] {0x05, 0x06};
		/// <summary>
		/// The InputOutput codes use first byte 0x07 and skip second byte 0x05: AnalogInputCount is
		/// 0x04 and AnalogInputInfo is 0x06. The two output-scaling codes come last, at 0x09 and
		/// 0x0A, after the input codes rather than beside the other output codes.
		/// </summary>
		static readonly byte[] Opcodes_InputOutputAnalogOutputCount = new byte[] {0x07, 0x00};
		static readonly byte[] Opcodes_InputOutputAnalogOutputGet = new byte[] {0x07, 0x01};
		static readonly byte[] Opcodes_InputOutputAnalogOutputSet = new byte[] {0x07, 0x02};
		static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = new byte[] {0x07, 0x03};
		static readonly byte[] Opcodes_InputOutputAnalogInputCount = new byte[] {0x07, 0x04};
		static readonly byte[] Opcodes_InputOutputAnalogInputInfo = new byte[] {0x07, 0x06};
		static readonly byte[] Opcodes_InputOutputAnalogInputGet = new byte[] {0x07, 0x07};
		static readonly byte[] Opcodes_InputOutputAnalogInputEnable = new byte[] {0x07, 0x08};
		static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = new byte[] {0x07, 0x09};
		static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = new byte[] {0x07, 0x0A};
		/// <summary>
		/// The NautilusGPIO codes use first byte 0x02, start at 0x01 and run to 0x0C, so there is
		/// no {0x02, 0x00}. Reads are split into separate codes: pin 0x05, port 0x06, pin config
		/// 0x08, port config 0x09, pin periph 0x0B and port periph 0x0C.
		/// </summary>
		static readonly byte[] Opcodes_NautilusGPIOGetPorts = new byte[] {0x02, 0x01};
		static readonly byte[] Opcodes_NautilusGPIOGetPins = new byte[] {0x02, 0x02};
		static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = new byte[] {0x02, 0x03};
		static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = new byte[] {0x02, 0x04};
		static readonly byte[] Opcodes_NautilusGPIOReadPin = new byte[] {0x02, 0x05};
		static readonly byte[] Opcodes_NautilusGPIOReadPort = new byte[] {0x02, 0x06};
		static readonly byte[] Opcodes_NautilusGPIOConfigurePin = new byte[] {0x02, 0x07};
		static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = new byte[] {0x02, 0x08};
		static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = new byte[] {0x02, 0x09};
		static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = new byte[] {0x02, 0x0A};
		static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = new byte[] {0x02, 0x0B};
		static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = new byte[] {0x02, 0x0C};
		/// <summary>
		/// The CodecControl codes use first byte 0x03. Like the GPIO group, they start at 0x01
		/// rather than 0x00 and run to 0x05.
		/// </summary>
		static readonly byte[] Opcodes_CodecControlRead = new byte[] {0x03, 0x01};
		static readonly byte[] Opcodes_CodecControlWrite = new byte[] {0x03, 0x02};
		static readonly byte[] Opcodes_CodecControlReadArray = new byte[] {0x03, 0x03};
		static readonly byte[] Opcodes_CodecControlWriteArray = new byte[] {0x03, 0x04};
		static readonly byte[] Opcodes_CodecControlReset = new byte[] {0x03, 0x05};
		/// <summary>
		/// The SelfTest codes use first byte 0x11 and second bytes 0x00 to 0x07 with no gaps.
		/// </summary>
		static readonly byte[] Opcodes_SelfTestWatchdogInfo = new byte[] {0x11, 0x00};
		static readonly byte[] Opcodes_SelfTestWatchdogTest = new byte[] {0x11, 0x01};
		static readonly byte[] Opcodes_SelfTestSafeModeInfo = new byte[] {0x11, 0x02};
		static readonly byte[] Opcodes_SelfTestSafeModeTest = new byte[] {0x11, 0x03};
		static readonly byte[] Opcodes_SelfTestDeviceLastResetType = new byte[] {0x11, 0x04};
		static readonly byte[] Opcodes_SelfTestDeviceFirmwareVersion = new byte[] {0x11, 0x05};
		static readonly byte[] Opcodes_SelfTestDeviceIntegrity = new byte[] {0x11, 0x06};
		static readonly byte[] Opcodes_SelfTestRunAwayTest = new byte[] {0x11, 0x07};
		/// <summary>
		/// The Spi codes use first byte 0x0D and second bytes 0x00 to 0x06 with no gaps.
		/// </summary>
		static readonly byte[] Opcodes_SpiOpen = new byte[] {0x0D, 0x00};
		static readonly byte[] Opcodes_SpiClose = new byte[] {0x0D, 0x01};
		static readonly byte[] Opcodes_SpiIsOpen = new byte[] {0x0D, 0x02};
		static readonly byte[] Opcodes_SpiTransfer = new byte[] {0x0D, 0x03};
		static readonly byte[] Opcodes_SpiTransmit = new byte[] {0x0D, 0x04};
		static readonly byte[] Opcodes_SpiReceive = new byte[] {0x0D, 0x05};
		static readonly byte[] Opcodes_SpiEndPartial = new byte[] {0x0D, 0x06};
		/// <summary>
		/// The SettingsInterface codes use first byte 0x0A and run from 0x00 to 0x0B. The three
		/// write codes come first, at 0x00 to 0x02, and the three read codes follow in the same
		/// variant order, at 0x03 to 0x05. Each read therefore sits three above its matching write;
		/// for example, WriteArray is 0x01 and ReadArray is 0x04.
		/// </summary>
		static readonly byte[] Opcodes_SettingsInterfaceWrite = new byte[] {0x0A, 0x00};
		static readonly byte[] Opcodes_SettingsInterfaceWriteArray = new byte[] {0x0A, 0x01};
		static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = new byte[] {0x0A, 0x02};
		static readonly byte[] Opcodes_SettingsInterfaceRead = new byte[] {0x0A, 0x03};
		static readonly byte[] Opcodes_SettingsInterfaceReadArray = new byte[] {0x0A, 0x04};
		static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = new byte[] {0x0A, 0x05};
		static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = new byte[] {0x0A, 0x06};
		static readonly byte[] Opcodes_SettingsInterfaceValidate = new byte[] {0x0A, 0x07};
		static readonly byte[] Opcodes_SettingsInterfaceOpen = new byte[] {0x0A, 0x08};
		static readonly byte[] Opcodes_SettingsInterfaceClose = new byte[] {0x0A, 0x09};
		static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = new byte[] {0x0A, 0x0A};
		static readonly byte[] Opcodes_SettingsInterfaceReadKeySize = new byte[] {0x0A, 0x0B};
		/// <summary>
		/// The ExternalFlash codes use first byte 0x09 and second bytes 0x00 to 0x08 with no gaps.
		/// EraseAll at 0x05 has no counterpart in the Flash group.
		/// </summary>
		static readonly byte[] Opcodes_ExternalFlashPageCount = new byte[] {0x09, 0x00};
		static readonly byte[] Opcodes_ExternalFlashPageInfo = new byte[] {0x09, 0x01};
		static readonly byte[] Opcodes_ExternalFlashWrite = new byte[] {0x09, 0x02};
		static readonly byte[] Opcodes_ExternalFlashRead = new byte[] {0x09, 0x03};
		static readonly byte[] Opcodes_ExternalFlashErasePage = new byte[] {0x09, 0x04};
		static readonly byte[] Opcodes_ExternalFlashEraseAll = new byte[] {0x09, 0x05};
		static readonly byte[] Opcodes_ExternalFlashAddressInfo = new byte[] {0x09, 0x06};
		static readonly byte[] Opcodes_ExternalFlashGetPageCrc = new byte[] {0x09, 0x07};
		static readonly byte[] Opcodes_ExternalFlashReadJedec = new byte[] {0x09, 0x08};
		/// <summary>
		/// The TextStream codes use first byte 0x08 and second bytes 0x00 to 0x04.
		/// </summary>
		static readonly byte[] Opcodes_TextStreamCount = new byte[] {0x08, 0x00};
		static readonly byte[] Opcodes_TextStreamInfo = new byte[] {0x08, 0x01};
		static readonly byte[] Opcodes_TextStreamEnable = new byte[] {0x08, 0x02};
		static readonly byte[] Opcodes_TextStreamWrite = new byte[] {0x08, 0x03};
		static readonly byte[] Opcodes_TextStreamRead = new byte[] {0x08, 0x04};
		/// <summary>
		/// The CsrDfu codes use first byte 0x17 and start at 0x01. They run to 0x08 and then jump
		/// to 0x0D for the last entry, leaving 0x09 to 0x0C with no field.
		/// </summary>
		static readonly byte[] Opcodes_CsrDfuGetStatus = new byte[] {0x17, 0x01};
		static readonly byte[] Opcodes_CsrDfuOpen = new byte[] {0x17, 0x02};
		static readonly byte[] Opcodes_CsrDfuUpload = new byte[] {0x17, 0x03};
		static readonly byte[] Opcodes_CsrDfuDownload = new byte[] {0x17, 0x04};
		static readonly byte[] Opcodes_CsrDfuWrite = new byte[] {0x17, 0x05};
		static readonly byte[] Opcodes_CsrDfuRead = new byte[] {0x17, 0x06};
		static readonly byte[] Opcodes_CsrDfuClose = new byte[] {0x17, 0x07};
		static readonly byte[] Opcodes_CsrDfuProgress = new byte[] {0x17, 0x08};
		static readonly byte[] Opcodes_CsrDfuGetCsrVersion = new byte[] {0x17, 0x0D};
		/// <summary>
		/// The CsrPs codes (first byte 0x18) run from 0x01 to 0x05 with no gaps.
		/// </summary>
		static readonly byte[] Opcodes_CsrPsGetStatus = new byte[] {0x18, 0x01};
		static readonly byte[] Opcodes_CsrPsOpen = new byte[] {0x18, 0x02};
		static readonly byte[] Opcodes_CsrPsClose = new byte[] {0x18, 0x03};
		static readonly byte[] Opcodes_CsrPsSet = new byte[] {0x18, 0x04};
		static readonly byte[] Opcodes_CsrPsGet = new byte[] {0x18, 0x05};
		/// <summary>
		/// The CsrBcsp codes use first byte 0x19 and skip 0x04, 0x07 and 0x0B. For example, HciCmd
		/// is 0x05 and BcCmd is 0x08, so the second bytes cannot be counted off in declaration
		/// order.
		/// </summary>
		static readonly byte[] Opcodes_CsrBcspOpen = new byte[] {0x19, 0x01};
		static readonly byte[] Opcodes_CsrBcspClose = new byte[] {0x19, 0x02};
		static readonly byte[] Opcodes_CsrBcspGetLinkStatus = new byte[] {0x19, 0x03};
		static readonly byte[] Opcodes_CsrBcspHciCmd = new byte[] {0x19, 0x05};
		static readonly byte[] Opcodes_CsrBcspHciGetEvent = new byte[] {0x19, 0x06};
		static readonly byte[] Opcodes_CsrBcspBcCmd = new byte[] {0x19, 0x08};
		static readonly byte[] Opcodes_CsrBcspVmSendMsg = new byte[] {0x19, 0x09};
		static readonly byte[] Opcodes_CsrBcspVmGetMsg = new byte[] {0x19, 0x0A};
		static readonly byte[] Opcodes_CsrBcspHqGetCmd = new byte[] {0x19, 0x0C};
		/// <summary>
		/// The Pif2 codes use first byte 0x30 and second bytes 0x01 to 0x15 with no gaps,
		/// twenty-one entries. There is no {0x30, 0x00}.
		/// </summary>
		static readonly byte[] Opcodes_Pif2Open = new byte[] {0x30, 0x01};
		static readonly byte[] Opcodes_Pif2Close = new byte[] {0x30, 0x02};
		static readonly byte[] Opcodes_Pif2ControlCommand = new byte[] {0x30, 0x03};
		static readonly byte[] Opcodes_Pif2GetId = new byte[] {0x30, 0x04};
		static readonly byte[] Opcodes_Pif2GetStatus = new byte[] {0x30, 0x05};
		static readonly byte[] Opcodes_Pif2ReadNvramRaw = new byte[] {0x30, 0x06};
		static readonly byte[] Opcodes_Pif2WriteNvramRaw = new byte[] {0x30, 0x07};
		static readonly byte[] Opcodes_Pif2WriteFileData = new byte[] {0x30, 0x08};
		static readonly byte[] Opcodes_Pif2ReadFileData = new byte[] {0x30, 0x09};
		static readonly byte[] Opcodes_Pif2WriteRamData = new byte[] {0x30, 0x0A};
		static readonly byte[] Opcodes_Pif2ReadRamData = new byte[] {0x30, 0x0B};
		static readonly byte[] Opcodes_Pif2WriteProtect = new byte[] {0x30, 0x0C};
		static readonly byte[] Opcodes_Pif2CheckFileCrc = new byte[] {0x30, 0x0D};
		static readonly byte[] Opcodes_Pif2GetFileInfo = new byte[] {0x30, 0x0E};
		static readonly byte[] Opcodes_Pif2GetFileSystemInfo = new byte[] {0x30, 0x0F};
		static readonly byte[] Opcodes_Pif2GetTargetParams = new byte[] {0x30, 0x10};
		static readonly byte[] Opcodes_Pif2ClearOpQueue = new byte[] {0x30, 0x11};
		static readonly byte[] Opcodes_Pif2GetLastFwOpStatus = new byte[] {0x30, 0x12};
		static readonly byte[] Opcodes_Pif2I2CRead = new byte[] {0x30, 0x13};
		static readonly byte[] Opcodes_Pif2I2CWrite = new byte[] {0x30, 0x14};
		static readonly byte[] Opcodes_Pif2I2CWriteRead = new byte[] {0x30, 0x15};
		/// <summary>
		/// The AuroraDTMTest codes use first byte 0x35 and second bytes 0x01 to 0x06. They are
		/// declared before the Cpld group at 0x34, out of numeric order.
		/// </summary>
		static readonly byte[] Opcodes_AuroraDTMTestStartTxTest = new byte[] {0x35, 0x01};
		static readonly byte[] Opcodes_AuroraDTMTestStartRxTest = new byte[] {0x35, 0x02};
		static readonly byte[] Opcodes_AuroraDTMTestEndTest = new byte[] {0x35, 0x03};
		static readonly byte[] Opcodes_AuroraDTMTestSetGeckoParameters = new byte[] {0x35, 0x04};
		static readonly byte[] Opcodes_AuroraDTMTestStart = new byte[] {0x35, 0x05};
		static readonly byte[] Opcodes_AuroraDTMTestStop = new byte[] {0x35, 0x06};
		/// <summary>
		/// The Cpld codes use first byte 0x34 and run from 0x01 to 0x16 with no gaps, twenty-two
		/// entries. The last entry is {0x34, 0x16}, and no field here uses a higher second byte
		/// under this prefix.
		/// </summary>
		static readonly byte[] Opcodes_CpldOpen = new byte[] {0x34, 0x01};
		static readonly byte[] Opcodes_CpldClose = new byte[] {0x34, 0x02};
		static readonly byte[] Opcodes_CpldGetErrorType = new byte[] {0x34, 0x03};
		static readonly byte[] Opcodes_CpldWriteFlashRaw = new byte[] {0x34, 0x04};
		static readonly byte[] Opcodes_CpldEnableInterface = new byte[] {0x34, 0x05};
		static readonly byte[] Opcodes_CpldResetFeatureRow = new byte[] {0x34, 0x06};
		static readonly byte[] Opcodes_CpldWriteFeatureRow = new byte[] {0x34, 0x07};
		static readonly byte[] Opcodes_CpldEraseSram = new byte[] {0x34, 0x08};
		static readonly byte[] Opcodes_CpldDisableInterface = new byte[] {0x34, 0x09};
		static readonly byte[] Opcodes_CpldBypass = new byte[] {0x34, 0x0A};
		static readonly byte[] Opcodes_CpldFlashPreCommands = new byte[] {0x34, 0x0B};
		static readonly byte[] Opcodes_CpldFlashPostCommands = new byte[] {0x34, 0x0C};
		static readonly byte[] Opcodes_CpldFlashOpenForRead = new byte[] {0x34, 0x0D};
		static readonly byte[] Opcodes_CpldFlashRead = new byte[] {0x34, 0x0E};
		static readonly byte[] Opcodes_CpldFlashCloseAfterRead = new byte[] {0x34, 0x0F};
		static readonly byte[] Opcodes_CpldIdentify = new byte[] {0x34, 0x10};
		static readonly byte[] Opcodes_CpldFlashProgramDone = new byte[] {0x34, 0x11};
		static readonly byte[] Opcodes_CpldFlashPostCommandsNoCheck = new byte[] {0x34, 0x12};
		static readonly byte[] Opcodes_CpldWriteUserCode = new byte[] {0x34, 0x13};
		static readonly byte[] Opcodes_CpldReadUserCode = new byte[] {0x34, 0x14};
		static readonly byte[] Opcodes_CpldInitializeCpldAddress = new byte[] {0x34, 0x15};
		static readonly byte[] Opcodes_CpldReadAttemptsNeeded = new byte[] {0x34, 0x16};
    }
}
