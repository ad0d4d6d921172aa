/*
 * Holds the numeric vocabulary of a command protocol as compile-time constants of a partial class
 * derived from NautilusProtocol, sorted into groups such as Boot, Flash, NautilusGPIO, Aurora and
 * Cpld. Public byte, ushort and uint constants, named Group_Command_Field_Value, list the values
 * each command's enumerated fields can take. Private Opcode_ constants give each group a code and
 * each command a code within its group, and private LengthRecv_ integers give a length per
 * command. No methods, fields or state are declared, so nothing here runs or needs a call order.
 * The same name can carry different numbers in different commands, so each constant belongs only
 * to the command it names.
 */
namespace Galmeria.Cosmos
{
    public partial class SagaProtocol : NautilusProtocol
    {
        /// <summary>
        /// In each public name, the first two parts name the group and command, the third names the
        /// field, and the last names what the number means. The three Test override commands report
        /// Failed as 0 and Success as 1. Because these are public const members, C# compiles each
        /// value into any other assembly that reads it, so changing a number here only reaches such
        /// callers once they are rebuilt.
        /// </summary>
        public const byte Test_OverrideExpectedAuroraVersion_Status_Failed = 0;
        public const byte Test_OverrideExpectedAuroraVersion_Status_Success = 1;
        public const byte Test_OverrideExpectedCsrVersion_Status_Failed = 0;
        public const byte Test_OverrideExpectedCsrVersion_Status_Success = 1;
        public const byte Test_OverrideExpectedCpldVersion_Status_Failed = 0;
        public const byte Test_OverrideExpectedCpldVersion_Status_Success = 1;
        /// <summary>
        /// Test_InduceWatchdogReset keeps the same Failed 0 / Success 1 pair, and its length entry,
        /// LengthRecv_TestInduceWatchdogReset, is 1.
        /// </summary>
        public const byte Test_InduceWatchdogReset_Status_Failed = 0;
        public const byte Test_InduceWatchdogReset_Status_Success = 1;
        /// <summary>
        /// UsbSuspend and UsbHighPowerCharging each have a State field with Disable as 0 and Enable
        /// as 1 and no Status pair; both of their LengthRecv_ entries are 0.
        /// </summary>
        public const byte Test_UsbSuspend_State_Disable = 0;
        public const byte Test_UsbSuspend_State_Enable = 1;
        public const byte Test_UsbHighPowerCharging_State_Disable = 0;
        public const byte Test_UsbHighPowerCharging_State_Enable = 1;
        /// <summary>
        /// This State field has three values, and 0 is DontCare rather than an off or low state, so
        /// code that sends 0 by default requests DontCare. Low is 1 and High is 2.
        /// LengthRecv_TestOverridePmuChargerStatus is 0.
        /// </summary>
        public const byte Test_OverridePmuChargerStatus_State_DontCare = 0;
        public const byte Test_OverridePmuChargerStatus_State_Low = 1;
        public const byte Test_OverridePmuChargerStatus_State_High = 2;
        /// <summary>
        /// The Set and Get pairs for AutoPowerOff use identical numbers, Disabled 0 and Enabled 1,
        /// so a byte read through the Get constants can be passed back through the Set constants
        /// unchanged. LengthRecv_ServiceSetAutoPowerOff is 0 and LengthRecv_ServiceGetAutoPowerOff
        /// is 1.
        /// </summary>
        public const byte Service_SetAutoPowerOff_AutoPowerOff_Disabled = 0;
        public const byte Service_SetAutoPowerOff_AutoPowerOff_Enabled = 1;
        public const byte Service_GetAutoPowerOff_AutoPowerOff_Disabled = 0;
        public const byte Service_GetAutoPowerOff_AutoPowerOff_Enabled = 1;
        /// <summary>
        /// IndicateFirmwareUpgrade spells its values Disabled/Enabled and ChargerControl spells
        /// them Disable/Enable, but both use 0 for off and 1 for on. Neither command has a Status
        /// pair, and both have LengthRecv_ entries of 0.
        /// </summary>
        public const byte Service_IndicateFirmwareUpgrade_State_Disabled = 0;
        public const byte Service_IndicateFirmwareUpgrade_State_Enabled = 1;
        public const byte Service_ChargerControl_State_Disable = 0;
        public const byte Service_ChargerControl_State_Enable = 1;
        /// <summary>
        /// I2cRead and I2cWrite both use Failed 0 and Success 1. Their length entries differ:
        /// LengthRecv_ServiceI2cRead is 257 while LengthRecv_ServiceI2cWrite is 1.
        /// </summary>
        public const byte Service_I2cRead_Status_Failed = 0;
        public const byte Service_I2cRead_Status_Success = 1;
        public const byte Service_I2cWrite_Status_Failed = 0;
        public const byte Service_I2cWrite_Status_Success = 1;
        /// <summary>
        /// IsBluecoreReady answers with No 0 / Yes 1 instead of Failed/Success, and
        /// AccelerometerSelfTest uses Failed 0 / Success 1; both commands have LengthRecv_ entries
        /// of 1.
        /// </summary>
        public const byte Service_IsBluecoreReady_Ready_No = 0;
        public const byte Service_IsBluecoreReady_Ready_Yes = 1;
        public const byte Service_AccelerometerSelfTest_Status_Failed = 0;
        public const byte Service_AccelerometerSelfTest_Status_Success = 1;
        /// <summary>
        /// Four ReadLog outcomes, where 0 means Empty rather than a failure; a check of the form
        /// status != 0 would treat Datalost (2) and Badid (3) the same as Ok (1).
        /// DebugLogger_ReadEntries uses the same four numbers, while Fsm_ReadLog stops at Datalost.
        /// </summary>
        public const byte UsageLogger_ReadLog_Status_Empty = 0;
        public const byte UsageLogger_ReadLog_Status_Ok = 1;
        public const byte UsageLogger_ReadLog_Status_Datalost = 2;
        public const byte UsageLogger_ReadLog_Status_Badid = 3;
        /// <summary>
        /// Every AudioManager command with a Status field, which covers Reset, Start, Stop, Mute,
        /// Play, Ready, Configure, Open, Close and Request, uses Failed 0 and Success 1, and each
        /// of these ten commands has a LengthRecv_ entry of 1.
        /// </summary>
        public const byte AudioManager_Reset_Status_Failed = 0;
        public const byte AudioManager_Reset_Status_Success = 1;
        /// <summary>
        /// Start's Config field runs from 0 to 7 with no holes: Jack, A2dp and Phone take 0 to 2,
        /// and the five Test-prefixed configurations take 3 to 7. Start's own Status pair follows
        /// immediately after.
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
        /// Status pairs for Start, Stop, Mute, Play and Ready, all Failed 0 / Success 1; none of
        /// these commands, except Start, has another field listed.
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
        /// Configure takes many enumerated fields, each with its own numbering starting at 0 except
        /// OBLEChannels. For I2SConfig, 0 disables and 1 to 4 select Left, Right, Mono and Stereo.
        /// </summary>
        public const byte AudioManager_Configure_I2SConfig_Disable = 0;
        public const byte AudioManager_Configure_I2SConfig_Left = 1;
        public const byte AudioManager_Configure_I2SConfig_Right = 2;
        public const byte AudioManager_Configure_I2SConfig_Mono = 3;
        public const byte AudioManager_Configure_I2SConfig_Stereo = 4;
        /// <summary>
        /// BCI2SIn has two values and BCI2SOut six; in both, 0 is Off. BCI2SOut values 1 to 5 are
        /// Aux, A2dp, Tv, Phone and Routereq, which use different numbers from the OBLEContent
        /// values of similar names below (Phone is 4 here and 0 there).
        /// </summary>
        public const byte AudioManager_Configure_BCI2SIn_Off = 0;
        public const byte AudioManager_Configure_BCI2SIn_Mic = 1;
        public const byte AudioManager_Configure_BCI2SOut_Off = 0;
        public const byte AudioManager_Configure_BCI2SOut_Aux = 1;
        public const byte AudioManager_Configure_BCI2SOut_A2dp = 2;
        public const byte AudioManager_Configure_BCI2SOut_Tv = 3;
        public const byte AudioManager_Configure_BCI2SOut_Phone = 4;
        public const byte AudioManager_Configure_BCI2SOut_Routereq = 5;
        /// <summary>
        /// MicConfig runs from 0 to 4 and TelecoilConfig from 0 to 2, and in both 0 is Disable and
        /// 1 is Passthrough; the values after that differ, so a MicConfig number cannot be reused
        /// as a TelecoilConfig number.
        /// </summary>
        public const byte AudioManager_Configure_MicConfig_Disable = 0;
        public const byte AudioManager_Configure_MicConfig_Passthrough = 1;
        public const byte AudioManager_Configure_MicConfig_Dir = 2;
        public const byte AudioManager_Configure_MicConfig_Omni = 3;
        public const byte AudioManager_Configure_MicConfig_EnhancedOmni = 4;
        public const byte AudioManager_Configure_TelecoilConfig_Disable = 0;
        public const byte AudioManager_Configure_TelecoilConfig_Passthrough = 1;
        public const byte AudioManager_Configure_TelecoilConfig_AutoLevelControl = 2;
        /// <summary>
        /// Three on/off output flags, OBLEOut, I2SOut and DDCOut, each with False 0 and True 1.
        /// </summary>
        public const byte AudioManager_Configure_OBLEOut_False = 0;
        public const byte AudioManager_Configure_OBLEOut_True = 1;
        public const byte AudioManager_Configure_I2SOut_False = 0;
        public const byte AudioManager_Configure_I2SOut_True = 1;
        public const byte AudioManager_Configure_DDCOut_False = 0;
        public const byte AudioManager_Configure_DDCOut_True = 1;
        /// <summary>
        /// OBLEContent has eight values from 0 to 7 and no none or off entry, so 0 selects Phone
        /// rather than meaning no content.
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
        /// OBLECodec does have a None value at 0, with G722 at 1 and Celt at 2.
        /// </summary>
        public const byte AudioManager_Configure_OBLECodec_None = 0;
        public const byte AudioManager_Configure_OBLECodec_G722 = 1;
        public const byte AudioManager_Configure_OBLECodec_Celt = 2;
        /// <summary>
        /// OBLERate has only two values, 0 and 1; the digits inside each name are not the number
        /// that the field carries.
        /// </summary>
        public const byte AudioManager_Configure_OBLERate_F20000 = 0;
        public const byte AudioManager_Configure_OBLERate_F25000 = 1;
        /// <summary>
        /// OBLEChannels is the only Configure field that starts at 1: Mono is 1, Stereo is 2, and
        /// no constant is defined for 0.
        /// </summary>
        public const byte AudioManager_Configure_OBLEChannels_Mono = 1;
        public const byte AudioManager_Configure_OBLEChannels_Stereo = 2;
        /// <summary>
        /// SRateConvMode selects Synchronous with 0 and Asynchronous with 1.
        /// </summary>
        public const byte AudioManager_Configure_SRateConvMode_Synchronous = 0;
        public const byte AudioManager_Configure_SRateConvMode_Asynchronous = 1;
        /// <summary>
        /// Configure, Open, Close and Request report Failed 0 / Success 1, and Request also takes a
        /// Command field in which 0 is Off and 1 is On.
        /// </summary>
        public const byte AudioManager_Configure_Status_Failed = 0;
        public const byte AudioManager_Configure_Status_Success = 1;
        public const byte AudioManager_Open_Status_Failed = 0;
        public const byte AudioManager_Open_Status_Success = 1;
        public const byte AudioManager_Close_Status_Failed = 0;
        public const byte AudioManager_Close_Status_Success = 1;
        public const byte AudioManager_Request_Command_Off = 0;
        public const byte AudioManager_Request_Command_On = 1;
        public const byte AudioManager_Request_Status_Failed = 0;
        public const byte AudioManager_Request_Status_Success = 1;
        /// <summary>
        /// The five AuroraControlFSM action commands (Open, Close, RequestBoot, RequestConnectHI,
        /// RequestOff) use Failed 0 / Success 1, and the four query commands (IsReady, IsConnected,
        /// IsOff, IsOpen) use False 0 / True 1; in both forms 1 is the positive answer. All nine
        /// AuroraControlFSM commands have LengthRecv_ entries of 1.
        /// </summary>
        public const byte AuroraControlFSM_Open_Status_Failed = 0;
        public const byte AuroraControlFSM_Open_Status_Success = 1;
        public const byte AuroraControlFSM_Close_Status_Failed = 0;
        public const byte AuroraControlFSM_Close_Status_Success = 1;
        public const byte AuroraControlFSM_RequestBoot_Status_Failed = 0;
        public const byte AuroraControlFSM_RequestBoot_Status_Success = 1;
        /// <summary>
        /// Query results: each Is... command answers False as 0 and True as 1.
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
        /// Boot_Reset reports Failed 0 / Success 1, like the other Boot statuses that follow.
        /// </summary>
        public const byte Boot_Reset_Status_Failed = 0;
        public const byte Boot_Reset_Status_Success = 1;
        /// <summary>
        /// RunImage's Mode field covers all eight values from 0 to 7: Loader 0, Application 1,
        /// Service 2, and Reserved3 to Reserved7, each named after its own number.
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
        /// VerifyImage's Mode field uses exactly the same eight numbers as RunImage's, so, for
        /// example, Application is 1 in both.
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
        /// RunAddress, VerifyAddress, ReadBootFlags and WriteBootFlags each report Failed 0 /
        /// Success 1.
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
        /// RunImageArgs repeats the RunImage Mode numbering, 0 to 7, and the same Failed 0 /
        /// Success 1 status.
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
        /// Info_Version_Mode has only three values, and they match the first three Boot image
        /// modes: Loader 0, Application 1, Service 2.
        /// </summary>
        public const byte Info_Version_Mode_Loader = 0;
        public const byte Info_Version_Mode_Application = 1;
        public const byte Info_Version_Mode_Service = 2;
        /// <summary>
        /// WriteUniqueId reports Failed 0 / Success 1; LengthRecv_InfoWriteUniqueId is 1, while
        /// LengthRecv_InfoReadUniqueId is 16.
        /// </summary>
        public const byte Info_WriteUniqueId_Status_Failed = 0;
        public const byte Info_WriteUniqueId_Status_Success = 1;
        /// <summary>
        /// Get, Set and SetMultiple share one Mode numbering, Normal 0, Mix 1, Override 2 and Off
        /// 3, so a mode read with Get can be written back with Set or SetMultiple without
        /// conversion.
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
        /// Set and SetMultiple both report Failed 0 / Success 1, yet LengthRecv_ButtonSet is 1 and
        /// LengthRecv_ButtonSetMultiple is 4.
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
        /// Open, Close, RequestBoot, On and Off use Failed 0 / Success 1.
        /// </summary>
        public const byte BtControlFSM_Open_Status_Failed = 0;
        public const byte BtControlFSM_Open_Status_Success = 1;
        public const byte BtControlFSM_Close_Status_Failed = 0;
        public const byte BtControlFSM_Close_Status_Success = 1;
        public const byte BtControlFSM_RequestBoot_Status_Failed = 0;
        public const byte BtControlFSM_RequestBoot_Status_Success = 1;
        /// <summary>
        /// IsIdle, IsOn and Pairing answer False 0 / True 1, and ClearPairings also reports with
        /// False/True names rather than Failed/Success, though with the same numbers.
        /// </summary>
        public const byte BtControlFSM_IsIdle_Status_False = 0;
        public const byte BtControlFSM_IsIdle_Status_True = 1;
        public const byte BtControlFSM_On_Status_Failed = 0;
        public const byte BtControlFSM_On_Status_Success = 1;
        public const byte BtControlFSM_Off_Status_Failed = 0;
        public const byte BtControlFSM_Off_Status_Success = 1;
        public const byte BtControlFSM_IsOn_Status_False = 0;
        public const byte BtControlFSM_IsOn_Status_True = 1;
        public const byte BtControlFSM_Pairing_Status_False = 0;
        public const byte BtControlFSM_Pairing_Status_True = 1;
        public const byte BtControlFSM_ClearPairings_Status_False = 0;
        public const byte BtControlFSM_ClearPairings_Status_True = 1;
        /// <summary>
        /// Configure's Command field runs from 0 to 16 without holes, seventeen commands in all,
        /// and its Status uses False 0 / True 1.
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
        /// StateInfo's Parallel field distinguishes a plain State (0) from a Parallel entry (1).
        /// </summary>
        public const byte Fsm_StateInfo_Parallel_State = 0;
        public const byte Fsm_StateInfo_Parallel_Parallel = 1;
        /// <summary>
        /// Fsm_ReadLog has three outcomes, Empty 0, Ok 1 and Datalost 2, and no Badid value, unlike
        /// UsageLogger_ReadLog and DebugLogger_ReadEntries.
        /// </summary>
        public const byte Fsm_ReadLog_Status_Empty = 0;
        public const byte Fsm_ReadLog_Status_Ok = 1;
        public const byte Fsm_ReadLog_Status_Datalost = 2;
        /// <summary>
        /// ReadEntries uses the same four numbers as UsageLogger_ReadLog. DeleteEntry reports 0 as
        /// Empty rather than Failed and 1 as Success.
        /// </summary>
        public const byte DebugLogger_ReadEntries_Status_Empty = 0;
        public const byte DebugLogger_ReadEntries_Status_Ok = 1;
        public const byte DebugLogger_ReadEntries_Status_Datalost = 2;
        public const byte DebugLogger_ReadEntries_Status_Badid = 3;
        public const byte DebugLogger_DeleteEntry_Status_Empty = 0;
        public const byte DebugLogger_DeleteEntry_Status_Success = 1;
        /// <summary>
        /// Open, Write, Read, ErasePage and AddressInfo each report Failed 0 / Success 1;
        /// ExternalFlash below uses the same pair for its matching commands.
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
        /// AnalogOutputGet returns two enumerated fields: Type, where 0 is Na, 1 is Pwm and 2 is
        /// Dac, and State, Disabled 0 / Enabled 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputGet_Type_Na = 0;
        public const byte InputOutput_AnalogOutputGet_Type_Pwm = 1;
        public const byte InputOutput_AnalogOutputGet_Type_Dac = 2;
        public const byte InputOutput_AnalogOutputGet_State_Disabled = 0;
        public const byte InputOutput_AnalogOutputGet_State_Enabled = 1;
        /// <summary>
        /// AnalogOutputSet and AnalogOutputEnable both report Failed 0 / Success 1;
        /// AnalogOutputEnable's Enable field itself is Disable 0 / Enable 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputSet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputSet_Status_Success = 1;
        public const byte InputOutput_AnalogOutputEnable_Enable_Disable = 0;
        public const byte InputOutput_AnalogOutputEnable_Enable_Enable = 1;
        public const byte InputOutput_AnalogOutputEnable_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputEnable_Status_Success = 1;
        /// <summary>
        /// AnalogInputInfo's Type has only Na 0 and Voltage 1, and its State repeats Disabled 0 /
        /// Enabled 1.
        /// </summary>
        public const byte InputOutput_AnalogInputInfo_Type_Na = 0;
        public const byte InputOutput_AnalogInputInfo_Type_Voltage = 1;
        public const byte InputOutput_AnalogInputInfo_State_Disabled = 0;
        public const byte InputOutput_AnalogInputInfo_State_Enabled = 1;
        /// <summary>
        /// AnalogInputGet and AnalogInputEnable mirror the output side: Failed 0 / Success 1
        /// statuses and an Enable field of Disable 0 / Enable 1.
        /// </summary>
        public const byte InputOutput_AnalogInputGet_Status_Failed = 0;
        public const byte InputOutput_AnalogInputGet_Status_Success = 1;
        public const byte InputOutput_AnalogInputEnable_Enable_Disable = 0;
        public const byte InputOutput_AnalogInputEnable_Enable_Enable = 1;
        public const byte InputOutput_AnalogInputEnable_Status_Failed = 0;
        public const byte InputOutput_AnalogInputEnable_Status_Success = 1;
        /// <summary>
        /// Scaling reads and writes report Failed 0 / Success 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputScalingGet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputScalingGet_Status_Success = 1;
        public const byte InputOutput_AnalogOutputScalingSet_Status_Failed = 0;
        public const byte InputOutput_AnalogOutputScalingSet_Status_Success = 1;
        /// <summary>
        /// Every NautilusGPIO command with a Port field uses the same sixteen numbers, letter A as
        /// 0 through letter P as 15, so a port number found through one command's constants is
        /// valid for any other.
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
        /// <summary>
        /// ClearOutputPin uses the shared A-to-P port numbering.
        /// </summary>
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
        /// Unlike most groups above, 0 is success here: Ok 0, PinNotOutput 1, Na 2.
        /// </summary>
        public const byte NautilusGPIO_ClearOutputPin_Status_Ok = 0;
        public const byte NautilusGPIO_ClearOutputPin_Status_PinNotOutput = 1;
        public const byte NautilusGPIO_ClearOutputPin_Status_Na = 2;
        /// <summary>
        /// SetOutputPin repeats the shared port numbering and, below, the same Ok 0 / PinNotOutput
        /// 1 / Na 2 status.
        /// </summary>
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
        public const byte NautilusGPIO_SetOutputPin_Status_Ok = 0;
        public const byte NautilusGPIO_SetOutputPin_Status_PinNotOutput = 1;
        public const byte NautilusGPIO_SetOutputPin_Status_Na = 2;
        /// <summary>
        /// ReadPin uses the shared port numbering.
        /// </summary>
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
        /// ReadPin's Status reports the pin's direction, Output 0 or Input 1, with Na at 2, and its
        /// Value reports Cleared 0 or Set 1; a Status of 0 is not an error.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Status_Output = 0;
        public const byte NautilusGPIO_ReadPin_Status_Input = 1;
        public const byte NautilusGPIO_ReadPin_Status_Na = 2;
        public const byte NautilusGPIO_ReadPin_Value_Cleared = 0;
        public const byte NautilusGPIO_ReadPin_Value_Set = 1;
        /// <summary>
        /// ReadPort repeats ReadPin's numbering for Port, Status and Value.
        /// </summary>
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
        /// <summary>
        /// ConfigurePin uses the shared port numbering.
        /// </summary>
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
        /// Config values 0 to 2 are input modes and 3 to 5 are output modes.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Config_InputFloating = 0;
        public const byte NautilusGPIO_ConfigurePin_Config_InputPullUp = 1;
        public const byte NautilusGPIO_ConfigurePin_Config_InputPullDown = 2;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainNoPull = 3;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainPullUp = 4;
        public const byte NautilusGPIO_ConfigurePin_Config_OutputPushPull = 5;
        /// <summary>
        /// ConfigurePin's Status puts Na at 2, with NotSupported at 1 and Ok at 0.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Status_Ok = 0;
        public const byte NautilusGPIO_ConfigurePin_Status_NotSupported = 1;
        public const byte NautilusGPIO_ConfigurePin_Status_Na = 2;
        /// <summary>
        /// ReadPinConfig uses the shared port numbering.
        /// </summary>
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
        /// ReadPinConfig's Status has only Ok 0 and Na 1, so Na is 1 here but 2 in ConfigurePin's
        /// Status; comparisons should use each command's own constant. Its Config values below
        /// match ConfigurePin's, 0 to 5.
        /// </summary>
        public const byte NautilusGPIO_ReadPinConfig_Status_Ok = 0;
        public const byte NautilusGPIO_ReadPinConfig_Status_Na = 1;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputFloating = 0;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullUp = 1;
        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullDown = 2;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainNoPull = 3;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainPullUp = 4;
        public const byte NautilusGPIO_ReadPinConfig_Config_OutputPushPull = 5;
        /// <summary>
        /// ReadPortConfig repeats ReadPinConfig's numbering: Status Ok 0 / Na 1, and Config 0 to 5
        /// as in ConfigurePin.
        /// </summary>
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
        /// <summary>
        /// ConfigurePinPeriph switches a pin between Gpio (0) and Peripheral (1) use, and its
        /// Status is Ok 0 / Na 1.
        /// </summary>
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
        public const byte NautilusGPIO_ConfigurePinPeriph_Config_Gpio = 0;
        public const byte NautilusGPIO_ConfigurePinPeriph_Config_Peripheral = 1;
        public const byte NautilusGPIO_ConfigurePinPeriph_Status_Ok = 0;
        public const byte NautilusGPIO_ConfigurePinPeriph_Status_Na = 1;
        /// <summary>
        /// ReadPinPeriph reads back the same Gpio 0 / Peripheral 1 choice with the Ok 0 / Na 1
        /// status.
        /// </summary>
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
        /// <summary>
        /// ReadPortPeriph repeats ReadPinPeriph's numbering.
        /// </summary>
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
        /// Every CodecControl status puts Ok at 0 and Failed at 1, the reverse of the Failed 0 /
        /// Success 1 pattern most other groups use, so a nonzero check means failure here.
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
        /// Each LedTestService status is Failed 0 / Success 1, and all five LedTestService commands
        /// have LengthRecv_ entries of 1.
        /// </summary>
        public const byte LedTestService_SelectLED_Status_Failed = 0;
        public const byte LedTestService_SelectLED_Status_Success = 1;
        public const byte LedTestService_SetLEDStatus_Enable_Disable = 0;
        public const byte LedTestService_SetLEDStatus_Enable_Enable = 1;
        public const byte LedTestService_SetLEDStatus_Status_Failed = 0;
        public const byte LedTestService_SetLEDStatus_Status_Success = 1;
        /// <summary>
        /// SelectRgb's Index counts Blue 0, Green 1, Red 2, so the order is blue first, not red
        /// first.
        /// </summary>
        public const byte LedTestService_SelectRgb_Index_Blue = 0;
        public const byte LedTestService_SelectRgb_Index_Green = 1;
        public const byte LedTestService_SelectRgb_Index_Red = 2;
        public const byte LedTestService_SelectRgb_Status_Failed = 0;
        public const byte LedTestService_SelectRgb_Status_Success = 1;
        public const byte LedTestService_SetColorLevel_Status_Failed = 0;
        public const byte LedTestService_SetColorLevel_Status_Success = 1;
        public const byte LedTestService_SetDuration_Status_Failed = 0;
        public const byte LedTestService_SetDuration_Status_Success = 1;
        /// <summary>
        /// WatchdogInfo's State is Disabled 0 / Enabled 1; SafeModeInfo and RunAwayTest share one
        /// State numbering, Normal 0 / Safemode 1, and also share a LengthRecv_ entry of 81.
        /// </summary>
        public const byte SelfTest_WatchdogInfo_State_Disabled = 0;
        public const byte SelfTest_WatchdogInfo_State_Enabled = 1;
        public const byte SelfTest_SafeModeInfo_State_Normal = 0;
        public const byte SelfTest_SafeModeInfo_State_Safemode = 1;
        /// <summary>
        /// DeviceFirmwareVersion's Status is Unsupported 0 / Supported 1.
        /// </summary>
        public const byte SelfTest_DeviceFirmwareVersion_Status_Unsupported = 0;
        public const byte SelfTest_DeviceFirmwareVersion_Status_Supported = 1;
        /// <summary>
        /// DeviceIntegrity has three outcomes, and 0 is Pending rather than failure: Ok is 1 and
        /// Fail is 2.
        /// </summary>
        public const byte SelfTest_DeviceIntegrity_Status_Pending = 0;
        public const byte SelfTest_DeviceIntegrity_Status_Ok = 1;
        public const byte SelfTest_DeviceIntegrity_Status_Fail = 2;
        public const byte SelfTest_RunAwayTest_State_Normal = 0;
        public const byte SelfTest_RunAwayTest_State_Safemode = 1;
        /// <summary>
        /// Open takes one of four Mode values, Mode0 to Mode3, each equal to the digit in its name;
        /// Open, Transfer, Transmit and Receive report Failed 0 / Success 1, and IsOpen answers
        /// Closed 0 / Open 1.
        /// </summary>
        public const byte Spi_Open_Mode_Mode0 = 0;
        public const byte Spi_Open_Mode_Mode1 = 1;
        public const byte Spi_Open_Mode_Mode2 = 2;
        public const byte Spi_Open_Mode_Mode3 = 3;
        public const byte Spi_Open_Status_Failed = 0;
        public const byte Spi_Open_Status_Success = 1;
        public const byte Spi_IsOpen_Status_Closed = 0;
        public const byte Spi_IsOpen_Status_Open = 1;
        public const byte Spi_Transfer_Status_Failed = 0;
        public const byte Spi_Transfer_Status_Success = 1;
        public const byte Spi_Transmit_Status_Failed = 0;
        public const byte Spi_Transmit_Status_Success = 1;
        public const byte Spi_Receive_Status_Failed = 0;
        public const byte Spi_Receive_Status_Success = 1;
        /// <summary>
        /// Every SettingsInterface status pair is Failed 0 / Success 1, except Validate, whose
        /// result has three values.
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
        /// Collection has a single named value, All, at 255. Validate's Status has Invalid 0, Valid
        /// 1 and Inaccessible 2, so a nonzero status can still mean the settings could not be
        /// checked.
        /// </summary>
        public const byte SettingsInterface_Validate_Collection_All = 255;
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
        /// ExternalFlash statuses are Failed 0 / Success 1; EraseAll and GetPageCrc have no
        /// counterpart in the Flash group.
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
        /// ReadJedec is the only ExternalFlash command with a third outcome, Unsupported at 2.
        /// </summary>
        public const byte ExternalFlash_ReadJedec_Status_Failed = 0;
        public const byte ExternalFlash_ReadJedec_Status_Success = 1;
        public const byte ExternalFlash_ReadJedec_Status_Unsupported = 2;
        /// <summary>
        /// Info's State adds Busy at 2 after Disabled 0 and Enabled 1; Enable's field is Disable 0
        /// / Enable 1, and Enable, Write and Read report Failed 0 / Success 1.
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
        /// CsrDfu's GetStatus Mode and the Upload and Download Error fields are uint constants,
        /// while the Open and Close statuses are byte; Mode runs from DfumodeOff 0 to
        /// DfumodeOpenbusy 6.
        /// </summary>
        public const uint CsrDfu_GetStatus_Mode_DfumodeOff = 0;
        public const uint CsrDfu_GetStatus_Mode_DfumodeIdle = 1;
        public const uint CsrDfu_GetStatus_Mode_DfumodeUpload = 2;
        public const uint CsrDfu_GetStatus_Mode_DfumodeDownload = 3;
        public const uint CsrDfu_GetStatus_Mode_DfumodeError = 4;
        public const uint CsrDfu_GetStatus_Mode_DfumodeSuccess = 5;
        public const uint CsrDfu_GetStatus_Mode_DfumodeOpenbusy = 6;
        /// <summary>
        /// CsrDfu Open reports Failed 0 / Success 1.
        /// </summary>
        public const byte CsrDfu_Open_Status_Failed = 0;
        public const byte CsrDfu_Open_Status_Success = 1;
        /// <summary>
        /// In the Error fields, 0 is the Ok outcome; Upload has three values (Ok, Busy, NoSupport)
        /// and Download adds Lowbatt at 3.
        /// </summary>
        public const uint CsrDfu_Upload_Error_UploaderrorOk = 0;
        public const uint CsrDfu_Upload_Error_UploaderrorBusy = 1;
        public const uint CsrDfu_Upload_Error_UploaderrorNoSupport = 2;
        public const uint CsrDfu_Download_Error_DownloaderrorOk = 0;
        public const uint CsrDfu_Download_Error_DownloaderrorBusy = 1;
        public const uint CsrDfu_Download_Error_DownloaderrorNoSupport = 2;
        public const uint CsrDfu_Download_Error_DownloaderrorLowbatt = 3;
        /// <summary>
        /// CsrDfu Close reports Failed 0 / Success 1, the same pair as Open.
        /// </summary>
        public const byte CsrDfu_Close_Status_Failed = 0;
        public const byte CsrDfu_Close_Status_Success = 1;
        /// <summary>
        /// CsrPs GetStatus Mode is a byte with PsmodeOff 0, PsmodeBusy 1 and PsmodeReady 2.
        /// </summary>
        public const byte CsrPs_GetStatus_Mode_PsmodeOff = 0;
        public const byte CsrPs_GetStatus_Mode_PsmodeBusy = 1;
        public const byte CsrPs_GetStatus_Mode_PsmodeReady = 2;
        /// <summary>
        /// CsrPs Open and Close report Failed 0 / Success 1.
        /// </summary>
        public const byte CsrPs_Open_Status_Failed = 0;
        public const byte CsrPs_Open_Status_Success = 1;
        public const byte CsrPs_Close_Status_Failed = 0;
        public const byte CsrPs_Close_Status_Success = 1;
        /// <summary>
        /// Set has two result fields: a byte Status, where Ok is 0 and Error is 1, and a ushort
        /// BccmdStatus running from Ok 0 to PermissionDenied 9. Both fields treat 0 as success.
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
        /// Get uses exactly the same numbers as Set for both Status and BccmdStatus, so one set of
        /// checks fits both commands.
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
        /// Every CsrBcsp result here puts the good outcome at 0: Up 0 / Down 1 for the link, and
        /// Success 0 / Failed 1 for HciCmd, BcCmd and VmSendMsg.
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
        /// Pif2 Open also puts Success at 0 and Failed at 1.
        /// </summary>
        public const byte Pif2_Open_Status_Success = 0;
        public const byte Pif2_Open_Status_Failed = 1;
        /// <summary>
        /// GetStatus values are not contiguous: 0 to 13, then UnspecifiedError at 20, then 100 to
        /// 105. Ok is 0, so any nonzero value is one of the named conditions, or a number with no
        /// constant here.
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
        /// I2CRead and I2CWrite share the layout Ok 0, Pif2NotOpen 1, a length error at 2 and an
        /// I2C failure at 3.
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
        /// I2CWriteRead shares only Ok 0 and Pif2NotOpen 1 with I2CRead; it has no 2, and its
        /// errors start at 3. For example, a read-length error is 2 from I2CRead but 4 from
        /// I2CWriteRead, and a failed read is 3 versus 6.
        /// </summary>
        public const byte Pif2_I2CWriteRead_Status_Ok = 0;
        public const byte Pif2_I2CWriteRead_Status_Pif2NotOpen = 1;
        public const byte Pif2_I2CWriteRead_Status_WriteLengthOutOfRange = 3;
        public const byte Pif2_I2CWriteRead_Status_ReadLengthOutOfRange = 4;
        public const byte Pif2_I2CWriteRead_Status_WriteI2cFailed = 5;
        public const byte Pif2_I2CWriteRead_Status_ReadI2cFailed = 6;
        /// <summary>
        /// Aurora statuses from ReadChipId to WriteMessage all use Failed 0 / Success 1.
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
        /// WriteEndpoint's Endpoint field covers 0 to 15: four named endpoints (System, Xble,
        /// Audio, Gatt) at 0 to 3, then Ep4 to Ep15, each named after its own number.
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
        /// <summary>
        /// WriteEndpoint returns a Status (Failed 0 / Success 1) and an Error field, where 0 is Na,
        /// 1 is NotOpen, 2 is LinkDown and 3 is Parameters; LengthRecv_AuroraWriteEndpoint is 2.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Status_Failed = 0;
        public const byte Aurora_WriteEndpoint_Status_Success = 1;
        public const byte Aurora_WriteEndpoint_Error_Na = 0;
        public const byte Aurora_WriteEndpoint_Error_NotOpen = 1;
        public const byte Aurora_WriteEndpoint_Error_LinkDown = 2;
        public const byte Aurora_WriteEndpoint_Error_Parameters = 3;
        /// <summary>
        /// ReadEndpoint's Endpoint numbering is identical to WriteEndpoint's, so the same endpoint
        /// number addresses both directions.
        /// </summary>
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
        /// Status and NextStatus share Empty 0, Payload 1 and Overflow 2; here 0 means no data, not
        /// failure.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Status_Empty = 0;
        public const byte Aurora_ReadEndpoint_Status_Payload = 1;
        public const byte Aurora_ReadEndpoint_Status_Overflow = 2;
        public const byte Aurora_ReadEndpoint_NextStatus_Empty = 0;
        public const byte Aurora_ReadEndpoint_NextStatus_Payload = 1;
        public const byte Aurora_ReadEndpoint_NextStatus_Overflow = 2;
        /// <summary>
        /// SetSpiBitRate reports Failed 0 / Success 1.
        /// </summary>
        public const byte Aurora_SetSpiBitRate_Status_Failed = 0;
        public const byte Aurora_SetSpiBitRate_Status_Success = 1;
        /// <summary>
        /// This field is inverted compared with the other enable fields in this class:
        /// SpiResetEnable is 0 and SpiResetDisable is 1, so passing 1 disables the reset.
        /// </summary>
        public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetEnable = 0;
        public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetDisable = 1;
        public const byte Aurora_SetSpiResetEnable_Status_Failed = 0;
        public const byte Aurora_SetSpiResetEnable_Status_Success = 1;
        /// <summary>
        /// SpiReset reports Failed 0 / Success 1.
        /// </summary>
        public const byte Aurora_SpiReset_Status_Failed = 0;
        public const byte Aurora_SpiReset_Status_Success = 1;
        /// <summary>
        /// AuroraConnection statuses, from MicVolChange to InfoAuroraFWVersion, use Failed 0 /
        /// Success 1.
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
        /// CommandID starts at 1 and runs to 5 (ChangeProgram, ChangeVolume, ChangeMuteState,
        /// ActivateSource, DeactivateSource), and no constant is defined for 0.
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
        /// DebugOutput takes a False 0 / True 1 Enable field and has no Status pair;
        /// LengthRecv_AuroraConnectionDebugOutput is 0.
        /// </summary>
        public const byte AuroraConnection_DebugOutput_Enable_False = 0;
        public const byte AuroraConnection_DebugOutput_Enable_True = 1;
        /// <summary>
        /// AuroraSystem GetStatus has three states, Unavailable 0, Waiting 1 and Ready 2, so a
        /// nonzero value does not by itself mean Ready.
        /// </summary>
        public const byte AuroraSystem_GetStatus_Status_Unavailable = 0;
        public const byte AuroraSystem_GetStatus_Status_Waiting = 1;
        public const byte AuroraSystem_GetStatus_Status_Ready = 2;
        /// <summary>
        /// InfoVersion and TestEcho report Failed 0 / Success 1.
        /// </summary>
        public const byte AuroraSystem_InfoVersion_Status_Failed = 0;
        public const byte AuroraSystem_InfoVersion_Status_Success = 1;
        public const byte AuroraSystem_TestEcho_Status_Failed = 0;
        public const byte AuroraSystem_TestEcho_Status_Success = 1;
        /// <summary>
        /// InfoVersion reports Failed 0 / Success 1, like every other AuroraSettings Status pair
        /// that follows.
        /// </summary>
        public const byte AuroraSettings_InfoVersion_Status_Failed = 0;
        public const byte AuroraSettings_InfoVersion_Status_Success = 1;
        /// <summary>
        /// StartI2sLoopBack's I2sWidth starts at 1: 12Bits 1, 16Bits 2, 20Bits 3, 24Bits 4, 32Bits
        /// 5. StartMICtoI2S below numbers its widths differently, with 16Bits at 0, so the two sets
        /// cannot be swapped.
        /// </summary>
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_12Bits = 1;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_16Bits = 2;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_20Bits = 3;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_24Bits = 4;
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_32Bits = 5;
        public const byte AuroraSettings_StartI2sLoopBack_Status_Failed = 0;
        public const byte AuroraSettings_StartI2sLoopBack_Status_Success = 1;
        /// <summary>
        /// Each of these AuroraSettings commands, from StopI2sLoopBack to UpdatePaRegister, reports
        /// Failed 0 / Success 1 and has a LengthRecv_ entry of 1.
        /// </summary>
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
        /// StartMICtoI2S's I2sWidth starts at 0 with only three widths: 16Bits 0, 24Bits 1, 32Bits
        /// 2.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_16Bits = 0;
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_24Bits = 1;
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_32Bits = 2;
        /// <summary>
        /// I2sSampleRate runs from 0 to 4 in rising order; the names carry the rate and are not the
        /// number sent.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_8Khz = 0;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_16Khz = 1;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_32Khz = 2;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_441Khz = 3;
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_48Khz = 4;
        /// <summary>
        /// MicChannel picks MicCh0 to MicCh2, each equal to its own digit.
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
        /// ConfigureAudioSPI's MicConfig has None at 0 and five sources from 1 to 5; its
        /// OutputDriver has None 0, Standard 1 and LowPower 2.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_None = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_FrontMic = 1;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_RearMic = 2;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_BothMics = 3;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Telecoil = 4;
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Dai = 5;
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_None = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_Standard = 1;
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_LowPower = 2;
        /// <summary>
        /// The remaining AuroraSettings statuses, ConfigureAudioSPI to ReadMicLevelIDXCalibResult,
        /// keep Failed 0 / Success 1.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_Status_Failed = 0;
        public const byte AuroraSettings_ConfigureAudioSPI_Status_Success = 1;
        public const byte AuroraSettings_ControlCoexPins_Status_Failed = 0;
        public const byte AuroraSettings_ControlCoexPins_Status_Success = 1;
        public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Success = 1;
        public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Success = 1;
        public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Failed = 0;
        public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Success = 1;
        /// <summary>
        /// Every Cpld status in this class puts Success at 0 and Failed at 1, the reverse of most
        /// other groups, so a nonzero Cpld status means failure.
        /// </summary>
        public const byte Cpld_Open_Status_Success = 0;
        public const byte Cpld_Open_Status_Failed = 1;
        /// <summary>
        /// GetErrorType runs from NoError 0 to ReadFeatureBitsFailed 23 without holes; 0 is the
        /// only value without an error.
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
        /// Cpld commands from WriteFlashRaw to InitializeCpldAddress all keep Success 0 / Failed 1.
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
        /// Private command codes begin here. Each group has one code, and each command has a code
        /// only inside its group; values like 0x01 recur across groups, so a command code
        /// identifies a command only together with its group code. Apart from Opcode_protocol,
        /// whose value 0x00 is also Opcode_Info's, each group code in this list is distinct.
        /// </summary>
        private const byte Opcode_protocol = 0x00;
        /// <summary>
        /// App, Service and Test use 0x81, 0x80 and 0x82, the only group codes above 0x7f; App has
        /// two commands, 0x01 and 0x02.
        /// </summary>
        private const byte Opcode_App = 0x81;
        private const byte Opcode_AppGetDeviceState = 0x01;
        private const byte Opcode_AppGetLastCriticalError = 0x02;
        /// <summary>
        /// Test commands run from 0x01 to 0x08 without holes.
        /// </summary>
        private const byte Opcode_Test = 0x82;
        private const byte Opcode_TestOverrideExpectedAuroraVersion = 0x01;
        private const byte Opcode_TestOverrideExpectedCsrVersion = 0x02;
        private const byte Opcode_TestOverrideExpectedCpldVersion = 0x03;
        private const byte Opcode_TestInduceWatchdogReset = 0x04;
        private const byte Opcode_TestGetLastResetType = 0x05;
        private const byte Opcode_TestUsbSuspend = 0x06;
        private const byte Opcode_TestUsbHighPowerCharging = 0x07;
        private const byte Opcode_TestOverridePmuChargerStatus = 0x08;
        /// <summary>
        /// Service commands fall in two runs, 0x01 to 0x08 and 0x11 to 0x17, with no codes from
        /// 0x09 to 0x10.
        /// </summary>
        private const byte Opcode_Service = 0x80;
        private const byte Opcode_ServiceSetAutoPowerOff = 0x01;
        private const byte Opcode_ServiceGetAutoPowerOff = 0x02;
        private const byte Opcode_ServiceBluecoreReset = 0x03;
        private const byte Opcode_ServiceIndicateFirmwareUpgrade = 0x04;
        private const byte Opcode_ServiceGetBluecoreBootStatus = 0x05;
        private const byte Opcode_ServiceChargerControl = 0x06;
        private const byte Opcode_ServiceLoadTest = 0x07;
        private const byte Opcode_ServiceSetProfiling = 0x08;
        private const byte Opcode_ServiceI2cRead = 0x11;
        private const byte Opcode_ServiceI2cWrite = 0x12;
        private const byte Opcode_ServiceEnableJackAudio = 0x13;
        private const byte Opcode_ServiceGetPairedDeviceList = 0x14;
        private const byte Opcode_ServiceGetLocalAddr = 0x15;
        private const byte Opcode_ServiceIsBluecoreReady = 0x16;
        private const byte Opcode_ServiceAccelerometerSelfTest = 0x17;
        /// <summary>
        /// UsageLogger commands start at 0x00: LogCount, ReadLog, ClearLog.
        /// </summary>
        private const byte Opcode_UsageLogger = 0x71;
        private const byte Opcode_UsageLoggerLogCount = 0x00;
        private const byte Opcode_UsageLoggerReadLog = 0x01;
        private const byte Opcode_UsageLoggerClearLog = 0x02;
        /// <summary>
        /// AudioManager commands run from 0x00 to 0x09 without holes.
        /// </summary>
        private const byte Opcode_AudioManager = 0x29;
        private const byte Opcode_AudioManagerReset = 0x00;
        private const byte Opcode_AudioManagerStart = 0x01;
        private const byte Opcode_AudioManagerStop = 0x02;
        private const byte Opcode_AudioManagerMute = 0x03;
        private const byte Opcode_AudioManagerPlay = 0x04;
        private const byte Opcode_AudioManagerReady = 0x05;
        private const byte Opcode_AudioManagerConfigure = 0x06;
        private const byte Opcode_AudioManagerOpen = 0x07;
        private const byte Opcode_AudioManagerClose = 0x08;
        private const byte Opcode_AudioManagerRequest = 0x09;
        /// <summary>
        /// AuroraControlFSM commands run from 0x00 to 0x08, and BtControlFSM, at 0x33, directly
        /// follows its group code 0x32.
        /// </summary>
        private const byte Opcode_AuroraControlFSM = 0x32;
        private const byte Opcode_AuroraControlFSMOpen = 0x00;
        private const byte Opcode_AuroraControlFSMClose = 0x01;
        private const byte Opcode_AuroraControlFSMRequestBoot = 0x02;
        private const byte Opcode_AuroraControlFSMIsReady = 0x03;
        private const byte Opcode_AuroraControlFSMRequestConnectHI = 0x04;
        private const byte Opcode_AuroraControlFSMIsConnected = 0x05;
        private const byte Opcode_AuroraControlFSMRequestOff = 0x06;
        private const byte Opcode_AuroraControlFSMIsOff = 0x07;
        private const byte Opcode_AuroraControlFSMIsOpen = 0x08;
        /// <summary>
        /// Boot commands run from 0x00 to 0x07, in the same order as the Boot constant families
        /// above.
        /// </summary>
        private const byte Opcode_Boot = 0x01;
        private const byte Opcode_BootReset = 0x00;
        private const byte Opcode_BootRunImage = 0x01;
        private const byte Opcode_BootVerifyImage = 0x02;
        private const byte Opcode_BootRunAddress = 0x03;
        private const byte Opcode_BootVerifyAddress = 0x04;
        private const byte Opcode_BootReadBootFlags = 0x05;
        private const byte Opcode_BootWriteBootFlags = 0x06;
        private const byte Opcode_BootRunImageArgs = 0x07;
        /// <summary>
        /// Info commands run from 0x00 (Ping) to 0x0a (Build) without holes.
        /// </summary>
        private const byte Opcode_Info = 0x00;
        private const byte Opcode_InfoPing = 0x00;
        private const byte Opcode_InfoVendor = 0x01;
        private const byte Opcode_InfoProduct = 0x02;
        private const byte Opcode_InfoVersion = 0x03;
        private const byte Opcode_InfoBoard = 0x04;
        private const byte Opcode_InfoReadUniqueId = 0x05;
        private const byte Opcode_InfoWriteUniqueId = 0x06;
        private const byte Opcode_InfoName = 0x07;
        private const byte Opcode_InfoProtocolVersion = 0x08;
        private const byte Opcode_InfoBootloaderVersion = 0x09;
        private const byte Opcode_InfoBuild = 0x0a;
        /// <summary>
        /// Button uses 0x0b; its commands run from 0x00 to 0x03.
        /// </summary>
        private const byte Opcode_Button = 0x0b;
        private const byte Opcode_ButtonCount = 0x00;
        private const byte Opcode_ButtonGet = 0x01;
        private const byte Opcode_ButtonSet = 0x02;
        private const byte Opcode_ButtonSetMultiple = 0x03;
        /// <summary>
        /// BtControlFSM commands run from 0x00 to 0x0a.
        /// </summary>
        private const byte Opcode_BtControlFSM = 0x33;
        private const byte Opcode_BtControlFSMOpen = 0x00;
        private const byte Opcode_BtControlFSMClose = 0x01;
        private const byte Opcode_BtControlFSMRequestBoot = 0x02;
        private const byte Opcode_BtControlFSMIsIdle = 0x03;
        private const byte Opcode_BtControlFSMOn = 0x04;
        private const byte Opcode_BtControlFSMOff = 0x05;
        private const byte Opcode_BtControlFSMIsOn = 0x06;
        private const byte Opcode_BtControlFSMPairing = 0x07;
        private const byte Opcode_BtControlFSMClearPairings = 0x08;
        private const byte Opcode_BtControlFSMConfigure = 0x09;
        /// <summary>
        /// ClearPairing (0x0a) and ClearPairings (0x08) are two separate commands with
        /// near-identical names; only ClearPairings has Status constants, and their LengthRecv_
        /// entries are 0 and 1.
        /// </summary>
        private const byte Opcode_BtControlFSMClearPairing = 0x0a;
        /// <summary>
        /// Fsm commands run from 0x00 to 0x05.
        /// </summary>
        private const byte Opcode_Fsm = 0x10;
        private const byte Opcode_FsmCount = 0x00;
        private const byte Opcode_FsmInfo = 0x01;
        private const byte Opcode_FsmStateInfo = 0x02;
        private const byte Opcode_FsmActiveStateNames = 0x03;
        private const byte Opcode_FsmActiveStates = 0x04;
        private const byte Opcode_FsmReadLog = 0x05;
        /// <summary>
        /// DebugLogger commands run from 0x00 to 0x07.
        /// </summary>
        private const byte Opcode_DebugLogger = 0x0c;
        private const byte Opcode_DebugLoggerCount = 0x00;
        private const byte Opcode_DebugLoggerInfo = 0x01;
        private const byte Opcode_DebugLoggerSourceCount = 0x02;
        private const byte Opcode_DebugLoggerSourceInfo = 0x03;
        private const byte Opcode_DebugLoggerTimeResolution = 0x04;
        private const byte Opcode_DebugLoggerReadEntries = 0x05;
        private const byte Opcode_DebugLoggerDeleteEntry = 0x06;
        private const byte Opcode_DebugLoggerTime = 0x07;
        /// <summary>
        /// Flash commands run from 0x00 to 0x06.
        /// </summary>
        private const byte Opcode_Flash = 0x05;
        private const byte Opcode_FlashOpen = 0x00;
        private const byte Opcode_FlashPageCount = 0x01;
        private const byte Opcode_FlashPageInfo = 0x02;
        private const byte Opcode_FlashWrite = 0x03;
        private const byte Opcode_FlashRead = 0x04;
        private const byte Opcode_FlashErasePage = 0x05;
        private const byte Opcode_FlashAddressInfo = 0x06;
        /// <summary>
        /// InputOutput has no command at 0x05: codes run 0x00 to 0x04, then 0x06 (AnalogInputInfo)
        /// to 0x0a.
        /// </summary>
        private const byte Opcode_InputOutput = 0x07;
        private const byte Opcode_InputOutputAnalogOutputCount = 0x00;
        private const byte Opcode_InputOutputAnalogOutputGet = 0x01;
        private const byte Opcode_InputOutputAnalogOutputSet = 0x02;
        private const byte Opcode_InputOutputAnalogOutputEnable = 0x03;
        private const byte Opcode_InputOutputAnalogInputCount = 0x04;
        private const byte Opcode_InputOutputAnalogInputInfo = 0x06;
        private const byte Opcode_InputOutputAnalogInputGet = 0x07;
        private const byte Opcode_InputOutputAnalogInputEnable = 0x08;
        private const byte Opcode_InputOutputAnalogOutputScalingGet = 0x09;
        private const byte Opcode_InputOutputAnalogOutputScalingSet = 0x0a;
        /// <summary>
        /// NautilusGPIO commands start at 0x01, not 0x00, and run to 0x0c.
        /// </summary>
        private const byte Opcode_NautilusGPIO = 0x02;
        private const byte Opcode_NautilusGPIOGetPorts = 0x01;
        private const byte Opcode_NautilusGPIOGetPins = 0x02;
        private const byte Opcode_NautilusGPIOClearOutputPin = 0x03;
        private const byte Opcode_NautilusGPIOSetOutputPin = 0x04;
        private const byte Opcode_NautilusGPIOReadPin = 0x05;
        private const byte Opcode_NautilusGPIOReadPort = 0x06;
        private const byte Opcode_NautilusGPIOConfigurePin = 0x07;
        private const byte Opcode_NautilusGPIOReadPinConfig = 0x08;
        private const byte Opcode_NautilusGPIOReadPortConfig = 0x09;
        private const byte Opcode_NautilusGPIOConfigurePinPeriph = 0x0a;
        private const byte Opcode_NautilusGPIOReadPinPeriph = 0x0b;
        private const byte Opcode_NautilusGPIOReadPortPeriph = 0x0c;

        /// <summary>
        /// CodecControl commands start at 0x01 and run to 0x05.
        /// </summary>
        private const byte Opcode_CodecControl = 0x03;
        private const byte Opcode_CodecControlRead = 0x01;
        private const byte Opcode_CodecControlWrite = 0x02;
        private const byte Opcode_CodecControlReadArray = 0x03;
        private const byte Opcode_CodecControlWriteArray = 0x04;
        private const byte Opcode_CodecControlReset = 0x05;


        /// <summary>
        /// LedTestService commands run from 0x00 to 0x04.
        /// </summary>
        private const byte Opcode_LedTestService = 0x51;
        private const byte Opcode_LedTestServiceSelectLED = 0x00;
        private const byte Opcode_LedTestServiceSetLEDStatus = 0x01;
        private const byte Opcode_LedTestServiceSelectRgb = 0x02;
        private const byte Opcode_LedTestServiceSetColorLevel = 0x03;
        private const byte Opcode_LedTestServiceSetDuration = 0x04;
        /// <summary>
        /// SelfTest commands run from 0x00 to 0x07.
        /// </summary>
        private const byte Opcode_SelfTest = 0x11;
        private const byte Opcode_SelfTestWatchdogInfo = 0x00;
        private const byte Opcode_SelfTestWatchdogTest = 0x01;
        private const byte Opcode_SelfTestSafeModeInfo = 0x02;
        private const byte Opcode_SelfTestSafeModeTest = 0x03;
        private const byte Opcode_SelfTestDeviceLastResetType = 0x04;
        private const byte Opcode_SelfTestDeviceFirmwareVersion = 0x05;
        private const byte Opcode_SelfTestDeviceIntegrity = 0x06;
        private const byte Opcode_SelfTestRunAwayTest = 0x07;

        /// <summary>
        /// Spi commands run from 0x00 to 0x06; EndPartial has no Status constants and a LengthRecv_
        /// entry of 0.
        /// </summary>
        private const byte Opcode_Spi = 0x0d;
        private const byte Opcode_SpiOpen = 0x00;
        private const byte Opcode_SpiClose = 0x01;
        private const byte Opcode_SpiIsOpen = 0x02;
        private const byte Opcode_SpiTransfer = 0x03;
        private const byte Opcode_SpiTransmit = 0x04;
        private const byte Opcode_SpiReceive = 0x05;
        private const byte Opcode_SpiEndPartial = 0x06;
        /// <summary>
        /// SettingsInterface commands run from 0x00 to 0x0b.
        /// </summary>
        private const byte Opcode_SettingsInterface = 0x0a;
        private const byte Opcode_SettingsInterfaceWrite = 0x00;
        private const byte Opcode_SettingsInterfaceWriteArray = 0x01;
        private const byte Opcode_SettingsInterfaceWriteByteArray = 0x02;
        private const byte Opcode_SettingsInterfaceRead = 0x03;
        private const byte Opcode_SettingsInterfaceReadArray = 0x04;
        private const byte Opcode_SettingsInterfaceReadByteArray = 0x05;
        private const byte Opcode_SettingsInterfaceRestoreFactory = 0x06;
        private const byte Opcode_SettingsInterfaceValidate = 0x07;
        private const byte Opcode_SettingsInterfaceOpen = 0x08;
        private const byte Opcode_SettingsInterfaceClose = 0x09;
        private const byte Opcode_SettingsInterfaceReadCollectionSize = 0x0a;
        private const byte Opcode_SettingsInterfaceReadKeySize = 0x0b;
        /// <summary>
        /// ExternalFlash commands run from 0x00 to 0x08; unlike Flash it has no Open command, and
        /// PageCount takes 0x00.
        /// </summary>
        private const byte Opcode_ExternalFlash = 0x09;
        private const byte Opcode_ExternalFlashPageCount = 0x00;
        private const byte Opcode_ExternalFlashPageInfo = 0x01;
        private const byte Opcode_ExternalFlashWrite = 0x02;
        private const byte Opcode_ExternalFlashRead = 0x03;
        private const byte Opcode_ExternalFlashErasePage = 0x04;
        private const byte Opcode_ExternalFlashEraseAll = 0x05;
        private const byte Opcode_ExternalFlashAddressInfo = 0x06;
        private const byte Opcode_ExternalFlashGetPageCrc = 0x07;
        private const byte Opcode_ExternalFlashReadJedec = 0x08;
        /// <summary>
        /// TextStream commands run from 0x00 to 0x04.
        /// </summary>
        private const byte Opcode_TextStream = 0x08;
        private const byte Opcode_TextStreamCount = 0x00;
        private const byte Opcode_TextStreamInfo = 0x01;
        private const byte Opcode_TextStreamEnable = 0x02;
        private const byte Opcode_TextStreamWrite = 0x03;
        private const byte Opcode_TextStreamRead = 0x04;
        /// <summary>
        /// CsrDfu commands start at 0x01 and run to 0x08, then jump to 0x0d for GetCsrVersion.
        /// </summary>
        private const byte Opcode_CsrDfu = 0x17;
        private const byte Opcode_CsrDfuGetStatus = 0x01;
        private const byte Opcode_CsrDfuOpen = 0x02;
        private const byte Opcode_CsrDfuUpload = 0x03;
        private const byte Opcode_CsrDfuDownload = 0x04;
        private const byte Opcode_CsrDfuWrite = 0x05;
        private const byte Opcode_CsrDfuRead = 0x06;
        private const byte Opcode_CsrDfuClose = 0x07;
        private const byte Opcode_CsrDfuProgress = 0x08;
        private const byte Opcode_CsrDfuGetCsrVersion = 0x0d;
        /// <summary>
        /// CsrPs commands run from 0x01 to 0x05.
        /// </summary>
        private const byte Opcode_CsrPs = 0x18;
        private const byte Opcode_CsrPsGetStatus = 0x01;
        private const byte Opcode_CsrPsOpen = 0x02;
        private const byte Opcode_CsrPsClose = 0x03;
        private const byte Opcode_CsrPsSet = 0x04;
        private const byte Opcode_CsrPsGet = 0x05;
        /// <summary>
        /// CsrBcsp commands use 0x01 to 0x03, 0x05, 0x06, 0x08 to 0x0a and 0x0c.
        /// </summary>
        private const byte Opcode_CsrBcsp = 0x19;
        private const byte Opcode_CsrBcspOpen = 0x01;
        private const byte Opcode_CsrBcspClose = 0x02;
        private const byte Opcode_CsrBcspGetLinkStatus = 0x03;
        private const byte Opcode_CsrBcspHciCmd = 0x05;
        private const byte Opcode_CsrBcspHciGetEvent = 0x06;
        private const byte Opcode_CsrBcspBcCmd = 0x08;
        private const byte Opcode_CsrBcspVmSendMsg = 0x09;
        private const byte Opcode_CsrBcspVmGetMsg = 0x0a;
        private const byte Opcode_CsrBcspHqGetCmd = 0x0c;
        /// <summary>
        /// These four codes, 0x04, 0x07, 0x0b and 0x0d, fill the holes left by the commands above,
        /// so CsrBcsp uses every code from 0x01 to 0x0d. They are the only command codes in the
        /// class without a LengthRecv_ entry.
        /// </summary>
        private const byte Opcode_CsrBcspLinkStatus = 0x04;
        private const byte Opcode_CsrBcspHciEvent = 0x07;
        private const byte Opcode_CsrBcspVmMsg = 0x0b;
        private const byte Opcode_CsrBcspHqCmd = 0x0d;
        /// <summary>
        /// Pif2 commands run from 0x01 to 0x15 without holes.
        /// </summary>
        private const byte Opcode_Pif2 = 0x30;
        private const byte Opcode_Pif2Open = 0x01;
        private const byte Opcode_Pif2Close = 0x02;
        private const byte Opcode_Pif2ControlCommand = 0x03;
        private const byte Opcode_Pif2GetId = 0x04;
        private const byte Opcode_Pif2GetStatus = 0x05;
        private const byte Opcode_Pif2ReadNvramRaw = 0x06;
        private const byte Opcode_Pif2WriteNvramRaw = 0x07;
        private const byte Opcode_Pif2WriteFileData = 0x08;
        private const byte Opcode_Pif2ReadFileData = 0x09;
        private const byte Opcode_Pif2WriteRamData = 0x0a;
        private const byte Opcode_Pif2ReadRamData = 0x0b;
        private const byte Opcode_Pif2WriteProtect = 0x0c;
        private const byte Opcode_Pif2CheckFileCrc = 0x0d;
        private const byte Opcode_Pif2GetFileInfo = 0x0e;
        private const byte Opcode_Pif2GetFileSystemInfo = 0x0f;
        private const byte Opcode_Pif2GetTargetParams = 0x10;
        private const byte Opcode_Pif2ClearOpQueue = 0x11;
        private const byte Opcode_Pif2GetLastFwOpStatus = 0x12;
        private const byte Opcode_Pif2I2CRead = 0x13;
        private const byte Opcode_Pif2I2CWrite = 0x14;
        private const byte Opcode_Pif2I2CWriteRead = 0x15;
        /// <summary>
        /// Aurora commands run from 0x00 to 0x0f without holes.
        /// </summary>
        private const byte Opcode_Aurora = 0x24;
        private const byte Opcode_AuroraReadChipId = 0x00;
        private const byte Opcode_AuroraReadStatus = 0x01;
        private const byte Opcode_AuroraWriteClearInterrupt = 0x02;
        private const byte Opcode_AuroraWriteCmdDataWritten = 0x03;
        private const byte Opcode_AuroraWriteReqFreeSize = 0x04;
        private const byte Opcode_AuroraWriteReqMaxSize = 0x05;
        private const byte Opcode_AuroraWriteFifo = 0x06;
        private const byte Opcode_AuroraReadFifo = 0x07;
        private const byte Opcode_AuroraStart = 0x08;
        private const byte Opcode_AuroraStop = 0x09;
        private const byte Opcode_AuroraWriteMessage = 0x0a;
        private const byte Opcode_AuroraWriteEndpoint = 0x0b;
        private const byte Opcode_AuroraReadEndpoint = 0x0c;
        private const byte Opcode_AuroraSetSpiBitRate = 0x0d;
        private const byte Opcode_AuroraSetSpiResetEnable = 0x0e;
        private const byte Opcode_AuroraSpiReset = 0x0f;
        /// <summary>
        /// AuroraConnection commands run from 0x01 to 0x0a.
        /// </summary>
        private const byte Opcode_AuroraConnection = 0x27;
        private const byte Opcode_AuroraConnectionMicVolChange = 0x01;
        private const byte Opcode_AuroraConnectionMicVolChangeRel = 0x02;
        private const byte Opcode_AuroraConnectionMasterStart = 0x03;
        private const byte Opcode_AuroraConnectionLinksBLEStart = 0x04;
        private const byte Opcode_AuroraConnectionLinksBLEStop = 0x05;
        private const byte Opcode_AuroraConnectionLinksBLEPairingEnable = 0x06;
        private const byte Opcode_AuroraConnectionLinksBLEPairingClear = 0x07;
        private const byte Opcode_AuroraConnectionLinksBLESystemModeChange = 0x08;
        private const byte Opcode_AuroraConnectionHISendBasicControlCommand = 0x09;
        private const byte Opcode_AuroraConnectionInfoAuroraFWVersion = 0x0a;
        /// <summary>
        /// DebugOutput sits apart at 0x80 rather than continuing the run at 0x0b.
        /// </summary>
        private const byte Opcode_AuroraConnectionDebugOutput = 0x80;
        /// <summary>
        /// AuroraSystem has three commands spaced at 0x00, 0x10 and 0x20.
        /// </summary>
        private const byte Opcode_AuroraSystem = 0x25;
        private const byte Opcode_AuroraSystemGetStatus = 0x00;
        private const byte Opcode_AuroraSystemInfoVersion = 0x10;
        private const byte Opcode_AuroraSystemTestEcho = 0x20;
        /// <summary>
        /// AuroraSettings codes are not contiguous: 0x00 to 0x07, 0x0a to 0x0d, 0x11 and 0x12, 0x15
        /// to 0x17, 0x1a to 0x1e, and 0x21 to 0x24.
        /// </summary>
        private const byte Opcode_AuroraSettings = 0x2a;
        private const byte Opcode_AuroraSettingsInfoVersion = 0x00;
        private const byte Opcode_AuroraSettingsStartI2sLoopBack = 0x01;
        private const byte Opcode_AuroraSettingsStopI2sLoopBack = 0x02;
        private const byte Opcode_AuroraSettingsStart = 0x03;
        private const byte Opcode_AuroraSettingsStop = 0x04;
        private const byte Opcode_AuroraSettingsWriteBdAddr = 0x05;
        private const byte Opcode_AuroraSettingsPreReadBdAddr = 0x06;
        private const byte Opcode_AuroraSettingsReadBdAddr = 0x07;
        private const byte Opcode_AuroraSettingsCommitRF3FrequencyTrim = 0x0a;
        private const byte Opcode_AuroraSettingsCommitDtmAutoTest = 0x0b;
        private const byte Opcode_AuroraSettingsEnableContinuousTx = 0x0c;
        private const byte Opcode_AuroraSettingsDisableContinuousTx = 0x0d;
        private const byte Opcode_AuroraSettingsStartMicMatchCalibration = 0x11;
        private const byte Opcode_AuroraSettingsStopMicCalibrationAndCommit = 0x12;
        private const byte Opcode_AuroraSettingsEnableBoundaryScan = 0x15;
        private const byte Opcode_AuroraSettingsSetGeckoDefaultParameters = 0x16;
        private const byte Opcode_AuroraSettingsUpdatePaRegister = 0x17;
        private const byte Opcode_AuroraSettingsStartMICtoI2S = 0x1a;
        private const byte Opcode_AuroraSettingsStopMICtoI2S = 0x1b;
        private const byte Opcode_AuroraSettingsStartMicLevelCalibration = 0x1c;
        private const byte Opcode_AuroraSettingsStopMicLevelCalibrationAndCommit = 0x1d;
        private const byte Opcode_AuroraSettingsConfigureAudioSPI = 0x1e;
        private const byte Opcode_AuroraSettingsControlCoexPins = 0x21;
        private const byte Opcode_AuroraSettingsReadMicMatchBandXCalibResult = 0x22;
        private const byte Opcode_AuroraSettingsReadMicLevelCalibResult = 0x23;
        private const byte Opcode_AuroraSettingsReadMicLevelIDXCalibResult = 0x24;
        /// <summary>
        /// Cpld commands run from 0x01 to 0x16 without holes.
        /// </summary>
        private const byte Opcode_Cpld = 0x34;
        private const byte Opcode_CpldOpen = 0x01;
        private const byte Opcode_CpldClose = 0x02;
        private const byte Opcode_CpldGetErrorType = 0x03;
        private const byte Opcode_CpldWriteFlashRaw = 0x04;
        private const byte Opcode_CpldEnableInterface = 0x05;
        private const byte Opcode_CpldResetFeatureRow = 0x06;
        private const byte Opcode_CpldWriteFeatureRow = 0x07;
        private const byte Opcode_CpldEraseSram = 0x08;
        private const byte Opcode_CpldDisableInterface = 0x09;
        private const byte Opcode_CpldBypass = 0x0a;
        private const byte Opcode_CpldFlashPreCommands = 0x0b;
        private const byte Opcode_CpldFlashPostCommands = 0x0c;
        private const byte Opcode_CpldFlashOpenForRead = 0x0d;
        private const byte Opcode_CpldFlashRead = 0x0e;
        private const byte Opcode_CpldFlashCloseAfterRead = 0x0f;
        private const byte Opcode_CpldIdentify = 0x10;
        private const byte Opcode_CpldFlashProgramDone = 0x11;
        private const byte Opcode_CpldFlashPostCommandsNoCheck = 0x12;
        private const byte Opcode_CpldWriteUserCode = 0x13;
        private const byte Opcode_CpldReadUserCode = 0x14;
        private const byte Opcode_CpldInitializeCpldAddress = 0x15;
        /// <summary>
        /// ReadAttemptsNeeded is the only Cpld command with no public Status or other field
        /// constants; its LengthRecv_ entry is 4.
        /// </summary>
        private const byte Opcode_CpldReadAttemptsNeeded = 0x16;

        /// <summary>
        /// One private length per command, named LengthRecv_ followed by the group and command part
        /// of the matching Opcode_ name. Values range from 0 to 267; App's two commands have 33 and
        /// 64.
        /// </summary>
        private const int LengthRecv_AppGetDeviceState = 33;
        private const int LengthRecv_AppGetLastCriticalError = 64;
        /// <summary>
        /// The three override commands have 4, 4 and 5. GetLastResetType's 20 equals
        /// LengthRecv_SelfTestDeviceLastResetType.
        /// </summary>
        private const int LengthRecv_TestOverrideExpectedAuroraVersion = 4;
        private const int LengthRecv_TestOverrideExpectedCsrVersion = 4;
        private const int LengthRecv_TestOverrideExpectedCpldVersion = 5;
        private const int LengthRecv_TestInduceWatchdogReset = 1;
        private const int LengthRecv_TestGetLastResetType = 20;
        /// <summary>
        /// A zero entry appears on commands that have no Status constants, such as these three Test
        /// commands, several Service commands, InfoPing and the Close commands of Spi, CsrBcsp,
        /// Pif2 and Cpld.
        /// </summary>
        private const int LengthRecv_TestUsbSuspend = 0;
        private const int LengthRecv_TestUsbHighPowerCharging = 0;
        private const int LengthRecv_TestOverridePmuChargerStatus = 0;
        private const int LengthRecv_ServiceSetAutoPowerOff = 0;
        private const int LengthRecv_ServiceGetAutoPowerOff = 1;
        private const int LengthRecv_ServiceBluecoreReset = 0;
        private const int LengthRecv_ServiceIndicateFirmwareUpgrade = 0;
        private const int LengthRecv_ServiceGetBluecoreBootStatus = 1;
        private const int LengthRecv_ServiceChargerControl = 0;
        private const int LengthRecv_ServiceLoadTest = 0;
        private const int LengthRecv_ServiceSetProfiling = 0;
        /// <summary>
        /// Within Service, I2cRead has 257, GetPairedDeviceList 256 and GetLocalAddr 12, while the
        /// remaining nonzero entries are 1.
        /// </summary>
        private const int LengthRecv_ServiceI2cRead = 257;
        private const int LengthRecv_ServiceI2cWrite = 1;
        private const int LengthRecv_ServiceEnableJackAudio = 0;
        private const int LengthRecv_ServiceGetPairedDeviceList = 256;
        private const int LengthRecv_ServiceGetLocalAddr = 12;
        private const int LengthRecv_ServiceIsBluecoreReady = 1;
        private const int LengthRecv_ServiceAccelerometerSelfTest = 1;
        /// <summary>
        /// ReadLog's 258 equals LengthRecv_FsmReadLog and LengthRecv_DebugLoggerReadEntries, the
        /// two other commands with log-status values.
        /// </summary>
        private const int LengthRecv_UsageLoggerLogCount = 1;
        private const int LengthRecv_UsageLoggerReadLog = 258;
        private const int LengthRecv_UsageLoggerClearLog = 0;
        /// <summary>
        /// All ten AudioManager entries are 1.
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
        /// <summary>
        /// All nine AuroraControlFSM entries are 1.
        /// </summary>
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
        /// Every Boot entry is 1 except ReadBootFlags, which is 54.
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
        /// Info lengths vary widely: Ping 0, Version 4, Vendor, Product and ReadUniqueId 16, Board
        /// and Name 32, Build 80, and both version commands 3.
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
        /// ButtonSet is 1 while ButtonSetMultiple is 4, and ButtonGet is 41.
        /// </summary>
        private const int LengthRecv_ButtonCount = 4;
        private const int LengthRecv_ButtonGet = 41;
        private const int LengthRecv_ButtonSet = 1;
        private const int LengthRecv_ButtonSetMultiple = 4;
        /// <summary>
        /// Every BtControlFSM entry is 1 except ClearPairing, which is 0.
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
        /// Fsm lengths: Count 2, Info 38, StateInfo 71, ActiveStateNames 256, ActiveStates 64,
        /// ReadLog 258.
        /// </summary>
        private const int LengthRecv_FsmCount = 2;
        private const int LengthRecv_FsmInfo = 38;
        private const int LengthRecv_FsmStateInfo = 71;
        private const int LengthRecv_FsmActiveStateNames = 256;
        private const int LengthRecv_FsmActiveStates = 64;
        private const int LengthRecv_FsmReadLog = 258;
        /// <summary>
        /// DebugLogger Info and SourceInfo are both 32, and TimeResolution and Time are both 4.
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
        /// Flash's PageInfo (12), Read (257) and AddressInfo (13) equal the ExternalFlash entries
        /// of the same names.
        /// </summary>
        private const int LengthRecv_FlashOpen = 1;
        private const int LengthRecv_FlashPageCount = 4;
        private const int LengthRecv_FlashPageInfo = 12;
        private const int LengthRecv_FlashWrite = 1;
        private const int LengthRecv_FlashRead = 257;
        private const int LengthRecv_FlashErasePage = 1;
        private const int LengthRecv_FlashAddressInfo = 13;
        /// <summary>
        /// Both analog Count entries are 4; AnalogOutputGet is 30, AnalogInputInfo 26 and
        /// AnalogInputGet 5.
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
        /// Every ReadPin-style GPIO entry (ReadPin, ReadPinConfig, ReadPinPeriph) is 2, and every
        /// ReadPort-style entry is 64.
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
        /// CodecControl's single-register Read is 2 and ReadArray is 17; the write and reset
        /// commands are 1.
        /// </summary>
        private const int LengthRecv_CodecControlRead = 2;
        private const int LengthRecv_CodecControlWrite = 1;
        private const int LengthRecv_CodecControlReadArray = 17;
        private const int LengthRecv_CodecControlWriteArray = 1;
        private const int LengthRecv_CodecControlReset = 1;
        /// <summary>
        /// All five LedTestService entries are 1.
        /// </summary>
        private const int LengthRecv_LedTestServiceSelectLED = 1;
        private const int LengthRecv_LedTestServiceSetLEDStatus = 1;
        private const int LengthRecv_LedTestServiceSelectRgb = 1;
        private const int LengthRecv_LedTestServiceSetColorLevel = 1;
        private const int LengthRecv_LedTestServiceSetDuration = 1;
        /// <summary>
        /// SelfTest: WatchdogInfo 9, both Test commands 0, SafeModeInfo and RunAwayTest 81,
        /// DeviceLastResetType 20, DeviceFirmwareVersion 65, DeviceIntegrity 1.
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
        /// Spi Transfer and Receive are both 257, while Transmit is 1 and IsOpen is 1.
        /// </summary>
        private const int LengthRecv_SpiOpen = 1;
        private const int LengthRecv_SpiClose = 0;
        private const int LengthRecv_SpiIsOpen = 1;
        private const int LengthRecv_SpiTransfer = 257;
        private const int LengthRecv_SpiTransmit = 1;
        private const int LengthRecv_SpiReceive = 257;
        private const int LengthRecv_SpiEndPartial = 0;
        /// <summary>
        /// SettingsInterface: Read and ReadCollectionSize are 5, ReadKeySize 9, both array reads
        /// 257, and the remaining entries are 1.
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
        /// ExternalFlash adds GetPageCrc 5 and ReadJedec 4 to the entries it shares with Flash.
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
        /// TextStream: Count 1, Info 17, Enable 1, Write 3, Read 51.
        /// </summary>
        private const int LengthRecv_TextStreamCount = 1;
        private const int LengthRecv_TextStreamInfo = 17;
        private const int LengthRecv_TextStreamEnable = 1;
        private const int LengthRecv_TextStreamWrite = 3;
        private const int LengthRecv_TextStreamRead = 51;
        /// <summary>
        /// CsrDfu: GetStatus 12, Upload 16, Download 18, Write 4, Read 260, Progress 8,
        /// GetCsrVersion 16, and Open and Close 1.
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
        /// CsrPs: Set is 3 and Get 261; GetStatus, Open and Close are 1.
        /// </summary>
        private const int LengthRecv_CsrPsGetStatus = 1;
        private const int LengthRecv_CsrPsOpen = 1;
        private const int LengthRecv_CsrPsClose = 1;
        private const int LengthRecv_CsrPsSet = 3;
        private const int LengthRecv_CsrPsGet = 261;
        /// <summary>
        /// CsrBcsp Open and Close are 0; BcCmd has the largest entry in the class, 267.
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
        /// Pif2 reads (ReadNvramRaw, ReadFileData, ReadRamData, I2CRead, I2CWriteRead) are all 257;
        /// GetId 12, GetStatus 2, GetFileInfo 8, GetFileSystemInfo 7, GetTargetParams 10; Close 0
        /// and the rest 1.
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
        /// Aurora: ReadChipId 12, ReadStatus 9, ReadFifo 129, WriteEndpoint 2, ReadEndpoint 127,
        /// and the other commands 1.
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
        /// Every AuroraConnection entry is 1 except InfoAuroraFWVersion (4) and DebugOutput (0).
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
        /// AuroraSystem: GetStatus 1, InfoVersion 2, TestEcho 122.
        /// </summary>
        private const int LengthRecv_AuroraSystemGetStatus = 1;
        private const int LengthRecv_AuroraSystemInfoVersion = 2;
        private const int LengthRecv_AuroraSystemTestEcho = 122;
        /// <summary>
        /// Every AuroraSettings entry is 1 except InfoVersion 2, ReadBdAddr 7, ControlCoexPins 2,
        /// and the three calibration-result reads at 6, 6 and 5.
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
        /// Every Cpld entry is 1 except Close 0, FlashRead 257, Identify 6, ReadUserCode 5 and
        /// ReadAttemptsNeeded 4.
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
