/*
 * Declares response callback signatures and two-byte command codes for the EnlilProtocol partial
 * class, which extends NautilusProtocol. The delegates fix the shape of each response handler: one
 * or more result bytes, in two cases a count and a byte array, and in every case a trailing object
 * handle. The opcodes are private static readonly two-element byte arrays, so every part of this
 * partial class can read them and nothing outside it can. Entries that share a first byte sit
 * together in one run, and the second byte tells them apart. No two arrays hold the same pair, so
 * each pair picks exactly one named command.
 */
namespace Galmeria.Cosmos
{
    using System.ComponentModel.Composition;


    public partial class EnlilProtocol : NautilusProtocol
    {
        /// <summary>
        /// Every delegate below ends in an object handle parameter, so any reference, or a boxed
        /// value type, fits there; the byte parameters before it carry the result. Most take only a
        /// single Status byte; the ones with more are noted where they appear. The delegates are
        /// declared in alphabetical order by name.
        /// </summary>
        public delegate void AudioManagerCloseResponse(byte Status, object handle);
        public delegate void AudioManagerConfigureResponse(byte Status, object handle);
        public delegate void AudioManagerOpenResponse(byte Status, object handle);
        public delegate void AudioManagerResetResponse(byte Status, object handle);
        public delegate void AudioManagerStartResponse(byte Status, object handle);
        public delegate void AudioManagerStopResponse(byte Status, object handle);
        public delegate void AuroraAudioAudioClearAudioInputResponse(byte Status, object handle);
        /// <summary>
        /// Takes two status bytes, InStatus before Status. MixerOutConfig, SetSampleRate,
        /// SetupAudioInput and the three StartOutput delegates share this form, while the three
        /// StopOutput delegates take Status only. Since both parameters are byte, a handler that
        /// swaps them still compiles, so the order must be matched by position.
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
        /// This is the only delegate with three leading bytes: InVersion, then InStatus, then
        /// Status. The InfoVersion delegates for AuroraAudio, AuroraSettings and AuroraSystem take
        /// only InVersion and Status.
        /// </summary>
        public delegate void AuroraAudioInfoCompatibilityResponse(byte InVersion, byte InStatus, byte Status, object handle);
        public delegate void AuroraAudioInfoVersionResponse(byte InVersion, byte Status, object handle);
        public delegate void AuroraSettingsCommitDtmAutoTestResponse(byte Status, object handle);
        public delegate void AuroraSettingsCommitRF3FrequencyTrimResponse(byte Status, object handle);
        public delegate void AuroraSettingsDisableContinuousTxResponse(byte Status, object handle);
        public delegate void AuroraSettingsEnableContinuousTxResponse(byte Status, object handle);
        public delegate void AuroraSettingsInfoVersionResponse(byte InVersion, byte Status, object handle);
        public delegate void AuroraSettingsPreReadBdAddrResponse(byte Status, object handle);
        /// <summary>
        /// Status comes first here, followed by Length and the BdAddr array; in every other
        /// delegate Status is the last byte before the handle. Length is a byte, so it spans 0 to
        /// 255, and the signature does not tie it to BdAddr.Length. A handler that indexes BdAddr
        /// up to Length depends on the two agreeing, or it throws IndexOutOfRangeException.
        /// </summary>
        public delegate void AuroraSettingsReadBdAddrResponse(byte Status, byte Length, byte[] BdAddr, object handle);
        public delegate void AuroraSettingsSetGeckoDefaultParametersResponse(byte Status, object handle);
        public delegate void AuroraSettingsSetGtlModeResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartI2sLoopBackResponse(byte Status, object handle);
        public delegate void AuroraSettingsStartResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopI2sLoopBackResponse(byte Status, object handle);
        public delegate void AuroraSettingsStopResponse(byte Status, object handle);
        public delegate void AuroraSettingsUpdatePaRegisterResponse(byte Status, object handle);
        public delegate void AuroraSettingsWriteBdAddrResponse(byte Status, object handle);
        public delegate void AuroraSystemInfoVersionResponse(byte InVersion, byte Status, object handle);
        /// <summary>
        /// Puts the data ahead of Status: InDataSize, then the InData array, then Status. As with
        /// ReadBdAddr, the count spans only 0 to 255 and is a separate value from InData.Length.
        /// </summary>
        public delegate void AuroraSystemTestEchoResponse(byte InDataSize, byte[] InData, byte Status, object handle);
        /// <summary>
        /// This is the only delegate outside the AudioManager and Aurora name families; it has the
        /// plain Status-plus-handle shape.
        /// </summary>
        public delegate void BLEControlClearPairingsResponse(byte Status, object handle);

        /// <summary>
        /// The run with first byte 128 (0x80) uses second bytes 1, 2 and 3, then 17, 18 and 19.
        /// Because the fields are static readonly, only the array reference is fixed. Writing an
        /// element, for example Opcodes_ServiceSetAutoPowerOff[1] = 5, would change that code for
        /// all instances of the class.
        /// </summary>
        private static readonly byte[] Opcodes_ServiceSetAutoPowerOff = { 128, 1 };
        private static readonly byte[] Opcodes_ServiceGetAutoPowerOff = { 128, 2 };
        private static readonly byte[] Opcodes_ServiceIndicateFirmwareUpgrade = { 128, 3 };
        private static readonly byte[] Opcodes_ServiceI2cRead = { 128, 17 };
        private static readonly byte[] Opcodes_ServiceI2cWrite = { 128, 18 };
        private static readonly byte[] Opcodes_ServiceConfigureDac = { 128, 19 };
        /// <summary>
        /// First byte 36 covers eighteen entries with consecutive second bytes 0 through 17, ending
        /// at AuroraHalt.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraReadChipId = { 36, 0 };
        private static readonly byte[] Opcodes_AuroraReadStatus = { 36, 1 };
        private static readonly byte[] Opcodes_AuroraWriteClearInterrupt = { 36, 2 };
        private static readonly byte[] Opcodes_AuroraWriteCmdDataWritten = { 36, 3 };
        private static readonly byte[] Opcodes_AuroraWriteReqFreeSize = { 36, 4 };
        private static readonly byte[] Opcodes_AuroraWriteReqMaxSize = { 36, 5 };
        private static readonly byte[] Opcodes_AuroraWriteFifo = { 36, 6 };
        private static readonly byte[] Opcodes_AuroraReadFifo = { 36, 7 };
        private static readonly byte[] Opcodes_AuroraStart = { 36, 8 };
        private static readonly byte[] Opcodes_AuroraStop = { 36, 9 };
        private static readonly byte[] Opcodes_AuroraWriteMessage = { 36, 10 };
        private static readonly byte[] Opcodes_AuroraWriteEndpoint = { 36, 11 };
        private static readonly byte[] Opcodes_AuroraReadEndpoint = { 36, 12 };
        private static readonly byte[] Opcodes_AuroraReset = { 36, 13 };
        private static readonly byte[] Opcodes_AuroraSetSpiResetEnable = { 36, 14 };
        private static readonly byte[] Opcodes_AuroraSpiReset = { 36, 15 };
        private static readonly byte[] Opcodes_AuroraSetSpiBitRate = { 36, 16 };
        private static readonly byte[] Opcodes_AuroraHalt = { 36, 17 };
        /// <summary>
        /// First byte 37 holds three entries spaced at 0, 16 and 32, so second bytes need not be
        /// consecutive within a run.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSystemGetStatus = { 37, 0 };
        private static readonly byte[] Opcodes_AuroraSystemInfoVersion = { 37, 16 };
        private static readonly byte[] Opcodes_AuroraSystemTestEcho = { 37, 32 };
        /// <summary>
        /// First byte 39 uses second bytes 1 to 3; this run starts at 1 rather than 0.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChange = { 39, 1 };
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChangeRel = { 39, 2 };
        private static readonly byte[] Opcodes_AuroraConnectionMasterStart = { 39, 3 };
        /// <summary>
        /// First byte 41 uses second bytes 0 to 12, thirteen entries in all. Six of their names,
        /// Reset, Start, Stop, Configure, Open and Close, match an AudioManager response delegate
        /// declared above.
        /// </summary>
        private static readonly byte[] Opcodes_AudioManagerReset = { 41, 0 };
        private static readonly byte[] Opcodes_AudioManagerStart = { 41, 1 };
        private static readonly byte[] Opcodes_AudioManagerStop = { 41, 2 };
        private static readonly byte[] Opcodes_AudioManagerMute = { 41, 3 };
        private static readonly byte[] Opcodes_AudioManagerPlay = { 41, 4 };
        private static readonly byte[] Opcodes_AudioManagerReady = { 41, 5 };
        private static readonly byte[] Opcodes_AudioManagerConfigure = { 41, 6 };
        private static readonly byte[] Opcodes_AudioManagerOpen = { 41, 7 };
        private static readonly byte[] Opcodes_AudioManagerClose = { 41, 8 };
        private static readonly byte[] Opcodes_AudioManagerClearMAPXCommandList = { 41, 9 };
        private static readonly byte[] Opcodes_AudioManagerAddMAPXRoute = { 41, 10 };
        private static readonly byte[] Opcodes_AudioManagerAddMAPXClearRoutes = { 41, 11 };
        private static readonly byte[] Opcodes_AudioManagerAddMAPXWriteRegister = { 41, 12 };
        /// <summary>
        /// First byte 42 uses second bytes 0 to 14. Each of these fifteen entries has an
        /// AuroraSettings response delegate above with the same name stem, and each AuroraSettings
        /// delegate matches one of these entries.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsInfoVersion = { 42, 0 };
        private static readonly byte[] Opcodes_AuroraSettingsStartI2sLoopBack = { 42, 1 };
        private static readonly byte[] Opcodes_AuroraSettingsStopI2sLoopBack = { 42, 2 };
        private static readonly byte[] Opcodes_AuroraSettingsStart = { 42, 3 };
        private static readonly byte[] Opcodes_AuroraSettingsStop = { 42, 4 };
        private static readonly byte[] Opcodes_AuroraSettingsEnableContinuousTx = { 42, 5 };
        private static readonly byte[] Opcodes_AuroraSettingsDisableContinuousTx = { 42, 6 };
        private static readonly byte[] Opcodes_AuroraSettingsWriteBdAddr = { 42, 7 };
        private static readonly byte[] Opcodes_AuroraSettingsPreReadBdAddr = { 42, 8 };
        private static readonly byte[] Opcodes_AuroraSettingsReadBdAddr = { 42, 9 };
        private static readonly byte[] Opcodes_AuroraSettingsCommitRF3FrequencyTrim = { 42, 10 };
        private static readonly byte[] Opcodes_AuroraSettingsCommitDtmAutoTest = { 42, 11 };
        private static readonly byte[] Opcodes_AuroraSettingsSetGeckoDefaultParameters = { 42, 12 };
        private static readonly byte[] Opcodes_AuroraSettingsUpdatePaRegister = { 42, 13 };
        private static readonly byte[] Opcodes_AuroraSettingsSetGtlMode = { 42, 14 };
        /// <summary>
        /// First byte 47 uses second bytes 0 to 3.
        /// </summary>
        private static readonly byte[] Opcodes_TestModuleSetContentTestPattern = { 47, 0 };
        private static readonly byte[] Opcodes_TestModuleResetAurora = { 47, 1 };
        private static readonly byte[] Opcodes_TestModuleResetMAPX = { 47, 2 };
        private static readonly byte[] Opcodes_TestModuleReceivedPairingEvent = { 47, 3 };
        /// <summary>
        /// This run has a single entry, first byte 49 with second byte 0, and its name stem matches
        /// BLEControlClearPairingsResponse.
        /// </summary>
        private static readonly byte[] Opcodes_BLEControlClearPairings = { 49, 0 };

        /// <summary>
        /// First byte 38 starts a new group after a blank line, although 38 falls numerically
        /// between runs above, so the grouping follows name families, not byte order. Second bytes
        /// are 0 and 1, then 16 through 30.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraAudioInfoVersion = { 38, 0 };
        private static readonly byte[] Opcodes_AuroraAudioInfoCompatibility = { 38, 1 };
        private static readonly byte[] Opcodes_AuroraAudioAudioReset = { 38, 16 };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetupAudioInput = { 38, 17 };
        private static readonly byte[] Opcodes_AuroraAudioAudioClearAudioInput = { 38, 18 };
        private static readonly byte[] Opcodes_AuroraAudioAudioMixerOutConfig = { 38, 19 };
        private static readonly byte[] Opcodes_AuroraAudioAudioPlay = { 38, 20 };
        private static readonly byte[] Opcodes_AuroraAudioAudioMute = { 38, 21 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputI2S = { 38, 22 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputI2S = { 38, 23 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputOBLE = { 38, 24 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputOBLE = { 38, 25 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStartOutputDDC = { 38, 26 };
        private static readonly byte[] Opcodes_AuroraAudioAudioStopOutputDDC = { 38, 27 };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetSampleRate = { 38, 28 };
        private static readonly byte[] Opcodes_AuroraAudioAudioGetErrorEventCode = { 38, 29 };
        private static readonly byte[] Opcodes_AuroraAudioAudioSetOutputContent = { 38, 30 };
        /// <summary>
        /// DebugOutput uses second byte 128 (0x80), well apart from the 16 to 30 range above it.
        /// Because byte is unsigned, 128 fits in the initializer without a cast.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraAudioDebugOutput = { 38, 128 };

        /// <summary>
        /// First byte 1 uses second bytes 0 through 7. RunImageArgs takes 7, after WriteBootFlags
        /// at 6, rather than sitting next to RunImage at 1.
        /// </summary>
        private static readonly byte[] Opcodes_BootReset = { 1, 0 };
        private static readonly byte[] Opcodes_BootRunImage = { 1, 1 };
        private static readonly byte[] Opcodes_BootVerifyImage = { 1, 2 };
        private static readonly byte[] Opcodes_BootRunAddress = { 1, 3 };
        private static readonly byte[] Opcodes_BootVerifyAddress = { 1, 4 };
        private static readonly byte[] Opcodes_BootReadBootFlags = { 1, 5 };
        private static readonly byte[] Opcodes_BootWriteBootFlags = { 1, 6 };
        private static readonly byte[] Opcodes_BootRunImageArgs = { 1, 7 };

        /// <summary>
        /// new byte[2] is zero-filled by the runtime, so this holds {0, 0}: first byte 0 like the
        /// rest of this run, and second byte 0. Writing it as { 0, 0 } would give the same
        /// contents.
        /// </summary>
        private static readonly byte[] Opcodes_InfoPing = new byte[2];
        /// <summary>
        /// Second bytes continue from 1 to 10, which makes eleven entries under first byte 0.
        /// </summary>
        private static readonly byte[] Opcodes_InfoVendor = { 0, 1 };
        private static readonly byte[] Opcodes_InfoProduct = { 0, 2 };
        private static readonly byte[] Opcodes_InfoVersion = { 0, 3 };
        private static readonly byte[] Opcodes_InfoBoard = { 0, 4 };
        private static readonly byte[] Opcodes_InfoReadUniqueId = { 0, 5 };
        private static readonly byte[] Opcodes_InfoWriteUniqueId = { 0, 6 };
        private static readonly byte[] Opcodes_InfoName = { 0, 7 };
        private static readonly byte[] Opcodes_InfoProtocolVersion = { 0, 8 };
        private static readonly byte[] Opcodes_InfoBootloaderVersion = { 0, 9 };
        private static readonly byte[] Opcodes_InfoBuild = { 0, 10 };

        /// <summary>
        /// First byte 11 uses second bytes 0 to 3.
        /// </summary>
        private static readonly byte[] Opcodes_ButtonCount = { 11, 0 };
        private static readonly byte[] Opcodes_ButtonGet = { 11, 1 };
        private static readonly byte[] Opcodes_ButtonSet = { 11, 2 };
        private static readonly byte[] Opcodes_ButtonSetMultiple = { 11, 3 };

        /// <summary>
        /// First byte 12 uses second bytes 0 to 7.
        /// </summary>
        private static readonly byte[] Opcodes_DebugLoggerCount = { 12, 0 };
        private static readonly byte[] Opcodes_DebugLoggerInfo = { 12, 1 };
        private static readonly byte[] Opcodes_DebugLoggerSourceCount = { 12, 2 };
        private static readonly byte[] Opcodes_DebugLoggerSourceInfo = { 12, 3 };
        private static readonly byte[] Opcodes_DebugLoggerTimeResolution = { 12, 4 };
        private static readonly byte[] Opcodes_DebugLoggerReadEntries = { 12, 5 };
        private static readonly byte[] Opcodes_DebugLoggerDeleteEntry = { 12, 6 };
        private static readonly byte[] Opcodes_DebugLoggerTime = { 12, 7 };

        /// <summary>
        /// First byte 7 holds ten entries. The first four Output entries take second bytes 0 to 3,
        /// the Input entries follow from 4, and the two Output Scaling entries come last at 9 and
        /// 10.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputCount = { 7, 0 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = { 7, 1 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = { 7, 2 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = { 7, 3 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputCount = { 7, 4 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = { 7, 6 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputGet = { 7, 7 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputEnable = { 7, 8 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = { 7, 9 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = { 7, 10 };

        /// <summary>
        /// First byte 5 uses second bytes 0 to 6, with Open at 0, which moves PageCount to 1. The
        /// ExternalFlash run under first byte 9 puts PageCount at 0 and PageInfo at 1. Commands
        /// with the same name in different runs therefore do not share second bytes.
        /// </summary>
        private static readonly byte[] Opcodes_FlashOpen = { 5, 0 };
        private static readonly byte[] Opcodes_FlashPageCount = { 5, 1 };
        private static readonly byte[] Opcodes_FlashPageInfo = { 5, 2 };
        private static readonly byte[] Opcodes_FlashWrite = { 5, 3 };
        private static readonly byte[] Opcodes_FlashRead = { 5, 4 };
        private static readonly byte[] Opcodes_FlashErasePage = { 5, 5 };
        private static readonly byte[] Opcodes_FlashAddressInfo = { 5, 6 };

        /// <summary>
        /// First byte 16 uses second bytes 0 to 5.
        /// </summary>
        private static readonly byte[] Opcodes_FsmCount = { 16, 0 };
        private static readonly byte[] Opcodes_FsmInfo = { 16, 1 };
        private static readonly byte[] Opcodes_FsmStateInfo = { 16, 2 };
        private static readonly byte[] Opcodes_FsmActiveStateNames = { 16, 3 };
        private static readonly byte[] Opcodes_FsmActiveStates = { 16, 4 };
        private static readonly byte[] Opcodes_FsmReadLog = { 16, 5 };

        /// <summary>
        /// First byte 2 uses second bytes 1 to 12; like the run under 39, it starts at 1.
        /// </summary>
        private static readonly byte[] Opcodes_NautilusGPIOGetPorts = { 2, 1 };
        private static readonly byte[] Opcodes_NautilusGPIOGetPins = { 2, 2 };
        private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = { 2, 3 };
        private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = { 2, 4 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPin = { 2, 5 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPort = { 2, 6 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePin = { 2, 7 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = { 2, 8 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = { 2, 9 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = { 2, 10 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = { 2, 11 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = { 2, 12 };

        /// <summary>
        /// First byte 3 uses second bytes 1 to 5.
        /// </summary>
        private static readonly byte[] Opcodes_CodecControlRead = { 3, 1 };
        private static readonly byte[] Opcodes_CodecControlWrite = { 3, 2 };
        private static readonly byte[] Opcodes_CodecControlReadArray = { 3, 3 };
        private static readonly byte[] Opcodes_CodecControlWriteArray = { 3, 4 };
        private static readonly byte[] Opcodes_CodecControlReset = { 3, 5 };

        /// <summary>
        /// First byte 17 uses second bytes 0 to 7.
        /// </summary>
        private static readonly byte[] Opcodes_SelfTestWatchdogInfo = { 17, 0 };
        private static readonly byte[] Opcodes_SelfTestWatchdogTest = { 17, 1 };
        private static readonly byte[] Opcodes_SelfTestSafeModeInfo = { 17, 2 };
        private static readonly byte[] Opcodes_SelfTestSafeModeTest = { 17, 3 };
        private static readonly byte[] Opcodes_SelfTestDeviceLastResetType = { 17, 4 };
        private static readonly byte[] Opcodes_SelfTestDeviceFirmwareVersion = { 17, 5 };
        private static readonly byte[] Opcodes_SelfTestDeviceIntegrity = { 17, 6 };
        private static readonly byte[] Opcodes_SelfTestRunAwayTest = { 17, 7 };

        /// <summary>
        /// First byte 13 uses second bytes 0 to 6.
        /// </summary>
        private static readonly byte[] Opcodes_SpiOpen = { 13, 0 };
        private static readonly byte[] Opcodes_SpiClose = { 13, 1 };
        private static readonly byte[] Opcodes_SpiIsOpen = { 13, 2 };
        private static readonly byte[] Opcodes_SpiTransfer = { 13, 3 };
        private static readonly byte[] Opcodes_SpiTransmit = { 13, 4 };
        private static readonly byte[] Opcodes_SpiReceive = { 13, 5 };
        private static readonly byte[] Opcodes_SpiEndPartial = { 13, 6 };

        /// <summary>
        /// First byte 10 holds twelve entries with second bytes 0 to 11.
        /// </summary>
        private static readonly byte[] Opcodes_SettingsInterfaceWrite = { 10, 0 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteArray = { 10, 1 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = { 10, 2 };
        private static readonly byte[] Opcodes_SettingsInterfaceRead = { 10, 3 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadArray = { 10, 4 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = { 10, 5 };
        private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = { 10, 6 };
        private static readonly byte[] Opcodes_SettingsInterfaceValidate = { 10, 7 };
        private static readonly byte[] Opcodes_SettingsInterfaceOpen = { 10, 8 };
        private static readonly byte[] Opcodes_SettingsInterfaceClose = { 10, 9 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = { 10, 10 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadKeySize = { 10, 11 };

        /// <summary>
        /// First byte 9 holds nine entries with second bytes 0 to 8.
        /// </summary>
        private static readonly byte[] Opcodes_ExternalFlashPageCount = { 9, 0 };
        private static readonly byte[] Opcodes_ExternalFlashPageInfo = { 9, 1 };
        private static readonly byte[] Opcodes_ExternalFlashWrite = { 9, 2 };
        private static readonly byte[] Opcodes_ExternalFlashRead = { 9, 3 };
        private static readonly byte[] Opcodes_ExternalFlashErasePage = { 9, 4 };
        private static readonly byte[] Opcodes_ExternalFlashEraseAll = { 9, 5 };
        private static readonly byte[] Opcodes_ExternalFlashAddressInfo = { 9, 6 };
        private static readonly byte[] Opcodes_ExternalFlashGetPageCrc = { 9, 7 };
        private static readonly byte[] Opcodes_ExternalFlashReadJedec = { 9, 8 };

        /// <summary>
        /// First byte 44 uses second bytes 0 to 7.
        /// </summary>
        private static readonly byte[] Opcodes_MapxControlCreateStream = { 44, 0 };
        private static readonly byte[] Opcodes_MapxControlClearRouting = { 44, 1 };
        private static readonly byte[] Opcodes_MapxControlWriteRegister = { 44, 2 };
        private static readonly byte[] Opcodes_MapxControlOpen = { 44, 3 };
        private static readonly byte[] Opcodes_MapxControlClose = { 44, 4 };
        private static readonly byte[] Opcodes_MapxControlGetVersion = { 44, 5 };
        private static readonly byte[] Opcodes_MapxControlClearAll = { 44, 6 };
        private static readonly byte[] Opcodes_MapxControlReadRegister = { 44, 7 };

        /// <summary>
        /// First byte 48 holds twenty-one entries with second bytes 1 to 21, the longest run here.
        /// </summary>
        private static readonly byte[] Opcodes_Pif2Open = { 48, 1 };
        private static readonly byte[] Opcodes_Pif2Close = { 48, 2 };
        private static readonly byte[] Opcodes_Pif2ControlCommand = { 48, 3 };
        private static readonly byte[] Opcodes_Pif2GetId = { 48, 4 };
        private static readonly byte[] Opcodes_Pif2GetStatus = { 48, 5 };
        private static readonly byte[] Opcodes_Pif2ReadNvramRaw = { 48, 6 };
        private static readonly byte[] Opcodes_Pif2WriteNvramRaw = { 48, 7 };
        private static readonly byte[] Opcodes_Pif2WriteFileData = { 48, 8 };
        private static readonly byte[] Opcodes_Pif2ReadFileData = { 48, 9 };
        private static readonly byte[] Opcodes_Pif2WriteRamData = { 48, 10 };
        private static readonly byte[] Opcodes_Pif2ReadRamData = { 48, 11 };
        private static readonly byte[] Opcodes_Pif2WriteProtect = { 48, 12 };
        private static readonly byte[] Opcodes_Pif2CheckFileCrc = { 48, 13 };
        private static readonly byte[] Opcodes_Pif2GetFileInfo = { 48, 14 };
        private static readonly byte[] Opcodes_Pif2GetFileSystemInfo = { 48, 15 };
        private static readonly byte[] Opcodes_Pif2GetTargetParams = { 48, 16 };
        private static readonly byte[] Opcodes_Pif2ClearOpQueue = { 48, 17 };
        private static readonly byte[] Opcodes_Pif2GetLastFwOpStatus = { 48, 18 };
        private static readonly byte[] Opcodes_Pif2I2CRead = { 48, 19 };
        private static readonly byte[] Opcodes_Pif2I2CWrite = { 48, 20 };
        /// <summary>
        /// I2CWriteRead takes 21, the highest second byte in this run. Every pair above is
        /// distinct, so a new entry in any run needs a pair not already used.
        /// </summary>
        private static readonly byte[] Opcodes_Pif2I2CWriteRead = { 48, 21 };
    }
}
