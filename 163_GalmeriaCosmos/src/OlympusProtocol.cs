/*
 * Defines OlympusProtocol, a partial class deriving from NautilusProtocol, as a table of named
 * numeric constants with no mutable fields and no methods. Public constants give names to the
 * values that commands' fields can take, in the form Group_Command_Field_Value, so callers can
 * write names instead of raw numbers. Private Opcode constants hold one group number per command
 * family and one sub-opcode per command. Private LengthRecv integers are keyed by the same Group
 * plus Command suffix. Every member is const, so C# copies the values into any code that uses
 * them, and changing a public value needs dependent assemblies to be rebuilt.
 */
namespace Galmeria.Cosmos
{

    public partial class OlympusProtocol : NautilusProtocol
    {
        /// <summary>
        /// Most status pairs in this class use 0 for Failed or False and 1 for Success or True, as
        /// this one does. The CodecControl, CsrPs, CsrBcsp, NautilusGPIO, Pif2 and Cpld groups are
        /// exceptions: there 0 is the Ok or Success name. A test against 1 therefore cannot be
        /// shared across groups.
        /// </summary>
        public const byte AudioManager_Reset_Status_Failed = 0;
        public const byte AudioManager_Reset_Status_Success = 1;
        /// <summary>
        /// Start has eight Config values, 0 through 7. Three name routes (Jack, A2dp, Phone) and
        /// five have names beginning with Test. No byte above 7 has a name in this set.
        /// </summary>
        public const byte AudioManager_Start_Config_Jack = 0;
        public const byte AudioManager_Start_Config_A2dp = 1;
        public const byte AudioManager_Start_Config_Phone = 2;
        public const byte AudioManager_Start_Config_Testa2dp16k = 3;
        public const byte AudioManager_Start_Config_Testi2smono16k = 4;
        public const byte AudioManager_Start_Config_Testi2stooble = 5;
        public const byte AudioManager_Start_Config_Testjacktoddc = 6;
        public const byte AudioManager_Start_Config_Testmictoi2s = 7;
        /// <summary>
        /// Start, Stop, Mute, Play and Ready each get their own Failed/Success pair, even though
        /// all of them use 0 and 1. Checking a result against its own command's names keeps each
        /// check readable and lets one pair change without touching the others.
        /// </summary>
        public const byte AudioManager_Start_Status_Failed = 0;
        public const byte AudioManager_Start_Status_Success = 1;
        public const byte AudioManager_Stop_Status_Failed = 0;
        public const byte AudioManager_Stop_Status_Success = 1;
        public const byte AudioManager_Mute_Status_Failed = 0;
        public const byte AudioManager_Mute_Status_Success = 1;
        public const byte AudioManager_Play_Status_Failed = 0;
        public const byte AudioManager_Play_Status_Success = 1;
        public const byte AudioManager_Ready_Status_Failed = 0;
        public const byte AudioManager_Ready_Status_Success = 1;
        /// <summary>
        /// Configure's I2SConfig runs from Disable 0 to Stereo 4. The AuroraAudio input and output
        /// I2SConfig sets reuse these five numbers and add MonoBidirectional 5 and
        /// StereoBidirectional 6, so 5 and 6 have names only in the AuroraAudio groups.
        /// </summary>
        public const byte AudioManager_Configure_I2SConfig_Disable = 0;
        public const byte AudioManager_Configure_I2SConfig_Left = 1;
        public const byte AudioManager_Configure_I2SConfig_Right = 2;
        public const byte AudioManager_Configure_I2SConfig_Mono = 3;
        public const byte AudioManager_Configure_I2SConfig_Stereo = 4;
        /// <summary>
        /// BCI2SIn has only two names, Off 0 and Mic 1, while BCI2SOut below has six. Both sets
        /// give Off the value 0.
        /// </summary>
        public const byte AudioManager_Configure_BCI2SIn_Off = 0;
        public const byte AudioManager_Configure_BCI2SIn_Mic = 1;
        /// <summary>
        /// BCI2SOut values 0 to 5 name Off, Aux, A2dp, Tv, Phone and Routereq. BtControlFSM's
        /// Configure commands also have a Routereq name, but with the value 15, so the two
        /// constants cannot be swapped.
        /// </summary>
        public const byte AudioManager_Configure_BCI2SOut_Off = 0;
        public const byte AudioManager_Configure_BCI2SOut_Aux = 1;
        public const byte AudioManager_Configure_BCI2SOut_A2dp = 2;
        public const byte AudioManager_Configure_BCI2SOut_Tv = 3;
        public const byte AudioManager_Configure_BCI2SOut_Phone = 4;
        public const byte AudioManager_Configure_BCI2SOut_Routereq = 5;
        /// <summary>
        /// MicConfig 0 to 4, Disable through EnhancedOmni, matches AuroraAudio's
        /// AudioSetupAudioInput MicConfig value for value. A number taken from one set maps to the
        /// same name in the other.
        /// </summary>
        public const byte AudioManager_Configure_MicConfig_Disable = 0;
        public const byte AudioManager_Configure_MicConfig_Passthrough = 1;
        public const byte AudioManager_Configure_MicConfig_Dir = 2;
        public const byte AudioManager_Configure_MicConfig_Omni = 3;
        public const byte AudioManager_Configure_MicConfig_EnhancedOmni = 4;
        /// <summary>
        /// TelecoilConfig uses Disable 0, Passthrough 1 and AutoLevelControl 2. These are the same
        /// three numbers that the AuroraAudio input setup uses for its TelecoilConfig field.
        /// </summary>
        public const byte AudioManager_Configure_TelecoilConfig_Disable = 0;
        public const byte AudioManager_Configure_TelecoilConfig_Passthrough = 1;
        public const byte AudioManager_Configure_TelecoilConfig_AutoLevelControl = 2;
        /// <summary>
        /// OBLEOut, I2SOut and DDCOut are yes/no flags written as bytes, False 0 and True 1, rather
        /// than bool. This keeps every Configure field the same byte type.
        /// </summary>
        public const byte AudioManager_Configure_OBLEOut_False = 0;
        public const byte AudioManager_Configure_OBLEOut_True = 1;
        public const byte AudioManager_Configure_I2SOut_False = 0;
        public const byte AudioManager_Configure_I2SOut_True = 1;
        public const byte AudioManager_Configure_DDCOut_False = 0;
        public const byte AudioManager_Configure_DDCOut_True = 1;
        /// <summary>
        /// OBLEContent names eight sources, Phone 0 through Fm 7. The same eight names and numbers
        /// appear again for AudioStartOutputOBLE as bytes and for AudioSetOutputContent as ushort.
        /// </summary>
        public const byte AudioManager_Configure_OBLEContent_Phone = 0;
        public const byte AudioManager_Configure_OBLEContent_Tv = 1;
        public const byte AudioManager_Configure_OBLEContent_RemoteMic = 2;
        public const byte AudioManager_Configure_OBLEContent_WideBandSpeech = 3;
        public const byte AudioManager_Configure_OBLEContent_LineInput = 4;
        public const byte AudioManager_Configure_OBLEContent_A2dp = 5;
        public const byte AudioManager_Configure_OBLEContent_Telecoil = 6;
        public const byte AudioManager_Configure_OBLEContent_Fm = 7;
        /// <summary>
        /// OBLECodec numbers None 0, G722 1 and Celt 2, the same as AuroraAudio's
        /// AudioStartOutputOBLE Codec.
        /// </summary>
        public const byte AudioManager_Configure_OBLECodec_None = 0;
        public const byte AudioManager_Configure_OBLECodec_G722 = 1;
        public const byte AudioManager_Configure_OBLECodec_Celt = 2;
        /// <summary>
        /// OBLERate has only two names, F20000 0 and F25000 1. The stored numbers are 0 and 1, not
        /// the numbers in the names, so F25000 must not be read as 25000.
        /// </summary>
        public const byte AudioManager_Configure_OBLERate_F20000 = 0;
        public const byte AudioManager_Configure_OBLERate_F25000 = 1;
        /// <summary>
        /// OBLEChannels starts at 1, with Mono 1 and Stereo 2, unlike nearly every other set here,
        /// which starts at 0. A channel byte of zero has no name.
        /// </summary>
        public const byte AudioManager_Configure_OBLEChannels_Mono = 1;
        public const byte AudioManager_Configure_OBLEChannels_Stereo = 2;
        /// <summary>
        /// SRateConvMode numbers Synchronous 0 and Asynchronous 1, the same as AuroraAudio's
        /// AudioSetSampleRate Mode.
        /// </summary>
        public const byte AudioManager_Configure_SRateConvMode_Synchronous = 0;
        public const byte AudioManager_Configure_SRateConvMode_Asynchronous = 1;
        public const byte AudioManager_Configure_Status_Failed = 0;
        public const byte AudioManager_Configure_Status_Success = 1;
        public const byte AudioManager_Open_Status_Failed = 0;
        public const byte AudioManager_Open_Status_Success = 1;
        public const byte AudioManager_Close_Status_Failed = 0;
        public const byte AudioManager_Close_Status_Success = 1;
        /// <summary>
        /// Request has a Command field, Off 0 or On 1, and a separate Status field. The number 1
        /// means On in one field and Success in the other.
        /// </summary>
        public const byte AudioManager_Request_Command_Off = 0;
        public const byte AudioManager_Request_Command_On = 1;
        public const byte AudioManager_Request_Status_Failed = 0;
        public const byte AudioManager_Request_Status_Success = 1;
        /// <summary>
        /// In AuroraControlFSM, each action (Open, Close, RequestBoot, RequestConnectHI,
        /// RequestOff) has a Failed 0 / Success 1 status pair.
        /// </summary>
        public const byte AuroraControlFSM_Open_Status_Failed = 0;
        public const byte AuroraControlFSM_Open_Status_Success = 1;
        public const byte AuroraControlFSM_Close_Status_Failed = 0;
        public const byte AuroraControlFSM_Close_Status_Success = 1;
        public const byte AuroraControlFSM_RequestBoot_Status_Failed = 0;
        public const byte AuroraControlFSM_RequestBoot_Status_Success = 1;
        /// <summary>
        /// The Is queries (IsReady, IsConnected, IsOff, IsOpen) name their results False 0 and True
        /// 1 instead of Failed and Success. For these, 0 is the name of a False answer, not of a
        /// failure.
        /// </summary>
        public const byte AuroraControlFSM_IsReady_Status_False = 0;
        public const byte AuroraControlFSM_IsReady_Status_True = 1;
        public const byte AuroraControlFSM_RequestConnectHI_Status_Failed = 0;
        public const byte AuroraControlFSM_RequestConnectHI_Status_Success = 1;
        public const byte AuroraControlFSM_IsConnected_Status_False = 0;
        public const byte AuroraControlFSM_IsConnected_Status_True = 1;
        public const byte AuroraControlFSM_RequestOff_Status_Failed = 0;
        public const byte AuroraControlFSM_RequestOff_Status_Success = 1;
        public const byte AuroraControlFSM_IsOff_Status_False = 0;
        public const byte AuroraControlFSM_IsOff_Status_True = 1;
        public const byte AuroraControlFSM_IsOpen_Status_False = 0;
        public const byte AuroraControlFSM_IsOpen_Status_True = 1;
        /// <summary>
        /// Almost every AuroraSettings command has a Failed 0 / Success 1 pair. The sets that break
        /// this pattern are the I2sWidth, I2sSampleRate, MicChannel, MicConfig and OutputDriver
        /// selectors further down.
        /// </summary>
        public const byte AuroraSettings_InfoVersion_Status_Failed = 0;
        public const byte AuroraSettings_InfoVersion_Status_Success = 1;
        /// <summary>
        /// StartI2sLoopBack's I2sWidth starts at 1 for 12Bits and goes up by one per width to 5 for
        /// 32Bits; 0 has no name. StartMICtoI2S below numbers its widths from 0, so 16Bits is 2
        /// here but 0 there.
        /// </summary>
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_12Bits = 1;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_16Bits = 2;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_20Bits = 3;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_24Bits = 4;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_32Bits = 5;
        public const byte AuroraSettings_StartI2sLoopBack_Status_Failed = 0;
        public const byte AuroraSettings_StartI2sLoopBack_Status_Success = 1;
        public const byte AuroraSettings_StopI2sLoopBack_Status_Failed = 0;
        public const byte AuroraSettings_StopI2sLoopBack_Status_Success = 1;
        public const byte AuroraSettings_Start_Status_Failed = 0;
        public const byte AuroraSettings_Start_Status_Success = 1;
        public const byte AuroraSettings_Stop_Status_Failed = 0;
        public const byte AuroraSettings_Stop_Status_Success = 1;
        public const byte AuroraSettings_WriteBdAddr_Status_Failed = 0;
        public const byte AuroraSettings_WriteBdAddr_Status_Success = 1;
        public const byte AuroraSettings_PreReadBdAddr_Status_Failed = 0;
        public const byte AuroraSettings_PreReadBdAddr_Status_Success = 1;
        public const byte AuroraSettings_ReadBdAddr_Status_Failed = 0;
        public const byte AuroraSettings_ReadBdAddr_Status_Success = 1;
        public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Failed = 0;
        public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Success = 1;
        public const byte AuroraSettings_CommitDtmAutoTest_Status_Failed = 0;
        public const byte AuroraSettings_CommitDtmAutoTest_Status_Success = 1;
        public const byte AuroraSettings_EnableContinuousTx_Status_Failed = 0;
        public const byte AuroraSettings_EnableContinuousTx_Status_Success = 1;
        public const byte AuroraSettings_DisableContinuousTx_Status_Failed = 0;
        public const byte AuroraSettings_DisableContinuousTx_Status_Success = 1;
        public const byte AuroraSettings_StartMicMatchCalibration_Status_Failed = 0;
        public const byte AuroraSettings_StartMicMatchCalibration_Status_Success = 1;
        public const byte AuroraSettings_StopMicCalibrationAndCommit_Status_Failed = 0;
        public const byte AuroraSettings_StopMicCalibrationAndCommit_Status_Success = 1;
        public const byte AuroraSettings_EnableBoundaryScan_Status_Failed = 0;
        public const byte AuroraSettings_EnableBoundaryScan_Status_Success = 1;
        public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Failed = 0;
        public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Success = 1;
        public const byte AuroraSettings_UpdatePaRegister_Status_Failed = 0;
        public const byte AuroraSettings_UpdatePaRegister_Status_Success = 1;
        /// <summary>
        /// StartMICtoI2S's I2sWidth runs 16Bits 0, 24Bits 1, 32Bits 2, the same numbering as
        /// AuroraAudio's I2SWidth sets. It does not match StartI2sLoopBack, where 1 means 12Bits.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_16Bits = 0;
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_24Bits = 1;
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_32Bits = 2;
        /// <summary>
        /// I2sSampleRate 0 to 4 lists its five names in the same order and with the same numbers as
        /// AuroraAudio's AudioSetSampleRate SampleRate. Those constants are ushort and these are
        /// byte, so moving a value from the ushort set into a byte field needs an explicit cast.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_8Khz = 0;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_16Khz = 1;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_32Khz = 2;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_441Khz = 3;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_48Khz = 4;
        /// <summary>
        /// MicChannel names three channels, MicCh0 0 to MicCh2 2, and each value equals the digit
        /// in its name.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_MicChannel_MicCh0 = 0;
        public const byte AuroraSettings_StartMICtoI2S_MicChannel_MicCh1 = 1;
        public const byte AuroraSettings_StartMICtoI2S_MicChannel_MicCh2 = 2;
        public const byte AuroraSettings_StartMICtoI2S_Status_Failed = 0;
        public const byte AuroraSettings_StartMICtoI2S_Status_Success = 1;
        public const byte AuroraSettings_StopMICtoI2S_Status_Failed = 0;
        public const byte AuroraSettings_StopMICtoI2S_Status_Success = 1;
        public const byte AuroraSettings_StartMicLevelCalibration_Status_Failed = 0;
        public const byte AuroraSettings_StartMicLevelCalibration_Status_Success = 1;
        public const byte AuroraSettings_StopMicLevelCalibrationAndCommit_Status_Failed = 0;
        public const byte AuroraSettings_StopMicLevelCalibrationAndCommit_Status_Success = 1;
        /// <summary>
        /// ConfigureAudioSPI's MicConfig differs from the AudioManager MicConfig despite the shared
        /// field name. Here 1 is FrontMic and 4 is Telecoil; there 1 is Passthrough and 4 is
        /// EnhancedOmni.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_None = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_FrontMic = 1;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_RearMic = 2;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_BothMics = 3;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Telecoil = 4;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Dai = 5;
        /// <summary>
        /// OutputDriver names None 0, Standard 1 and LowPower 2. ConfigureAudioSPI then has its own
        /// Failed/Success status pair.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_None = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_Standard = 1;
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_LowPower = 2;
        public const byte AuroraSettings_ConfigureAudioSPI_Status_Failed = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_Status_Success = 1;
        public const byte AuroraSettings_ControlCoexPins_Status_Failed = 0;
        public const byte AuroraSettings_ControlCoexPins_Status_Success = 1;
        /// <summary>
        /// The three calibration-result reads, for MicMatchBandX, MicLevel and MicLevelIDX, each
        /// have a Failed 0 / Success 1 status pair.
        /// </summary>
        public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Success = 1;
        public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Success = 1;
        public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Success = 1;
        /// <summary>
        /// Info's Version Mode uses Loader 0, Application 1 and Service 2. These are the first
        /// three values of the Boot mode sets below, so a value read here matches the same name
        /// there.
        /// </summary>
        public const byte Info_Version_Mode_Loader = 0;
        public const byte Info_Version_Mode_Application = 1;
        public const byte Info_Version_Mode_Service = 2;
        public const byte Info_WriteUniqueId_Status_Failed = 0;
        public const byte Info_WriteUniqueId_Status_Success = 1;
        public const byte Boot_Reset_Status_Failed = 0;
        public const byte Boot_Reset_Status_Success = 1;
        /// <summary>
        /// RunImage Mode keeps Loader, Application and Service at 0 to 2 and fills 3 to 7 with
        /// Reserved names. Every value from 0 to 7 therefore has a name.
        /// </summary>
        public const byte Boot_RunImage_Mode_Loader = 0;
        public const byte Boot_RunImage_Mode_Application = 1;
        public const byte Boot_RunImage_Mode_Service = 2;
        public const byte Boot_RunImage_Mode_Reserved3 = 3;
        public const byte Boot_RunImage_Mode_Reserved4 = 4;
        public const byte Boot_RunImage_Mode_Reserved5 = 5;
        public const byte Boot_RunImage_Mode_Reserved6 = 6;
        public const byte Boot_RunImage_Mode_Reserved7 = 7;
        public const byte Boot_RunImage_Status_Failed = 0;
        public const byte Boot_RunImage_Status_Success = 1;
        /// <summary>
        /// VerifyImage Mode repeats RunImage Mode exactly, from 0 to 7.
        /// </summary>
        public const byte Boot_VerifyImage_Mode_Loader = 0;
        public const byte Boot_VerifyImage_Mode_Application = 1;
        public const byte Boot_VerifyImage_Mode_Service = 2;
        public const byte Boot_VerifyImage_Mode_Reserved3 = 3;
        public const byte Boot_VerifyImage_Mode_Reserved4 = 4;
        public const byte Boot_VerifyImage_Mode_Reserved5 = 5;
        public const byte Boot_VerifyImage_Mode_Reserved6 = 6;
        public const byte Boot_VerifyImage_Mode_Reserved7 = 7;
        public const byte Boot_VerifyImage_Status_Failed = 0;
        public const byte Boot_VerifyImage_Status_Success = 1;
        /// <summary>
        /// RunAddress, VerifyAddress, ReadBootFlags and WriteBootFlags each report Failed 0 or
        /// Success 1, like Reset, RunImage and VerifyImage above.
        /// </summary>
        public const byte Boot_RunAddress_Status_Failed = 0;
        public const byte Boot_RunAddress_Status_Success = 1;
        public const byte Boot_VerifyAddress_Status_Failed = 0;
        public const byte Boot_VerifyAddress_Status_Success = 1;
        public const byte Boot_ReadBootFlags_Status_Failed = 0;
        public const byte Boot_ReadBootFlags_Status_Success = 1;
        public const byte Boot_WriteBootFlags_Status_Failed = 0;
        public const byte Boot_WriteBootFlags_Status_Success = 1;
        /// <summary>
        /// RunImageArgs Mode repeats the same eight values. The three Mode sets are separate
        /// constants per command, so changing one leaves the other two unchanged.
        /// </summary>
        public const byte Boot_RunImageArgs_Mode_Loader = 0;
        public const byte Boot_RunImageArgs_Mode_Application = 1;
        public const byte Boot_RunImageArgs_Mode_Service = 2;
        public const byte Boot_RunImageArgs_Mode_Reserved3 = 3;
        public const byte Boot_RunImageArgs_Mode_Reserved4 = 4;
        public const byte Boot_RunImageArgs_Mode_Reserved5 = 5;
        public const byte Boot_RunImageArgs_Mode_Reserved6 = 6;
        public const byte Boot_RunImageArgs_Mode_Reserved7 = 7;
        public const byte Boot_RunImageArgs_Status_Failed = 0;
        public const byte Boot_RunImageArgs_Status_Success = 1;
        /// <summary>
        /// BtControlFSM's Open, Close, RequestBoot, On and Off use Failed 0 / Success 1, while
        /// IsIdle and IsOn name 0 False and 1 True.
        /// </summary>
        public const byte BtControlFSM_Open_Status_Failed = 0;
        public const byte BtControlFSM_Open_Status_Success = 1;
        public const byte BtControlFSM_Close_Status_Failed = 0;
        public const byte BtControlFSM_Close_Status_Success = 1;
        public const byte BtControlFSM_RequestBoot_Status_Failed = 0;
        public const byte BtControlFSM_RequestBoot_Status_Success = 1;
        public const byte BtControlFSM_IsIdle_Status_False = 0;
        public const byte BtControlFSM_IsIdle_Status_True = 1;
        public const byte BtControlFSM_On_Status_Failed = 0;
        public const byte BtControlFSM_On_Status_Success = 1;
        public const byte BtControlFSM_Off_Status_Failed = 0;
        public const byte BtControlFSM_Off_Status_Success = 1;
        public const byte BtControlFSM_IsOn_Status_False = 0;
        public const byte BtControlFSM_IsOn_Status_True = 1;
        /// <summary>
        /// Pairing, ClearPairings and Configure name their Status values False 0 and True 1. Other
        /// groups call these same numbers Failed and Success.
        /// </summary>
        public const byte BtControlFSM_Pairing_Status_False = 0;
        public const byte BtControlFSM_Pairing_Status_True = 1;
        public const byte BtControlFSM_ClearPairings_Status_False = 0;
        public const byte BtControlFSM_ClearPairings_Status_True = 1;
        /// <summary>
        /// Configure's Command field has seventeen values, 0 to 16, with no gaps. Several come in
        /// On/Off pairs, but HsOn is 13 while the other On names are even, so odd or even does not
        /// tell On from Off.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandAuxOn = 0;
        public const byte BtControlFSM_Configure_Command_BtCommandAuxOff = 1;
        public const byte BtControlFSM_Configure_Command_BtCommandA2dpOn = 2;
        public const byte BtControlFSM_Configure_Command_BtCommandA2dpOff = 3;
        public const byte BtControlFSM_Configure_Command_BtCommandRouteI2sLrToAnalogLr = 4;
        public const byte BtControlFSM_Configure_Command_BtCommandAuNoVol = 5;
        public const byte BtControlFSM_Configure_Command_BtCommandRouteJ2iOn = 6;
        public const byte BtControlFSM_Configure_Command_BtCommandRouteJ2iOff = 7;
        public const byte BtControlFSM_Configure_Command_BtCommandA2dpToggle = 8;
        public const byte BtControlFSM_Configure_Command_BtCommandAccept = 9;
        public const byte BtControlFSM_Configure_Command_BtCommandReject = 10;
        public const byte BtControlFSM_Configure_Command_BtCommandHangup = 11;
        public const byte BtControlFSM_Configure_Command_BtCommandVoice = 12;
        public const byte BtControlFSM_Configure_Command_BtCommandHsOn = 13;
        public const byte BtControlFSM_Configure_Command_BtCommandHsOff = 14;
        public const byte BtControlFSM_Configure_Command_BtCommandRoutereq = 15;
        public const byte BtControlFSM_Configure_Command_BtCommandRouteClear = 16;
        public const byte BtControlFSM_Configure_Status_False = 0;
        public const byte BtControlFSM_Configure_Status_True = 1;
        /// <summary>
        /// Button's Get, Set and SetMultiple Mode sets share the same four numbers: Normal 0, Mix
        /// 1, Override 2, Off 3. Off is 3, not 0, so a zeroed mode byte matches Normal.
        /// </summary>
        public const byte Button_Get_Mode_Normal = 0;
        public const byte Button_Get_Mode_Mix = 1;
        public const byte Button_Get_Mode_Override = 2;
        public const byte Button_Get_Mode_Off = 3;
        public const byte Button_Set_Mode_Normal = 0;
        public const byte Button_Set_Mode_Mix = 1;
        public const byte Button_Set_Mode_Override = 2;
        public const byte Button_Set_Mode_Off = 3;
        /// <summary>
        /// Set and SetMultiple each have their own Failed 0 / Success 1 pair.
        /// </summary>
        public const byte Button_Set_Status_Failed = 0;
        public const byte Button_Set_Status_Success = 1;
        public const byte Button_SetMultiple_Mode_Normal = 0;
        public const byte Button_SetMultiple_Mode_Mix = 1;
        public const byte Button_SetMultiple_Mode_Override = 2;
        public const byte Button_SetMultiple_Mode_Off = 3;
        public const byte Button_SetMultiple_Status_Failed = 0;
        public const byte Button_SetMultiple_Status_Success = 1;
        /// <summary>
        /// StateInfo's Parallel field is either State 0 or Parallel 1.
        /// </summary>
        public const byte Fsm_StateInfo_Parallel_State = 0;
        public const byte Fsm_StateInfo_Parallel_Parallel = 1;
        /// <summary>
        /// ReadLog Status has three outcomes: Empty 0, Ok 1 and Datalost 2. Here 0 is Empty, not a
        /// failure name.
        /// </summary>
        public const byte Fsm_ReadLog_Status_Empty = 0;
        public const byte Fsm_ReadLog_Status_Ok = 1;
        public const byte Fsm_ReadLog_Status_Datalost = 2;
        /// <summary>
        /// DebugLogger ReadEntries reuses ReadLog's 0 to 2 and adds Badid 3.
        /// </summary>
        public const byte DebugLogger_ReadEntries_Status_Empty = 0;
        public const byte DebugLogger_ReadEntries_Status_Ok = 1;
        public const byte DebugLogger_ReadEntries_Status_Datalost = 2;
        public const byte DebugLogger_ReadEntries_Status_Badid = 3;
        /// <summary>
        /// DeleteEntry pairs Empty 0 with Success 1 and has no Failed name.
        /// </summary>
        public const byte DebugLogger_DeleteEntry_Status_Empty = 0;
        public const byte DebugLogger_DeleteEntry_Status_Success = 1;
        /// <summary>
        /// Flash's Open, Write, Read, ErasePage and AddressInfo all use Failed 0 and Success 1.
        /// ExternalFlash below follows the same pattern for more commands.
        /// </summary>
        public const byte Flash_Open_Status_Failed = 0;
        public const byte Flash_Open_Status_Success = 1;
        public const byte Flash_Write_Status_Failed = 0;
        public const byte Flash_Write_Status_Success = 1;
        public const byte Flash_Read_Status_Failed = 0;
        public const byte Flash_Read_Status_Success = 1;
        public const byte Flash_ErasePage_Status_Failed = 0;
        public const byte Flash_ErasePage_Status_Success = 1;
        public const byte Flash_AddressInfo_Status_Failed = 0;
        public const byte Flash_AddressInfo_Status_Success = 1;
        /// <summary>
        /// AnalogOutputGet has a Type field (Na 0, Pwm 1, Dac 2) and a State field (Disabled 0,
        /// Enabled 1). In both fields, 0 is the empty or off case.
        /// </summary>
        public const byte InputOutput_AnalogOutputGet_Type_Na = 0;
        public const byte InputOutput_AnalogOutputGet_Type_Pwm = 1;
        public const byte InputOutput_AnalogOutputGet_Type_Dac = 2;
        public const byte InputOutput_AnalogOutputGet_State_Disabled = 0;
        public const byte InputOutput_AnalogOutputGet_State_Enabled = 1;
        public const byte InputOutput_AnalogOutputSet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputSet_Status_Success = 1;
        /// <summary>
        /// AnalogOutputEnable's Enable field (Disable 0, Enable 1) and its Status (Failed 0,
        /// Success 1) share numbers but not meaning, so check each against its own names.
        /// </summary>
        public const byte InputOutput_AnalogOutputEnable_Enable_Disable = 0;
        public const byte InputOutput_AnalogOutputEnable_Enable_Enable = 1;
        public const byte InputOutput_AnalogOutputEnable_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputEnable_Status_Success = 1;
        /// <summary>
        /// AnalogInputInfo's Type has only Na 0 and Voltage 1, and its State uses Disabled 0 /
        /// Enabled 1 like the output side.
        /// </summary>
        public const byte InputOutput_AnalogInputInfo_Type_Na = 0;
        public const byte InputOutput_AnalogInputInfo_Type_Voltage = 1;
        public const byte InputOutput_AnalogInputInfo_State_Disabled = 0;
        public const byte InputOutput_AnalogInputInfo_State_Enabled = 1;
        public const byte InputOutput_AnalogInputGet_Status_Failed = 0;
        public const byte InputOutput_AnalogInputGet_Status_Success = 1;
        public const byte InputOutput_AnalogInputEnable_Enable_Disable = 0;
        public const byte InputOutput_AnalogInputEnable_Enable_Enable = 1;
        public const byte InputOutput_AnalogInputEnable_Status_Failed = 0;
        public const byte InputOutput_AnalogInputEnable_Status_Success = 1;
        /// <summary>
        /// AnalogOutputScalingGet and AnalogOutputScalingSet report Failed 0 or Success 1, like the
        /// enable and get commands above.
        /// </summary>
        public const byte InputOutput_AnalogOutputScalingGet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputScalingGet_Status_Success = 1;
        public const byte InputOutput_AnalogOutputScalingSet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputScalingSet_Status_Success = 1;
        /// <summary>
        /// NautilusGPIO repeats the same sixteen Port names, A 0 to P 15, for every command that
        /// has a Port field. The copies are separate constants, so each command's set can change on
        /// its own.
        /// </summary>
        public const byte NautilusGPIO_GetPins_Port_A = 0;
        public const byte NautilusGPIO_GetPins_Port_B = 1;
        public const byte NautilusGPIO_GetPins_Port_C = 2;
        public const byte NautilusGPIO_GetPins_Port_D = 3;
        public const byte NautilusGPIO_GetPins_Port_E = 4;
        public const byte NautilusGPIO_GetPins_Port_F = 5;
        public const byte NautilusGPIO_GetPins_Port_G = 6;
        public const byte NautilusGPIO_GetPins_Port_H = 7;
        public const byte NautilusGPIO_GetPins_Port_I = 8;
        public const byte NautilusGPIO_GetPins_Port_J = 9;
        public const byte NautilusGPIO_GetPins_Port_K = 10;
        public const byte NautilusGPIO_GetPins_Port_L = 11;
        public const byte NautilusGPIO_GetPins_Port_M = 12;
        public const byte NautilusGPIO_GetPins_Port_N = 13;
        public const byte NautilusGPIO_GetPins_Port_O = 14;
        public const byte NautilusGPIO_GetPins_Port_P = 15;
        public const byte NautilusGPIO_ClearOutputPin_Port_A = 0;
        public const byte NautilusGPIO_ClearOutputPin_Port_B = 1;
        public const byte NautilusGPIO_ClearOutputPin_Port_C = 2;
        public const byte NautilusGPIO_ClearOutputPin_Port_D = 3;
        public const byte NautilusGPIO_ClearOutputPin_Port_E = 4;
        public const byte NautilusGPIO_ClearOutputPin_Port_F = 5;
        public const byte NautilusGPIO_ClearOutputPin_Port_G = 6;
        public const byte NautilusGPIO_ClearOutputPin_Port_H = 7;
        public const byte NautilusGPIO_ClearOutputPin_Port_I = 8;
        public const byte NautilusGPIO_ClearOutputPin_Port_J = 9;
        public const byte NautilusGPIO_ClearOutputPin_Port_K = 10;
        public const byte NautilusGPIO_ClearOutputPin_Port_L = 11;
        public const byte NautilusGPIO_ClearOutputPin_Port_M = 12;
        public const byte NautilusGPIO_ClearOutputPin_Port_N = 13;
        public const byte NautilusGPIO_ClearOutputPin_Port_O = 14;
        public const byte NautilusGPIO_ClearOutputPin_Port_P = 15;
        /// <summary>
        /// GPIO output statuses count from Ok 0, then PinNotOutput 1 and Na 2. A result of 0 here
        /// is the Ok name, the opposite of the Failed-at-0 rule used in most other groups.
        /// </summary>
        public const byte NautilusGPIO_ClearOutputPin_Status_Ok = 0;
        public const byte NautilusGPIO_ClearOutputPin_Status_PinNotOutput = 1;
        public const byte NautilusGPIO_ClearOutputPin_Status_Na = 2;
        public const byte NautilusGPIO_SetOutputPin_Port_A = 0;
        public const byte NautilusGPIO_SetOutputPin_Port_B = 1;
        public const byte NautilusGPIO_SetOutputPin_Port_C = 2;
        public const byte NautilusGPIO_SetOutputPin_Port_D = 3;
        public const byte NautilusGPIO_SetOutputPin_Port_E = 4;
        public const byte NautilusGPIO_SetOutputPin_Port_F = 5;
        public const byte NautilusGPIO_SetOutputPin_Port_G = 6;
        public const byte NautilusGPIO_SetOutputPin_Port_H = 7;
        public const byte NautilusGPIO_SetOutputPin_Port_I = 8;
        public const byte NautilusGPIO_SetOutputPin_Port_J = 9;
        public const byte NautilusGPIO_SetOutputPin_Port_K = 10;
        public const byte NautilusGPIO_SetOutputPin_Port_L = 11;
        public const byte NautilusGPIO_SetOutputPin_Port_M = 12;
        public const byte NautilusGPIO_SetOutputPin_Port_N = 13;
        public const byte NautilusGPIO_SetOutputPin_Port_O = 14;
        public const byte NautilusGPIO_SetOutputPin_Port_P = 15;
        /// <summary>
        /// SetOutputPin's status uses the same three numbers as ClearOutputPin, so one check can
        /// handle results from both commands.
        /// </summary>
        public const byte NautilusGPIO_SetOutputPin_Status_Ok = 0;
        public const byte NautilusGPIO_SetOutputPin_Status_PinNotOutput = 1;
        public const byte NautilusGPIO_SetOutputPin_Status_Na = 2;
        public const byte NautilusGPIO_ReadPin_Port_A = 0;
        public const byte NautilusGPIO_ReadPin_Port_B = 1;
        public const byte NautilusGPIO_ReadPin_Port_C = 2;
        public const byte NautilusGPIO_ReadPin_Port_D = 3;
        public const byte NautilusGPIO_ReadPin_Port_E = 4;
        public const byte NautilusGPIO_ReadPin_Port_F = 5;
        public const byte NautilusGPIO_ReadPin_Port_G = 6;
        public const byte NautilusGPIO_ReadPin_Port_H = 7;
        public const byte NautilusGPIO_ReadPin_Port_I = 8;
        public const byte NautilusGPIO_ReadPin_Port_J = 9;
        public const byte NautilusGPIO_ReadPin_Port_K = 10;
        public const byte NautilusGPIO_ReadPin_Port_L = 11;
        public const byte NautilusGPIO_ReadPin_Port_M = 12;
        public const byte NautilusGPIO_ReadPin_Port_N = 13;
        public const byte NautilusGPIO_ReadPin_Port_O = 14;
        public const byte NautilusGPIO_ReadPin_Port_P = 15;
        /// <summary>
        /// ReadPin's Status names a pin's direction, Output 0 or Input 1, with Na 2. Here 0 is a
        /// direction, not a failure.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Status_Output = 0;
        public const byte NautilusGPIO_ReadPin_Status_Input = 1;
        public const byte NautilusGPIO_ReadPin_Status_Na = 2;
        /// <summary>
        /// The Value field is Cleared 0 or Set 1. ReadPort's Status and Value sets below repeat
        /// both patterns.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Value_Cleared = 0;
        public const byte NautilusGPIO_ReadPin_Value_Set = 1;
        public const byte NautilusGPIO_ReadPort_Port_A = 0;
        public const byte NautilusGPIO_ReadPort_Port_B = 1;
        public const byte NautilusGPIO_ReadPort_Port_C = 2;
        public const byte NautilusGPIO_ReadPort_Port_D = 3;
        public const byte NautilusGPIO_ReadPort_Port_E = 4;
        public const byte NautilusGPIO_ReadPort_Port_F = 5;
        public const byte NautilusGPIO_ReadPort_Port_G = 6;
        public const byte NautilusGPIO_ReadPort_Port_H = 7;
        public const byte NautilusGPIO_ReadPort_Port_I = 8;
        public const byte NautilusGPIO_ReadPort_Port_J = 9;
        public const byte NautilusGPIO_ReadPort_Port_K = 10;
        public const byte NautilusGPIO_ReadPort_Port_L = 11;
        public const byte NautilusGPIO_ReadPort_Port_M = 12;
        public const byte NautilusGPIO_ReadPort_Port_N = 13;
        public const byte NautilusGPIO_ReadPort_Port_O = 14;
        public const byte NautilusGPIO_ReadPort_Port_P = 15;
        public const byte NautilusGPIO_ReadPort_Status_Output = 0;
        public const byte NautilusGPIO_ReadPort_Status_Input = 1;
        public const byte NautilusGPIO_ReadPort_Status_Na = 2;
        public const byte NautilusGPIO_ReadPort_Value_Cleared = 0;
        public const byte NautilusGPIO_ReadPort_Value_Set = 1;
        public const byte NautilusGPIO_ConfigurePin_Port_A = 0;
        public const byte NautilusGPIO_ConfigurePin_Port_B = 1;
        public const byte NautilusGPIO_ConfigurePin_Port_C = 2;
        public const byte NautilusGPIO_ConfigurePin_Port_D = 3;
        public const byte NautilusGPIO_ConfigurePin_Port_E = 4;
        public const byte NautilusGPIO_ConfigurePin_Port_F = 5;
        public const byte NautilusGPIO_ConfigurePin_Port_G = 6;
        public const byte NautilusGPIO_ConfigurePin_Port_H = 7;
        public const byte NautilusGPIO_ConfigurePin_Port_I = 8;
        public const byte NautilusGPIO_ConfigurePin_Port_J = 9;
        public const byte NautilusGPIO_ConfigurePin_Port_K = 10;
        public const byte NautilusGPIO_ConfigurePin_Port_L = 11;
        public const byte NautilusGPIO_ConfigurePin_Port_M = 12;
        public const byte NautilusGPIO_ConfigurePin_Port_N = 13;
        public const byte NautilusGPIO_ConfigurePin_Port_O = 14;
        public const byte NautilusGPIO_ConfigurePin_Port_P = 15;
        /// <summary>
        /// ConfigurePin's Config values 0 to 5 name three input modes followed by three output
        /// modes. ReadPinConfig and ReadPortConfig reuse the same six numbers, so a value read back
        /// can be compared directly with the value written.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Config_InputFloating = 0;
        public const byte NautilusGPIO_ConfigurePin_Config_InputPullUp = 1;
        public const byte NautilusGPIO_ConfigurePin_Config_InputPullDown = 2;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainNoPull = 3;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainPullUp = 4;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputPushPull = 5;
        /// <summary>
        /// ConfigurePin's Status puts NotSupported at 1, between Ok 0 and Na 2.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Status_Ok = 0;
        public const byte NautilusGPIO_ConfigurePin_Status_NotSupported = 1;
        public const byte NautilusGPIO_ConfigurePin_Status_Na = 2;
        public const byte NautilusGPIO_ReadPinConfig_Port_A = 0;
        public const byte NautilusGPIO_ReadPinConfig_Port_B = 1;
        public const byte NautilusGPIO_ReadPinConfig_Port_C = 2;
        public const byte NautilusGPIO_ReadPinConfig_Port_D = 3;
        public const byte NautilusGPIO_ReadPinConfig_Port_E = 4;
        public const byte NautilusGPIO_ReadPinConfig_Port_F = 5;
        public const byte NautilusGPIO_ReadPinConfig_Port_G = 6;
        public const byte NautilusGPIO_ReadPinConfig_Port_H = 7;
        public const byte NautilusGPIO_ReadPinConfig_Port_I = 8;
        public const byte NautilusGPIO_ReadPinConfig_Port_J = 9;
        public const byte NautilusGPIO_ReadPinConfig_Port_K = 10;
        public const byte NautilusGPIO_ReadPinConfig_Port_L = 11;
        public const byte NautilusGPIO_ReadPinConfig_Port_M = 12;
        public const byte NautilusGPIO_ReadPinConfig_Port_N = 13;
        public const byte NautilusGPIO_ReadPinConfig_Port_O = 14;
        public const byte NautilusGPIO_ReadPinConfig_Port_P = 15;
        /// <summary>
        /// ReadPinConfig and ReadPortConfig put Na at 1, not at 2 as ConfigurePin and the
        /// pin-output commands do. One Na constant cannot serve every GPIO command.
        /// </summary>
        public const byte NautilusGPIO_ReadPinConfig_Status_Ok = 0;
        public const byte NautilusGPIO_ReadPinConfig_Status_Na = 1;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputFloating = 0;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullUp = 1;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullDown = 2;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainNoPull = 3;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainPullUp = 4;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputPushPull = 5;
        public const byte NautilusGPIO_ReadPortConfig_Port_A = 0;
        public const byte NautilusGPIO_ReadPortConfig_Port_B = 1;
        public const byte NautilusGPIO_ReadPortConfig_Port_C = 2;
        public const byte NautilusGPIO_ReadPortConfig_Port_D = 3;
        public const byte NautilusGPIO_ReadPortConfig_Port_E = 4;
        public const byte NautilusGPIO_ReadPortConfig_Port_F = 5;
        public const byte NautilusGPIO_ReadPortConfig_Port_G = 6;
        public const byte NautilusGPIO_ReadPortConfig_Port_H = 7;
        public const byte NautilusGPIO_ReadPortConfig_Port_I = 8;
        public const byte NautilusGPIO_ReadPortConfig_Port_J = 9;
        public const byte NautilusGPIO_ReadPortConfig_Port_K = 10;
        public const byte NautilusGPIO_ReadPortConfig_Port_L = 11;
        public const byte NautilusGPIO_ReadPortConfig_Port_M = 12;
        public const byte NautilusGPIO_ReadPortConfig_Port_N = 13;
        public const byte NautilusGPIO_ReadPortConfig_Port_O = 14;
        public const byte NautilusGPIO_ReadPortConfig_Port_P = 15;
        public const byte NautilusGPIO_ReadPortConfig_Status_Ok = 0;
        public const byte NautilusGPIO_ReadPortConfig_Status_Na = 1;
        public const byte NautilusGPIO_ReadPortConfig_Config_InputFloating = 0;
        public const byte NautilusGPIO_ReadPortConfig_Config_InputPullUp = 1;
        public const byte NautilusGPIO_ReadPortConfig_Config_InputPullDown = 2;
        public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainNoPull = 3;
        public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainPullUp = 4;
        public const byte NautilusGPIO_ReadPortConfig_Config_OutputPushPull = 5;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_A = 0;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_B = 1;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_C = 2;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_D = 3;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_E = 4;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_F = 5;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_G = 6;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_H = 7;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_I = 8;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_J = 9;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_K = 10;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_L = 11;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_M = 12;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_N = 13;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_O = 14;
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_P = 15;
        /// <summary>
        /// ConfigurePinPeriph's Config chooses Gpio 0 or Peripheral 1. Its Status has Ok 0 and Na
        /// 1, the same as ReadPinPeriph and ReadPortPeriph.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePinPeriph_Config_Gpio = 0;
        public const byte NautilusGPIO_ConfigurePinPeriph_Config_Peripheral = 1;
        public const byte NautilusGPIO_ConfigurePinPeriph_Status_Ok = 0;
        public const byte NautilusGPIO_ConfigurePinPeriph_Status_Na = 1;
        public const byte NautilusGPIO_ReadPinPeriph_Port_A = 0;
        public const byte NautilusGPIO_ReadPinPeriph_Port_B = 1;
        public const byte NautilusGPIO_ReadPinPeriph_Port_C = 2;
        public const byte NautilusGPIO_ReadPinPeriph_Port_D = 3;
        public const byte NautilusGPIO_ReadPinPeriph_Port_E = 4;
        public const byte NautilusGPIO_ReadPinPeriph_Port_F = 5;
        public const byte NautilusGPIO_ReadPinPeriph_Port_G = 6;
        public const byte NautilusGPIO_ReadPinPeriph_Port_H = 7;
        public const byte NautilusGPIO_ReadPinPeriph_Port_I = 8;
        public const byte NautilusGPIO_ReadPinPeriph_Port_J = 9;
        public const byte NautilusGPIO_ReadPinPeriph_Port_K = 10;
        public const byte NautilusGPIO_ReadPinPeriph_Port_L = 11;
        public const byte NautilusGPIO_ReadPinPeriph_Port_M = 12;
        public const byte NautilusGPIO_ReadPinPeriph_Port_N = 13;
        public const byte NautilusGPIO_ReadPinPeriph_Port_O = 14;
        public const byte NautilusGPIO_ReadPinPeriph_Port_P = 15;
        public const byte NautilusGPIO_ReadPinPeriph_Status_Ok = 0;
        public const byte NautilusGPIO_ReadPinPeriph_Status_Na = 1;
        public const byte NautilusGPIO_ReadPinPeriph_Config_Gpio = 0;
        public const byte NautilusGPIO_ReadPinPeriph_Config_Peripheral = 1;
        public const byte NautilusGPIO_ReadPortPeriph_Port_A = 0;
        public const byte NautilusGPIO_ReadPortPeriph_Port_B = 1;
        public const byte NautilusGPIO_ReadPortPeriph_Port_C = 2;
        public const byte NautilusGPIO_ReadPortPeriph_Port_D = 3;
        public const byte NautilusGPIO_ReadPortPeriph_Port_E = 4;
        public const byte NautilusGPIO_ReadPortPeriph_Port_F = 5;
        public const byte NautilusGPIO_ReadPortPeriph_Port_G = 6;
        public const byte NautilusGPIO_ReadPortPeriph_Port_H = 7;
        public const byte NautilusGPIO_ReadPortPeriph_Port_I = 8;
        public const byte NautilusGPIO_ReadPortPeriph_Port_J = 9;
        public const byte NautilusGPIO_ReadPortPeriph_Port_K = 10;
        public const byte NautilusGPIO_ReadPortPeriph_Port_L = 11;
        public const byte NautilusGPIO_ReadPortPeriph_Port_M = 12;
        public const byte NautilusGPIO_ReadPortPeriph_Port_N = 13;
        public const byte NautilusGPIO_ReadPortPeriph_Port_O = 14;
        public const byte NautilusGPIO_ReadPortPeriph_Port_P = 15;
        public const byte NautilusGPIO_ReadPortPeriph_Status_Ok = 0;
        public const byte NautilusGPIO_ReadPortPeriph_Status_Na = 1;
        public const byte NautilusGPIO_ReadPortPeriph_Config_Gpio = 0;
        public const byte NautilusGPIO_ReadPortPeriph_Config_Peripheral = 1;
        /// <summary>
        /// Every CodecControl status, for Read, Write, ReadArray, WriteArray and Reset, names Ok 0
        /// and Failed 1. This is the reverse of the AudioManager and Flash groups.
        /// </summary>
        public const byte CodecControl_Read_Status_Ok = 0;
        public const byte CodecControl_Read_Status_Failed = 1;
        public const byte CodecControl_Write_Status_Ok = 0;
        public const byte CodecControl_Write_Status_Failed = 1;
        public const byte CodecControl_ReadArray_Status_Ok = 0;
        public const byte CodecControl_ReadArray_Status_Failed = 1;
        public const byte CodecControl_WriteArray_Status_Ok = 0;
        public const byte CodecControl_WriteArray_Status_Failed = 1;
        public const byte CodecControl_Reset_Status_Ok = 0;
        public const byte CodecControl_Reset_Status_Failed = 1;
        /// <summary>
        /// SelfTest's WatchdogInfo State is Disabled 0 or Enabled 1. The SafeModeInfo and
        /// RunAwayTest States are Normal 0 or Safemode 1.
        /// </summary>
        public const byte SelfTest_WatchdogInfo_State_Disabled = 0;
        public const byte SelfTest_WatchdogInfo_State_Enabled = 1;
        public const byte SelfTest_SafeModeInfo_State_Normal = 0;
        public const byte SelfTest_SafeModeInfo_State_Safemode = 1;
        /// <summary>
        /// DeviceFirmwareVersion Status is Unsupported 0 or Supported 1.
        /// </summary>
        public const byte SelfTest_DeviceFirmwareVersion_Status_Unsupported = 0;
        public const byte SelfTest_DeviceFirmwareVersion_Status_Supported = 1;
        /// <summary>
        /// DeviceIntegrity has three states: Pending 0, Ok 1 and Fail 2. Fail is 2, not 0, and 0
        /// names Pending, so treating 0 as failure would misread it.
        /// </summary>
        public const byte SelfTest_DeviceIntegrity_Status_Pending = 0;
        public const byte SelfTest_DeviceIntegrity_Status_Ok = 1;
        public const byte SelfTest_DeviceIntegrity_Status_Fail = 2;
        public const byte SelfTest_RunAwayTest_State_Normal = 0;
        public const byte SelfTest_RunAwayTest_State_Safemode = 1;
        /// <summary>
        /// Spi Open takes Mode 0 to 3, each named after its own number.
        /// </summary>
        public const byte Spi_Open_Mode_Mode0 = 0;
        public const byte Spi_Open_Mode_Mode1 = 1;
        public const byte Spi_Open_Mode_Mode2 = 2;
        public const byte Spi_Open_Mode_Mode3 = 3;
        public const byte Spi_Open_Status_Failed = 0;
        public const byte Spi_Open_Status_Success = 1;
        /// <summary>
        /// IsOpen answers Closed 0 or Open 1. Transfer, Transmit and Receive each report Failed 0
        /// or Success 1.
        /// </summary>
        public const byte Spi_IsOpen_Status_Closed = 0;
        public const byte Spi_IsOpen_Status_Open = 1;
        public const byte Spi_Transfer_Status_Failed = 0;
        public const byte Spi_Transfer_Status_Success = 1;
        public const byte Spi_Transmit_Status_Failed = 0;
        public const byte Spi_Transmit_Status_Success = 1;
        public const byte Spi_Receive_Status_Failed = 0;
        public const byte Spi_Receive_Status_Success = 1;
        /// <summary>
        /// The SettingsInterface write, read, RestoreFactory, Open, Close, ReadCollectionSize and
        /// ReadKeySize statuses all use Failed 0 / Success 1.
        /// </summary>
        public const byte SettingsInterface_Write_Status_Failed = 0;
        public const byte SettingsInterface_Write_Status_Success = 1;
        public const byte SettingsInterface_WriteArray_Status_Failed = 0;
        public const byte SettingsInterface_WriteArray_Status_Success = 1;
        public const byte SettingsInterface_WriteByteArray_Status_Failed = 0;
        public const byte SettingsInterface_WriteByteArray_Status_Success = 1;
        public const byte SettingsInterface_Read_Status_Failed = 0;
        public const byte SettingsInterface_Read_Status_Success = 1;
        public const byte SettingsInterface_ReadArray_Status_Failed = 0;
        public const byte SettingsInterface_ReadArray_Status_Success = 1;
        public const byte SettingsInterface_ReadByteArray_Status_Failed = 0;
        public const byte SettingsInterface_ReadByteArray_Status_Success = 1;
        public const byte SettingsInterface_RestoreFactory_Status_Failed = 0;
        public const byte SettingsInterface_RestoreFactory_Status_Success = 1;
        /// <summary>
        /// Validate's Collection field has one named value, All 255, the largest byte value. The
        /// numbers 0 to 254 have no names here.
        /// </summary>
        public const byte SettingsInterface_Validate_Collection_All = 255;
        /// <summary>
        /// Validate's Status adds Inaccessible 2 after Invalid 0 and Valid 1, so only 1 names a
        /// valid result.
        /// </summary>
        public const byte SettingsInterface_Validate_Status_Invalid = 0;
        public const byte SettingsInterface_Validate_Status_Valid = 1;
        public const byte SettingsInterface_Validate_Status_Inaccessible = 2;
        public const byte SettingsInterface_Open_Status_Failed = 0;
        public const byte SettingsInterface_Open_Status_Success = 1;
        public const byte SettingsInterface_Close_Status_Failed = 0;
        public const byte SettingsInterface_Close_Status_Success = 1;
        public const byte SettingsInterface_ReadCollectionSize_Status_Failed = 0;
        public const byte SettingsInterface_ReadCollectionSize_Status_Success = 1;
        public const byte SettingsInterface_ReadKeySize_Status_Failed = 0;
        public const byte SettingsInterface_ReadKeySize_Status_Success = 1;
        /// <summary>
        /// ExternalFlash's Write, Read, ErasePage, EraseAll, AddressInfo and GetPageCrc report
        /// Failed 0 or Success 1.
        /// </summary>
        public const byte ExternalFlash_Write_Status_Failed = 0;
        public const byte ExternalFlash_Write_Status_Success = 1;
        public const byte ExternalFlash_Read_Status_Failed = 0;
        public const byte ExternalFlash_Read_Status_Success = 1;
        public const byte ExternalFlash_ErasePage_Status_Failed = 0;
        public const byte ExternalFlash_ErasePage_Status_Success = 1;
        public const byte ExternalFlash_EraseAll_Status_Failed = 0;
        public const byte ExternalFlash_EraseAll_Status_Success = 1;
        public const byte ExternalFlash_AddressInfo_Status_Failed = 0;
        public const byte ExternalFlash_AddressInfo_Status_Success = 1;
        public const byte ExternalFlash_GetPageCrc_Status_Failed = 0;
        public const byte ExternalFlash_GetPageCrc_Status_Success = 1;
        /// <summary>
        /// ReadJedec adds Unsupported 2 to the usual Failed/Success pair.
        /// </summary>
        public const byte ExternalFlash_ReadJedec_Status_Failed = 0;
        public const byte ExternalFlash_ReadJedec_Status_Success = 1;
        public const byte ExternalFlash_ReadJedec_Status_Unsupported = 2;
        /// <summary>
        /// TextStream Info's State adds Busy 2 after Disabled 0 and Enabled 1. Enable's request
        /// field uses Disable 0 / Enable 1, and the Enable, Write and Read statuses use Failed 0 /
        /// Success 1.
        /// </summary>
        public const byte TextStream_Info_State_Disabled = 0;
        public const byte TextStream_Info_State_Enabled = 1;
        public const byte TextStream_Info_State_Busy = 2;
        public const byte TextStream_Enable_Enable_Disable = 0;
        public const byte TextStream_Enable_Enable_Enable = 1;
        public const byte TextStream_Enable_Status_Failed = 0;
        public const byte TextStream_Enable_Status_Success = 1;
        public const byte TextStream_Write_Status_Failed = 0;
        public const byte TextStream_Write_Status_Success = 1;
        public const byte TextStream_Read_Status_Failed = 0;
        public const byte TextStream_Read_Status_Success = 1;
        /// <summary>
        /// CsrDfu's GetStatus Mode and its Upload and Download Error sets are uint, while the Open
        /// and Close Status constants stay byte. Because a uint constant has no implicit conversion
        /// to byte, storing one in a byte needs an explicit cast. Mode runs from DfumodeOff 0 to
        /// DfumodeOpenbusy 6.
        /// </summary>
        public const uint CsrDfu_GetStatus_Mode_DfumodeOff = 0;
        public const uint CsrDfu_GetStatus_Mode_DfumodeIdle = 1;
        public const uint CsrDfu_GetStatus_Mode_DfumodeUpload = 2;
        public const uint CsrDfu_GetStatus_Mode_DfumodeDownload = 3;
        public const uint CsrDfu_GetStatus_Mode_DfumodeError = 4;
        public const uint CsrDfu_GetStatus_Mode_DfumodeSuccess = 5;
        public const uint CsrDfu_GetStatus_Mode_DfumodeOpenbusy = 6;
        public const byte CsrDfu_Open_Status_Failed = 0;
        public const byte CsrDfu_Open_Status_Success = 1;
        /// <summary>
        /// Upload's Error names Ok 0, Busy 1 and NoSupport 2. Download's Error repeats these and
        /// adds Lowbatt 3. In both sets, 0 means no error.
        /// </summary>
        public const uint CsrDfu_Upload_Error_UploaderrorOk = 0;
        public const uint CsrDfu_Upload_Error_UploaderrorBusy = 1;
        public const uint CsrDfu_Upload_Error_UploaderrorNoSupport = 2;
        public const uint CsrDfu_Download_Error_DownloaderrorOk = 0;
        public const uint CsrDfu_Download_Error_DownloaderrorBusy = 1;
        public const uint CsrDfu_Download_Error_DownloaderrorNoSupport = 2;
        public const uint CsrDfu_Download_Error_DownloaderrorLowbatt = 3;
        public const byte CsrDfu_Close_Status_Failed = 0;
        public const byte CsrDfu_Close_Status_Success = 1;
        /// <summary>
        /// CsrPs GetStatus Mode is byte, unlike CsrDfu's uint Mode, and names Off 0, Busy 1 and
        /// Ready 2.
        /// </summary>
        public const byte CsrPs_GetStatus_Mode_PsmodeOff = 0;
        public const byte CsrPs_GetStatus_Mode_PsmodeBusy = 1;
        public const byte CsrPs_GetStatus_Mode_PsmodeReady = 2;
        public const byte CsrPs_Open_Status_Failed = 0;
        public const byte CsrPs_Open_Status_Success = 1;
        public const byte CsrPs_Close_Status_Failed = 0;
        public const byte CsrPs_Close_Status_Success = 1;
        /// <summary>
        /// CsrPs Set has two result fields. One is a byte Status with Ok 0 / Error 1; the other is
        /// a ushort BccmdStatus with ten names, from Ok 0 to PermissionDenied 9. Both start with Ok
        /// at 0.
        /// </summary>
        public const byte CsrPs_Set_Status_Ok = 0;
        public const byte CsrPs_Set_Status_Error = 1;
        public const ushort CsrPs_Set_BccmdStatus_Ok = 0;
        public const ushort CsrPs_Set_BccmdStatus_NoSuchVarid = 1;
        public const ushort CsrPs_Set_BccmdStatus_TooBig = 2;
        public const ushort CsrPs_Set_BccmdStatus_NoValue = 3;
        public const ushort CsrPs_Set_BccmdStatus_BadReq = 4;
        public const ushort CsrPs_Set_BccmdStatus_NoAccess = 5;
        public const ushort CsrPs_Set_BccmdStatus_ReadOnly = 6;
        public const ushort CsrPs_Set_BccmdStatus_WriteOnly = 7;
        public const ushort CsrPs_Set_BccmdStatus_Error = 8;
        public const ushort CsrPs_Set_BccmdStatus_PermissionDenied = 9;
        /// <summary>
        /// Get repeats Set's two result sets value for value, as separate constants.
        /// </summary>
        public const byte CsrPs_Get_Status_Ok = 0;
        public const byte CsrPs_Get_Status_Error = 1;
        public const ushort CsrPs_Get_BccmdStatus_Ok = 0;
        public const ushort CsrPs_Get_BccmdStatus_NoSuchVarid = 1;
        public const ushort CsrPs_Get_BccmdStatus_TooBig = 2;
        public const ushort CsrPs_Get_BccmdStatus_NoValue = 3;
        public const ushort CsrPs_Get_BccmdStatus_BadReq = 4;
        public const ushort CsrPs_Get_BccmdStatus_NoAccess = 5;
        public const ushort CsrPs_Get_BccmdStatus_ReadOnly = 6;
        public const ushort CsrPs_Get_BccmdStatus_WriteOnly = 7;
        public const ushort CsrPs_Get_BccmdStatus_Error = 8;
        public const ushort CsrPs_Get_BccmdStatus_PermissionDenied = 9;
        /// <summary>
        /// CsrBcsp reverses the usual pattern throughout. GetLinkStatus names Up 0 and Down 1, and
        /// HciCmd, BcCmd and VmSendMsg name Success 0 and Failed 1.
        /// </summary>
        public const byte CsrBcsp_GetLinkStatus_Status_Up = 0;
        public const byte CsrBcsp_GetLinkStatus_Status_Down = 1;
        public const byte CsrBcsp_HciCmd_Status_Success = 0;
        public const byte CsrBcsp_HciCmd_Status_Failed = 1;
        public const byte CsrBcsp_BcCmd_Status_Success = 0;
        public const byte CsrBcsp_BcCmd_Status_Failed = 1;
        public const byte CsrBcsp_VmSendMsg_Status_Success = 0;
        public const byte CsrBcsp_VmSendMsg_Status_Failed = 1;
        /// <summary>
        /// AuroraConnection's commands from MicVolChange to LinksBLESystemModeChange each use
        /// Failed 0 / Success 1.
        /// </summary>
        public const byte AuroraConnection_MicVolChange_Status_Failed = 0;
        public const byte AuroraConnection_MicVolChange_Status_Success = 1;
        public const byte AuroraConnection_MicVolChangeRel_Status_Failed = 0;
        public const byte AuroraConnection_MicVolChangeRel_Status_Success = 1;
        public const byte AuroraConnection_MasterStart_Status_Failed = 0;
        public const byte AuroraConnection_MasterStart_Status_Success = 1;
        public const byte AuroraConnection_LinksBLEStart_Status_Failed = 0;
        public const byte AuroraConnection_LinksBLEStart_Status_Success = 1;
        public const byte AuroraConnection_LinksBLEStop_Status_Failed = 0;
        public const byte AuroraConnection_LinksBLEStop_Status_Success = 1;
        public const byte AuroraConnection_LinksBLEPairingEnable_Status_Failed = 0;
        public const byte AuroraConnection_LinksBLEPairingEnable_Status_Success = 1;
        public const byte AuroraConnection_LinksBLEPairingClear_Status_Failed = 0;
        public const byte AuroraConnection_LinksBLEPairingClear_Status_Success = 1;
        public const byte AuroraConnection_LinksBLESystemModeChange_Status_Failed = 0;
        public const byte AuroraConnection_LinksBLESystemModeChange_Status_Success = 1;
        /// <summary>
        /// HISendBasicControlCommand's CommandID starts at 1, ChangeProgram, and ends at 5,
        /// DeactivateSource. 0 has no name, so a zeroed CommandID matches none of them.
        /// </summary>
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeProgram = 1;
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeVolume = 2;
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeMuteState = 3;
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandActivateSource = 4;
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandDeactivateSource = 5;
        public const byte AuroraConnection_HISendBasicControlCommand_Status_Failed = 0;
        public const byte AuroraConnection_HISendBasicControlCommand_Status_Success = 1;
        public const byte AuroraConnection_InfoAuroraFWVersion_Status_Failed = 0;
        public const byte AuroraConnection_InfoAuroraFWVersion_Status_Success = 1;
        /// <summary>
        /// DebugOutput's Enable field is False 0 or True 1. AuroraAudio's DebugOutput uses the same
        /// two values.
        /// </summary>
        public const byte AuroraConnection_DebugOutput_Enable_False = 0;
        public const byte AuroraConnection_DebugOutput_Enable_True = 1;
        /// <summary>
        /// The AuroraAudio commands that take settings have two status sets, InStatus and Status,
        /// both Failed 0 / Success 1. Keeping them separate shows which of the two fields reported
        /// the failure.
        /// </summary>
        public const byte AuroraAudio_InfoVersion_Status_Failed = 0;
        public const byte AuroraAudio_InfoVersion_Status_Success = 1;
        public const byte AuroraAudio_InfoCompatibility_InStatus_Failed = 0;
        public const byte AuroraAudio_InfoCompatibility_InStatus_Success = 1;
        public const byte AuroraAudio_InfoCompatibility_Status_Failed = 0;
        public const byte AuroraAudio_InfoCompatibility_Status_Success = 1;
        public const byte AuroraAudio_AudioReset_Status_Failed = 0;
        public const byte AuroraAudio_AudioReset_Status_Success = 1;
        /// <summary>
        /// AudioSetupAudioInput's I2SConfig runs from 0 to 6: the five AudioManager values plus
        /// MonoBidirectional 5 and StereoBidirectional 6.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Disable = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Left = 1;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Right = 2;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Mono = 3;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Stereo = 4;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_MonoBidirectional = 5;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_StereoBidirectional = 6;
        /// <summary>
        /// I2SWidth numbers I2s16Bits 0, I2s24Bits 1 and I2s32Bits 2, like AuroraSettings
        /// StartMICtoI2S.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s16Bits = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s24Bits = 1;
        public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s32Bits = 2;
        public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Disable = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Passthrough = 1;
        public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_AutoLevelControl = 2;
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Disable = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Passthrough = 1;
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Dir = 2;
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Omni = 3;
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_EnhancedOmni = 4;
        public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Success = 1;
        public const byte AuroraAudio_AudioSetupAudioInput_Status_Failed = 0;
        public const byte AuroraAudio_AudioSetupAudioInput_Status_Success = 1;
        public const byte AuroraAudio_AudioClearAudioInput_Status_Failed = 0;
        public const byte AuroraAudio_AudioClearAudioInput_Status_Success = 1;
        /// <summary>
        /// AudioMixerOutConfig chooses MixerOutput0 to MixerOutput2 with the values 0 to 2.
        /// </summary>
        public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput0 = 0;
        public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput1 = 1;
        public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput2 = 2;
        public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Success = 1;
        public const byte AuroraAudio_AudioMixerOutConfig_Status_Failed = 0;
        public const byte AuroraAudio_AudioMixerOutConfig_Status_Success = 1;
        public const byte AuroraAudio_AudioPlay_Status_Failed = 0;
        public const byte AuroraAudio_AudioPlay_Status_Success = 1;
        public const byte AuroraAudio_AudioMute_Status_Failed = 0;
        public const byte AuroraAudio_AudioMute_Status_Success = 1;
        /// <summary>
        /// AudioStartOutputI2S repeats the seven I2SConfig values and three I2SWidth values of the
        /// input setup as its own constants.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Disable = 0;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Left = 1;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Right = 2;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Mono = 3;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Stereo = 4;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_MonoBidirectional = 5;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_StereoBidirectional = 6;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s16Bits = 0;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s24Bits = 1;
        public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s32Bits = 2;
        public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Success = 1;
        public const byte AuroraAudio_AudioStartOutputI2S_Status_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputI2S_Status_Success = 1;
        public const byte AuroraAudio_AudioStopOutputI2S_Status_Failed = 0;
        public const byte AuroraAudio_AudioStopOutputI2S_Status_Success = 1;
        /// <summary>
        /// AudioStartOutputOBLE's Content, Codec, Rate and Channels copy the AudioManager Configure
        /// OBLE sets, with Channels again starting at 1.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Phone = 0;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Tv = 1;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_RemoteMic = 2;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_WideBandSpeech = 3;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_LineInput = 4;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_A2dp = 5;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Telecoil = 6;
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Fm = 7;
        public const byte AuroraAudio_AudioStartOutputOBLE_Codec_None = 0;
        public const byte AuroraAudio_AudioStartOutputOBLE_Codec_G722 = 1;
        public const byte AuroraAudio_AudioStartOutputOBLE_Codec_Celt = 2;
        public const byte AuroraAudio_AudioStartOutputOBLE_Rate_F20000 = 0;
        public const byte AuroraAudio_AudioStartOutputOBLE_Rate_F25000 = 1;
        public const byte AuroraAudio_AudioStartOutputOBLE_Channels_Mono = 1;
        public const byte AuroraAudio_AudioStartOutputOBLE_Channels_Stereo = 2;
        public const byte AuroraAudio_AudioStartOutputOBLE_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputOBLE_InStatus_Success = 1;
        public const byte AuroraAudio_AudioStartOutputOBLE_Status_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputOBLE_Status_Success = 1;
        public const byte AuroraAudio_AudioStopOutputOBLE_Status_Failed = 0;
        public const byte AuroraAudio_AudioStopOutputOBLE_Status_Success = 1;
        public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Success = 1;
        public const byte AuroraAudio_AudioStartOutputDDC_Status_Failed = 0;
        public const byte AuroraAudio_AudioStartOutputDDC_Status_Success = 1;
        public const byte AuroraAudio_AudioStopOutputDDC_Status_Failed = 0;
        public const byte AuroraAudio_AudioStopOutputDDC_Status_Success = 1;
        /// <summary>
        /// AudioSetSampleRate's SampleRate set is ushort, while its Mode and status sets are byte.
        /// The five rates are numbered 0 to 4 in the same order as AuroraSettings I2sSampleRate.
        /// </summary>
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s8Khz = 0;
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s16Khz = 1;
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s32Khz = 2;
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s441Khz = 3;
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s48Khz = 4;
        public const byte AuroraAudio_AudioSetSampleRate_Mode_Synchronous = 0;
        public const byte AuroraAudio_AudioSetSampleRate_Mode_Asynchronous = 1;
        public const byte AuroraAudio_AudioSetSampleRate_InStatus_Failed = 0;
        public const byte AuroraAudio_AudioSetSampleRate_InStatus_Success = 1;
        public const byte AuroraAudio_AudioSetSampleRate_Status_Failed = 0;
        public const byte AuroraAudio_AudioSetSampleRate_Status_Success = 1;
        public const byte AuroraAudio_AudioGetErrorEventCode_Status_Failed = 0;
        public const byte AuroraAudio_AudioGetErrorEventCode_Status_Success = 1;
        /// <summary>
        /// AudioSetOutputContent's Content is ushort, unlike the byte Content sets that have the
        /// same eight names and numbers. Its Status stays byte.
        /// </summary>
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Phone = 0;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Tv = 1;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_RemoteMic = 2;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_WideBandSpeech = 3;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_LineInput = 4;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_A2dp = 5;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Telecoil = 6;
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Fm = 7;
        public const byte AuroraAudio_AudioSetOutputContent_Status_Failed = 0;
        public const byte AuroraAudio_AudioSetOutputContent_Status_Success = 1;
        public const byte AuroraAudio_DebugOutput_Enable_False = 0;
        public const byte AuroraAudio_DebugOutput_Enable_True = 1;
        /// <summary>
        /// Aurora's chip, status, interrupt, FIFO, Start, Stop and WriteMessage commands each use
        /// Failed 0 / Success 1.
        /// </summary>
        public const byte Aurora_ReadChipId_Status_Failed = 0;
        public const byte Aurora_ReadChipId_Status_Success = 1;
        public const byte Aurora_ReadStatus_Status_Failed = 0;
        public const byte Aurora_ReadStatus_Status_Success = 1;
        public const byte Aurora_WriteClearInterrupt_Status_Failed = 0;
        public const byte Aurora_WriteClearInterrupt_Status_Success = 1;
        public const byte Aurora_WriteCmdDataWritten_Status_Failed = 0;
        public const byte Aurora_WriteCmdDataWritten_Status_Success = 1;
        public const byte Aurora_WriteReqFreeSize_Status_Failed = 0;
        public const byte Aurora_WriteReqFreeSize_Status_Success = 1;
        public const byte Aurora_WriteReqMaxSize_Status_Failed = 0;
        public const byte Aurora_WriteReqMaxSize_Status_Success = 1;
        public const byte Aurora_WriteFifo_Status_Failed = 0;
        public const byte Aurora_WriteFifo_Status_Success = 1;
        public const byte Aurora_ReadFifo_Status_Failed = 0;
        public const byte Aurora_ReadFifo_Status_Success = 1;
        public const byte Aurora_Start_Status_Failed = 0;
        public const byte Aurora_Start_Status_Success = 1;
        public const byte Aurora_Stop_Status_Failed = 0;
        public const byte Aurora_Stop_Status_Success = 1;
        public const byte Aurora_WriteMessage_Status_Failed = 0;
        public const byte Aurora_WriteMessage_Status_Success = 1;
        /// <summary>
        /// WriteEndpoint names sixteen endpoints: System 0, Xble 1, Audio 2, Gatt 3, then Ep4 to
        /// Ep15, numbered as their names say. ReadEndpoint repeats the same sixteen.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_System = 0;
        public const byte Aurora_WriteEndpoint_Endpoint_Xble = 1;
        public const byte Aurora_WriteEndpoint_Endpoint_Audio = 2;
        public const byte Aurora_WriteEndpoint_Endpoint_Gatt = 3;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep4 = 4;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep5 = 5;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep6 = 6;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep7 = 7;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep8 = 8;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep9 = 9;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep10 = 10;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep11 = 11;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep12 = 12;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep13 = 13;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep14 = 14;
        public const byte Aurora_WriteEndpoint_Endpoint_Ep15 = 15;
        public const byte Aurora_WriteEndpoint_Status_Failed = 0;
        public const byte Aurora_WriteEndpoint_Status_Success = 1;
        /// <summary>
        /// WriteEndpoint has an Error field beside its Status, naming Na 0, NotOpen 1, LinkDown 2
        /// and Parameters 3. Here 0 is the name with no error.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Error_Na = 0;
        public const byte Aurora_WriteEndpoint_Error_NotOpen = 1;
        public const byte Aurora_WriteEndpoint_Error_LinkDown = 2;
        public const byte Aurora_WriteEndpoint_Error_Parameters = 3;
        public const byte Aurora_ReadEndpoint_Endpoint_System = 0;
        public const byte Aurora_ReadEndpoint_Endpoint_Xble = 1;
        public const byte Aurora_ReadEndpoint_Endpoint_Audio = 2;
        public const byte Aurora_ReadEndpoint_Endpoint_Gatt = 3;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep4 = 4;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep5 = 5;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep6 = 6;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep7 = 7;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep8 = 8;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep9 = 9;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep10 = 10;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep11 = 11;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep12 = 12;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep13 = 13;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep14 = 14;
        public const byte Aurora_ReadEndpoint_Endpoint_Ep15 = 15;
        /// <summary>
        /// ReadEndpoint reports Status and NextStatus with the same three names: Empty 0, Payload
        /// 1, Overflow 2. In both, 0 is Empty, not a failure name.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Status_Empty = 0;
        public const byte Aurora_ReadEndpoint_Status_Payload = 1;
        public const byte Aurora_ReadEndpoint_Status_Overflow = 2;
        public const byte Aurora_ReadEndpoint_NextStatus_Empty = 0;
        public const byte Aurora_ReadEndpoint_NextStatus_Payload = 1;
        public const byte Aurora_ReadEndpoint_NextStatus_Overflow = 2;
        /// <summary>
        /// SetSpiBitRate reports Failed 0 or Success 1.
        /// </summary>
        public const byte Aurora_SetSpiBitRate_Status_Failed = 0;
        public const byte Aurora_SetSpiBitRate_Status_Success = 1;
        /// <summary>
        /// SetSpiResetEnable's request field is inverted: SpiResetEnable is 0 and SpiResetDisable
        /// is 1. Passing 1 selects the disable name, even though this command's Status uses 1 for
        /// Success.
        /// </summary>
        public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetEnable = 0;
        public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetDisable = 1;
        public const byte Aurora_SetSpiResetEnable_Status_Failed = 0;
        public const byte Aurora_SetSpiResetEnable_Status_Success = 1;
        public const byte Aurora_SpiReset_Status_Failed = 0;
        public const byte Aurora_SpiReset_Status_Success = 1;
        /// <summary>
        /// AuroraSystem GetStatus has three steps: Unavailable 0, Waiting 1 and Ready 2.
        /// InfoVersion and TestEcho use Failed 0 / Success 1.
        /// </summary>
        public const byte AuroraSystem_GetStatus_Status_Unavailable = 0;
        public const byte AuroraSystem_GetStatus_Status_Waiting = 1;
        public const byte AuroraSystem_GetStatus_Status_Ready = 2;
        public const byte AuroraSystem_InfoVersion_Status_Failed = 0;
        public const byte AuroraSystem_InfoVersion_Status_Success = 1;
        public const byte AuroraSystem_TestEcho_Status_Failed = 0;
        public const byte AuroraSystem_TestEcho_Status_Success = 1;
        /// <summary>
        /// Pif2 Open names Success 0 and Failed 1, the reverse of Open in Flash, SettingsInterface
        /// or CsrDfu.
        /// </summary>
        public const byte Pif2_Open_Status_Success = 0;
        public const byte Pif2_Open_Status_Failed = 1;
        /// <summary>
        /// Pif2 GetStatus codes are not contiguous. They run 0 to 13, then UnspecifiedError 20,
        /// then 100 to 105 from NotOpen to FwOpError. Numbers in the gaps, such as 14 or 50, have
        /// no names.
        /// </summary>
        public const byte Pif2_GetStatus_Status_Ok = 0;
        public const byte Pif2_GetStatus_Status_CrcErrorHeader = 1;
        public const byte Pif2_GetStatus_Status_CrcErrorPayload = 2;
        public const byte Pif2_GetStatus_Status_ProtocolNotEnabled = 3;
        public const byte Pif2_GetStatus_Status_InvalidHeader = 4;
        public const byte Pif2_GetStatus_Status_RouteError = 5;
        public const byte Pif2_GetStatus_Status_TransferModeVsPayload = 6;
        public const byte Pif2_GetStatus_Status_TransferModeVsAddress = 7;
        public const byte Pif2_GetStatus_Status_TimeoutMcu = 8;
        public const byte Pif2_GetStatus_Status_TimeoutI2c = 9;
        public const byte Pif2_GetStatus_Status_Nack = 10;
        public const byte Pif2_GetStatus_Status_BufferSize = 11;
        public const byte Pif2_GetStatus_Status_NoStatus = 12;
        public const byte Pif2_GetStatus_Status_ResetCmd = 13;
        public const byte Pif2_GetStatus_Status_UnspecifiedError = 20;
        public const byte Pif2_GetStatus_Status_NotOpen = 100;
        public const byte Pif2_GetStatus_Status_I2cNack = 101;
        public const byte Pif2_GetStatus_Status_CrcError = 102;
        public const byte Pif2_GetStatus_Status_SeqError = 103;
        public const byte Pif2_GetStatus_Status_SeqTimeout = 104;
        public const byte Pif2_GetStatus_Status_FwOpError = 105;
        /// <summary>
        /// Pif2's I2CRead and I2CWrite statuses both run Ok 0, Pif2NotOpen 1, a length-out-of-range
        /// code at 2 and an I2C failure at 3.
        /// </summary>
        public const byte Pif2_I2CRead_Status_Ok = 0;
        public const byte Pif2_I2CRead_Status_Pif2NotOpen = 1;
        public const byte Pif2_I2CRead_Status_ReadLengthOutOfRange = 2;
        public const byte Pif2_I2CRead_Status_ReadI2cFailed = 3;
        public const byte Pif2_I2CWrite_Status_Ok = 0;
        public const byte Pif2_I2CWrite_Status_Pif2NotOpen = 1;
        public const byte Pif2_I2CWrite_Status_WriteLengthOutOfRange = 2;
        public const byte Pif2_I2CWrite_Status_WriteI2cFailed = 3;
        /// <summary>
        /// I2CWriteRead skips 2. It has Ok 0 and Pif2NotOpen 1, then write and read length errors
        /// at 3 and 4, then write and read I2C failures at 5 and 6. Above 1, its numbers do not
        /// line up with I2CRead's or I2CWrite's.
        /// </summary>
        public const byte Pif2_I2CWriteRead_Status_Ok = 0;
        public const byte Pif2_I2CWriteRead_Status_Pif2NotOpen = 1;
        public const byte Pif2_I2CWriteRead_Status_WriteLengthOutOfRange = 3;
        public const byte Pif2_I2CWriteRead_Status_ReadLengthOutOfRange = 4;
        public const byte Pif2_I2CWriteRead_Status_WriteI2cFailed = 5;
        public const byte Pif2_I2CWriteRead_Status_ReadI2cFailed = 6;
        /// <summary>
        /// AuroraDTMTest's StartTxTest, StartRxTest and EndTest add Unavailable 2 to Failed 0 and
        /// Success 1.
        /// </summary>
        public const byte AuroraDTMTest_StartTxTest_Status_Failed = 0;
        public const byte AuroraDTMTest_StartTxTest_Status_Success = 1;
        public const byte AuroraDTMTest_StartTxTest_Status_Unavailable = 2;
        public const byte AuroraDTMTest_StartRxTest_Status_Failed = 0;
        public const byte AuroraDTMTest_StartRxTest_Status_Success = 1;
        public const byte AuroraDTMTest_StartRxTest_Status_Unavailable = 2;
        public const byte AuroraDTMTest_EndTest_Status_Failed = 0;
        public const byte AuroraDTMTest_EndTest_Status_Success = 1;
        public const byte AuroraDTMTest_EndTest_Status_Unavailable = 2;
        /// <summary>
        /// SetGeckoParameters has several selector fields. Inf_tx and Inf_rx are Disable 0 / Enable
        /// 1, Tx_rf_bank and Rx_rf_bank are Bank0 to Bank3, and PreambleType is Ble 0 or Gecko 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Inf_tx_Disable = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Inf_tx_Enable = 1;
        public const byte AuroraDTMTest_SetGeckoParameters_Inf_rx_Disable = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Inf_rx_Enable = 1;
        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank0 = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank1 = 1;
        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank2 = 2;
        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank3 = 3;
        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank0 = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank1 = 1;
        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank2 = 2;
        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank3 = 3;
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleType_Ble = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleType_Gecko = 1;
        /// <summary>
        /// PreambleLength uses 0 to 3 for its four names, not the numbers in the names.
        /// Ext_PA_power_mode is Normal 0 or Reduced 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_8Us = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_16Us = 1;
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_24Us = 2;
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_32Us = 3;
        public const byte AuroraDTMTest_SetGeckoParameters_Ext_PA_power_mode_Normal = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Ext_PA_power_mode_Reduced = 1;
        /// <summary>
        /// SetGeckoParameters, Start and Stop each report Failed 0 or Success 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Status_Failed = 0;
        public const byte AuroraDTMTest_SetGeckoParameters_Status_Success = 1;
        public const byte AuroraDTMTest_Start_Status_Failed = 0;
        public const byte AuroraDTMTest_Start_Status_Success = 1;
        public const byte AuroraDTMTest_Stop_Status_Failed = 0;
        public const byte AuroraDTMTest_Stop_Status_Success = 1;
        /// <summary>
        /// Cpld Open names Success 0 and Failed 1, like Pif2 Open.
        /// </summary>
        public const byte Cpld_Open_Status_Success = 0;
        public const byte Cpld_Open_Status_Failed = 1;
        /// <summary>
        /// GetErrorType names twenty-four outcomes, NoError 0 through ReadFeatureBitsFailed 23,
        /// with no gaps. Only 0 names the no-error case.
        /// </summary>
        public const byte Cpld_GetErrorType_Status_NoError = 0;
        public const byte Cpld_GetErrorType_Status_CouldNotOpen = 1;
        public const byte Cpld_GetErrorType_Status_CouldNotFindCpld = 2;
        public const byte Cpld_GetErrorType_Status_CmdFailed = 3;
        public const byte Cpld_GetErrorType_Status_ReadDeviceIdFailed = 4;
        public const byte Cpld_GetErrorType_Status_StatusFailAfterEraseNvcm = 5;
        public const byte Cpld_GetErrorType_Status_ProgrammingInterfaceNotEnabled = 6;
        public const byte Cpld_GetErrorType_Status_ProgrammingInitGeneralError = 7;
        public const byte Cpld_GetErrorType_Status_WriteFlashFailed = 8;
        public const byte Cpld_GetErrorType_Status_ProgrammingFinalizationFailed = 9;
        public const byte Cpld_GetErrorType_Status_OpenForReadFlashFailed = 10;
        public const byte Cpld_GetErrorType_Status_ReadFlashFailed = 11;
        public const byte Cpld_GetErrorType_Status_CloseAfterReadFlashFailed = 12;
        public const byte Cpld_GetErrorType_Status_ReadBusyFlagFailed = 13;
        public const byte Cpld_GetErrorType_Status_EraseNvcmFailed = 14;
        public const byte Cpld_GetErrorType_Status_ResetFeatureRowFailed = 15;
        public const byte Cpld_GetErrorType_Status_WriteFeatureRowFailed = 16;
        public const byte Cpld_GetErrorType_Status_EraseSramFailed = 17;
        public const byte Cpld_GetErrorType_Status_DisableInterfaceFailed = 18;
        public const byte Cpld_GetErrorType_Status_BypassFailed = 19;
        public const byte Cpld_GetErrorType_Status_ResetConfAddressFailed = 20;
        public const byte Cpld_GetErrorType_Status_ReadFeatureRowFailed = 21;
        public const byte Cpld_GetErrorType_Status_WriteFeatureBitsFailed = 22;
        public const byte Cpld_GetErrorType_Status_ReadFeatureBitsFailed = 23;
        /// <summary>
        /// Every Cpld status from WriteFlashRaw through InitializeCpldAddress names Success 0 and
        /// Failed 1.
        /// </summary>
        public const byte Cpld_WriteFlashRaw_Status_Success = 0;
        public const byte Cpld_WriteFlashRaw_Status_Failed = 1;
        public const byte Cpld_EnableInterface_Status_Success = 0;
        public const byte Cpld_EnableInterface_Status_Failed = 1;
        public const byte Cpld_ResetFeatureRow_Status_Success = 0;
        public const byte Cpld_ResetFeatureRow_Status_Failed = 1;
        public const byte Cpld_WriteFeatureRow_Status_Success = 0;
        public const byte Cpld_WriteFeatureRow_Status_Failed = 1;
        public const byte Cpld_EraseSram_Status_Success = 0;
        public const byte Cpld_EraseSram_Status_Failed = 1;
        public const byte Cpld_DisableInterface_Status_Success = 0;
        public const byte Cpld_DisableInterface_Status_Failed = 1;
        public const byte Cpld_Bypass_Status_Success = 0;
        public const byte Cpld_Bypass_Status_Failed = 1;
        public const byte Cpld_FlashPreCommands_Status_Success = 0;
        public const byte Cpld_FlashPreCommands_Status_Failed = 1;
        public const byte Cpld_FlashPostCommands_Status_Success = 0;
        public const byte Cpld_FlashPostCommands_Status_Failed = 1;
        public const byte Cpld_FlashOpenForRead_Status_Success = 0;
        public const byte Cpld_FlashOpenForRead_Status_Failed = 1;
        public const byte Cpld_FlashRead_Status_Success = 0;
        public const byte Cpld_FlashRead_Status_Failed = 1;
        public const byte Cpld_FlashCloseAfterRead_Status_Success = 0;
        public const byte Cpld_FlashCloseAfterRead_Status_Failed = 1;
        public const byte Cpld_Identify_Status_Success = 0;
        public const byte Cpld_Identify_Status_Failed = 1;
        public const byte Cpld_FlashProgramDone_Status_Success = 0;
        public const byte Cpld_FlashProgramDone_Status_Failed = 1;
        public const byte Cpld_FlashPostCommandsNoCheck_Status_Success = 0;
        public const byte Cpld_FlashPostCommandsNoCheck_Status_Failed = 1;
        public const byte Cpld_WriteUserCode_Status_Success = 0;
        public const byte Cpld_WriteUserCode_Status_Failed = 1;
        public const byte Cpld_ReadUserCode_Status_Success = 0;
        public const byte Cpld_ReadUserCode_Status_Failed = 1;
        public const byte Cpld_InitializeCpldAddress_Status_Success = 0;
        public const byte Cpld_InitializeCpldAddress_Status_Failed = 1;

        /// <summary>
        /// Opcode_protocol is 0, the same number as Opcode_Info. The names differ but the value is
        /// the same.
        /// </summary>
        private const byte Opcode_protocol = 0;

        /// <summary>
        /// Opcodes have two levels: a group number per command family, such as 41 here, followed by
        /// sub-opcodes counted from 0 or 1 within that group. The same sub-opcode numbers recur
        /// across groups, so only the pair is unique; for example, Configure is AudioManager 41
        /// with sub-opcode 6.
        /// </summary>
        private const byte Opcode_AudioManager = 41;
        private const byte Opcode_AudioManagerReset = 0;
        private const byte Opcode_AudioManagerStart = 1;
        private const byte Opcode_AudioManagerStop = 2;
        private const byte Opcode_AudioManagerMute = 3;
        private const byte Opcode_AudioManagerPlay = 4;
        private const byte Opcode_AudioManagerReady = 5;
        private const byte Opcode_AudioManagerConfigure = 6;
        private const byte Opcode_AudioManagerOpen = 7;
        private const byte Opcode_AudioManagerClose = 8;
        private const byte Opcode_AudioManagerRequest = 9;
        /// <summary>
        /// AuroraControlFSM is group 50, with sub-opcodes 0 to 8 in the same order as its status
        /// constants above.
        /// </summary>
        private const byte Opcode_AuroraControlFSM = 50;
        private const byte Opcode_AuroraControlFSMOpen = 0;
        private const byte Opcode_AuroraControlFSMClose = 1;
        private const byte Opcode_AuroraControlFSMRequestBoot = 2;
        private const byte Opcode_AuroraControlFSMIsReady = 3;
        private const byte Opcode_AuroraControlFSMRequestConnectHI = 4;
        private const byte Opcode_AuroraControlFSMIsConnected = 5;
        private const byte Opcode_AuroraControlFSMRequestOff = 6;
        private const byte Opcode_AuroraControlFSMIsOff = 7;
        private const byte Opcode_AuroraControlFSMIsOpen = 8;
        /// <summary>
        /// AuroraSettings, group 42, has gaps in its sub-opcodes. Nothing is assigned to 8 and 9,
        /// 14 to 16, 19 and 20, 24 and 25, or 31 and 32.
        /// </summary>
        private const byte Opcode_AuroraSettings = 42;
        private const byte Opcode_AuroraSettingsInfoVersion = 0;
        private const byte Opcode_AuroraSettingsStartI2sLoopBack = 1;
        private const byte Opcode_AuroraSettingsStopI2sLoopBack = 2;
        private const byte Opcode_AuroraSettingsStart = 3;
        private const byte Opcode_AuroraSettingsStop = 4;
        private const byte Opcode_AuroraSettingsWriteBdAddr = 5;
        private const byte Opcode_AuroraSettingsPreReadBdAddr = 6;
        private const byte Opcode_AuroraSettingsReadBdAddr = 7;
        private const byte Opcode_AuroraSettingsCommitRF3FrequencyTrim = 10;
        private const byte Opcode_AuroraSettingsCommitDtmAutoTest = 11;
        private const byte Opcode_AuroraSettingsEnableContinuousTx = 12;
        private const byte Opcode_AuroraSettingsDisableContinuousTx = 13;
        private const byte Opcode_AuroraSettingsStartMicMatchCalibration = 17;
        private const byte Opcode_AuroraSettingsStopMicCalibrationAndCommit = 18;
        private const byte Opcode_AuroraSettingsEnableBoundaryScan = 21;
        private const byte Opcode_AuroraSettingsSetGeckoDefaultParameters = 22;
        private const byte Opcode_AuroraSettingsUpdatePaRegister = 23;
        private const byte Opcode_AuroraSettingsStartMICtoI2S = 26;
        private const byte Opcode_AuroraSettingsStopMICtoI2S = 27;
        private const byte Opcode_AuroraSettingsStartMicLevelCalibration = 28;
        private const byte Opcode_AuroraSettingsStopMicLevelCalibrationAndCommit = 29;
        private const byte Opcode_AuroraSettingsConfigureAudioSPI = 30;
        private const byte Opcode_AuroraSettingsControlCoexPins = 33;
        private const byte Opcode_AuroraSettingsReadMicMatchBandXCalibResult = 34;
        private const byte Opcode_AuroraSettingsReadMicLevelCalibResult = 35;
        private const byte Opcode_AuroraSettingsReadMicLevelIDXCalibResult = 36;
        /// <summary>
        /// Info is group 0, and its sub-opcodes run 0 to 10, from Ping to Build, without gaps.
        /// </summary>
        private const byte Opcode_Info = 0;
        private const byte Opcode_InfoPing = 0;
        private const byte Opcode_InfoVendor = 1;
        private const byte Opcode_InfoProduct = 2;
        private const byte Opcode_InfoVersion = 3;
        private const byte Opcode_InfoBoard = 4;
        private const byte Opcode_InfoReadUniqueId = 5;
        private const byte Opcode_InfoWriteUniqueId = 6;
        private const byte Opcode_InfoName = 7;
        private const byte Opcode_InfoProtocolVersion = 8;
        private const byte Opcode_InfoBootloaderVersion = 9;
        private const byte Opcode_InfoBuild = 10;
        /// <summary>
        /// Boot is group 1 with sub-opcodes 0 to 7. RunImageArgs is 7, after the four address and
        /// flag commands.
        /// </summary>
        private const byte Opcode_Boot = 1;
        private const byte Opcode_BootReset = 0;
        private const byte Opcode_BootRunImage = 1;
        private const byte Opcode_BootVerifyImage = 2;
        private const byte Opcode_BootRunAddress = 3;
        private const byte Opcode_BootVerifyAddress = 4;
        private const byte Opcode_BootReadBootFlags = 5;
        private const byte Opcode_BootWriteBootFlags = 6;
        private const byte Opcode_BootRunImageArgs = 7;
        /// <summary>
        /// BtControlFSM, group 51, has both ClearPairings 8 and ClearPairing 10. The names differ
        /// by one letter, so choosing the wrong one changes the sub-opcode.
        /// </summary>
        private const byte Opcode_BtControlFSM = 51;
        private const byte Opcode_BtControlFSMOpen = 0;
        private const byte Opcode_BtControlFSMClose = 1;
        private const byte Opcode_BtControlFSMRequestBoot = 2;
        private const byte Opcode_BtControlFSMIsIdle = 3;
        private const byte Opcode_BtControlFSMOn = 4;
        private const byte Opcode_BtControlFSMOff = 5;
        private const byte Opcode_BtControlFSMIsOn = 6;
        private const byte Opcode_BtControlFSMPairing = 7;
        private const byte Opcode_BtControlFSMClearPairings = 8;
        private const byte Opcode_BtControlFSMConfigure = 9;
        private const byte Opcode_BtControlFSMClearPairing = 10;
        /// <summary>
        /// Button is group 11, with Count, Get, Set and SetMultiple at 0 to 3.
        /// </summary>
        private const byte Opcode_Button = 11;
        private const byte Opcode_ButtonCount = 0;
        private const byte Opcode_ButtonGet = 1;
        private const byte Opcode_ButtonSet = 2;
        private const byte Opcode_ButtonSetMultiple = 3;
        /// <summary>
        /// Fsm is group 16, with sub-opcodes 0 to 5 from Count to ReadLog.
        /// </summary>
        private const byte Opcode_Fsm = 16;
        private const byte Opcode_FsmCount = 0;
        private const byte Opcode_FsmInfo = 1;
        private const byte Opcode_FsmStateInfo = 2;
        private const byte Opcode_FsmActiveStateNames = 3;
        private const byte Opcode_FsmActiveStates = 4;
        private const byte Opcode_FsmReadLog = 5;
        /// <summary>
        /// DebugLogger is group 12 and uses sub-opcodes 0 to 7, from Count to Time.
        /// </summary>
        private const byte Opcode_DebugLogger = 12;
        private const byte Opcode_DebugLoggerCount = 0;
        private const byte Opcode_DebugLoggerInfo = 1;
        private const byte Opcode_DebugLoggerSourceCount = 2;
        private const byte Opcode_DebugLoggerSourceInfo = 3;
        private const byte Opcode_DebugLoggerTimeResolution = 4;
        private const byte Opcode_DebugLoggerReadEntries = 5;
        private const byte Opcode_DebugLoggerDeleteEntry = 6;
        private const byte Opcode_DebugLoggerTime = 7;
        /// <summary>
        /// Flash is group 5, with sub-opcodes 0 to 6 starting with Open. ExternalFlash, group 9,
        /// has no Open and starts with PageCount at 0.
        /// </summary>
        private const byte Opcode_Flash = 5;
        private const byte Opcode_FlashOpen = 0;
        private const byte Opcode_FlashPageCount = 1;
        private const byte Opcode_FlashPageInfo = 2;
        private const byte Opcode_FlashWrite = 3;
        private const byte Opcode_FlashRead = 4;
        private const byte Opcode_FlashErasePage = 5;
        private const byte Opcode_FlashAddressInfo = 6;
        /// <summary>
        /// InputOutput, group 7, skips sub-opcode 5: AnalogInputCount is 4 and AnalogInputInfo is
        /// 6.
        /// </summary>
        private const byte Opcode_InputOutput = 7;
        private const byte Opcode_InputOutputAnalogOutputCount = 0;
        private const byte Opcode_InputOutputAnalogOutputGet = 1;
        private const byte Opcode_InputOutputAnalogOutputSet = 2;
        private const byte Opcode_InputOutputAnalogOutputEnable = 3;
        private const byte Opcode_InputOutputAnalogInputCount = 4;
        private const byte Opcode_InputOutputAnalogInputInfo = 6;
        private const byte Opcode_InputOutputAnalogInputGet = 7;
        private const byte Opcode_InputOutputAnalogInputEnable = 8;
        private const byte Opcode_InputOutputAnalogOutputScalingGet = 9;
        private const byte Opcode_InputOutputAnalogOutputScalingSet = 10;
        /// <summary>
        /// NautilusGPIO is group 2 and numbers its commands from GetPorts 1 to ReadPortPeriph 12,
        /// so no GPIO command has sub-opcode 0.
        /// </summary>
        private const byte Opcode_NautilusGPIO = 2;
        private const byte Opcode_NautilusGPIOGetPorts = 1;
        private const byte Opcode_NautilusGPIOGetPins = 2;
        private const byte Opcode_NautilusGPIOClearOutputPin = 3;
        private const byte Opcode_NautilusGPIOSetOutputPin = 4;
        private const byte Opcode_NautilusGPIOReadPin = 5;
        private const byte Opcode_NautilusGPIOReadPort = 6;
        private const byte Opcode_NautilusGPIOConfigurePin = 7;
        private const byte Opcode_NautilusGPIOReadPinConfig = 8;
        private const byte Opcode_NautilusGPIOReadPortConfig = 9;
        private const byte Opcode_NautilusGPIOConfigurePinPeriph = 10;
        private const byte Opcode_NautilusGPIOReadPinPeriph = 11;
        private const byte Opcode_NautilusGPIOReadPortPeriph = 12;
        /// <summary>
        /// CodecControl, group 3, also starts at 1 with Read and ends at 5 with Reset.
        /// </summary>
        private const byte Opcode_CodecControl = 3;
        private const byte Opcode_CodecControlRead = 1;
        private const byte Opcode_CodecControlWrite = 2;
        private const byte Opcode_CodecControlReadArray = 3;
        private const byte Opcode_CodecControlWriteArray = 4;
        private const byte Opcode_CodecControlReset = 5;
        /// <summary>
        /// SelfTest is group 17, with sub-opcodes 0 to 7 from WatchdogInfo to RunAwayTest.
        /// </summary>
        private const byte Opcode_SelfTest = 17;
        private const byte Opcode_SelfTestWatchdogInfo = 0;
        private const byte Opcode_SelfTestWatchdogTest = 1;
        private const byte Opcode_SelfTestSafeModeInfo = 2;
        private const byte Opcode_SelfTestSafeModeTest = 3;
        private const byte Opcode_SelfTestDeviceLastResetType = 4;
        private const byte Opcode_SelfTestDeviceFirmwareVersion = 5;
        private const byte Opcode_SelfTestDeviceIntegrity = 6;
        private const byte Opcode_SelfTestRunAwayTest = 7;
        /// <summary>
        /// Spi, group 13, runs 0 to 6, with EndPartial last.
        /// </summary>
        private const byte Opcode_Spi = 13;
        private const byte Opcode_SpiOpen = 0;
        private const byte Opcode_SpiClose = 1;
        private const byte Opcode_SpiIsOpen = 2;
        private const byte Opcode_SpiTransfer = 3;
        private const byte Opcode_SpiTransmit = 4;
        private const byte Opcode_SpiReceive = 5;
        private const byte Opcode_SpiEndPartial = 6;
        /// <summary>
        /// SettingsInterface is group 10. Its sub-opcodes 0 to 11 put the six write and read
        /// commands first, with Open 8 and Close 9 near the end.
        /// </summary>
        private const byte Opcode_SettingsInterface = 10;
        private const byte Opcode_SettingsInterfaceWrite = 0;
        private const byte Opcode_SettingsInterfaceWriteArray = 1;
        private const byte Opcode_SettingsInterfaceWriteByteArray = 2;
        private const byte Opcode_SettingsInterfaceRead = 3;
        private const byte Opcode_SettingsInterfaceReadArray = 4;
        private const byte Opcode_SettingsInterfaceReadByteArray = 5;
        private const byte Opcode_SettingsInterfaceRestoreFactory = 6;
        private const byte Opcode_SettingsInterfaceValidate = 7;
        private const byte Opcode_SettingsInterfaceOpen = 8;
        private const byte Opcode_SettingsInterfaceClose = 9;
        private const byte Opcode_SettingsInterfaceReadCollectionSize = 10;
        private const byte Opcode_SettingsInterfaceReadKeySize = 11;
        /// <summary>
        /// ExternalFlash is group 9, with sub-opcodes 0 to 8 ending at ReadJedec.
        /// </summary>
        private const byte Opcode_ExternalFlash = 9;
        private const byte Opcode_ExternalFlashPageCount = 0;
        private const byte Opcode_ExternalFlashPageInfo = 1;
        private const byte Opcode_ExternalFlashWrite = 2;
        private const byte Opcode_ExternalFlashRead = 3;
        private const byte Opcode_ExternalFlashErasePage = 4;
        private const byte Opcode_ExternalFlashEraseAll = 5;
        private const byte Opcode_ExternalFlashAddressInfo = 6;
        private const byte Opcode_ExternalFlashGetPageCrc = 7;
        private const byte Opcode_ExternalFlashReadJedec = 8;
        /// <summary>
        /// TextStream is group 8, with sub-opcodes 0 to 4 from Count to Read.
        /// </summary>
        private const byte Opcode_TextStream = 8;
        private const byte Opcode_TextStreamCount = 0;
        private const byte Opcode_TextStreamInfo = 1;
        private const byte Opcode_TextStreamEnable = 2;
        private const byte Opcode_TextStreamWrite = 3;
        private const byte Opcode_TextStreamRead = 4;
        /// <summary>
        /// CsrDfu, group 23, starts at 1 and jumps from Progress 8 to GetCsrVersion 13. The numbers
        /// 9 to 12 have no names.
        /// </summary>
        private const byte Opcode_CsrDfu = 23;
        private const byte Opcode_CsrDfuGetStatus = 1;
        private const byte Opcode_CsrDfuOpen = 2;
        private const byte Opcode_CsrDfuUpload = 3;
        private const byte Opcode_CsrDfuDownload = 4;
        private const byte Opcode_CsrDfuWrite = 5;
        private const byte Opcode_CsrDfuRead = 6;
        private const byte Opcode_CsrDfuClose = 7;
        private const byte Opcode_CsrDfuProgress = 8;
        private const byte Opcode_CsrDfuGetCsrVersion = 13;
        /// <summary>
        /// CsrPs is group 24, from GetStatus 1 to Get 5.
        /// </summary>
        private const byte Opcode_CsrPs = 24;
        private const byte Opcode_CsrPsGetStatus = 1;
        private const byte Opcode_CsrPsOpen = 2;
        private const byte Opcode_CsrPsClose = 3;
        private const byte Opcode_CsrPsSet = 4;
        private const byte Opcode_CsrPsGet = 5;
        /// <summary>
        /// CsrBcsp, group 25, declares its request sub-opcodes first, but their numbers interleave
        /// with the four declared after them. GetLinkStatus 3 and LinkStatus 4, HciGetEvent 6 and
        /// HciEvent 7, VmGetMsg 10 and VmMsg 11, and HqGetCmd 12 and HqCmd 13 sit side by side.
        /// </summary>
        private const byte Opcode_CsrBcsp = 25;
        private const byte Opcode_CsrBcspOpen = 1;
        private const byte Opcode_CsrBcspClose = 2;
        private const byte Opcode_CsrBcspGetLinkStatus = 3;
        private const byte Opcode_CsrBcspHciCmd = 5;
        private const byte Opcode_CsrBcspHciGetEvent = 6;
        private const byte Opcode_CsrBcspBcCmd = 8;
        private const byte Opcode_CsrBcspVmSendMsg = 9;
        private const byte Opcode_CsrBcspVmGetMsg = 10;
        private const byte Opcode_CsrBcspHqGetCmd = 12;
        /// <summary>
        /// LinkStatus, HciEvent, VmMsg and HqCmd have no entries in the LengthRecv list below,
        /// unlike every other CsrBcsp sub-opcode.
        /// </summary>
        private const byte Opcode_CsrBcspLinkStatus = 4;
        private const byte Opcode_CsrBcspHciEvent = 7;
        private const byte Opcode_CsrBcspVmMsg = 11;
        private const byte Opcode_CsrBcspHqCmd = 13;
        /// <summary>
        /// AuroraConnection, group 39, uses 1 to 10 and then puts DebugOutput at 128, the top bit
        /// of a byte, far from the rest.
        /// </summary>
        private const byte Opcode_AuroraConnection = 39;
        private const byte Opcode_AuroraConnectionMicVolChange = 1;
        private const byte Opcode_AuroraConnectionMicVolChangeRel = 2;
        private const byte Opcode_AuroraConnectionMasterStart = 3;
        private const byte Opcode_AuroraConnectionLinksBLEStart = 4;
        private const byte Opcode_AuroraConnectionLinksBLEStop = 5;
        private const byte Opcode_AuroraConnectionLinksBLEPairingEnable = 6;
        private const byte Opcode_AuroraConnectionLinksBLEPairingClear = 7;
        private const byte Opcode_AuroraConnectionLinksBLESystemModeChange = 8;
        private const byte Opcode_AuroraConnectionHISendBasicControlCommand = 9;
        private const byte Opcode_AuroraConnectionInfoAuroraFWVersion = 10;
        private const byte Opcode_AuroraConnectionDebugOutput = 128;
        /// <summary>
        /// AuroraAudio, group 38, has InfoVersion 0 and InfoCompatibility 1, then the Audio
        /// commands at 16 to 30, then DebugOutput at 128, like AuroraConnection.
        /// </summary>
        private const byte Opcode_AuroraAudio = 38;
        private const byte Opcode_AuroraAudioInfoVersion = 0;
        private const byte Opcode_AuroraAudioInfoCompatibility = 1;
        private const byte Opcode_AuroraAudioAudioReset = 16;
        private const byte Opcode_AuroraAudioAudioSetupAudioInput = 17;
        private const byte Opcode_AuroraAudioAudioClearAudioInput = 18;
        private const byte Opcode_AuroraAudioAudioMixerOutConfig = 19;
        private const byte Opcode_AuroraAudioAudioPlay = 20;
        private const byte Opcode_AuroraAudioAudioMute = 21;
        private const byte Opcode_AuroraAudioAudioStartOutputI2S = 22;
        private const byte Opcode_AuroraAudioAudioStopOutputI2S = 23;
        private const byte Opcode_AuroraAudioAudioStartOutputOBLE = 24;
        private const byte Opcode_AuroraAudioAudioStopOutputOBLE = 25;
        private const byte Opcode_AuroraAudioAudioStartOutputDDC = 26;
        private const byte Opcode_AuroraAudioAudioStopOutputDDC = 27;
        private const byte Opcode_AuroraAudioAudioSetSampleRate = 28;
        private const byte Opcode_AuroraAudioAudioGetErrorEventCode = 29;
        private const byte Opcode_AuroraAudioAudioSetOutputContent = 30;
        private const byte Opcode_AuroraAudioDebugOutput = 128;
        /// <summary>
        /// Aurora is group 36, with sub-opcodes 0 to 15 and no gaps.
        /// </summary>
        private const byte Opcode_Aurora = 36;
        private const byte Opcode_AuroraReadChipId = 0;
        private const byte Opcode_AuroraReadStatus = 1;
        private const byte Opcode_AuroraWriteClearInterrupt = 2;
        private const byte Opcode_AuroraWriteCmdDataWritten = 3;
        private const byte Opcode_AuroraWriteReqFreeSize = 4;
        private const byte Opcode_AuroraWriteReqMaxSize = 5;
        private const byte Opcode_AuroraWriteFifo = 6;
        private const byte Opcode_AuroraReadFifo = 7;
        private const byte Opcode_AuroraStart = 8;
        private const byte Opcode_AuroraStop = 9;
        private const byte Opcode_AuroraWriteMessage = 10;
        private const byte Opcode_AuroraWriteEndpoint = 11;
        private const byte Opcode_AuroraReadEndpoint = 12;
        private const byte Opcode_AuroraSetSpiBitRate = 13;
        private const byte Opcode_AuroraSetSpiResetEnable = 14;
        private const byte Opcode_AuroraSpiReset = 15;
        /// <summary>
        /// AuroraSystem, group 37, has only three sub-opcodes, spaced 16 apart: GetStatus 0,
        /// InfoVersion 16 and TestEcho 32.
        /// </summary>
        private const byte Opcode_AuroraSystem = 37;
        private const byte Opcode_AuroraSystemGetStatus = 0;
        private const byte Opcode_AuroraSystemInfoVersion = 16;
        private const byte Opcode_AuroraSystemTestEcho = 32;
        /// <summary>
        /// Pif2 is group 48, with sub-opcodes 1 to 21 and no gaps. I2CRead, I2CWrite and
        /// I2CWriteRead are the last three.
        /// </summary>
        private const byte Opcode_Pif2 = 48;
        private const byte Opcode_Pif2Open = 1;
        private const byte Opcode_Pif2Close = 2;
        private const byte Opcode_Pif2ControlCommand = 3;
        private const byte Opcode_Pif2GetId = 4;
        private const byte Opcode_Pif2GetStatus = 5;
        private const byte Opcode_Pif2ReadNvramRaw = 6;
        private const byte Opcode_Pif2WriteNvramRaw = 7;
        private const byte Opcode_Pif2WriteFileData = 8;
        private const byte Opcode_Pif2ReadFileData = 9;
        private const byte Opcode_Pif2WriteRamData = 10;
        private const byte Opcode_Pif2ReadRamData = 11;
        private const byte Opcode_Pif2WriteProtect = 12;
        private const byte Opcode_Pif2CheckFileCrc = 13;
        private const byte Opcode_Pif2GetFileInfo = 14;
        private const byte Opcode_Pif2GetFileSystemInfo = 15;
        private const byte Opcode_Pif2GetTargetParams = 16;
        private const byte Opcode_Pif2ClearOpQueue = 17;
        private const byte Opcode_Pif2GetLastFwOpStatus = 18;
        private const byte Opcode_Pif2I2CRead = 19;
        private const byte Opcode_Pif2I2CWrite = 20;
        private const byte Opcode_Pif2I2CWriteRead = 21;
        /// <summary>
        /// AuroraDTMTest is group 53, with sub-opcodes 1 to 6.
        /// </summary>
        private const byte Opcode_AuroraDTMTest = 53;
        private const byte Opcode_AuroraDTMTestStartTxTest = 1;
        private const byte Opcode_AuroraDTMTestStartRxTest = 2;
        private const byte Opcode_AuroraDTMTestEndTest = 3;
        private const byte Opcode_AuroraDTMTestSetGeckoParameters = 4;
        private const byte Opcode_AuroraDTMTestStart = 5;
        private const byte Opcode_AuroraDTMTestStop = 6;
        /// <summary>
        /// Cpld is group 52, with sub-opcodes 1 to 22. ReadAttemptsNeeded, at 22, has a LengthRecv
        /// entry but no status constants above.
        /// </summary>
        private const byte Opcode_Cpld = 52;
        private const byte Opcode_CpldOpen = 1;
        private const byte Opcode_CpldClose = 2;
        private const byte Opcode_CpldGetErrorType = 3;
        private const byte Opcode_CpldWriteFlashRaw = 4;
        private const byte Opcode_CpldEnableInterface = 5;
        private const byte Opcode_CpldResetFeatureRow = 6;
        private const byte Opcode_CpldWriteFeatureRow = 7;
        private const byte Opcode_CpldEraseSram = 8;
        private const byte Opcode_CpldDisableInterface = 9;
        private const byte Opcode_CpldBypass = 10;
        private const byte Opcode_CpldFlashPreCommands = 11;
        private const byte Opcode_CpldFlashPostCommands = 12;
        private const byte Opcode_CpldFlashOpenForRead = 13;
        private const byte Opcode_CpldFlashRead = 14;
        private const byte Opcode_CpldFlashCloseAfterRead = 15;
        private const byte Opcode_CpldIdentify = 16;
        private const byte Opcode_CpldFlashProgramDone = 17;
        private const byte Opcode_CpldFlashPostCommandsNoCheck = 18;
        private const byte Opcode_CpldWriteUserCode = 19;
        private const byte Opcode_CpldReadUserCode = 20;
        private const byte Opcode_CpldInitializeCpldAddress = 21;
        private const byte Opcode_CpldReadAttemptsNeeded = 22;

        /// <summary>
        /// LengthRecv values are int rather than byte because some exceed 255, for example 256 for
        /// FsmActiveStateNames and 267 for CsrBcspBcCmd. Each name ends with the same Group plus
        /// Command suffix as an Opcode constant, which ties each length to its command by name.
        /// </summary>
        private const int LengthRecv_AudioManagerReset = 1;
        private const int LengthRecv_AudioManagerStart = 1;
        private const int LengthRecv_AudioManagerStop = 1;
        private const int LengthRecv_AudioManagerMute = 1;
        private const int LengthRecv_AudioManagerPlay = 1;
        private const int LengthRecv_AudioManagerReady = 1;
        private const int LengthRecv_AudioManagerConfigure = 1;
        private const int LengthRecv_AudioManagerOpen = 1;
        private const int LengthRecv_AudioManagerClose = 1;
        private const int LengthRecv_AudioManagerRequest = 1;
        private const int LengthRecv_AuroraControlFSMOpen = 1;
        private const int LengthRecv_AuroraControlFSMClose = 1;
        private const int LengthRecv_AuroraControlFSMRequestBoot = 1;
        private const int LengthRecv_AuroraControlFSMIsReady = 1;
        private const int LengthRecv_AuroraControlFSMRequestConnectHI = 1;
        private const int LengthRecv_AuroraControlFSMIsConnected = 1;
        private const int LengthRecv_AuroraControlFSMRequestOff = 1;
        private const int LengthRecv_AuroraControlFSMIsOff = 1;
        private const int LengthRecv_AuroraControlFSMIsOpen = 1;
        /// <summary>
        /// Most AuroraSettings lengths are 1. InfoVersion and ControlCoexPins are 2, ReadBdAddr is
        /// 7, and the three calibration reads are 6, 6 and 5.
        /// </summary>
        private const int LengthRecv_AuroraSettingsInfoVersion = 2;
        private const int LengthRecv_AuroraSettingsStartI2sLoopBack = 1;
        private const int LengthRecv_AuroraSettingsStopI2sLoopBack = 1;
        private const int LengthRecv_AuroraSettingsStart = 1;
        private const int LengthRecv_AuroraSettingsStop = 1;
        private const int LengthRecv_AuroraSettingsWriteBdAddr = 1;
        private const int LengthRecv_AuroraSettingsPreReadBdAddr = 1;
        private const int LengthRecv_AuroraSettingsReadBdAddr = 7;
        private const int LengthRecv_AuroraSettingsCommitRF3FrequencyTrim = 1;
        private const int LengthRecv_AuroraSettingsCommitDtmAutoTest = 1;
        private const int LengthRecv_AuroraSettingsEnableContinuousTx = 1;
        private const int LengthRecv_AuroraSettingsDisableContinuousTx = 1;
        private const int LengthRecv_AuroraSettingsStartMicMatchCalibration = 1;
        private const int LengthRecv_AuroraSettingsStopMicCalibrationAndCommit = 1;
        private const int LengthRecv_AuroraSettingsEnableBoundaryScan = 1;
        private const int LengthRecv_AuroraSettingsSetGeckoDefaultParameters = 1;
        private const int LengthRecv_AuroraSettingsUpdatePaRegister = 1;
        private const int LengthRecv_AuroraSettingsStartMICtoI2S = 1;
        private const int LengthRecv_AuroraSettingsStopMICtoI2S = 1;
        private const int LengthRecv_AuroraSettingsStartMicLevelCalibration = 1;
        private const int LengthRecv_AuroraSettingsStopMicLevelCalibrationAndCommit = 1;
        private const int LengthRecv_AuroraSettingsConfigureAudioSPI = 1;
        private const int LengthRecv_AuroraSettingsControlCoexPins = 2;
        private const int LengthRecv_AuroraSettingsReadMicMatchBandXCalibResult = 6;
        private const int LengthRecv_AuroraSettingsReadMicLevelCalibResult = 6;
        private const int LengthRecv_AuroraSettingsReadMicLevelIDXCalibResult = 5;
        /// <summary>
        /// Info lengths range from 0 for Ping to 80 for Build. Vendor, Product and ReadUniqueId are
        /// 16; Board and Name are 32.
        /// </summary>
        private const int LengthRecv_InfoPing = 0;
        private const int LengthRecv_InfoVendor = 16;
        private const int LengthRecv_InfoProduct = 16;
        private const int LengthRecv_InfoVersion = 4;
        private const int LengthRecv_InfoBoard = 32;
        private const int LengthRecv_InfoReadUniqueId = 16;
        private const int LengthRecv_InfoWriteUniqueId = 1;
        private const int LengthRecv_InfoName = 32;
        private const int LengthRecv_InfoProtocolVersion = 3;
        private const int LengthRecv_InfoBootloaderVersion = 3;
        private const int LengthRecv_InfoBuild = 80;
        /// <summary>
        /// Every Boot length is 1 except ReadBootFlags, which is 54.
        /// </summary>
        private const int LengthRecv_BootReset = 1;
        private const int LengthRecv_BootRunImage = 1;
        private const int LengthRecv_BootVerifyImage = 1;
        private const int LengthRecv_BootRunAddress = 1;
        private const int LengthRecv_BootVerifyAddress = 1;
        private const int LengthRecv_BootReadBootFlags = 54;
        private const int LengthRecv_BootWriteBootFlags = 1;
        private const int LengthRecv_BootRunImageArgs = 1;
        /// <summary>
        /// BtControlFSM lengths are 1, except ClearPairing at 0, which differs from ClearPairings
        /// at 1.
        /// </summary>
        private const int LengthRecv_BtControlFSMOpen = 1;
        private const int LengthRecv_BtControlFSMClose = 1;
        private const int LengthRecv_BtControlFSMRequestBoot = 1;
        private const int LengthRecv_BtControlFSMIsIdle = 1;
        private const int LengthRecv_BtControlFSMOn = 1;
        private const int LengthRecv_BtControlFSMOff = 1;
        private const int LengthRecv_BtControlFSMIsOn = 1;
        private const int LengthRecv_BtControlFSMPairing = 1;
        private const int LengthRecv_BtControlFSMClearPairings = 1;
        private const int LengthRecv_BtControlFSMConfigure = 1;
        private const int LengthRecv_BtControlFSMClearPairing = 0;
        /// <summary>
        /// Button lengths are Count 4, Get 41, Set 1 and SetMultiple 4.
        /// </summary>
        private const int LengthRecv_ButtonCount = 4;
        private const int LengthRecv_ButtonGet = 41;
        private const int LengthRecv_ButtonSet = 1;
        private const int LengthRecv_ButtonSetMultiple = 4;
        /// <summary>
        /// Fsm has the largest lengths in the first half of the list, ActiveStateNames 256 and
        /// ReadLog 258, both above the largest byte value.
        /// </summary>
        private const int LengthRecv_FsmCount = 2;
        private const int LengthRecv_FsmInfo = 38;
        private const int LengthRecv_FsmStateInfo = 71;
        private const int LengthRecv_FsmActiveStateNames = 256;
        private const int LengthRecv_FsmActiveStates = 64;
        private const int LengthRecv_FsmReadLog = 258;
        /// <summary>
        /// DebugLogger lengths are 1 for the two counts and DeleteEntry, 32 for the two info reads,
        /// and 4 for TimeResolution and Time. ReadEntries is 258, the same as Fsm ReadLog.
        /// </summary>
        private const int LengthRecv_DebugLoggerCount = 1;
        private const int LengthRecv_DebugLoggerInfo = 32;
        private const int LengthRecv_DebugLoggerSourceCount = 1;
        private const int LengthRecv_DebugLoggerSourceInfo = 32;
        private const int LengthRecv_DebugLoggerTimeResolution = 4;
        private const int LengthRecv_DebugLoggerReadEntries = 258;
        private const int LengthRecv_DebugLoggerDeleteEntry = 1;
        private const int LengthRecv_DebugLoggerTime = 4;
        /// <summary>
        /// Flash lengths are Read 257, AddressInfo 13, PageInfo 12 and PageCount 4; the rest are 1.
        /// </summary>
        private const int LengthRecv_FlashOpen = 1;
        private const int LengthRecv_FlashPageCount = 4;
        private const int LengthRecv_FlashPageInfo = 12;
        private const int LengthRecv_FlashWrite = 1;
        private const int LengthRecv_FlashRead = 257;
        private const int LengthRecv_FlashErasePage = 1;
        private const int LengthRecv_FlashAddressInfo = 13;
        /// <summary>
        /// InputOutput lengths are 4 for the two counts, 30 for AnalogOutputGet, 26 for
        /// AnalogInputInfo, 5 for AnalogInputGet and 3 for ScalingGet; the rest are 1.
        /// </summary>
        private const int LengthRecv_InputOutputAnalogOutputCount = 4;
        private const int LengthRecv_InputOutputAnalogOutputGet = 30;
        private const int LengthRecv_InputOutputAnalogOutputSet = 1;
        private const int LengthRecv_InputOutputAnalogOutputEnable = 1;
        private const int LengthRecv_InputOutputAnalogInputCount = 4;
        private const int LengthRecv_InputOutputAnalogInputInfo = 26;
        private const int LengthRecv_InputOutputAnalogInputGet = 5;
        private const int LengthRecv_InputOutputAnalogInputEnable = 1;
        private const int LengthRecv_InputOutputAnalogOutputScalingGet = 3;
        private const int LengthRecv_InputOutputAnalogOutputScalingSet = 1;
        /// <summary>
        /// NautilusGPIO lengths are 1 for GetPorts, GetPins and the set, clear and configure
        /// commands, and 2 for the three single-pin reads. ReadPort, ReadPortConfig and
        /// ReadPortPeriph are each 64.
        /// </summary>
        private const int LengthRecv_NautilusGPIOGetPorts = 1;
        private const int LengthRecv_NautilusGPIOGetPins = 1;
        private const int LengthRecv_NautilusGPIOClearOutputPin = 1;
        private const int LengthRecv_NautilusGPIOSetOutputPin = 1;
        private const int LengthRecv_NautilusGPIOReadPin = 2;
        private const int LengthRecv_NautilusGPIOReadPort = 64;
        private const int LengthRecv_NautilusGPIOConfigurePin = 1;
        private const int LengthRecv_NautilusGPIOReadPinConfig = 2;
        private const int LengthRecv_NautilusGPIOReadPortConfig = 64;
        private const int LengthRecv_NautilusGPIOConfigurePinPeriph = 1;
        private const int LengthRecv_NautilusGPIOReadPinPeriph = 2;
        private const int LengthRecv_NautilusGPIOReadPortPeriph = 64;
        /// <summary>
        /// CodecControl lengths are Read 2 and ReadArray 17; Write, WriteArray and Reset are 1.
        /// </summary>
        private const int LengthRecv_CodecControlRead = 2;
        private const int LengthRecv_CodecControlWrite = 1;
        private const int LengthRecv_CodecControlReadArray = 17;
        private const int LengthRecv_CodecControlWriteArray = 1;
        private const int LengthRecv_CodecControlReset = 1;
        /// <summary>
        /// SelfTest lengths include two zeros, WatchdogTest and SafeModeTest. SafeModeInfo and
        /// RunAwayTest share 81, DeviceFirmwareVersion is 65 and DeviceLastResetType is 20.
        /// </summary>
        private const int LengthRecv_SelfTestWatchdogInfo = 9;
        private const int LengthRecv_SelfTestWatchdogTest = 0;
        private const int LengthRecv_SelfTestSafeModeInfo = 81;
        private const int LengthRecv_SelfTestSafeModeTest = 0;
        private const int LengthRecv_SelfTestDeviceLastResetType = 20;
        private const int LengthRecv_SelfTestDeviceFirmwareVersion = 65;
        private const int LengthRecv_SelfTestDeviceIntegrity = 1;
        private const int LengthRecv_SelfTestRunAwayTest = 81;
        /// <summary>
        /// Spi lengths are 0 for Close and EndPartial, 257 for Transfer and Receive, and 1 for
        /// Open, IsOpen and Transmit.
        /// </summary>
        private const int LengthRecv_SpiOpen = 1;
        private const int LengthRecv_SpiClose = 0;
        private const int LengthRecv_SpiIsOpen = 1;
        private const int LengthRecv_SpiTransfer = 257;
        private const int LengthRecv_SpiTransmit = 1;
        private const int LengthRecv_SpiReceive = 257;
        private const int LengthRecv_SpiEndPartial = 0;
        /// <summary>
        /// SettingsInterface lengths are 1 for the three writes, 5 for Read, 257 for ReadArray and
        /// ReadByteArray, 5 for ReadCollectionSize and 9 for ReadKeySize.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceWrite = 1;
        private const int LengthRecv_SettingsInterfaceWriteArray = 1;
        private const int LengthRecv_SettingsInterfaceWriteByteArray = 1;
        private const int LengthRecv_SettingsInterfaceRead = 5;
        private const int LengthRecv_SettingsInterfaceReadArray = 257;
        private const int LengthRecv_SettingsInterfaceReadByteArray = 257;
        private const int LengthRecv_SettingsInterfaceRestoreFactory = 1;
        private const int LengthRecv_SettingsInterfaceValidate = 1;
        private const int LengthRecv_SettingsInterfaceOpen = 1;
        private const int LengthRecv_SettingsInterfaceClose = 1;
        private const int LengthRecv_SettingsInterfaceReadCollectionSize = 5;
        private const int LengthRecv_SettingsInterfaceReadKeySize = 9;
        /// <summary>
        /// ExternalFlash uses the same lengths as Flash for its matching commands (PageCount 4,
        /// PageInfo 12, Read 257, AddressInfo 13). It adds GetPageCrc 5 and ReadJedec 4.
        /// </summary>
        private const int LengthRecv_ExternalFlashPageCount = 4;
        private const int LengthRecv_ExternalFlashPageInfo = 12;
        private const int LengthRecv_ExternalFlashWrite = 1;
        private const int LengthRecv_ExternalFlashRead = 257;
        private const int LengthRecv_ExternalFlashErasePage = 1;
        private const int LengthRecv_ExternalFlashEraseAll = 1;
        private const int LengthRecv_ExternalFlashAddressInfo = 13;
        private const int LengthRecv_ExternalFlashGetPageCrc = 5;
        private const int LengthRecv_ExternalFlashReadJedec = 4;
        /// <summary>
        /// TextStream lengths are Count 1, Info 17, Enable 1, Write 3 and Read 51.
        /// </summary>
        private const int LengthRecv_TextStreamCount = 1;
        private const int LengthRecv_TextStreamInfo = 17;
        private const int LengthRecv_TextStreamEnable = 1;
        private const int LengthRecv_TextStreamWrite = 3;
        private const int LengthRecv_TextStreamRead = 51;
        /// <summary>
        /// CsrDfu lengths run from 1 for Open and Close up to 260 for Read. Download is 18, Upload
        /// 16, GetStatus 12 and Progress 8.
        /// </summary>
        private const int LengthRecv_CsrDfuGetStatus = 12;
        private const int LengthRecv_CsrDfuOpen = 1;
        private const int LengthRecv_CsrDfuUpload = 16;
        private const int LengthRecv_CsrDfuDownload = 18;
        private const int LengthRecv_CsrDfuWrite = 4;
        private const int LengthRecv_CsrDfuRead = 260;
        private const int LengthRecv_CsrDfuClose = 1;
        private const int LengthRecv_CsrDfuProgress = 8;
        private const int LengthRecv_CsrDfuGetCsrVersion = 16;
        /// <summary>
        /// CsrPs lengths are 1 for GetStatus, Open and Close, 3 for Set and 261 for Get.
        /// </summary>
        private const int LengthRecv_CsrPsGetStatus = 1;
        private const int LengthRecv_CsrPsOpen = 1;
        private const int LengthRecv_CsrPsClose = 1;
        private const int LengthRecv_CsrPsSet = 3;
        private const int LengthRecv_CsrPsGet = 261;
        /// <summary>
        /// CsrBcsp lengths are 0 for Open and Close and 1 for GetLinkStatus and VmSendMsg. Four are
        /// large: HciCmd 258, HciGetEvent 257, VmGetMsg 260 and HqGetCmd 266. BcCmd, at 267, is the
        /// largest in the whole list.
        /// </summary>
        private const int LengthRecv_CsrBcspOpen = 0;
        private const int LengthRecv_CsrBcspClose = 0;
        private const int LengthRecv_CsrBcspGetLinkStatus = 1;
        private const int LengthRecv_CsrBcspHciCmd = 258;
        private const int LengthRecv_CsrBcspHciGetEvent = 257;
        private const int LengthRecv_CsrBcspBcCmd = 267;
        private const int LengthRecv_CsrBcspVmSendMsg = 1;
        private const int LengthRecv_CsrBcspVmGetMsg = 260;
        private const int LengthRecv_CsrBcspHqGetCmd = 266;
        /// <summary>
        /// Every AuroraConnection length is 1 except InfoAuroraFWVersion 4 and DebugOutput 0.
        /// </summary>
        private const int LengthRecv_AuroraConnectionMicVolChange = 1;
        private const int LengthRecv_AuroraConnectionMicVolChangeRel = 1;
        private const int LengthRecv_AuroraConnectionMasterStart = 1;
        private const int LengthRecv_AuroraConnectionLinksBLEStart = 1;
        private const int LengthRecv_AuroraConnectionLinksBLEStop = 1;
        private const int LengthRecv_AuroraConnectionLinksBLEPairingEnable = 1;
        private const int LengthRecv_AuroraConnectionLinksBLEPairingClear = 1;
        private const int LengthRecv_AuroraConnectionLinksBLESystemModeChange = 1;
        private const int LengthRecv_AuroraConnectionHISendBasicControlCommand = 1;
        private const int LengthRecv_AuroraConnectionInfoAuroraFWVersion = 4;
        private const int LengthRecv_AuroraConnectionDebugOutput = 0;
        /// <summary>
        /// AuroraAudio lengths are InfoVersion 2 and InfoCompatibility 3. Commands that have both
        /// InStatus and Status constants above are 2, as is AudioGetErrorEventCode, which has only
        /// Status. The rest are 1, except DebugOutput at 0.
        /// </summary>
        private const int LengthRecv_AuroraAudioInfoVersion = 2;
        private const int LengthRecv_AuroraAudioInfoCompatibility = 3;
        private const int LengthRecv_AuroraAudioAudioReset = 1;
        private const int LengthRecv_AuroraAudioAudioSetupAudioInput = 2;
        private const int LengthRecv_AuroraAudioAudioClearAudioInput = 1;
        private const int LengthRecv_AuroraAudioAudioMixerOutConfig = 2;
        private const int LengthRecv_AuroraAudioAudioPlay = 1;
        private const int LengthRecv_AuroraAudioAudioMute = 1;
        private const int LengthRecv_AuroraAudioAudioStartOutputI2S = 2;
        private const int LengthRecv_AuroraAudioAudioStopOutputI2S = 1;
        private const int LengthRecv_AuroraAudioAudioStartOutputOBLE = 2;
        private const int LengthRecv_AuroraAudioAudioStopOutputOBLE = 1;
        private const int LengthRecv_AuroraAudioAudioStartOutputDDC = 2;
        private const int LengthRecv_AuroraAudioAudioStopOutputDDC = 1;
        private const int LengthRecv_AuroraAudioAudioSetSampleRate = 2;
        private const int LengthRecv_AuroraAudioAudioGetErrorEventCode = 2;
        private const int LengthRecv_AuroraAudioAudioSetOutputContent = 1;
        private const int LengthRecv_AuroraAudioDebugOutput = 0;
        /// <summary>
        /// Aurora lengths are ReadChipId 12, ReadStatus 9, ReadFifo 129, ReadEndpoint 127 and
        /// WriteEndpoint 2; the rest are 1.
        /// </summary>
        private const int LengthRecv_AuroraReadChipId = 12;
        private const int LengthRecv_AuroraReadStatus = 9;
        private const int LengthRecv_AuroraWriteClearInterrupt = 1;
        private const int LengthRecv_AuroraWriteCmdDataWritten = 1;
        private const int LengthRecv_AuroraWriteReqFreeSize = 1;
        private const int LengthRecv_AuroraWriteReqMaxSize = 1;
        private const int LengthRecv_AuroraWriteFifo = 1;
        private const int LengthRecv_AuroraReadFifo = 129;
        private const int LengthRecv_AuroraStart = 1;
        private const int LengthRecv_AuroraStop = 1;
        private const int LengthRecv_AuroraWriteMessage = 1;
        private const int LengthRecv_AuroraWriteEndpoint = 2;
        private const int LengthRecv_AuroraReadEndpoint = 127;
        private const int LengthRecv_AuroraSetSpiBitRate = 1;
        private const int LengthRecv_AuroraSetSpiResetEnable = 1;
        private const int LengthRecv_AuroraSpiReset = 1;
        /// <summary>
        /// AuroraSystem lengths are GetStatus 1, InfoVersion 2 and TestEcho 122.
        /// </summary>
        private const int LengthRecv_AuroraSystemGetStatus = 1;
        private const int LengthRecv_AuroraSystemInfoVersion = 2;
        private const int LengthRecv_AuroraSystemTestEcho = 122;
        /// <summary>
        /// Pif2 lengths are Close 0, GetId 12, GetStatus 2, GetFileInfo 8, GetFileSystemInfo 7 and
        /// GetTargetParams 10. ReadNvramRaw, ReadFileData, ReadRamData, I2CRead and I2CWriteRead
        /// are 257, and the rest are 1.
        /// </summary>
        private const int LengthRecv_Pif2Open = 1;
        private const int LengthRecv_Pif2Close = 0;
        private const int LengthRecv_Pif2ControlCommand = 1;
        private const int LengthRecv_Pif2GetId = 12;
        private const int LengthRecv_Pif2GetStatus = 2;
        private const int LengthRecv_Pif2ReadNvramRaw = 257;
        private const int LengthRecv_Pif2WriteNvramRaw = 1;
        private const int LengthRecv_Pif2WriteFileData = 1;
        private const int LengthRecv_Pif2ReadFileData = 257;
        private const int LengthRecv_Pif2WriteRamData = 1;
        private const int LengthRecv_Pif2ReadRamData = 257;
        private const int LengthRecv_Pif2WriteProtect = 1;
        private const int LengthRecv_Pif2CheckFileCrc = 1;
        private const int LengthRecv_Pif2GetFileInfo = 8;
        private const int LengthRecv_Pif2GetFileSystemInfo = 7;
        private const int LengthRecv_Pif2GetTargetParams = 10;
        private const int LengthRecv_Pif2ClearOpQueue = 1;
        private const int LengthRecv_Pif2GetLastFwOpStatus = 1;
        private const int LengthRecv_Pif2I2CRead = 257;
        private const int LengthRecv_Pif2I2CWrite = 1;
        private const int LengthRecv_Pif2I2CWriteRead = 257;
        /// <summary>
        /// Every AuroraDTMTest length is 1 except EndTest, which is 71.
        /// </summary>
        private const int LengthRecv_AuroraDTMTestStartTxTest = 1;
        private const int LengthRecv_AuroraDTMTestStartRxTest = 1;
        private const int LengthRecv_AuroraDTMTestEndTest = 71;
        private const int LengthRecv_AuroraDTMTestSetGeckoParameters = 1;
        private const int LengthRecv_AuroraDTMTestStart = 1;
        private const int LengthRecv_AuroraDTMTestStop = 1;
        /// <summary>
        /// Cpld lengths are Close 0, FlashRead 257, Identify 6, ReadUserCode 5 and
        /// ReadAttemptsNeeded 4; the rest are 1.
        /// </summary>
        private const int LengthRecv_CpldOpen = 1;
        private const int LengthRecv_CpldClose = 0;
        private const int LengthRecv_CpldGetErrorType = 1;
        private const int LengthRecv_CpldWriteFlashRaw = 1;
        private const int LengthRecv_CpldEnableInterface = 1;
        private const int LengthRecv_CpldResetFeatureRow = 1;
        private const int LengthRecv_CpldWriteFeatureRow = 1;
        private const int LengthRecv_CpldEraseSram = 1;
        private const int LengthRecv_CpldDisableInterface = 1;
        private const int LengthRecv_CpldBypass = 1;
        private const int LengthRecv_CpldFlashPreCommands = 1;
        private const int LengthRecv_CpldFlashPostCommands = 1;
        private const int LengthRecv_CpldFlashOpenForRead = 1;
        private const int LengthRecv_CpldFlashRead = 257;
        private const int LengthRecv_CpldFlashCloseAfterRead = 1;
        private const int LengthRecv_CpldIdentify = 6;
        private const int LengthRecv_CpldFlashProgramDone = 1;
        private const int LengthRecv_CpldFlashPostCommandsNoCheck = 1;
        private const int LengthRecv_CpldWriteUserCode = 1;
        private const int LengthRecv_CpldReadUserCode = 5;
        private const int LengthRecv_CpldInitializeCpldAddress = 1;
        private const int LengthRecv_CpldReadAttemptsNeeded = 4;
    }
}
