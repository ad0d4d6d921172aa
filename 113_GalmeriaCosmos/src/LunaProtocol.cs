/*
 * Holds the numeric vocabulary of LunaProtocol, a partial class deriving from NautilusProtocol, as
 * compile-time constants only: named values for enumerated command fields, private group and
 * command opcodes, and a private LengthRecv_ value per command. Field constants are named group,
 * command, field, then value, and a field's values usually start at 0 and rise by one. The meaning
 * of 0 is not uniform: most status fields use 0 for Failed, but several groups use 0 for success,
 * Ok or Empty. Compare against the constant of the exact field rather than testing for zero or
 * nonzero. Public values are copied into calling code at compile time, so changing one requires
 * rebuilding its users.
 */
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
	public partial class LunaProtocol : NautilusProtocol
	{
        //Constants of Field: UsageLogger_ReadLog_Status
		public const byte UsageLogger_ReadLog_Status_Empty   = 0;

        /// <summary>
        /// ReadLog has four outcomes, 0 to 3, not a pass/fail pair. Empty is 0, so a zero here
        /// means no entry rather than an error. A nonzero test would lump Ok together with Datalost
        /// and Badid, so compare against the named constants instead.
        /// </summary>
        public const byte UsageLogger_ReadLog_Status_Ok      = 1;

        /// <summary>
        /// Datalost at 2 matches Fsm_ReadLog_Status_Datalost and
        /// DebugLogger_ReadEntries_Status_Datalost. The three read commands also share a
        /// LengthRecv_ of 258.
        /// </summary>
        public const byte UsageLogger_ReadLog_Status_Datalost   = 2;

        /// <summary>
        /// Badid at 3 is the top of this group. DebugLogger_ReadEntries_Status has the same four
        /// values, while Fsm_ReadLog_Status stops at Datalost and leaves 3 without a name.
        /// </summary>
        public const byte UsageLogger_ReadLog_Status_Badid   = 3;
        //Constants of Field: Service_SetAutoPowerOff_AutoPowerOff
		public const byte Service_SetAutoPowerOff_AutoPowerOff_Disabled   = 0;

        /// <summary>
        /// Set and Get keep separate constant groups with the same numbers, 0 for Disabled and 1
        /// for Enabled. Each is its own const, so changing one group leaves the other as it was.
        /// </summary>
        public const byte Service_SetAutoPowerOff_AutoPowerOff_Enabled   = 1;
        //Constants of Field: Service_GetAutoPowerOff_AutoPowerOff
		public const byte Service_GetAutoPowerOff_AutoPowerOff_Disabled   = 0;

        /// <summary>
        /// Matches Service_SetAutoPowerOff_AutoPowerOff_Enabled in value. Keep both at 1 if a value
        /// read through Get is to mean the same as one sent through Set.
        /// </summary>
        public const byte Service_GetAutoPowerOff_AutoPowerOff_Enabled   = 1;
        //Constants of Field: Service_IndicateFirmwareUpgrade_State
		public const byte Service_IndicateFirmwareUpgrade_State_Disabled   = 0;

        /// <summary>
        /// Only 0 and 1 are named for this state, so any other value of the field has no constant
        /// here.
        /// </summary>
        public const byte Service_IndicateFirmwareUpgrade_State_Enabled   = 1;
        //Constants of Field: Service_ChargerControl_State
		public const byte Service_ChargerControl_State_Disable   = 0;

        /// <summary>
        /// Disable and Enable take 0 and 1, the same numbers that Disabled and Enabled use
        /// elsewhere. TestModule_SetBatteryChargerControl_Status uses this numbering too, with
        /// DisableCharger and EnableCharger.
        /// </summary>
        public const byte Service_ChargerControl_State_Enable   = 1;
        //Constants of Field: Service_I2cRead_Status
		public const byte Service_I2cRead_Status_Failed   = 0;

        /// <summary>
        /// Follows the most common rule in this class: Failed is 0 and Success is 1. The
        /// CodecControl, Cpld, CsrBcsp and Pif2 groups reverse this and put their good result at 0,
        /// so the meaning of a zero depends on the field it came from.
        /// </summary>
        public const byte Service_I2cRead_Status_Success   = 1;
        //Constants of Field: Service_I2cWrite_Status
		public const byte Service_I2cWrite_Status_Failed   = 0;

        /// <summary>
        /// Same two values as Service_I2cRead_Status, declared separately, so the two groups can be
        /// changed independently.
        /// </summary>
        public const byte Service_I2cWrite_Status_Success   = 1;
        //Constants of Field: Service_IsBluecoreReady_Ready
		public const byte Service_IsBluecoreReady_Ready_No   = 0;

        /// <summary>
        /// Readiness is a yes/no value: No is 0 and Yes is 1. No other value of the field is named.
        /// </summary>
        public const byte Service_IsBluecoreReady_Ready_Yes   = 1;
        //Constants of Field: Mfi_Info_Status
		public const byte Mfi_Info_Status_Failed   = 0;

        /// <summary>
        /// Every Mfi status group in this class uses 0 for Failed and 1 for Success. Code handling
        /// one Mfi reply can therefore rely on the same two numbers for the others.
        /// </summary>
        public const byte Mfi_Info_Status_Success   = 1;
        //Constants of Field: Mfi_RequestAuthentificationCertificate_Status
		public const byte Mfi_RequestAuthentificationCertificate_Status_Failed   = 0;

        /// <summary>
        /// The certificate request, the synchronous challenge response, challenge generation and
        /// signature generation each have a LengthRecv_ of 131 and a status group with these two
        /// values.
        /// </summary>
        public const byte Mfi_RequestAuthentificationCertificate_Status_Success   = 1;
        //Constants of Field: Mfi_RequestAuthentificationChallengeResponse_Status
		public const byte Mfi_RequestAuthentificationChallengeResponse_Status_Failed   = 0;

        /// <summary>
        /// The synchronous and the Async challenge-response commands have separate status groups
        /// with equal numbers. Their LengthRecv_ values differ: 131 for this one and 1 for the
        /// Async form.
        /// </summary>
        public const byte Mfi_RequestAuthentificationChallengeResponse_Status_Success   = 1;
        //Constants of Field: Mfi_GenerateChallenge_Status
		public const byte Mfi_GenerateChallenge_Status_Failed   = 0;

        /// <summary>
        /// Same Failed 0 / Success 1 pair as the other Mfi commands. GenerateChallenge is Mfi
        /// command 5.
        /// </summary>
        public const byte Mfi_GenerateChallenge_Status_Success   = 1;
        //Constants of Field: Mfi_GenerateSignature_Status
		public const byte Mfi_GenerateSignature_Status_Failed   = 0;

        /// <summary>
        /// GenerateSignature is Mfi command 6, with LengthRecv_ 131 like GenerateChallenge.
        /// </summary>
        public const byte Mfi_GenerateSignature_Status_Success   = 1;
        //Constants of Field: Mfi_WriteDeviceCertificate_Status
		public const byte Mfi_WriteDeviceCertificate_Status_Failed   = 0;

        /// <summary>
        /// WriteDeviceCertificate, ValidateDeviceCertificate and VerifySignature each have a
        /// LengthRecv_ of 1 and the usual Failed/Success pair.
        /// </summary>
        public const byte Mfi_WriteDeviceCertificate_Status_Success   = 1;
        //Constants of Field: Mfi_ValidateDeviceCertificate_Status
		public const byte Mfi_ValidateDeviceCertificate_Status_Failed   = 0;

        /// <summary>
        /// The validation result is 1 for Success and 0 for Failed. ValidateDeviceCertificate is
        /// Mfi command 9.
        /// </summary>
        public const byte Mfi_ValidateDeviceCertificate_Status_Success   = 1;
        //Constants of Field: Mfi_VerifySignature_Status
		public const byte Mfi_VerifySignature_Status_Failed   = 0;

        /// <summary>
        /// VerifySignature is Mfi command 10. Its status uses the same numbering as the rest of the
        /// Mfi groups.
        /// </summary>
        public const byte Mfi_VerifySignature_Status_Success   = 1;
        //Constants of Field: Mfi_RequestAuthentificationChallengeResponseAsync_Status
		public const byte Mfi_RequestAuthentificationChallengeResponseAsync_Status_Failed   = 0;

        /// <summary>
        /// Status for Mfi command 11, the Async challenge response. It shares the numbering of the
        /// synchronous command 4.
        /// </summary>
        public const byte Mfi_RequestAuthentificationChallengeResponseAsync_Status_Success   = 1;
        //Constants of Field: App_RequestNode_Status
		public const byte App_RequestNode_Status_Failed   = 0;

        /// <summary>
        /// App commands report 0 for Failed and 1 for Success. RequestNode is App command 0, with
        /// LengthRecv_ 8.
        /// </summary>
        public const byte App_RequestNode_Status_Success   = 1;
        //Constants of Field: App_GatewayInfo_Status
		public const byte App_GatewayInfo_Status_Failed   = 0;

        /// <summary>
        /// GatewayInfo is App command 1, with the much larger LengthRecv_ of 109.
        /// </summary>
        public const byte App_GatewayInfo_Status_Success   = 1;
        //Constants of Field: Aurora_ReadChipId_Status
		public const byte Aurora_ReadChipId_Status_Failed   = 0;

        /// <summary>
        /// Every Aurora group named Status uses 0 for Failed and 1 for Success, except
        /// ReadEndpoint's, which reports Empty, Payload or Overflow instead.
        /// </summary>
        public const byte Aurora_ReadChipId_Status_Success   = 1;
        //Constants of Field: Aurora_ReadStatus_Status
		public const byte Aurora_ReadStatus_Status_Failed   = 0;

        /// <summary>
        /// ReadStatus has LengthRecv_ 9, against 12 for ReadChipId. Both report success as 1.
        /// </summary>
        public const byte Aurora_ReadStatus_Status_Success   = 1;
        //Constants of Field: Aurora_WriteClearInterrupt_Status
		public const byte Aurora_WriteClearInterrupt_Status_Failed   = 0;

        /// <summary>
        /// Aurora commands 2 to 5, WriteClearInterrupt through WriteReqMaxSize, each have a
        /// LengthRecv_ of 1 and a Failed/Success pair.
        /// </summary>
        public const byte Aurora_WriteClearInterrupt_Status_Success   = 1;
        //Constants of Field: Aurora_WriteCmdDataWritten_Status
		public const byte Aurora_WriteCmdDataWritten_Status_Failed   = 0;

        /// <summary>
        /// Same values as WriteClearInterrupt, but declared independently.
        /// </summary>
        public const byte Aurora_WriteCmdDataWritten_Status_Success   = 1;
        //Constants of Field: Aurora_WriteReqFreeSize_Status
		public const byte Aurora_WriteReqFreeSize_Status_Failed   = 0;

        /// <summary>
        /// Success is 1 for WriteReqFreeSize, as for its neighbour WriteReqMaxSize.
        /// </summary>
        public const byte Aurora_WriteReqFreeSize_Status_Success   = 1;
        //Constants of Field: Aurora_WriteReqMaxSize_Status
		public const byte Aurora_WriteReqMaxSize_Status_Failed   = 0;

        /// <summary>
        /// WriteReqMaxSize is Aurora command 5, the last of the four LengthRecv_ 1 write requests.
        /// </summary>
        public const byte Aurora_WriteReqMaxSize_Status_Success   = 1;
        //Constants of Field: Aurora_WriteFifo_Status
		public const byte Aurora_WriteFifo_Status_Failed   = 0;

        /// <summary>
        /// WriteFifo is command 6 and has LengthRecv_ 1. ReadFifo, command 7, has LengthRecv_ 129.
        /// </summary>
        public const byte Aurora_WriteFifo_Status_Success   = 1;
        //Constants of Field: Aurora_ReadFifo_Status
		public const byte Aurora_ReadFifo_Status_Failed   = 0;

        /// <summary>
        /// ReadFifo status keeps the Failed/Success numbering, even though the command's
        /// LengthRecv_ is larger than that of any other Aurora command.
        /// </summary>
        public const byte Aurora_ReadFifo_Status_Success   = 1;
        //Constants of Field: Aurora_Start_Status
		public const byte Aurora_Start_Status_Failed   = 0;

        /// <summary>
        /// Start, command 8, and Stop, command 9, have matching status groups.
        /// </summary>
        public const byte Aurora_Start_Status_Success   = 1;
        //Constants of Field: Aurora_Stop_Status
		public const byte Aurora_Stop_Status_Failed   = 0;

        /// <summary>
        /// Stop status is 1 for Success and 0 for Failed, the same as Start.
        /// </summary>
        public const byte Aurora_Stop_Status_Success   = 1;
        //Constants of Field: Aurora_WriteMessage_Status
		public const byte Aurora_WriteMessage_Status_Failed   = 0;

        /// <summary>
        /// WriteMessage is Aurora command 10. Its status uses the same pair.
        /// </summary>
        public const byte Aurora_WriteMessage_Status_Success   = 1;
        //Constants of Field: Aurora_WriteEndpoint_Endpoint
		public const byte Aurora_WriteEndpoint_Endpoint_System   = 0;

        /// <summary>
        /// Endpoint numbers run 0 to 15. The first four have names, System through Gatt; from 4
        /// upward each name is Ep followed by its own value.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Xble   = 1;

        /// <summary>
        /// Audio holds 2 in this endpoint numbering.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Audio   = 2;

        /// <summary>
        /// Gatt holds 3 as an endpoint number. It is unrelated to Opcode_AuroraGatt, which is a
        /// group opcode of 40.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Gatt   = 3;

        /// <summary>
        /// First of the numbered endpoints: Ep4 is 4, and each following name adds one, up to Ep15.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Ep4   = 4;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep5   = 5;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep6   = 6;

        /// <summary>
        /// Ep7 is 7. The digit in each EpN name equals its value, so a name and its number map
        /// without a table.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Ep7   = 7;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep8   = 8;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep9   = 9;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep10   = 10;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep11   = 11;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep12   = 12;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep13   = 13;

        public const byte Aurora_WriteEndpoint_Endpoint_Ep14   = 14;

        /// <summary>
        /// Ep15 at 15 is the highest endpoint, so all sixteen values from 0 to 15 are named.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Endpoint_Ep15   = 15;
        //Constants of Field: Aurora_WriteEndpoint_Status
		public const byte Aurora_WriteEndpoint_Status_Failed   = 0;

        /// <summary>
        /// Status and Error are separate fields of WriteEndpoint. Status has Failed 0 and Success
        /// 1; Error has its own four values.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Status_Success   = 1;
        //Constants of Field: Aurora_WriteEndpoint_Error
		public const byte Aurora_WriteEndpoint_Error_Na   = 0;

        /// <summary>
        /// Error codes start with Na at 0. NotOpen, LinkDown and Parameters take 1, 2 and 3.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Error_NotOpen   = 1;

        public const byte Aurora_WriteEndpoint_Error_LinkDown   = 2;

        /// <summary>
        /// Parameters at 3 is the highest WriteEndpoint error code.
        /// </summary>
        public const byte Aurora_WriteEndpoint_Error_Parameters   = 3;
        //Constants of Field: Aurora_ReadEndpoint_Endpoint
		public const byte Aurora_ReadEndpoint_Endpoint_System   = 0;

        /// <summary>
        /// ReadEndpoint repeats the WriteEndpoint numbering exactly: System 0, Xble 1, Audio 2,
        /// Gatt 3, then Ep4 to Ep15.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Endpoint_Xble   = 1;

        public const byte Aurora_ReadEndpoint_Endpoint_Audio   = 2;

        public const byte Aurora_ReadEndpoint_Endpoint_Gatt   = 3;

        /// <summary>
        /// As in WriteEndpoint, EpN equals N from here up to Ep15.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Endpoint_Ep4   = 4;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep5   = 5;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep6   = 6;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep7   = 7;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep8   = 8;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep9   = 9;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep10   = 10;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep11   = 11;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep12   = 12;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep13   = 13;

        public const byte Aurora_ReadEndpoint_Endpoint_Ep14   = 14;

        /// <summary>
        /// Ep15 closes the sixteen endpoint values. The read and write groups have to stay equal
        /// for one number to name the same endpoint in both commands.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Endpoint_Ep15   = 15;
        //Constants of Field: Aurora_ReadEndpoint_Status
		public const byte Aurora_ReadEndpoint_Status_Empty   = 0;

        /// <summary>
        /// ReadEndpoint has no Failed/Success pair. Its status is Empty 0, Payload 1 or Overflow 2,
        /// so 0 means nothing was read rather than an error.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Status_Payload   = 1;

        /// <summary>
        /// Overflow at 2 is the highest ReadEndpoint status.
        /// </summary>
        public const byte Aurora_ReadEndpoint_Status_Overflow   = 2;
        //Constants of Field: Aurora_ReadEndpoint_NextStatus
		public const byte Aurora_ReadEndpoint_NextStatus_Empty   = 0;

        /// <summary>
        /// NextStatus uses the same three values as Status (Empty 0, Payload 1, Overflow 2), in a
        /// group of its own.
        /// </summary>
        public const byte Aurora_ReadEndpoint_NextStatus_Payload   = 1;

        /// <summary>
        /// Overflow is 2 in both ReadEndpoint groups.
        /// </summary>
        public const byte Aurora_ReadEndpoint_NextStatus_Overflow   = 2;
        //Constants of Field: Aurora_SetSpiBitRate_Status
		public const byte Aurora_SetSpiBitRate_Status_Failed   = 0;

        /// <summary>
        /// SetSpiBitRate is Aurora command 13, with the usual Failed/Success pair.
        /// </summary>
        public const byte Aurora_SetSpiBitRate_Status_Success   = 1;
        //Constants of Field: Aurora_SetSpiResetEnable_SpiResetEnable
		public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetEnable   = 0;

        /// <summary>
        /// Numbering here is the reverse of the usual Enable=1 pattern: SpiResetEnable is 0 and
        /// SpiResetDisable is 1. Sending 1 therefore selects the disable name. Compare
        /// InputOutput_AnalogInputEnable_Enable_Enable, which is 1.
        /// </summary>
        public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetDisable   = 1;
        //Constants of Field: Aurora_SetSpiResetEnable_Status
		public const byte Aurora_SetSpiResetEnable_Status_Failed   = 0;

        /// <summary>
        /// The command's status is separate from the enable value above and keeps Failed 0 and
        /// Success 1.
        /// </summary>
        public const byte Aurora_SetSpiResetEnable_Status_Success   = 1;
        //Constants of Field: Aurora_SpiReset_Status
		public const byte Aurora_SpiReset_Status_Failed   = 0;

        /// <summary>
        /// SpiReset is Aurora command 15, the last in the group, with the usual pair.
        /// </summary>
        public const byte Aurora_SpiReset_Status_Success   = 1;
        //Constants of Field: AuroraSystem_GetStatus_Status
		public const byte AuroraSystem_GetStatus_Status_Unavailable   = 0;

        /// <summary>
        /// AuroraSystem status has three states rather than two: Unavailable 0, Waiting 1 and Ready
        /// 2.
        /// </summary>
        public const byte AuroraSystem_GetStatus_Status_Waiting   = 1;

        /// <summary>
        /// Ready at 2 is the only value named ready. A nonzero test would also accept Waiting.
        /// </summary>
        public const byte AuroraSystem_GetStatus_Status_Ready   = 2;
        //Constants of Field: AuroraSystem_InfoVersion_Status
		public const byte AuroraSystem_InfoVersion_Status_Failed   = 0;

        /// <summary>
        /// InfoVersion is AuroraSystem command 16, with LengthRecv_ 2.
        /// </summary>
        public const byte AuroraSystem_InfoVersion_Status_Success   = 1;
        //Constants of Field: AuroraSystem_TestEcho_Status
		public const byte AuroraSystem_TestEcho_Status_Failed   = 0;

        /// <summary>
        /// TestEcho is AuroraSystem command 32, with LengthRecv_ 122.
        /// </summary>
        public const byte AuroraSystem_TestEcho_Status_Success   = 1;
        //Constants of Field: AudioManager_Reset_Status
		public const byte AudioManager_Reset_Status_Failed   = 0;

        /// <summary>
        /// AudioManager status groups, from Reset through Request, all use Failed 0 and Success 1,
        /// and every one of these commands has LengthRecv_ 1.
        /// </summary>
        public const byte AudioManager_Reset_Status_Success   = 1;
        //Constants of Field: AudioManager_Start_Config
		public const byte AudioManager_Start_Config_Jack   = 0;

        /// <summary>
        /// Start configurations run 0 to 7. Jack, A2dp and Phone take 0 to 2, and the five Test
        /// names take 3 to 7.
        /// </summary>
        public const byte AudioManager_Start_Config_A2dp   = 1;

        /// <summary>
        /// Phone is 2, the last configuration without a Test prefix.
        /// </summary>
        public const byte AudioManager_Start_Config_Phone   = 2;

        /// <summary>
        /// Test configurations begin here at 3.
        /// </summary>
        public const byte AudioManager_Start_Config_Testa2dp16k   = 3;

        public const byte AudioManager_Start_Config_Testi2smono16k   = 4;

        public const byte AudioManager_Start_Config_Testi2stooble   = 5;

        public const byte AudioManager_Start_Config_Testjacktoddc   = 6;

        /// <summary>
        /// Testmictoi2s at 7 is the highest Start configuration.
        /// </summary>
        public const byte AudioManager_Start_Config_Testmictoi2s   = 7;
        //Constants of Field: AudioManager_Start_Status
		public const byte AudioManager_Start_Status_Failed   = 0;

        /// <summary>
        /// Start status is a field separate from Config above, with Failed 0 and Success 1.
        /// </summary>
        public const byte AudioManager_Start_Status_Success   = 1;
        //Constants of Field: AudioManager_Stop_Status
		public const byte AudioManager_Stop_Status_Failed   = 0;

        public const byte AudioManager_Stop_Status_Success   = 1;
        //Constants of Field: AudioManager_Mute_Status
		public const byte AudioManager_Mute_Status_Failed   = 0;

        /// <summary>
        /// Mute and Play are AudioManager commands 3 and 4. Each has its own status group with
        /// equal numbers.
        /// </summary>
        public const byte AudioManager_Mute_Status_Success   = 1;
        //Constants of Field: AudioManager_Play_Status
		public const byte AudioManager_Play_Status_Failed   = 0;

        public const byte AudioManager_Play_Status_Success   = 1;
        //Constants of Field: AudioManager_Ready_Status
		public const byte AudioManager_Ready_Status_Failed   = 0;

        /// <summary>
        /// Ready is command 5. Its status still reports only Failed or Success.
        /// </summary>
        public const byte AudioManager_Ready_Status_Success   = 1;
        //Constants of Field: AudioManager_Configure_I2SConfig
		public const byte AudioManager_Configure_I2SConfig_Disable   = 0;

        /// <summary>
        /// I2S configuration values run 0 to 4: Disable, Left, Right, Mono, Stereo. The AuroraAudio
        /// I2SConfig groups use the same first five numbers and add MonoBidirectional 5 and
        /// StereoBidirectional 6.
        /// </summary>
        public const byte AudioManager_Configure_I2SConfig_Left   = 1;

        public const byte AudioManager_Configure_I2SConfig_Right   = 2;

        /// <summary>
        /// Mono is 3 in every I2SConfig group of this class.
        /// </summary>
        public const byte AudioManager_Configure_I2SConfig_Mono   = 3;

        /// <summary>
        /// Stereo at 4 is the highest value for this field.
        /// </summary>
        public const byte AudioManager_Configure_I2SConfig_Stereo   = 4;
        //Constants of Field: AudioManager_Configure_BCI2SIn
		public const byte AudioManager_Configure_BCI2SIn_Off   = 0;

        /// <summary>
        /// BCI2SIn has two values, Off 0 and Mic 1.
        /// </summary>
        public const byte AudioManager_Configure_BCI2SIn_Mic   = 1;
        //Constants of Field: AudioManager_Configure_BCI2SOut
		public const byte AudioManager_Configure_BCI2SOut_Off   = 0;

        /// <summary>
        /// BCI2SOut has six values, from Off 0 to Routereq 5.
        /// </summary>
        public const byte AudioManager_Configure_BCI2SOut_Aux   = 1;

        public const byte AudioManager_Configure_BCI2SOut_A2dp   = 2;

        public const byte AudioManager_Configure_BCI2SOut_Tv   = 3;

        public const byte AudioManager_Configure_BCI2SOut_Phone   = 4;

        /// <summary>
        /// Routereq at 5 is the highest output. BtControlFSM_Configure_Command_BtCommandRoutereq
        /// belongs to a different group and holds 15.
        /// </summary>
        public const byte AudioManager_Configure_BCI2SOut_Routereq   = 5;
        //Constants of Field: AudioManager_Configure_MicConfig
		public const byte AudioManager_Configure_MicConfig_Disable   = 0;

        /// <summary>
        /// Mic configurations run 0 to 4. AuroraAudio_AudioSetupAudioInput_MicConfig has the same
        /// five names and numbers, but AuroraSettings_ConfigureAudioSPI_MicConfig uses a different
        /// set under the same field name.
        /// </summary>
        public const byte AudioManager_Configure_MicConfig_Passthrough   = 1;

        public const byte AudioManager_Configure_MicConfig_Dir   = 2;

        public const byte AudioManager_Configure_MicConfig_Omni   = 3;

        /// <summary>
        /// EnhancedOmni at 4 is the last mic mode here.
        /// </summary>
        public const byte AudioManager_Configure_MicConfig_EnhancedOmni   = 4;
        //Constants of Field: AudioManager_Configure_TelecoilConfig
		public const byte AudioManager_Configure_TelecoilConfig_Disable   = 0;

        /// <summary>
        /// Telecoil configuration has three values (Disable 0, Passthrough 1, AutoLevelControl 2),
        /// matching AuroraAudio_AudioSetupAudioInput_TelecoilConfig.
        /// </summary>
        public const byte AudioManager_Configure_TelecoilConfig_Passthrough   = 1;

        public const byte AudioManager_Configure_TelecoilConfig_AutoLevelControl   = 2;
        //Constants of Field: AudioManager_Configure_OBLEOut
		public const byte AudioManager_Configure_OBLEOut_False   = 0;

        /// <summary>
        /// OBLEOut, I2SOut and DDCOut are each two-valued, with False 0 and True 1.
        /// </summary>
        public const byte AudioManager_Configure_OBLEOut_True   = 1;
        //Constants of Field: AudioManager_Configure_I2SOut
		public const byte AudioManager_Configure_I2SOut_False   = 0;

        public const byte AudioManager_Configure_I2SOut_True   = 1;
        //Constants of Field: AudioManager_Configure_DDCOut
		public const byte AudioManager_Configure_DDCOut_False   = 0;

        public const byte AudioManager_Configure_DDCOut_True   = 1;
        //Constants of Field: AudioManager_Configure_OBLEContent
		public const byte AudioManager_Configure_OBLEContent_Phone   = 0;

        /// <summary>
        /// Content values run 0 to 7, from Phone to Fm. AuroraAudio_AudioStartOutputOBLE_Content
        /// and AuroraAudio_AudioSetOutputContent_Content use the same names and numbers; the latter
        /// is typed ushort.
        /// </summary>
        public const byte AudioManager_Configure_OBLEContent_Tv   = 1;

        public const byte AudioManager_Configure_OBLEContent_RemoteMic   = 2;

        public const byte AudioManager_Configure_OBLEContent_WideBandSpeech   = 3;

        /// <summary>
        /// LineInput is 4 in all three content groups.
        /// </summary>
        public const byte AudioManager_Configure_OBLEContent_LineInput   = 4;

        public const byte AudioManager_Configure_OBLEContent_A2dp   = 5;

        public const byte AudioManager_Configure_OBLEContent_Telecoil   = 6;

        /// <summary>
        /// Fm at 7 is the highest content value.
        /// </summary>
        public const byte AudioManager_Configure_OBLEContent_Fm   = 7;
        //Constants of Field: AudioManager_Configure_OBLECodec
		public const byte AudioManager_Configure_OBLECodec_None   = 0;

        /// <summary>
        /// Codec values are None 0, G722 1 and Celt 2. The OBLE start command in AuroraAudio has
        /// the same three.
        /// </summary>
        public const byte AudioManager_Configure_OBLECodec_G722   = 1;

        public const byte AudioManager_Configure_OBLECodec_Celt   = 2;
        //Constants of Field: AudioManager_Configure_OBLERate
		public const byte AudioManager_Configure_OBLERate_F20000   = 0;

        /// <summary>
        /// Only two rates: F20000 at 0 and F25000 at 1. The constant holds 1, not the number in its
        /// name.
        /// </summary>
        public const byte AudioManager_Configure_OBLERate_F25000   = 1;
        //Constants of Field: AudioManager_Configure_OBLEChannels
		public const byte AudioManager_Configure_OBLEChannels_Mono   = 1;

        /// <summary>
        /// Channel values start at 1: Mono is 1 and Stereo is 2. No member of this group is 0,
        /// unlike most fields here, whose first value is 0.
        /// </summary>
        public const byte AudioManager_Configure_OBLEChannels_Stereo   = 2;
        //Constants of Field: AudioManager_Configure_SRateConvMode
		public const byte AudioManager_Configure_SRateConvMode_Synchronous   = 0;

        /// <summary>
        /// Synchronous 0 and Asynchronous 1. AuroraAudio_AudioSetSampleRate_Mode uses the same two
        /// numbers.
        /// </summary>
        public const byte AudioManager_Configure_SRateConvMode_Asynchronous   = 1;
        //Constants of Field: AudioManager_Configure_Status
		public const byte AudioManager_Configure_Status_Failed   = 0;

        /// <summary>
        /// Configure is AudioManager command 6. Its single status uses Failed 0 and Success 1.
        /// </summary>
        public const byte AudioManager_Configure_Status_Success   = 1;
        //Constants of Field: AudioManager_Open_Status
		public const byte AudioManager_Open_Status_Failed   = 0;

        /// <summary>
        /// Open is AudioManager command 7 and Close is command 8.
        /// </summary>
        public const byte AudioManager_Open_Status_Success   = 1;
        //Constants of Field: AudioManager_Close_Status
		public const byte AudioManager_Close_Status_Failed   = 0;

        public const byte AudioManager_Close_Status_Success   = 1;
        //Constants of Field: AudioManager_Request_Command
		public const byte AudioManager_Request_Command_Off   = 0;

        /// <summary>
        /// The Request command field is Off 0 or On 1, separate from the Request status below.
        /// </summary>
        public const byte AudioManager_Request_Command_On   = 1;
        //Constants of Field: AudioManager_Request_Status
		public const byte AudioManager_Request_Status_Failed   = 0;

        /// <summary>
        /// Request is AudioManager command 9, the last in the group.
        /// </summary>
        public const byte AudioManager_Request_Status_Success   = 1;
        //Constants of Field: Application_CsrSelfTest_Type
		public const byte Application_CsrSelfTest_Type_Reset   = 0;

        /// <summary>
        /// CsrSelfTest has only Type values, Reset 0 and Halt 1, and its LengthRecv_ is 0.
        /// </summary>
        public const byte Application_CsrSelfTest_Type_Halt   = 1;
        //Constants of Field: TestModule_GetBatteryChargingStatus_ChargingStatus
		public const byte TestModule_GetBatteryChargingStatus_ChargingStatus_NotCharging   = 0;

        /// <summary>
        /// Charging status is NotCharging 0 or Charging 1.
        /// </summary>
        public const byte TestModule_GetBatteryChargingStatus_ChargingStatus_Charging   = 1;
        //Constants of Field: TestModule_SetBatteryChargerControl_Status
		public const byte TestModule_SetBatteryChargerControl_Status_DisableCharger   = 0;

        /// <summary>
        /// The field is called Status, but its two names are DisableCharger 0 and EnableCharger 1.
        /// The command's LengthRecv_ is 0.
        /// </summary>
        public const byte TestModule_SetBatteryChargerControl_Status_EnableCharger   = 1;
        //Constants of Field: AuroraAudio_InfoVersion_Status
		public const byte AuroraAudio_InfoVersion_Status_Failed   = 0;

        /// <summary>
        /// AuroraAudio groups named Status use Failed 0 and Success 1. Several commands also have
        /// an InStatus group with the same two numbers.
        /// </summary>
        public const byte AuroraAudio_InfoVersion_Status_Success   = 1;
        //Constants of Field: AuroraAudio_InfoCompatibility_InStatus
		public const byte AuroraAudio_InfoCompatibility_InStatus_Failed   = 0;

        /// <summary>
        /// InfoCompatibility has both InStatus and Status, each with Failed 0 and Success 1. Its
        /// LengthRecv_ is 3, the largest among AuroraAudio commands.
        /// </summary>
        public const byte AuroraAudio_InfoCompatibility_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_InfoCompatibility_Status
		public const byte AuroraAudio_InfoCompatibility_Status_Failed   = 0;

        public const byte AuroraAudio_InfoCompatibility_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioReset_Status
		public const byte AuroraAudio_AudioReset_Status_Failed   = 0;

        /// <summary>
        /// AudioReset is AuroraAudio command 16, the first after the two info commands 0 and 1.
        /// </summary>
        public const byte AuroraAudio_AudioReset_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_I2SConfig
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Disable   = 0;

        /// <summary>
        /// Input I2S configuration runs 0 to 6. The first five match
        /// AudioManager_Configure_I2SConfig; MonoBidirectional 5 and StereoBidirectional 6 exist
        /// only in the AuroraAudio groups.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Left   = 1;

        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Right   = 2;

        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Mono   = 3;

        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Stereo   = 4;

        /// <summary>
        /// MonoBidirectional is 5.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_MonoBidirectional   = 5;

        /// <summary>
        /// StereoBidirectional at 6 is the highest I2S configuration.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_StereoBidirectional   = 6;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_I2SWidth
		public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s16Bits   = 0;

        /// <summary>
        /// The width index runs 0 to 2 for I2s16Bits, I2s24Bits and I2s32Bits.
        /// AuroraSettings_StartI2sLoopBack_I2sWidth numbers widths differently (16Bits there is 2),
        /// so a width value cannot be reused across those commands unchanged.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s24Bits   = 1;

        public const byte AuroraAudio_AudioSetupAudioInput_I2SWidth_I2s32Bits   = 2;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_TelecoilConfig
		public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Disable   = 0;

        /// <summary>
        /// Telecoil values match the AudioManager Configure group: Disable 0, Passthrough 1,
        /// AutoLevelControl 2.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Passthrough   = 1;

        public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_AutoLevelControl   = 2;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_MicConfig
		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Disable   = 0;

        /// <summary>
        /// Same five mic modes as AudioManager_Configure_MicConfig, from Disable 0 to EnhancedOmni
        /// 4.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Passthrough   = 1;

        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Dir   = 2;

        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Omni   = 3;

        public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_EnhancedOmni   = 4;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_InStatus
		public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Failed   = 0;

        /// <summary>
        /// InStatus is a field apart from Status. Both use Failed 0 and Success 1, so each has to
        /// be checked against its own constants.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioSetupAudioInput_Status
		public const byte AuroraAudio_AudioSetupAudioInput_Status_Failed   = 0;

        /// <summary>
        /// SetupAudioInput has LengthRecv_ 2 and two status groups. ClearAudioInput below has
        /// LengthRecv_ 1 and a single Status group.
        /// </summary>
        public const byte AuroraAudio_AudioSetupAudioInput_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioClearAudioInput_Status
		public const byte AuroraAudio_AudioClearAudioInput_Status_Failed   = 0;

        /// <summary>
        /// ClearAudioInput is AuroraAudio command 18.
        /// </summary>
        public const byte AuroraAudio_AudioClearAudioInput_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioMixerOutConfig_MixerOutput
		public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput0   = 0;

        /// <summary>
        /// Mixer outputs are numbered 0 to 2, and each name ends in its own value.
        /// </summary>
        public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput1   = 1;

        public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput2   = 2;
        //Constants of Field: AuroraAudio_AudioMixerOutConfig_InStatus
		public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Failed   = 0;

        /// <summary>
        /// MixerOutConfig has both InStatus and Status, with LengthRecv_ 2.
        /// </summary>
        public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioMixerOutConfig_Status
		public const byte AuroraAudio_AudioMixerOutConfig_Status_Failed   = 0;

        public const byte AuroraAudio_AudioMixerOutConfig_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioPlay_Status
		public const byte AuroraAudio_AudioPlay_Status_Failed   = 0;

        /// <summary>
        /// Play and Mute, commands 20 and 21, each have one Status group and LengthRecv_ 1.
        /// </summary>
        public const byte AuroraAudio_AudioPlay_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioMute_Status
		public const byte AuroraAudio_AudioMute_Status_Failed   = 0;

        public const byte AuroraAudio_AudioMute_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputI2S_I2SConfig
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Disable   = 0;

        /// <summary>
        /// Output I2S configuration repeats the input group's seven values, Disable 0 to
        /// StereoBidirectional 6.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Left   = 1;

        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Right   = 2;

        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Mono   = 3;

        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Stereo   = 4;

        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_MonoBidirectional   = 5;

        /// <summary>
        /// StereoBidirectional is 6, as in the input group.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_StereoBidirectional   = 6;
        //Constants of Field: AuroraAudio_AudioStartOutputI2S_I2SWidth
		public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s16Bits   = 0;

        /// <summary>
        /// The output width index uses the same 0 to 2 numbering as the input width.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s24Bits   = 1;

        public const byte AuroraAudio_AudioStartOutputI2S_I2SWidth_I2s32Bits   = 2;
        //Constants of Field: AuroraAudio_AudioStartOutputI2S_InStatus
		public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Failed   = 0;

        /// <summary>
        /// StartOutputI2S, StartOutputOBLE and StartOutputDDC each have InStatus and Status groups
        /// and LengthRecv_ 2. Their Stop commands have only Status and LengthRecv_ 1.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputI2S_Status
		public const byte AuroraAudio_AudioStartOutputI2S_Status_Failed   = 0;

        public const byte AuroraAudio_AudioStartOutputI2S_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStopOutputI2S_Status
		public const byte AuroraAudio_AudioStopOutputI2S_Status_Failed   = 0;

        /// <summary>
        /// StopOutputI2S is command 23, with a single Status pair.
        /// </summary>
        public const byte AuroraAudio_AudioStopOutputI2S_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_Content
		public const byte AuroraAudio_AudioStartOutputOBLE_Content_Phone   = 0;

        /// <summary>
        /// OBLE output content 0 to 7 matches AudioManager_Configure_OBLEContent value for value.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Tv   = 1;

        public const byte AuroraAudio_AudioStartOutputOBLE_Content_RemoteMic   = 2;

        public const byte AuroraAudio_AudioStartOutputOBLE_Content_WideBandSpeech   = 3;

        public const byte AuroraAudio_AudioStartOutputOBLE_Content_LineInput   = 4;

        public const byte AuroraAudio_AudioStartOutputOBLE_Content_A2dp   = 5;

        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Telecoil   = 6;

        /// <summary>
        /// Fm is 7 here as well.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Content_Fm   = 7;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_Codec
		public const byte AuroraAudio_AudioStartOutputOBLE_Codec_None   = 0;

        /// <summary>
        /// Codec values are None 0, G722 1 and Celt 2, as in AudioManager_Configure_OBLECodec.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Codec_G722   = 1;

        public const byte AuroraAudio_AudioStartOutputOBLE_Codec_Celt   = 2;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_Rate
		public const byte AuroraAudio_AudioStartOutputOBLE_Rate_F20000   = 0;

        /// <summary>
        /// Rate index: F20000 is 0 and F25000 is 1.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Rate_F25000   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_Channels
		public const byte AuroraAudio_AudioStartOutputOBLE_Channels_Mono   = 1;

        /// <summary>
        /// Channels here also start at 1 (Mono 1, Stereo 2), with no member at 0.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputOBLE_Channels_Stereo   = 2;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_InStatus
		public const byte AuroraAudio_AudioStartOutputOBLE_InStatus_Failed   = 0;

        public const byte AuroraAudio_AudioStartOutputOBLE_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputOBLE_Status
		public const byte AuroraAudio_AudioStartOutputOBLE_Status_Failed   = 0;

        public const byte AuroraAudio_AudioStartOutputOBLE_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStopOutputOBLE_Status
		public const byte AuroraAudio_AudioStopOutputOBLE_Status_Failed   = 0;

        /// <summary>
        /// StopOutputOBLE is command 25.
        /// </summary>
        public const byte AuroraAudio_AudioStopOutputOBLE_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputDDC_InStatus
		public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Failed   = 0;

        /// <summary>
        /// StartOutputDDC reports through InStatus and Status, both with Failed 0 and Success 1.
        /// </summary>
        public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStartOutputDDC_Status
		public const byte AuroraAudio_AudioStartOutputDDC_Status_Failed   = 0;

        public const byte AuroraAudio_AudioStartOutputDDC_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioStopOutputDDC_Status
		public const byte AuroraAudio_AudioStopOutputDDC_Status_Failed   = 0;

        /// <summary>
        /// StopOutputDDC is command 27, with LengthRecv_ 1.
        /// </summary>
        public const byte AuroraAudio_AudioStopOutputDDC_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioSetSampleRate_SampleRate
		public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s8Khz   = 0;

        /// <summary>
        /// The sample-rate constants are typed ushort, not byte, though they only run 0 to 4.
        /// AuroraSettings_StartMICtoI2S_I2sSampleRate holds the same five numbers as byte.
        /// </summary>
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s16Khz   = 1;

        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s32Khz   = 2;

        /// <summary>
        /// I2s441Khz holds 3. The constant is an index, so the digits in the name are not its
        /// value.
        /// </summary>
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s441Khz   = 3;

        /// <summary>
        /// I2s48Khz at 4 is the highest rate.
        /// </summary>
        public const ushort AuroraAudio_AudioSetSampleRate_SampleRate_I2s48Khz   = 4;
        //Constants of Field: AuroraAudio_AudioSetSampleRate_Mode
		public const byte AuroraAudio_AudioSetSampleRate_Mode_Synchronous   = 0;

        /// <summary>
        /// Mode is a byte, unlike SampleRate in the same command: Synchronous 0, Asynchronous 1.
        /// </summary>
        public const byte AuroraAudio_AudioSetSampleRate_Mode_Asynchronous   = 1;
        //Constants of Field: AuroraAudio_AudioSetSampleRate_InStatus
		public const byte AuroraAudio_AudioSetSampleRate_InStatus_Failed   = 0;

        /// <summary>
        /// SetSampleRate has both InStatus and Status, and LengthRecv_ 2.
        /// </summary>
        public const byte AuroraAudio_AudioSetSampleRate_InStatus_Success   = 1;
        //Constants of Field: AuroraAudio_AudioSetSampleRate_Status
		public const byte AuroraAudio_AudioSetSampleRate_Status_Failed   = 0;

        public const byte AuroraAudio_AudioSetSampleRate_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioGetErrorEventCode_Status
		public const byte AuroraAudio_AudioGetErrorEventCode_Status_Failed   = 0;

        /// <summary>
        /// GetErrorEventCode, command 29, has one Status pair and LengthRecv_ 2.
        /// </summary>
        public const byte AuroraAudio_AudioGetErrorEventCode_Status_Success   = 1;
        //Constants of Field: AuroraAudio_AudioSetOutputContent_Content
		public const ushort AuroraAudio_AudioSetOutputContent_Content_Phone   = 0;

        /// <summary>
        /// Content here is typed ushort, while the OBLE content groups that hold the same eight
        /// numbers are byte.
        /// </summary>
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Tv   = 1;

        public const ushort AuroraAudio_AudioSetOutputContent_Content_RemoteMic   = 2;

        public const ushort AuroraAudio_AudioSetOutputContent_Content_WideBandSpeech   = 3;

        public const ushort AuroraAudio_AudioSetOutputContent_Content_LineInput   = 4;

        public const ushort AuroraAudio_AudioSetOutputContent_Content_A2dp   = 5;

        public const ushort AuroraAudio_AudioSetOutputContent_Content_Telecoil   = 6;

        /// <summary>
        /// Fm at 7 closes the content list.
        /// </summary>
        public const ushort AuroraAudio_AudioSetOutputContent_Content_Fm   = 7;
        //Constants of Field: AuroraAudio_AudioSetOutputContent_Status
		public const byte AuroraAudio_AudioSetOutputContent_Status_Failed   = 0;

        /// <summary>
        /// SetOutputContent, command 30, has LengthRecv_ 1 and a single Status.
        /// </summary>
        public const byte AuroraAudio_AudioSetOutputContent_Status_Success   = 1;
        //Constants of Field: AuroraAudio_DebugOutput_Enable
		public const byte AuroraAudio_DebugOutput_Enable_False   = 0;

        /// <summary>
        /// DebugOutput Enable is False 0 or True 1. The command is AuroraAudio 128, and its
        /// LengthRecv_ is 0.
        /// </summary>
        public const byte AuroraAudio_DebugOutput_Enable_True   = 1;
        //Constants of Field: AuroraConnection_MicVolChange_Status
		public const byte AuroraConnection_MicVolChange_Status_Failed   = 0;

        /// <summary>
        /// AuroraConnection status groups, from MicVolChange to InfoAuroraFWVersion, use Failed 0
        /// and Success 1.
        /// </summary>
        public const byte AuroraConnection_MicVolChange_Status_Success   = 1;
        //Constants of Field: AuroraConnection_MicVolChangeRel_Status
		public const byte AuroraConnection_MicVolChangeRel_Status_Failed   = 0;

        /// <summary>
        /// MicVolChange is command 1 and MicVolChangeRel is command 2. AuroraConnection commands
        /// start at 1.
        /// </summary>
        public const byte AuroraConnection_MicVolChangeRel_Status_Success   = 1;
        //Constants of Field: AuroraConnection_MasterStart_Status
		public const byte AuroraConnection_MasterStart_Status_Failed   = 0;

        /// <summary>
        /// MasterStart is command 3.
        /// </summary>
        public const byte AuroraConnection_MasterStart_Status_Success   = 1;
        //Constants of Field: AuroraConnection_LinksBLEStart_Status
		public const byte AuroraConnection_LinksBLEStart_Status_Failed   = 0;

        /// <summary>
        /// The LinksBLE commands occupy 4 to 8, each with a Failed/Success status and LengthRecv_
        /// 1.
        /// </summary>
        public const byte AuroraConnection_LinksBLEStart_Status_Success   = 1;
        //Constants of Field: AuroraConnection_LinksBLEStop_Status
		public const byte AuroraConnection_LinksBLEStop_Status_Failed   = 0;

        public const byte AuroraConnection_LinksBLEStop_Status_Success   = 1;
        //Constants of Field: AuroraConnection_LinksBLEPairingEnable_Status
		public const byte AuroraConnection_LinksBLEPairingEnable_Status_Failed   = 0;

        public const byte AuroraConnection_LinksBLEPairingEnable_Status_Success   = 1;
        //Constants of Field: AuroraConnection_LinksBLEPairingClear_Status
		public const byte AuroraConnection_LinksBLEPairingClear_Status_Failed   = 0;

        public const byte AuroraConnection_LinksBLEPairingClear_Status_Success   = 1;
        //Constants of Field: AuroraConnection_LinksBLESystemModeChange_Status
		public const byte AuroraConnection_LinksBLESystemModeChange_Status_Failed   = 0;

        /// <summary>
        /// LinksBLESystemModeChange is command 8.
        /// </summary>
        public const byte AuroraConnection_LinksBLESystemModeChange_Status_Success   = 1;
        //Constants of Field: AuroraConnection_HISendBasicControlCommand_CommandID
		public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeProgram   = 1;

        /// <summary>
        /// Command IDs start at 1, not 0: ChangeProgram is 1 and DeactivateSource is 5, so 0 has no
        /// name here.
        /// </summary>
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeVolume   = 2;

        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandChangeMuteState   = 3;

        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandActivateSource   = 4;

        /// <summary>
        /// DeactivateSource at 5 is the highest command ID.
        /// </summary>
        public const byte AuroraConnection_HISendBasicControlCommand_CommandID_BasicCommandDeactivateSource   = 5;
        //Constants of Field: AuroraConnection_HISendBasicControlCommand_Status
		public const byte AuroraConnection_HISendBasicControlCommand_Status_Failed   = 0;

        /// <summary>
        /// Status is separate from CommandID and keeps Failed 0 and Success 1.
        /// </summary>
        public const byte AuroraConnection_HISendBasicControlCommand_Status_Success   = 1;
        //Constants of Field: AuroraConnection_InfoAuroraFWVersion_Status
		public const byte AuroraConnection_InfoAuroraFWVersion_Status_Failed   = 0;

        /// <summary>
        /// InfoAuroraFWVersion, command 10, has LengthRecv_ 4.
        /// </summary>
        public const byte AuroraConnection_InfoAuroraFWVersion_Status_Success   = 1;
        //Constants of Field: AuroraConnection_DebugOutput_Enable
		public const byte AuroraConnection_DebugOutput_Enable_False   = 0;

        /// <summary>
        /// Same False 0 / True 1 pair as AuroraAudio_DebugOutput_Enable. Both DebugOutput commands
        /// are numbered 128 within their groups.
        /// </summary>
        public const byte AuroraConnection_DebugOutput_Enable_True   = 1;
        //Constants of Field: AuroraSettings_InfoVersion_Status
		public const byte AuroraSettings_InfoVersion_Status_Failed   = 0;

        /// <summary>
        /// Every AuroraSettings status group uses Failed 0 and Success 1.
        /// </summary>
        public const byte AuroraSettings_InfoVersion_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StartI2sLoopBack_I2sWidth
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_12Bits   = 1;

        /// <summary>
        /// Loop-back widths start at 1: 12Bits 1, 16Bits 2, 20Bits 3, 24Bits 4, 32Bits 5. Elsewhere
        /// 16Bits is 0, so a width constant from another group does not fit this field.
        /// </summary>
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_16Bits   = 2;

        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_20Bits   = 3;

        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_24Bits   = 4;

        /// <summary>
        /// 32Bits at 5 is the widest option, and 0 has no name in this group.
        /// </summary>
        public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_32Bits   = 5;
        //Constants of Field: AuroraSettings_StartI2sLoopBack_Status
		public const byte AuroraSettings_StartI2sLoopBack_Status_Failed   = 0;

        /// <summary>
        /// StartI2sLoopBack is AuroraSettings command 1 and StopI2sLoopBack is command 2.
        /// </summary>
        public const byte AuroraSettings_StartI2sLoopBack_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StopI2sLoopBack_Status
		public const byte AuroraSettings_StopI2sLoopBack_Status_Failed   = 0;

        public const byte AuroraSettings_StopI2sLoopBack_Status_Success   = 1;
        //Constants of Field: AuroraSettings_Start_Status
		public const byte AuroraSettings_Start_Status_Failed   = 0;

        /// <summary>
        /// Start and Stop are commands 3 and 4.
        /// </summary>
        public const byte AuroraSettings_Start_Status_Success   = 1;
        //Constants of Field: AuroraSettings_Stop_Status
		public const byte AuroraSettings_Stop_Status_Failed   = 0;

        public const byte AuroraSettings_Stop_Status_Success   = 1;
        //Constants of Field: AuroraSettings_WriteBdAddr_Status
		public const byte AuroraSettings_WriteBdAddr_Status_Failed   = 0;

        /// <summary>
        /// WriteBdAddr, PreReadBdAddr and ReadBdAddr are commands 5, 6 and 7. Only ReadBdAddr has a
        /// LengthRecv_ above 1, namely 7.
        /// </summary>
        public const byte AuroraSettings_WriteBdAddr_Status_Success   = 1;
        //Constants of Field: AuroraSettings_PreReadBdAddr_Status
		public const byte AuroraSettings_PreReadBdAddr_Status_Failed   = 0;

        public const byte AuroraSettings_PreReadBdAddr_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ReadBdAddr_Status
		public const byte AuroraSettings_ReadBdAddr_Status_Failed   = 0;

        public const byte AuroraSettings_ReadBdAddr_Status_Success   = 1;
        //Constants of Field: AuroraSettings_CommitRF3FrequencyTrim_Status
		public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Failed   = 0;

        /// <summary>
        /// CommitRF3FrequencyTrim is command 10. Numbers 8 and 9 are unused in this group.
        /// </summary>
        public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Success   = 1;
        //Constants of Field: AuroraSettings_CommitDtmAutoTest_Status
		public const byte AuroraSettings_CommitDtmAutoTest_Status_Failed   = 0;

        public const byte AuroraSettings_CommitDtmAutoTest_Status_Success   = 1;
        //Constants of Field: AuroraSettings_EnableContinuousTx_Status
		public const byte AuroraSettings_EnableContinuousTx_Status_Failed   = 0;

        /// <summary>
        /// EnableContinuousTx and DisableContinuousTx are commands 12 and 13.
        /// </summary>
        public const byte AuroraSettings_EnableContinuousTx_Status_Success   = 1;
        //Constants of Field: AuroraSettings_DisableContinuousTx_Status
		public const byte AuroraSettings_DisableContinuousTx_Status_Failed   = 0;

        public const byte AuroraSettings_DisableContinuousTx_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StartMicMatchCalibration_Status
		public const byte AuroraSettings_StartMicMatchCalibration_Status_Failed   = 0;

        /// <summary>
        /// StartMicMatchCalibration is command 17 and StopMicCalibrationAndCommit is 18.
        /// </summary>
        public const byte AuroraSettings_StartMicMatchCalibration_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StopMicCalibrationAndCommit_Status
		public const byte AuroraSettings_StopMicCalibrationAndCommit_Status_Failed   = 0;

        public const byte AuroraSettings_StopMicCalibrationAndCommit_Status_Success   = 1;
        //Constants of Field: AuroraSettings_EnableBoundaryScan_Status
		public const byte AuroraSettings_EnableBoundaryScan_Status_Failed   = 0;

        /// <summary>
        /// EnableBoundaryScan is command 21.
        /// </summary>
        public const byte AuroraSettings_EnableBoundaryScan_Status_Success   = 1;
        //Constants of Field: AuroraSettings_SetGeckoDefaultParameters_Status
		public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Failed   = 0;

        /// <summary>
        /// SetGeckoDefaultParameters is command 22. AuroraDTMTest_SetGeckoParameters is a separate
        /// command in another group.
        /// </summary>
        public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Success   = 1;
        //Constants of Field: AuroraSettings_UpdatePaRegister_Status
		public const byte AuroraSettings_UpdatePaRegister_Status_Failed   = 0;

        /// <summary>
        /// UpdatePaRegister is command 23.
        /// </summary>
        public const byte AuroraSettings_UpdatePaRegister_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StartMICtoI2S_I2sWidth
		public const byte AuroraSettings_StartMICtoI2S_I2sWidth_16Bits   = 0;

        /// <summary>
        /// MIC-to-I2S widths use 16Bits 0, 24Bits 1 and 32Bits 2, the numbering of the AuroraAudio
        /// width groups, not that of StartI2sLoopBack.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_24Bits   = 1;

        public const byte AuroraSettings_StartMICtoI2S_I2sWidth_32Bits   = 2;
        //Constants of Field: AuroraSettings_StartMICtoI2S_I2sSampleRate
		public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_8Khz   = 0;

        /// <summary>
        /// Rates 0 to 4 match AuroraAudio_AudioSetSampleRate_SampleRate, but these constants are
        /// byte while those are ushort.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_16Khz   = 1;

        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_32Khz   = 2;

        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_441Khz   = 3;

        /// <summary>
        /// 48Khz at 4 is the top rate.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_I2sSampleRate_48Khz   = 4;
        //Constants of Field: AuroraSettings_StartMICtoI2S_MicChannel
		public const byte AuroraSettings_StartMICtoI2S_MicChannel_MicCh0   = 0;

        /// <summary>
        /// Two mic channels are named, 0 and 1.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_MicChannel_MicCh1   = 1;
        //Constants of Field: AuroraSettings_StartMICtoI2S_Status
		public const byte AuroraSettings_StartMICtoI2S_Status_Failed   = 0;

        /// <summary>
        /// StartMICtoI2S and StopMICtoI2S are commands 26 and 27.
        /// </summary>
        public const byte AuroraSettings_StartMICtoI2S_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StopMICtoI2S_Status
		public const byte AuroraSettings_StopMICtoI2S_Status_Failed   = 0;

        public const byte AuroraSettings_StopMICtoI2S_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StartMicLevelCalibration_Status
		public const byte AuroraSettings_StartMicLevelCalibration_Status_Failed   = 0;

        /// <summary>
        /// Level calibration start and stop-and-commit are commands 28 and 29.
        /// </summary>
        public const byte AuroraSettings_StartMicLevelCalibration_Status_Success   = 1;
        //Constants of Field: AuroraSettings_StopMicLevelCalibrationAndCommit_Status
		public const byte AuroraSettings_StopMicLevelCalibrationAndCommit_Status_Failed   = 0;

        public const byte AuroraSettings_StopMicLevelCalibrationAndCommit_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ConfigureAudioSPI_MicConfig
		public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_None   = 0;

        /// <summary>
        /// This MicConfig names mic sources, None 0 to Dai 5. It shares no value names with the
        /// other MicConfig groups in this class, although the field name is the same.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_FrontMic   = 1;

        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_RearMic   = 2;

        /// <summary>
        /// BothMics is 3.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_BothMics   = 3;

        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Telecoil   = 4;

        /// <summary>
        /// Dai at 5 is the highest source.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_MicConfig_Dai   = 5;
        //Constants of Field: AuroraSettings_ConfigureAudioSPI_OutputDriver
		public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_None   = 0;

        /// <summary>
        /// Output driver values are None 0, Standard 1 and LowPower 2.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_Standard   = 1;

        public const byte AuroraSettings_ConfigureAudioSPI_OutputDriver_LowPower   = 2;
        //Constants of Field: AuroraSettings_ConfigureAudioSPI_Status
		public const byte AuroraSettings_ConfigureAudioSPI_Status_Failed   = 0;

        /// <summary>
        /// ConfigureAudioSPI is command 30.
        /// </summary>
        public const byte AuroraSettings_ConfigureAudioSPI_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ControlCoexPins_Status
		public const byte AuroraSettings_ControlCoexPins_Status_Failed   = 0;

        /// <summary>
        /// ControlCoexPins is command 33, with LengthRecv_ 2.
        /// </summary>
        public const byte AuroraSettings_ControlCoexPins_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ReadMicMatchBandXCalibResult_Status
		public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Failed   = 0;

        /// <summary>
        /// The three calibration reads are commands 34 to 36. The MicMatchBandX and MicLevel reads
        /// have LengthRecv_ 6, and the MicLevelIDX read has 5.
        /// </summary>
        public const byte AuroraSettings_ReadMicMatchBandXCalibResult_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ReadMicLevelCalibResult_Status
		public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Failed   = 0;

        public const byte AuroraSettings_ReadMicLevelCalibResult_Status_Success   = 1;
        //Constants of Field: AuroraSettings_ReadMicLevelIDXCalibResult_Status
		public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Failed   = 0;

        public const byte AuroraSettings_ReadMicLevelIDXCalibResult_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_Open_Status
		public const byte AuroraControlFSM_Open_Status_Failed   = 0;

        /// <summary>
        /// AuroraControlFSM uses Failed/Success for Open, Close, RequestBoot, RequestConnectHI and
        /// RequestOff, and False/True for the Is queries. Both pairs are 0 and 1.
        /// </summary>
        public const byte AuroraControlFSM_Open_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_Close_Status
		public const byte AuroraControlFSM_Close_Status_Failed   = 0;

        public const byte AuroraControlFSM_Close_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_RequestBoot_Status
		public const byte AuroraControlFSM_RequestBoot_Status_Failed   = 0;

        /// <summary>
        /// RequestBoot is command 2.
        /// </summary>
        public const byte AuroraControlFSM_RequestBoot_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_IsReady_Status
		public const byte AuroraControlFSM_IsReady_Status_False   = 0;

        /// <summary>
        /// IsReady answers False 0 or True 1.
        /// </summary>
        public const byte AuroraControlFSM_IsReady_Status_True   = 1;
        //Constants of Field: AuroraControlFSM_RequestConnectHI_Status
		public const byte AuroraControlFSM_RequestConnectHI_Status_Failed   = 0;

        /// <summary>
        /// RequestConnectHI is command 4 and IsConnected is command 5.
        /// </summary>
        public const byte AuroraControlFSM_RequestConnectHI_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_IsConnected_Status
		public const byte AuroraControlFSM_IsConnected_Status_False   = 0;

        public const byte AuroraControlFSM_IsConnected_Status_True   = 1;
        //Constants of Field: AuroraControlFSM_RequestOff_Status
		public const byte AuroraControlFSM_RequestOff_Status_Failed   = 0;

        /// <summary>
        /// RequestOff is command 6 and IsOff is command 7.
        /// </summary>
        public const byte AuroraControlFSM_RequestOff_Status_Success   = 1;
        //Constants of Field: AuroraControlFSM_IsOff_Status
		public const byte AuroraControlFSM_IsOff_Status_False   = 0;

        public const byte AuroraControlFSM_IsOff_Status_True   = 1;
        //Constants of Field: AuroraControlFSM_IsOpen_Status
		public const byte AuroraControlFSM_IsOpen_Status_False   = 0;

        /// <summary>
        /// IsOpen is command 8, the last in AuroraControlFSM.
        /// </summary>
        public const byte AuroraControlFSM_IsOpen_Status_True   = 1;
        //Constants of Field: BtControlFSM_Open_Status
		public const byte BtControlFSM_Open_Status_Failed   = 0;

        /// <summary>
        /// BtControlFSM follows the same split: Failed/Success for Open, Close, RequestBoot, On and
        /// Off, and False/True for IsIdle, IsOn, Pairing, ClearPairings and Configure.
        /// </summary>
        public const byte BtControlFSM_Open_Status_Success   = 1;
        //Constants of Field: BtControlFSM_Close_Status
		public const byte BtControlFSM_Close_Status_Failed   = 0;

        public const byte BtControlFSM_Close_Status_Success   = 1;
        //Constants of Field: BtControlFSM_RequestBoot_Status
		public const byte BtControlFSM_RequestBoot_Status_Failed   = 0;

        public const byte BtControlFSM_RequestBoot_Status_Success   = 1;
        //Constants of Field: BtControlFSM_IsIdle_Status
		public const byte BtControlFSM_IsIdle_Status_False   = 0;

        /// <summary>
        /// IsIdle is command 3.
        /// </summary>
        public const byte BtControlFSM_IsIdle_Status_True   = 1;
        //Constants of Field: BtControlFSM_On_Status
		public const byte BtControlFSM_On_Status_Failed   = 0;

        /// <summary>
        /// On and Off are commands 4 and 5.
        /// </summary>
        public const byte BtControlFSM_On_Status_Success   = 1;
        //Constants of Field: BtControlFSM_Off_Status
		public const byte BtControlFSM_Off_Status_Failed   = 0;

        public const byte BtControlFSM_Off_Status_Success   = 1;
        //Constants of Field: BtControlFSM_IsOn_Status
		public const byte BtControlFSM_IsOn_Status_False   = 0;

        /// <summary>
        /// IsOn is command 6.
        /// </summary>
        public const byte BtControlFSM_IsOn_Status_True   = 1;
        //Constants of Field: BtControlFSM_Pairing_Status
		public const byte BtControlFSM_Pairing_Status_False   = 0;

        /// <summary>
        /// Pairing uses False and True rather than Failed and Success, though both pairs are 0 and
        /// 1.
        /// </summary>
        public const byte BtControlFSM_Pairing_Status_True   = 1;
        //Constants of Field: BtControlFSM_ClearPairings_Status
		public const byte BtControlFSM_ClearPairings_Status_False   = 0;

        /// <summary>
        /// ClearPairings is command 8. ClearPairing, without the s, is a different command, 10,
        /// with LengthRecv_ 0 against 1 here.
        /// </summary>
        public const byte BtControlFSM_ClearPairings_Status_True   = 1;
        //Constants of Field: BtControlFSM_Configure_Command
		public const byte BtControlFSM_Configure_Command_BtCommandAuxOn   = 0;

        /// <summary>
        /// Configure commands run 0 to 16 with no gaps, each a single value of one field.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandAuxOff   = 1;

        public const byte BtControlFSM_Configure_Command_BtCommandA2dpOn   = 2;

        public const byte BtControlFSM_Configure_Command_BtCommandA2dpOff   = 3;

        public const byte BtControlFSM_Configure_Command_BtCommandRouteI2sLrToAnalogLr   = 4;

        public const byte BtControlFSM_Configure_Command_BtCommandAuNoVol   = 5;

        public const byte BtControlFSM_Configure_Command_BtCommandRouteJ2iOn   = 6;

        public const byte BtControlFSM_Configure_Command_BtCommandRouteJ2iOff   = 7;

        public const byte BtControlFSM_Configure_Command_BtCommandA2dpToggle   = 8;

        /// <summary>
        /// Accept, Reject, Hangup and Voice hold 9 to 12.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandAccept   = 9;

        public const byte BtControlFSM_Configure_Command_BtCommandReject   = 10;

        public const byte BtControlFSM_Configure_Command_BtCommandHangup   = 11;

        public const byte BtControlFSM_Configure_Command_BtCommandVoice   = 12;

        /// <summary>
        /// HsOn 13 and HsOff 14 form an on/off pair, as do AuxOn 0 / AuxOff 1, A2dpOn 2 / A2dpOff 3
        /// and RouteJ2iOn 6 / RouteJ2iOff 7.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandHsOn   = 13;

        public const byte BtControlFSM_Configure_Command_BtCommandHsOff   = 14;

        /// <summary>
        /// Routereq is 15 here, while AudioManager_Configure_BCI2SOut_Routereq is 5. The two belong
        /// to unrelated groups.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandRoutereq   = 15;

        /// <summary>
        /// RouteClear at 16 is the highest Configure command.
        /// </summary>
        public const byte BtControlFSM_Configure_Command_BtCommandRouteClear   = 16;
        //Constants of Field: BtControlFSM_Configure_Status
		public const byte BtControlFSM_Configure_Status_False   = 0;

        /// <summary>
        /// Configure status is False 0 or True 1.
        /// </summary>
        public const byte BtControlFSM_Configure_Status_True   = 1;
        //Constants of Field: Info_Version_Mode
		public const byte Info_Version_Mode_Loader   = 0;

        /// <summary>
        /// Version modes are Loader 0, Application 1 and Service 2. The Boot mode groups reuse
        /// these three numbers and add Reserved3 to Reserved7.
        /// </summary>
        public const byte Info_Version_Mode_Application   = 1;

        public const byte Info_Version_Mode_Service   = 2;
        //Constants of Field: Info_WriteUniqueId_Status
		public const byte Info_WriteUniqueId_Status_Failed   = 0;

        /// <summary>
        /// WriteUniqueId status is Failed 0 or Success 1.
        /// </summary>
        public const byte Info_WriteUniqueId_Status_Success   = 1;
        //Constants of Field: Boot_Reset_Status
		public const byte Boot_Reset_Status_Failed   = 0;

        /// <summary>
        /// Every Boot status group uses Failed 0 and Success 1.
        /// </summary>
        public const byte Boot_Reset_Status_Success   = 1;
        //Constants of Field: Boot_RunImage_Mode
		public const byte Boot_RunImage_Mode_Loader   = 0;

        /// <summary>
        /// Boot image modes span 0 to 7: three named images, then five reserved values whose names
        /// carry their own numbers.
        /// </summary>
        public const byte Boot_RunImage_Mode_Application   = 1;

        public const byte Boot_RunImage_Mode_Service   = 2;

        /// <summary>
        /// Reserved3 holds 3, and each ReservedN equals N.
        /// </summary>
        public const byte Boot_RunImage_Mode_Reserved3   = 3;

        public const byte Boot_RunImage_Mode_Reserved4   = 4;

        public const byte Boot_RunImage_Mode_Reserved5   = 5;

        public const byte Boot_RunImage_Mode_Reserved6   = 6;

        /// <summary>
        /// Reserved7 at 7 is the top mode.
        /// </summary>
        public const byte Boot_RunImage_Mode_Reserved7   = 7;
        //Constants of Field: Boot_RunImage_Status
		public const byte Boot_RunImage_Status_Failed   = 0;

        public const byte Boot_RunImage_Status_Success   = 1;
        //Constants of Field: Boot_VerifyImage_Mode
		public const byte Boot_VerifyImage_Mode_Loader   = 0;

        /// <summary>
        /// VerifyImage uses the same eight mode numbers as RunImage.
        /// </summary>
        public const byte Boot_VerifyImage_Mode_Application   = 1;

        public const byte Boot_VerifyImage_Mode_Service   = 2;

        public const byte Boot_VerifyImage_Mode_Reserved3   = 3;

        public const byte Boot_VerifyImage_Mode_Reserved4   = 4;

        public const byte Boot_VerifyImage_Mode_Reserved5   = 5;

        public const byte Boot_VerifyImage_Mode_Reserved6   = 6;

        public const byte Boot_VerifyImage_Mode_Reserved7   = 7;
        //Constants of Field: Boot_VerifyImage_Status
		public const byte Boot_VerifyImage_Status_Failed   = 0;

        public const byte Boot_VerifyImage_Status_Success   = 1;
        //Constants of Field: Boot_RunAddress_Status
		public const byte Boot_RunAddress_Status_Failed   = 0;

        /// <summary>
        /// RunAddress and VerifyAddress are Boot commands 3 and 4.
        /// </summary>
        public const byte Boot_RunAddress_Status_Success   = 1;
        //Constants of Field: Boot_VerifyAddress_Status
		public const byte Boot_VerifyAddress_Status_Failed   = 0;

        public const byte Boot_VerifyAddress_Status_Success   = 1;
        //Constants of Field: Boot_ReadBootFlags_Status
		public const byte Boot_ReadBootFlags_Status_Failed   = 0;

        /// <summary>
        /// ReadBootFlags has LengthRecv_ 54, against 1 for WriteBootFlags.
        /// </summary>
        public const byte Boot_ReadBootFlags_Status_Success   = 1;
        //Constants of Field: Boot_WriteBootFlags_Status
		public const byte Boot_WriteBootFlags_Status_Failed   = 0;

        public const byte Boot_WriteBootFlags_Status_Success   = 1;
        //Constants of Field: Boot_RunImageArgs_Mode
		public const byte Boot_RunImageArgs_Mode_Loader   = 0;

        /// <summary>
        /// RunImageArgs repeats the RunImage modes 0 to 7.
        /// </summary>
        public const byte Boot_RunImageArgs_Mode_Application   = 1;

        public const byte Boot_RunImageArgs_Mode_Service   = 2;

        public const byte Boot_RunImageArgs_Mode_Reserved3   = 3;

        public const byte Boot_RunImageArgs_Mode_Reserved4   = 4;

        public const byte Boot_RunImageArgs_Mode_Reserved5   = 5;

        public const byte Boot_RunImageArgs_Mode_Reserved6   = 6;

        public const byte Boot_RunImageArgs_Mode_Reserved7   = 7;
        //Constants of Field: Boot_RunImageArgs_Status
		public const byte Boot_RunImageArgs_Status_Failed   = 0;

        /// <summary>
        /// RunImageArgs is Boot command 7.
        /// </summary>
        public const byte Boot_RunImageArgs_Status_Success   = 1;
        //Constants of Field: Button_Get_Mode
		public const byte Button_Get_Mode_Normal   = 0;

        /// <summary>
        /// Button modes are Normal 0, Mix 1, Override 2 and Off 3. Set and SetMultiple use the same
        /// numbers.
        /// </summary>
        public const byte Button_Get_Mode_Mix   = 1;

        public const byte Button_Get_Mode_Override   = 2;

        /// <summary>
        /// Off at 3 is the highest mode.
        /// </summary>
        public const byte Button_Get_Mode_Off   = 3;
        //Constants of Field: Button_Set_Mode
		public const byte Button_Set_Mode_Normal   = 0;

        public const byte Button_Set_Mode_Mix   = 1;

        public const byte Button_Set_Mode_Override   = 2;

        public const byte Button_Set_Mode_Off   = 3;
        //Constants of Field: Button_Set_Status
		public const byte Button_Set_Status_Failed   = 0;

        /// <summary>
        /// Set status is Failed 0 or Success 1, and Set's LengthRecv_ is 1.
        /// </summary>
        public const byte Button_Set_Status_Success   = 1;
        //Constants of Field: Button_SetMultiple_Mode
		public const byte Button_SetMultiple_Mode_Normal   = 0;

        public const byte Button_SetMultiple_Mode_Mix   = 1;

        public const byte Button_SetMultiple_Mode_Override   = 2;

        public const byte Button_SetMultiple_Mode_Off   = 3;
        //Constants of Field: Button_SetMultiple_Status
		public const byte Button_SetMultiple_Status_Failed   = 0;

        /// <summary>
        /// SetMultiple's status group has the same pair, though its LengthRecv_ is 4 rather than 1.
        /// </summary>
        public const byte Button_SetMultiple_Status_Success   = 1;
        //Constants of Field: Fsm_StateInfo_Parallel
		public const byte Fsm_StateInfo_Parallel_State   = 0;

        /// <summary>
        /// StateInfo reports State 0 or Parallel 1.
        /// </summary>
        public const byte Fsm_StateInfo_Parallel_Parallel   = 1;
        //Constants of Field: Fsm_ReadLog_Status
		public const byte Fsm_ReadLog_Status_Empty   = 0;

        /// <summary>
        /// Fsm ReadLog has three values: Empty 0, Ok 1, Datalost 2. Unlike the UsageLogger and
        /// DebugLogger reads, 3 is unnamed here.
        /// </summary>
        public const byte Fsm_ReadLog_Status_Ok   = 1;

        public const byte Fsm_ReadLog_Status_Datalost   = 2;
        //Constants of Field: DebugLogger_ReadEntries_Status
		public const byte DebugLogger_ReadEntries_Status_Empty   = 0;

        /// <summary>
        /// DebugLogger ReadEntries uses the four UsageLogger ReadLog values, Empty 0 to Badid 3.
        /// </summary>
        public const byte DebugLogger_ReadEntries_Status_Ok   = 1;

        public const byte DebugLogger_ReadEntries_Status_Datalost   = 2;

        public const byte DebugLogger_ReadEntries_Status_Badid   = 3;
        //Constants of Field: DebugLogger_DeleteEntry_Status
		public const byte DebugLogger_DeleteEntry_Status_Empty   = 0;

        /// <summary>
        /// DeleteEntry names 0 Empty rather than Failed; Success is 1.
        /// </summary>
        public const byte DebugLogger_DeleteEntry_Status_Success   = 1;
        //Constants of Field: Flash_Open_Status
		public const byte Flash_Open_Status_Failed   = 0;

        /// <summary>
        /// Flash status groups use Failed 0 and Success 1.
        /// </summary>
        public const byte Flash_Open_Status_Success   = 1;
        //Constants of Field: Flash_Write_Status
		public const byte Flash_Write_Status_Failed   = 0;

        public const byte Flash_Write_Status_Success   = 1;
        //Constants of Field: Flash_Read_Status
		public const byte Flash_Read_Status_Failed   = 0;

        /// <summary>
        /// Read has LengthRecv_ 257 and Write has 1.
        /// </summary>
        public const byte Flash_Read_Status_Success   = 1;
        //Constants of Field: Flash_ErasePage_Status
		public const byte Flash_ErasePage_Status_Failed   = 0;

        public const byte Flash_ErasePage_Status_Success   = 1;
        //Constants of Field: Flash_AddressInfo_Status
		public const byte Flash_AddressInfo_Status_Failed   = 0;

        /// <summary>
        /// AddressInfo has LengthRecv_ 13.
        /// </summary>
        public const byte Flash_AddressInfo_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogOutputGet_Type
		public const byte InputOutput_AnalogOutputGet_Type_Na   = 0;

        /// <summary>
        /// Analog output types are Na 0, Pwm 1 and Dac 2.
        /// </summary>
        public const byte InputOutput_AnalogOutputGet_Type_Pwm   = 1;

        public const byte InputOutput_AnalogOutputGet_Type_Dac   = 2;
        //Constants of Field: InputOutput_AnalogOutputGet_State
		public const byte InputOutput_AnalogOutputGet_State_Disabled   = 0;

        /// <summary>
        /// Output state is Disabled 0 or Enabled 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputGet_State_Enabled   = 1;
        //Constants of Field: InputOutput_AnalogOutputSet_Status
		public const byte InputOutput_AnalogOutputSet_Status_Failed   = 0;

        /// <summary>
        /// AnalogOutputSet status is Failed 0 or Success 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputSet_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogOutputEnable_Enable
		public const byte InputOutput_AnalogOutputEnable_Enable_Disable   = 0;

        /// <summary>
        /// The Enable field is Disable 0 and Enable 1, the opposite order to
        /// Aurora_SetSpiResetEnable.
        /// </summary>
        public const byte InputOutput_AnalogOutputEnable_Enable_Enable   = 1;
        //Constants of Field: InputOutput_AnalogOutputEnable_Status
		public const byte InputOutput_AnalogOutputEnable_Status_Failed   = 0;

        public const byte InputOutput_AnalogOutputEnable_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogInputInfo_Type
		public const byte InputOutput_AnalogInputInfo_Type_Na   = 0;

        /// <summary>
        /// Input type has only Na 0 and Voltage 1.
        /// </summary>
        public const byte InputOutput_AnalogInputInfo_Type_Voltage   = 1;
        //Constants of Field: InputOutput_AnalogInputInfo_State
		public const byte InputOutput_AnalogInputInfo_State_Disabled   = 0;

        /// <summary>
        /// Input state is Disabled 0 or Enabled 1.
        /// </summary>
        public const byte InputOutput_AnalogInputInfo_State_Enabled   = 1;
        //Constants of Field: InputOutput_AnalogInputGet_Status
		public const byte InputOutput_AnalogInputGet_Status_Failed   = 0;

        public const byte InputOutput_AnalogInputGet_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogInputEnable_Enable
		public const byte InputOutput_AnalogInputEnable_Enable_Disable   = 0;

        /// <summary>
        /// Same Disable 0 / Enable 1 numbering as the output enable field.
        /// </summary>
        public const byte InputOutput_AnalogInputEnable_Enable_Enable   = 1;
        //Constants of Field: InputOutput_AnalogInputEnable_Status
		public const byte InputOutput_AnalogInputEnable_Status_Failed   = 0;

        public const byte InputOutput_AnalogInputEnable_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogOutputScalingGet_Status
		public const byte InputOutput_AnalogOutputScalingGet_Status_Failed   = 0;

        /// <summary>
        /// Scaling get and set are commands 9 and 10, with LengthRecv_ 3 and 1.
        /// </summary>
        public const byte InputOutput_AnalogOutputScalingGet_Status_Success   = 1;
        //Constants of Field: InputOutput_AnalogOutputScalingSet_Status
		public const byte InputOutput_AnalogOutputScalingSet_Status_Failed   = 0;

        public const byte InputOutput_AnalogOutputScalingSet_Status_Success   = 1;
        //Constants of Field: NautilusGPIO_GetPins_Port
		public const byte NautilusGPIO_GetPins_Port_A   = 0;

        /// <summary>
        /// Ports A to P map to 0 to 15 in alphabet order: a letter's value is its position minus
        /// one, so K, the eleventh letter, holds 10. Every NautilusGPIO port group repeats this
        /// mapping.
        /// </summary>
        public const byte NautilusGPIO_GetPins_Port_B   = 1;

        public const byte NautilusGPIO_GetPins_Port_C   = 2;

        public const byte NautilusGPIO_GetPins_Port_D   = 3;

        public const byte NautilusGPIO_GetPins_Port_E   = 4;

        public const byte NautilusGPIO_GetPins_Port_F   = 5;

        /// <summary>
        /// G is 6.
        /// </summary>
        public const byte NautilusGPIO_GetPins_Port_G   = 6;

        public const byte NautilusGPIO_GetPins_Port_H   = 7;

        public const byte NautilusGPIO_GetPins_Port_I   = 8;

        public const byte NautilusGPIO_GetPins_Port_J   = 9;

        /// <summary>
        /// K is 10.
        /// </summary>
        public const byte NautilusGPIO_GetPins_Port_K   = 10;

        public const byte NautilusGPIO_GetPins_Port_L   = 11;

        public const byte NautilusGPIO_GetPins_Port_M   = 12;

        public const byte NautilusGPIO_GetPins_Port_N   = 13;

        public const byte NautilusGPIO_GetPins_Port_O   = 14;

        /// <summary>
        /// P at 15 is the last port, which gives sixteen ports.
        /// </summary>
        public const byte NautilusGPIO_GetPins_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ClearOutputPin_Port
		public const byte NautilusGPIO_ClearOutputPin_Port_A   = 0;

        /// <summary>
        /// ClearOutputPin ports repeat the GetPins mapping, A 0 through P 15.
        /// </summary>
        public const byte NautilusGPIO_ClearOutputPin_Port_B   = 1;

        public const byte NautilusGPIO_ClearOutputPin_Port_C   = 2;

        public const byte NautilusGPIO_ClearOutputPin_Port_D   = 3;

        public const byte NautilusGPIO_ClearOutputPin_Port_E   = 4;

        public const byte NautilusGPIO_ClearOutputPin_Port_F   = 5;

        public const byte NautilusGPIO_ClearOutputPin_Port_G   = 6;

        public const byte NautilusGPIO_ClearOutputPin_Port_H   = 7;

        public const byte NautilusGPIO_ClearOutputPin_Port_I   = 8;

        public const byte NautilusGPIO_ClearOutputPin_Port_J   = 9;

        public const byte NautilusGPIO_ClearOutputPin_Port_K   = 10;

        public const byte NautilusGPIO_ClearOutputPin_Port_L   = 11;

        public const byte NautilusGPIO_ClearOutputPin_Port_M   = 12;

        public const byte NautilusGPIO_ClearOutputPin_Port_N   = 13;

        public const byte NautilusGPIO_ClearOutputPin_Port_O   = 14;

        public const byte NautilusGPIO_ClearOutputPin_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ClearOutputPin_Status
		public const byte NautilusGPIO_ClearOutputPin_Status_Ok   = 0;

        /// <summary>
        /// GPIO status puts Ok at 0, the reverse of the Failed 0 / Success 1 rule. PinNotOutput is
        /// 1 and Na is 2, so a nonzero value here is never success.
        /// </summary>
        public const byte NautilusGPIO_ClearOutputPin_Status_PinNotOutput   = 1;

        /// <summary>
        /// Na is 2 here but 1 in ReadPinConfig, ReadPortConfig and the Periph groups, so Na cannot
        /// be compared as one number across GPIO commands.
        /// </summary>
        public const byte NautilusGPIO_ClearOutputPin_Status_Na   = 2;
        //Constants of Field: NautilusGPIO_SetOutputPin_Port
		public const byte NautilusGPIO_SetOutputPin_Port_A   = 0;

        /// <summary>
        /// SetOutputPin ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_SetOutputPin_Port_B   = 1;

        public const byte NautilusGPIO_SetOutputPin_Port_C   = 2;

        public const byte NautilusGPIO_SetOutputPin_Port_D   = 3;

        public const byte NautilusGPIO_SetOutputPin_Port_E   = 4;

        public const byte NautilusGPIO_SetOutputPin_Port_F   = 5;

        public const byte NautilusGPIO_SetOutputPin_Port_G   = 6;

        public const byte NautilusGPIO_SetOutputPin_Port_H   = 7;

        public const byte NautilusGPIO_SetOutputPin_Port_I   = 8;

        public const byte NautilusGPIO_SetOutputPin_Port_J   = 9;

        public const byte NautilusGPIO_SetOutputPin_Port_K   = 10;

        public const byte NautilusGPIO_SetOutputPin_Port_L   = 11;

        public const byte NautilusGPIO_SetOutputPin_Port_M   = 12;

        public const byte NautilusGPIO_SetOutputPin_Port_N   = 13;

        public const byte NautilusGPIO_SetOutputPin_Port_O   = 14;

        public const byte NautilusGPIO_SetOutputPin_Port_P   = 15;
        //Constants of Field: NautilusGPIO_SetOutputPin_Status
		public const byte NautilusGPIO_SetOutputPin_Status_Ok   = 0;

        /// <summary>
        /// Same status numbering as ClearOutputPin: Ok 0, PinNotOutput 1, Na 2.
        /// </summary>
        public const byte NautilusGPIO_SetOutputPin_Status_PinNotOutput   = 1;

        public const byte NautilusGPIO_SetOutputPin_Status_Na   = 2;
        //Constants of Field: NautilusGPIO_ReadPin_Port
		public const byte NautilusGPIO_ReadPin_Port_A   = 0;

        /// <summary>
        /// ReadPin ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Port_B   = 1;

        public const byte NautilusGPIO_ReadPin_Port_C   = 2;

        public const byte NautilusGPIO_ReadPin_Port_D   = 3;

        public const byte NautilusGPIO_ReadPin_Port_E   = 4;

        public const byte NautilusGPIO_ReadPin_Port_F   = 5;

        public const byte NautilusGPIO_ReadPin_Port_G   = 6;

        public const byte NautilusGPIO_ReadPin_Port_H   = 7;

        public const byte NautilusGPIO_ReadPin_Port_I   = 8;

        public const byte NautilusGPIO_ReadPin_Port_J   = 9;

        public const byte NautilusGPIO_ReadPin_Port_K   = 10;

        public const byte NautilusGPIO_ReadPin_Port_L   = 11;

        public const byte NautilusGPIO_ReadPin_Port_M   = 12;

        public const byte NautilusGPIO_ReadPin_Port_N   = 13;

        public const byte NautilusGPIO_ReadPin_Port_O   = 14;

        public const byte NautilusGPIO_ReadPin_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPin_Status
		public const byte NautilusGPIO_ReadPin_Status_Output   = 0;

        /// <summary>
        /// ReadPin status values are Output 0, Input 1 and Na 2, so 0 here is not an error code.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Status_Input   = 1;

        public const byte NautilusGPIO_ReadPin_Status_Na   = 2;
        //Constants of Field: NautilusGPIO_ReadPin_Value
		public const byte NautilusGPIO_ReadPin_Value_Cleared   = 0;

        /// <summary>
        /// Pin value is Cleared 0 or Set 1.
        /// </summary>
        public const byte NautilusGPIO_ReadPin_Value_Set   = 1;
        //Constants of Field: NautilusGPIO_ReadPort_Port
		public const byte NautilusGPIO_ReadPort_Port_A   = 0;

        /// <summary>
        /// ReadPort ports run A 0 to P 15. ReadPort has LengthRecv_ 64, against 2 for ReadPin.
        /// </summary>
        public const byte NautilusGPIO_ReadPort_Port_B   = 1;

        public const byte NautilusGPIO_ReadPort_Port_C   = 2;

        public const byte NautilusGPIO_ReadPort_Port_D   = 3;

        public const byte NautilusGPIO_ReadPort_Port_E   = 4;

        public const byte NautilusGPIO_ReadPort_Port_F   = 5;

        public const byte NautilusGPIO_ReadPort_Port_G   = 6;

        public const byte NautilusGPIO_ReadPort_Port_H   = 7;

        public const byte NautilusGPIO_ReadPort_Port_I   = 8;

        public const byte NautilusGPIO_ReadPort_Port_J   = 9;

        public const byte NautilusGPIO_ReadPort_Port_K   = 10;

        public const byte NautilusGPIO_ReadPort_Port_L   = 11;

        public const byte NautilusGPIO_ReadPort_Port_M   = 12;

        public const byte NautilusGPIO_ReadPort_Port_N   = 13;

        public const byte NautilusGPIO_ReadPort_Port_O   = 14;

        public const byte NautilusGPIO_ReadPort_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPort_Status
		public const byte NautilusGPIO_ReadPort_Status_Output   = 0;

        /// <summary>
        /// Same Output/Input/Na numbering as ReadPin.
        /// </summary>
        public const byte NautilusGPIO_ReadPort_Status_Input   = 1;

        public const byte NautilusGPIO_ReadPort_Status_Na   = 2;
        //Constants of Field: NautilusGPIO_ReadPort_Value
		public const byte NautilusGPIO_ReadPort_Value_Cleared   = 0;

        /// <summary>
        /// Cleared 0 and Set 1, as for ReadPin.
        /// </summary>
        public const byte NautilusGPIO_ReadPort_Value_Set   = 1;
        //Constants of Field: NautilusGPIO_ConfigurePin_Port
		public const byte NautilusGPIO_ConfigurePin_Port_A   = 0;

        /// <summary>
        /// ConfigurePin ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Port_B   = 1;

        public const byte NautilusGPIO_ConfigurePin_Port_C   = 2;

        public const byte NautilusGPIO_ConfigurePin_Port_D   = 3;

        public const byte NautilusGPIO_ConfigurePin_Port_E   = 4;

        public const byte NautilusGPIO_ConfigurePin_Port_F   = 5;

        public const byte NautilusGPIO_ConfigurePin_Port_G   = 6;

        public const byte NautilusGPIO_ConfigurePin_Port_H   = 7;

        public const byte NautilusGPIO_ConfigurePin_Port_I   = 8;

        public const byte NautilusGPIO_ConfigurePin_Port_J   = 9;

        public const byte NautilusGPIO_ConfigurePin_Port_K   = 10;

        public const byte NautilusGPIO_ConfigurePin_Port_L   = 11;

        public const byte NautilusGPIO_ConfigurePin_Port_M   = 12;

        public const byte NautilusGPIO_ConfigurePin_Port_N   = 13;

        public const byte NautilusGPIO_ConfigurePin_Port_O   = 14;

        public const byte NautilusGPIO_ConfigurePin_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ConfigurePin_Config
		public const byte NautilusGPIO_ConfigurePin_Config_InputFloating   = 0;

        /// <summary>
        /// Pin configurations run 0 to 5: three input kinds at 0 to 2 and three output kinds at 3
        /// to 5, so a value of 3 or more names an output setting.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Config_InputPullUp   = 1;

        public const byte NautilusGPIO_ConfigurePin_Config_InputPullDown   = 2;

        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainNoPull   = 3;

        public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainPullUp   = 4;

        /// <summary>
        /// OutputPushPull at 5 is the highest configuration. ReadPinConfig and ReadPortConfig use
        /// the same numbering.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Config_OutputPushPull   = 5;
        //Constants of Field: NautilusGPIO_ConfigurePin_Status
		public const byte NautilusGPIO_ConfigurePin_Status_Ok   = 0;

        /// <summary>
        /// ConfigurePin status is Ok 0, NotSupported 1 or Na 2.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePin_Status_NotSupported   = 1;

        public const byte NautilusGPIO_ConfigurePin_Status_Na   = 2;
        //Constants of Field: NautilusGPIO_ReadPinConfig_Port
		public const byte NautilusGPIO_ReadPinConfig_Port_A   = 0;

        /// <summary>
        /// ReadPinConfig ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ReadPinConfig_Port_B   = 1;

        public const byte NautilusGPIO_ReadPinConfig_Port_C   = 2;

        public const byte NautilusGPIO_ReadPinConfig_Port_D   = 3;

        public const byte NautilusGPIO_ReadPinConfig_Port_E   = 4;

        public const byte NautilusGPIO_ReadPinConfig_Port_F   = 5;

        public const byte NautilusGPIO_ReadPinConfig_Port_G   = 6;

        public const byte NautilusGPIO_ReadPinConfig_Port_H   = 7;

        public const byte NautilusGPIO_ReadPinConfig_Port_I   = 8;

        public const byte NautilusGPIO_ReadPinConfig_Port_J   = 9;

        public const byte NautilusGPIO_ReadPinConfig_Port_K   = 10;

        public const byte NautilusGPIO_ReadPinConfig_Port_L   = 11;

        public const byte NautilusGPIO_ReadPinConfig_Port_M   = 12;

        public const byte NautilusGPIO_ReadPinConfig_Port_N   = 13;

        public const byte NautilusGPIO_ReadPinConfig_Port_O   = 14;

        public const byte NautilusGPIO_ReadPinConfig_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPinConfig_Status
		public const byte NautilusGPIO_ReadPinConfig_Status_Ok   = 0;

        /// <summary>
        /// ReadPinConfig status has only Ok 0 and Na 1.
        /// </summary>
        public const byte NautilusGPIO_ReadPinConfig_Status_Na   = 1;
        //Constants of Field: NautilusGPIO_ReadPinConfig_Config
		public const byte NautilusGPIO_ReadPinConfig_Config_InputFloating   = 0;

        /// <summary>
        /// Config values mirror NautilusGPIO_ConfigurePin_Config exactly, so a value read here
        /// compares directly with the constant used to configure the pin.
        /// </summary>
        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullUp   = 1;

        public const byte NautilusGPIO_ReadPinConfig_Config_InputPullDown   = 2;

        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainNoPull   = 3;

        public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainPullUp   = 4;

        public const byte NautilusGPIO_ReadPinConfig_Config_OutputPushPull   = 5;
        //Constants of Field: NautilusGPIO_ReadPortConfig_Port
		public const byte NautilusGPIO_ReadPortConfig_Port_A   = 0;

        /// <summary>
        /// ReadPortConfig ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ReadPortConfig_Port_B   = 1;

        public const byte NautilusGPIO_ReadPortConfig_Port_C   = 2;

        public const byte NautilusGPIO_ReadPortConfig_Port_D   = 3;

        public const byte NautilusGPIO_ReadPortConfig_Port_E   = 4;

        public const byte NautilusGPIO_ReadPortConfig_Port_F   = 5;

        public const byte NautilusGPIO_ReadPortConfig_Port_G   = 6;

        public const byte NautilusGPIO_ReadPortConfig_Port_H   = 7;

        public const byte NautilusGPIO_ReadPortConfig_Port_I   = 8;

        public const byte NautilusGPIO_ReadPortConfig_Port_J   = 9;

        public const byte NautilusGPIO_ReadPortConfig_Port_K   = 10;

        public const byte NautilusGPIO_ReadPortConfig_Port_L   = 11;

        public const byte NautilusGPIO_ReadPortConfig_Port_M   = 12;

        public const byte NautilusGPIO_ReadPortConfig_Port_N   = 13;

        public const byte NautilusGPIO_ReadPortConfig_Port_O   = 14;

        public const byte NautilusGPIO_ReadPortConfig_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPortConfig_Status
		public const byte NautilusGPIO_ReadPortConfig_Status_Ok   = 0;

        /// <summary>
        /// Ok 0 and Na 1, as for ReadPinConfig.
        /// </summary>
        public const byte NautilusGPIO_ReadPortConfig_Status_Na   = 1;
        //Constants of Field: NautilusGPIO_ReadPortConfig_Config
		public const byte NautilusGPIO_ReadPortConfig_Config_InputFloating   = 0;

        /// <summary>
        /// The same six configuration values, InputFloating 0 to OutputPushPull 5.
        /// </summary>
        public const byte NautilusGPIO_ReadPortConfig_Config_InputPullUp   = 1;

        public const byte NautilusGPIO_ReadPortConfig_Config_InputPullDown   = 2;

        public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainNoPull   = 3;

        public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainPullUp   = 4;

        public const byte NautilusGPIO_ReadPortConfig_Config_OutputPushPull   = 5;
        //Constants of Field: NautilusGPIO_ConfigurePinPeriph_Port
		public const byte NautilusGPIO_ConfigurePinPeriph_Port_A   = 0;

        /// <summary>
        /// ConfigurePinPeriph ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePinPeriph_Port_B   = 1;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_C   = 2;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_D   = 3;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_E   = 4;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_F   = 5;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_G   = 6;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_H   = 7;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_I   = 8;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_J   = 9;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_K   = 10;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_L   = 11;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_M   = 12;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_N   = 13;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_O   = 14;

        public const byte NautilusGPIO_ConfigurePinPeriph_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ConfigurePinPeriph_Config
		public const byte NautilusGPIO_ConfigurePinPeriph_Config_Gpio   = 0;

        /// <summary>
        /// Pin function is Gpio 0 or Peripheral 1.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePinPeriph_Config_Peripheral   = 1;
        //Constants of Field: NautilusGPIO_ConfigurePinPeriph_Status
		public const byte NautilusGPIO_ConfigurePinPeriph_Status_Ok   = 0;

        /// <summary>
        /// Status is Ok 0 or Na 1.
        /// </summary>
        public const byte NautilusGPIO_ConfigurePinPeriph_Status_Na   = 1;
        //Constants of Field: NautilusGPIO_ReadPinPeriph_Port
		public const byte NautilusGPIO_ReadPinPeriph_Port_A   = 0;

        /// <summary>
        /// ReadPinPeriph ports run A 0 to P 15.
        /// </summary>
        public const byte NautilusGPIO_ReadPinPeriph_Port_B   = 1;

        public const byte NautilusGPIO_ReadPinPeriph_Port_C   = 2;

        public const byte NautilusGPIO_ReadPinPeriph_Port_D   = 3;

        public const byte NautilusGPIO_ReadPinPeriph_Port_E   = 4;

        public const byte NautilusGPIO_ReadPinPeriph_Port_F   = 5;

        public const byte NautilusGPIO_ReadPinPeriph_Port_G   = 6;

        public const byte NautilusGPIO_ReadPinPeriph_Port_H   = 7;

        public const byte NautilusGPIO_ReadPinPeriph_Port_I   = 8;

        public const byte NautilusGPIO_ReadPinPeriph_Port_J   = 9;

        public const byte NautilusGPIO_ReadPinPeriph_Port_K   = 10;

        public const byte NautilusGPIO_ReadPinPeriph_Port_L   = 11;

        public const byte NautilusGPIO_ReadPinPeriph_Port_M   = 12;

        public const byte NautilusGPIO_ReadPinPeriph_Port_N   = 13;

        public const byte NautilusGPIO_ReadPinPeriph_Port_O   = 14;

        public const byte NautilusGPIO_ReadPinPeriph_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPinPeriph_Status
		public const byte NautilusGPIO_ReadPinPeriph_Status_Ok   = 0;

        /// <summary>
        /// Status is Ok 0 or Na 1.
        /// </summary>
        public const byte NautilusGPIO_ReadPinPeriph_Status_Na   = 1;
        //Constants of Field: NautilusGPIO_ReadPinPeriph_Config
		public const byte NautilusGPIO_ReadPinPeriph_Config_Gpio   = 0;

        /// <summary>
        /// Same Gpio 0 / Peripheral 1 pair as ConfigurePinPeriph.
        /// </summary>
        public const byte NautilusGPIO_ReadPinPeriph_Config_Peripheral   = 1;
        //Constants of Field: NautilusGPIO_ReadPortPeriph_Port
		public const byte NautilusGPIO_ReadPortPeriph_Port_A   = 0;

        /// <summary>
        /// ReadPortPeriph ports run A 0 to P 15. Its LengthRecv_ is 64, as for the other two port
        /// reads.
        /// </summary>
        public const byte NautilusGPIO_ReadPortPeriph_Port_B   = 1;

        public const byte NautilusGPIO_ReadPortPeriph_Port_C   = 2;

        public const byte NautilusGPIO_ReadPortPeriph_Port_D   = 3;

        public const byte NautilusGPIO_ReadPortPeriph_Port_E   = 4;

        public const byte NautilusGPIO_ReadPortPeriph_Port_F   = 5;

        public const byte NautilusGPIO_ReadPortPeriph_Port_G   = 6;

        public const byte NautilusGPIO_ReadPortPeriph_Port_H   = 7;

        public const byte NautilusGPIO_ReadPortPeriph_Port_I   = 8;

        public const byte NautilusGPIO_ReadPortPeriph_Port_J   = 9;

        public const byte NautilusGPIO_ReadPortPeriph_Port_K   = 10;

        public const byte NautilusGPIO_ReadPortPeriph_Port_L   = 11;

        public const byte NautilusGPIO_ReadPortPeriph_Port_M   = 12;

        public const byte NautilusGPIO_ReadPortPeriph_Port_N   = 13;

        public const byte NautilusGPIO_ReadPortPeriph_Port_O   = 14;

        public const byte NautilusGPIO_ReadPortPeriph_Port_P   = 15;
        //Constants of Field: NautilusGPIO_ReadPortPeriph_Status
		public const byte NautilusGPIO_ReadPortPeriph_Status_Ok   = 0;

        public const byte NautilusGPIO_ReadPortPeriph_Status_Na   = 1;
        //Constants of Field: NautilusGPIO_ReadPortPeriph_Config
		public const byte NautilusGPIO_ReadPortPeriph_Config_Gpio   = 0;

        public const byte NautilusGPIO_ReadPortPeriph_Config_Peripheral   = 1;
        //Constants of Field: CodecControl_Read_Status
		public const byte CodecControl_Read_Status_Ok   = 0;

        /// <summary>
        /// Every CodecControl status group puts Ok at 0 and Failed at 1, the reverse of most groups
        /// in this class.
        /// </summary>
        public const byte CodecControl_Read_Status_Failed   = 1;
        //Constants of Field: CodecControl_Write_Status
		public const byte CodecControl_Write_Status_Ok   = 0;

        public const byte CodecControl_Write_Status_Failed   = 1;
        //Constants of Field: CodecControl_ReadArray_Status
		public const byte CodecControl_ReadArray_Status_Ok   = 0;

        /// <summary>
        /// ReadArray has LengthRecv_ 17, Read has 2.
        /// </summary>
        public const byte CodecControl_ReadArray_Status_Failed   = 1;
        //Constants of Field: CodecControl_WriteArray_Status
		public const byte CodecControl_WriteArray_Status_Ok   = 0;

        public const byte CodecControl_WriteArray_Status_Failed   = 1;
        //Constants of Field: CodecControl_Reset_Status
		public const byte CodecControl_Reset_Status_Ok   = 0;

        /// <summary>
        /// Reset, command 5, uses the same Ok 0 / Failed 1 pair.
        /// </summary>
        public const byte CodecControl_Reset_Status_Failed   = 1;
        //Constants of Field: SelfTest_WatchdogInfo_State
		public const byte SelfTest_WatchdogInfo_State_Disabled   = 0;

        /// <summary>
        /// Watchdog state is Disabled 0 or Enabled 1.
        /// </summary>
        public const byte SelfTest_WatchdogInfo_State_Enabled   = 1;
        //Constants of Field: SelfTest_SafeModeInfo_State
		public const byte SelfTest_SafeModeInfo_State_Normal   = 0;

        /// <summary>
        /// Safe-mode state is Normal 0 or Safemode 1. RunAwayTest uses the same pair, and both
        /// commands have LengthRecv_ 81.
        /// </summary>
        public const byte SelfTest_SafeModeInfo_State_Safemode   = 1;
        //Constants of Field: SelfTest_DeviceFirmwareVersion_Status
		public const byte SelfTest_DeviceFirmwareVersion_Status_Unsupported   = 0;

        /// <summary>
        /// Firmware version status is Unsupported 0 or Supported 1; LengthRecv_ is 65.
        /// </summary>
        public const byte SelfTest_DeviceFirmwareVersion_Status_Supported   = 1;
        //Constants of Field: SelfTest_DeviceIntegrity_Status
		public const byte SelfTest_DeviceIntegrity_Status_Pending   = 0;

        /// <summary>
        /// Integrity has three states: Pending 0, Ok 1, Fail 2. Zero here is Pending, not failure.
        /// </summary>
        public const byte SelfTest_DeviceIntegrity_Status_Ok   = 1;

        /// <summary>
        /// Fail at 2 is the only failing value.
        /// </summary>
        public const byte SelfTest_DeviceIntegrity_Status_Fail   = 2;
        //Constants of Field: SelfTest_RunAwayTest_State
		public const byte SelfTest_RunAwayTest_State_Normal   = 0;

        /// <summary>
        /// Same Normal 0 / Safemode 1 numbering as SafeModeInfo.
        /// </summary>
        public const byte SelfTest_RunAwayTest_State_Safemode   = 1;
        //Constants of Field: Spi_Open_Mode
		public const byte Spi_Open_Mode_Mode0   = 0;

        /// <summary>
        /// Open modes run 0 to 3, and each ModeN holds N.
        /// </summary>
        public const byte Spi_Open_Mode_Mode1   = 1;

        public const byte Spi_Open_Mode_Mode2   = 2;

        public const byte Spi_Open_Mode_Mode3   = 3;
        //Constants of Field: Spi_Open_Status
		public const byte Spi_Open_Status_Failed   = 0;

        /// <summary>
        /// Open status is Failed 0 or Success 1.
        /// </summary>
        public const byte Spi_Open_Status_Success   = 1;
        //Constants of Field: Spi_IsOpen_Status
		public const byte Spi_IsOpen_Status_Closed   = 0;

        /// <summary>
        /// IsOpen reports Closed 0 or Open 1.
        /// </summary>
        public const byte Spi_IsOpen_Status_Open   = 1;
        //Constants of Field: Spi_Transfer_Status
		public const byte Spi_Transfer_Status_Failed   = 0;

        /// <summary>
        /// Transfer and Receive have LengthRecv_ 257; Transmit has 1.
        /// </summary>
        public const byte Spi_Transfer_Status_Success   = 1;
        //Constants of Field: Spi_Transmit_Status
		public const byte Spi_Transmit_Status_Failed   = 0;

        public const byte Spi_Transmit_Status_Success   = 1;
        //Constants of Field: Spi_Receive_Status
		public const byte Spi_Receive_Status_Failed   = 0;

        public const byte Spi_Receive_Status_Success   = 1;
        //Constants of Field: SettingsInterface_Write_Status
		public const byte SettingsInterface_Write_Status_Failed   = 0;

        /// <summary>
        /// SettingsInterface status groups use Failed 0 and Success 1, except Validate, which has
        /// three values.
        /// </summary>
        public const byte SettingsInterface_Write_Status_Success   = 1;
        //Constants of Field: SettingsInterface_WriteArray_Status
		public const byte SettingsInterface_WriteArray_Status_Failed   = 0;

        public const byte SettingsInterface_WriteArray_Status_Success   = 1;
        //Constants of Field: SettingsInterface_WriteByteArray_Status
		public const byte SettingsInterface_WriteByteArray_Status_Failed   = 0;

        public const byte SettingsInterface_WriteByteArray_Status_Success   = 1;
        //Constants of Field: SettingsInterface_Read_Status
		public const byte SettingsInterface_Read_Status_Failed   = 0;

        /// <summary>
        /// Read has LengthRecv_ 5, while ReadArray and ReadByteArray have 257.
        /// </summary>
        public const byte SettingsInterface_Read_Status_Success   = 1;
        //Constants of Field: SettingsInterface_ReadArray_Status
		public const byte SettingsInterface_ReadArray_Status_Failed   = 0;

        public const byte SettingsInterface_ReadArray_Status_Success   = 1;
        //Constants of Field: SettingsInterface_ReadByteArray_Status
		public const byte SettingsInterface_ReadByteArray_Status_Failed   = 0;

        public const byte SettingsInterface_ReadByteArray_Status_Success   = 1;
        //Constants of Field: SettingsInterface_RestoreFactory_Status
		public const byte SettingsInterface_RestoreFactory_Status_Failed   = 0;

        /// <summary>
        /// RestoreFactory is command 6.
        /// </summary>
        public const byte SettingsInterface_RestoreFactory_Status_Success   = 1;
        //Constants of Field: SettingsInterface_Validate_Collection
		public const byte SettingsInterface_Validate_Collection_All   = 255;
        //Constants of Field: SettingsInterface_Validate_Status
		public const byte SettingsInterface_Validate_Status_Invalid   = 0;

        /// <summary>
        /// Validate status is Invalid 0, Valid 1 or Inaccessible 2. Only 1 is named valid, so a
        /// nonzero test would also pass Inaccessible. The single Collection constant, All, is 255,
        /// the largest byte value.
        /// </summary>
        public const byte SettingsInterface_Validate_Status_Valid   = 1;

        public const byte SettingsInterface_Validate_Status_Inaccessible   = 2;
        //Constants of Field: SettingsInterface_Open_Status
		public const byte SettingsInterface_Open_Status_Failed   = 0;

        /// <summary>
        /// Open and Close are commands 8 and 9.
        /// </summary>
        public const byte SettingsInterface_Open_Status_Success   = 1;
        //Constants of Field: SettingsInterface_Close_Status
		public const byte SettingsInterface_Close_Status_Failed   = 0;

        public const byte SettingsInterface_Close_Status_Success   = 1;
        //Constants of Field: SettingsInterface_ReadCollectionSize_Status
		public const byte SettingsInterface_ReadCollectionSize_Status_Failed   = 0;

        /// <summary>
        /// ReadCollectionSize has LengthRecv_ 5, ReadKeySize has 9.
        /// </summary>
        public const byte SettingsInterface_ReadCollectionSize_Status_Success   = 1;
        //Constants of Field: SettingsInterface_ReadKeySize_Status
		public const byte SettingsInterface_ReadKeySize_Status_Failed   = 0;

        public const byte SettingsInterface_ReadKeySize_Status_Success   = 1;
        //Constants of Field: ExternalFlash_Write_Status
		public const byte ExternalFlash_Write_Status_Failed   = 0;

        /// <summary>
        /// ExternalFlash status groups use Failed 0 and Success 1. ReadJedec adds a third value.
        /// </summary>
        public const byte ExternalFlash_Write_Status_Success   = 1;
        //Constants of Field: ExternalFlash_Read_Status
		public const byte ExternalFlash_Read_Status_Failed   = 0;

        public const byte ExternalFlash_Read_Status_Success   = 1;
        //Constants of Field: ExternalFlash_ErasePage_Status
		public const byte ExternalFlash_ErasePage_Status_Failed   = 0;

        public const byte ExternalFlash_ErasePage_Status_Success   = 1;
        //Constants of Field: ExternalFlash_EraseAll_Status
		public const byte ExternalFlash_EraseAll_Status_Failed   = 0;

        /// <summary>
        /// EraseAll is command 5 and ErasePage is command 4.
        /// </summary>
        public const byte ExternalFlash_EraseAll_Status_Success   = 1;
        //Constants of Field: ExternalFlash_AddressInfo_Status
		public const byte ExternalFlash_AddressInfo_Status_Failed   = 0;

        public const byte ExternalFlash_AddressInfo_Status_Success   = 1;
        //Constants of Field: ExternalFlash_GetPageCrc_Status
		public const byte ExternalFlash_GetPageCrc_Status_Failed   = 0;

        /// <summary>
        /// GetPageCrc is command 7, with LengthRecv_ 5.
        /// </summary>
        public const byte ExternalFlash_GetPageCrc_Status_Success   = 1;
        //Constants of Field: ExternalFlash_ReadJedec_Status
		public const byte ExternalFlash_ReadJedec_Status_Failed   = 0;

        public const byte ExternalFlash_ReadJedec_Status_Success   = 1;

        /// <summary>
        /// Unsupported at 2 is a third outcome besides Failed and Success.
        /// </summary>
        public const byte ExternalFlash_ReadJedec_Status_Unsupported   = 2;
        //Constants of Field: TextStream_Info_State
		public const byte TextStream_Info_State_Disabled   = 0;

        /// <summary>
        /// Text stream state is Disabled 0, Enabled 1 or Busy 2.
        /// </summary>
        public const byte TextStream_Info_State_Enabled   = 1;

        public const byte TextStream_Info_State_Busy   = 2;
        //Constants of Field: TextStream_Enable_Enable
		public const byte TextStream_Enable_Enable_Disable   = 0;

        /// <summary>
        /// Enable values are Disable 0 and Enable 1.
        /// </summary>
        public const byte TextStream_Enable_Enable_Enable   = 1;
        //Constants of Field: TextStream_Enable_Status
		public const byte TextStream_Enable_Status_Failed   = 0;

        public const byte TextStream_Enable_Status_Success   = 1;
        //Constants of Field: TextStream_Write_Status
		public const byte TextStream_Write_Status_Failed   = 0;

        public const byte TextStream_Write_Status_Success   = 1;
        //Constants of Field: TextStream_Read_Status
		public const byte TextStream_Read_Status_Failed   = 0;

        /// <summary>
        /// Read has LengthRecv_ 51, Write has 3.
        /// </summary>
        public const byte TextStream_Read_Status_Success   = 1;
        //Constants of Field: CsrDfu_GetStatus_Mode
		public const uint CsrDfu_GetStatus_Mode_DfumodeOff   = 0;

        /// <summary>
        /// DFU status modes are typed uint and run 0 to 6, from DfumodeOff to DfumodeOpenbusy.
        /// </summary>
        public const uint CsrDfu_GetStatus_Mode_DfumodeIdle   = 1;

        public const uint CsrDfu_GetStatus_Mode_DfumodeUpload   = 2;

        public const uint CsrDfu_GetStatus_Mode_DfumodeDownload   = 3;

        /// <summary>
        /// Error is 4 and Success is 5. Both are mode values, not a Failed/Success status pair.
        /// </summary>
        public const uint CsrDfu_GetStatus_Mode_DfumodeError   = 4;

        public const uint CsrDfu_GetStatus_Mode_DfumodeSuccess   = 5;

        /// <summary>
        /// Openbusy at 6 is the last mode.
        /// </summary>
        public const uint CsrDfu_GetStatus_Mode_DfumodeOpenbusy   = 6;
        //Constants of Field: CsrDfu_Open_Status
		public const byte CsrDfu_Open_Status_Failed   = 0;

        /// <summary>
        /// Open status is a byte, Failed 0 or Success 1, unlike the uint mode and error groups.
        /// </summary>
        public const byte CsrDfu_Open_Status_Success   = 1;
        //Constants of Field: CsrDfu_Upload_Error
		public const uint CsrDfu_Upload_Error_UploaderrorOk   = 0;

        /// <summary>
        /// Upload errors are uint with Ok at 0; Busy is 1 and NoSupport is 2.
        /// </summary>
        public const uint CsrDfu_Upload_Error_UploaderrorBusy   = 1;

        public const uint CsrDfu_Upload_Error_UploaderrorNoSupport   = 2;
        //Constants of Field: CsrDfu_Download_Error
		public const uint CsrDfu_Download_Error_DownloaderrorOk   = 0;

        /// <summary>
        /// Download errors share the Upload numbering for Ok, Busy and NoSupport, and add Lowbatt
        /// at 3.
        /// </summary>
        public const uint CsrDfu_Download_Error_DownloaderrorBusy   = 1;

        public const uint CsrDfu_Download_Error_DownloaderrorNoSupport   = 2;

        public const uint CsrDfu_Download_Error_DownloaderrorLowbatt   = 3;
        //Constants of Field: CsrDfu_Close_Status
		public const byte CsrDfu_Close_Status_Failed   = 0;

        /// <summary>
        /// Close status is Failed 0 or Success 1.
        /// </summary>
        public const byte CsrDfu_Close_Status_Success   = 1;
        //Constants of Field: CsrPs_GetStatus_Mode
		public const byte CsrPs_GetStatus_Mode_PsmodeOff   = 0;

        /// <summary>
        /// PS modes are Off 0, Busy 1 and Ready 2.
        /// </summary>
        public const byte CsrPs_GetStatus_Mode_PsmodeBusy   = 1;

        public const byte CsrPs_GetStatus_Mode_PsmodeReady   = 2;
        //Constants of Field: CsrPs_Open_Status
		public const byte CsrPs_Open_Status_Failed   = 0;

        /// <summary>
        /// Open status is Failed 0 or Success 1.
        /// </summary>
        public const byte CsrPs_Open_Status_Success   = 1;
        //Constants of Field: CsrPs_Close_Status
		public const byte CsrPs_Close_Status_Failed   = 0;

        public const byte CsrPs_Close_Status_Success   = 1;
        //Constants of Field: CsrPs_Set_Status
		public const byte CsrPs_Set_Status_Ok   = 0;

        /// <summary>
        /// Set status puts Ok at 0 and Error at 1, the opposite of the Open and Close groups in the
        /// same CsrPs family.
        /// </summary>
        public const byte CsrPs_Set_Status_Error   = 1;
        //Constants of Field: CsrPs_Set_BccmdStatus
		public const ushort CsrPs_Set_BccmdStatus_Ok   = 0;

        /// <summary>
        /// BCCMD status values are ushort and run 0 to 9 with Ok at 0. CsrPs_Get_BccmdStatus has
        /// the same ten.
        /// </summary>
        public const ushort CsrPs_Set_BccmdStatus_NoSuchVarid   = 1;

        public const ushort CsrPs_Set_BccmdStatus_TooBig   = 2;

        public const ushort CsrPs_Set_BccmdStatus_NoValue   = 3;

        public const ushort CsrPs_Set_BccmdStatus_BadReq   = 4;

        public const ushort CsrPs_Set_BccmdStatus_NoAccess   = 5;

        /// <summary>
        /// ReadOnly is 6.
        /// </summary>
        public const ushort CsrPs_Set_BccmdStatus_ReadOnly   = 6;

        public const ushort CsrPs_Set_BccmdStatus_WriteOnly   = 7;

        public const ushort CsrPs_Set_BccmdStatus_Error   = 8;

        /// <summary>
        /// PermissionDenied at 9 is the highest.
        /// </summary>
        public const ushort CsrPs_Set_BccmdStatus_PermissionDenied   = 9;
        //Constants of Field: CsrPs_Get_Status
		public const byte CsrPs_Get_Status_Ok   = 0;

        /// <summary>
        /// Get status is Ok 0 or Error 1, as for Set.
        /// </summary>
        public const byte CsrPs_Get_Status_Error   = 1;
        //Constants of Field: CsrPs_Get_BccmdStatus
		public const ushort CsrPs_Get_BccmdStatus_Ok   = 0;

        /// <summary>
        /// Same numbering as the Set BccmdStatus group, NoSuchVarid 1 to PermissionDenied 9.
        /// </summary>
        public const ushort CsrPs_Get_BccmdStatus_NoSuchVarid   = 1;

        public const ushort CsrPs_Get_BccmdStatus_TooBig   = 2;

        public const ushort CsrPs_Get_BccmdStatus_NoValue   = 3;

        public const ushort CsrPs_Get_BccmdStatus_BadReq   = 4;

        public const ushort CsrPs_Get_BccmdStatus_NoAccess   = 5;

        public const ushort CsrPs_Get_BccmdStatus_ReadOnly   = 6;

        public const ushort CsrPs_Get_BccmdStatus_WriteOnly   = 7;

        public const ushort CsrPs_Get_BccmdStatus_Error   = 8;

        public const ushort CsrPs_Get_BccmdStatus_PermissionDenied   = 9;
        //Constants of Field: CsrBcsp_GetLinkStatus_Status
		public const byte CsrBcsp_GetLinkStatus_Status_Up   = 0;

        /// <summary>
        /// Link status Up is 0 and Down is 1.
        /// </summary>
        public const byte CsrBcsp_GetLinkStatus_Status_Down   = 1;
        //Constants of Field: CsrBcsp_HciCmd_Status
		public const byte CsrBcsp_HciCmd_Status_Success   = 0;

        /// <summary>
        /// HciCmd, BcCmd and VmSendMsg put Success at 0 and Failed at 1.
        /// </summary>
        public const byte CsrBcsp_HciCmd_Status_Failed   = 1;
        //Constants of Field: CsrBcsp_BcCmd_Status
		public const byte CsrBcsp_BcCmd_Status_Success   = 0;

        public const byte CsrBcsp_BcCmd_Status_Failed   = 1;
        //Constants of Field: CsrBcsp_VmSendMsg_Status
		public const byte CsrBcsp_VmSendMsg_Status_Success   = 0;

        public const byte CsrBcsp_VmSendMsg_Status_Failed   = 1;
        //Constants of Field: Pif2_Open_Status
		public const byte Pif2_Open_Status_Success   = 0;

        /// <summary>
        /// Pif2 Open puts Success at 0 and Failed at 1.
        /// </summary>
        public const byte Pif2_Open_Status_Failed   = 1;
        //Constants of Field: Pif2_GetStatus_Status
		public const byte Pif2_GetStatus_Status_Ok   = 0;

        /// <summary>
        /// GetStatus codes run 0 to 13, then 20, then 100 to 105. Numbers 14 to 19, 21 to 99 and
        /// above 105 have no names, so the values are not consecutive.
        /// </summary>
        public const byte Pif2_GetStatus_Status_CrcErrorHeader   = 1;

        public const byte Pif2_GetStatus_Status_CrcErrorPayload   = 2;

        public const byte Pif2_GetStatus_Status_ProtocolNotEnabled   = 3;

        public const byte Pif2_GetStatus_Status_InvalidHeader   = 4;

        public const byte Pif2_GetStatus_Status_RouteError   = 5;

        public const byte Pif2_GetStatus_Status_TransferModeVsPayload   = 6;

        public const byte Pif2_GetStatus_Status_TransferModeVsAddress   = 7;

        /// <summary>
        /// TimeoutMcu 8 and TimeoutI2c 9 are the two timeout codes below 20.
        /// </summary>
        public const byte Pif2_GetStatus_Status_TimeoutMcu   = 8;

        public const byte Pif2_GetStatus_Status_TimeoutI2c   = 9;

        public const byte Pif2_GetStatus_Status_Nack   = 10;

        public const byte Pif2_GetStatus_Status_BufferSize   = 11;

        public const byte Pif2_GetStatus_Status_NoStatus   = 12;

        /// <summary>
        /// ResetCmd at 13 ends the first run of codes.
        /// </summary>
        public const byte Pif2_GetStatus_Status_ResetCmd   = 13;

        /// <summary>
        /// UnspecifiedError stands alone at 20.
        /// </summary>
        public const byte Pif2_GetStatus_Status_UnspecifiedError   = 20;

        /// <summary>
        /// A second run begins at 100 with NotOpen.
        /// </summary>
        public const byte Pif2_GetStatus_Status_NotOpen   = 100;

        public const byte Pif2_GetStatus_Status_I2cNack   = 101;

        public const byte Pif2_GetStatus_Status_CrcError   = 102;

        public const byte Pif2_GetStatus_Status_SeqError   = 103;

        public const byte Pif2_GetStatus_Status_SeqTimeout   = 104;

        /// <summary>
        /// FwOpError at 105 is the highest GetStatus code.
        /// </summary>
        public const byte Pif2_GetStatus_Status_FwOpError   = 105;
        //Constants of Field: Pif2_I2CRead_Status
		public const byte Pif2_I2CRead_Status_Ok   = 0;

        /// <summary>
        /// I2CRead status is Ok 0, Pif2NotOpen 1, ReadLengthOutOfRange 2 or ReadI2cFailed 3.
        /// </summary>
        public const byte Pif2_I2CRead_Status_Pif2NotOpen   = 1;

        public const byte Pif2_I2CRead_Status_ReadLengthOutOfRange   = 2;

        public const byte Pif2_I2CRead_Status_ReadI2cFailed   = 3;
        //Constants of Field: Pif2_I2CWrite_Status
		public const byte Pif2_I2CWrite_Status_Ok   = 0;

        /// <summary>
        /// I2CWrite uses the same layout, with Write in place of Read.
        /// </summary>
        public const byte Pif2_I2CWrite_Status_Pif2NotOpen   = 1;

        public const byte Pif2_I2CWrite_Status_WriteLengthOutOfRange   = 2;

        public const byte Pif2_I2CWrite_Status_WriteI2cFailed   = 3;
        //Constants of Field: Pif2_I2CWriteRead_Status
		public const byte Pif2_I2CWriteRead_Status_Ok   = 0;

        /// <summary>
        /// I2CWriteRead skips 2: after Pif2NotOpen 1 come WriteLengthOutOfRange 3,
        /// ReadLengthOutOfRange 4, WriteI2cFailed 5 and ReadI2cFailed 6. ReadLengthOutOfRange is 2
        /// in I2CRead but 4 here.
        /// </summary>
        public const byte Pif2_I2CWriteRead_Status_Pif2NotOpen   = 1;

        public const byte Pif2_I2CWriteRead_Status_WriteLengthOutOfRange   = 3;

        public const byte Pif2_I2CWriteRead_Status_ReadLengthOutOfRange   = 4;

        public const byte Pif2_I2CWriteRead_Status_WriteI2cFailed   = 5;

        public const byte Pif2_I2CWriteRead_Status_ReadI2cFailed   = 6;
        //Constants of Field: AuroraDTMTest_StartTxTest_Status
		public const byte AuroraDTMTest_StartTxTest_Status_Failed   = 0;

        /// <summary>
        /// DTM start and end statuses add Unavailable 2 to Failed 0 and Success 1.
        /// </summary>
        public const byte AuroraDTMTest_StartTxTest_Status_Success   = 1;

        public const byte AuroraDTMTest_StartTxTest_Status_Unavailable   = 2;
        //Constants of Field: AuroraDTMTest_StartRxTest_Status
		public const byte AuroraDTMTest_StartRxTest_Status_Failed   = 0;

        public const byte AuroraDTMTest_StartRxTest_Status_Success   = 1;

        public const byte AuroraDTMTest_StartRxTest_Status_Unavailable   = 2;
        //Constants of Field: AuroraDTMTest_EndTest_Status
		public const byte AuroraDTMTest_EndTest_Status_Failed   = 0;

        /// <summary>
        /// EndTest has LengthRecv_ 71; the start commands have 1.
        /// </summary>
        public const byte AuroraDTMTest_EndTest_Status_Success   = 1;

        public const byte AuroraDTMTest_EndTest_Status_Unavailable   = 2;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Inf_tx
		public const byte AuroraDTMTest_SetGeckoParameters_Inf_tx_Disable   = 0;

        /// <summary>
        /// Tx and Rx enable flags are Disable 0 and Enable 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Inf_tx_Enable   = 1;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Inf_rx
		public const byte AuroraDTMTest_SetGeckoParameters_Inf_rx_Disable   = 0;

        public const byte AuroraDTMTest_SetGeckoParameters_Inf_rx_Enable   = 1;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Tx_rf_bank
		public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank0   = 0;

        /// <summary>
        /// RF banks Bank0 to Bank3 hold 0 to 3, for Tx and Rx alike.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank1   = 1;

        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank2   = 2;

        public const byte AuroraDTMTest_SetGeckoParameters_Tx_rf_bank_Bank3   = 3;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Rx_rf_bank
		public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank0   = 0;

        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank1   = 1;

        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank2   = 2;

        public const byte AuroraDTMTest_SetGeckoParameters_Rx_rf_bank_Bank3   = 3;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_PreambleType
		public const byte AuroraDTMTest_SetGeckoParameters_PreambleType_Ble   = 0;

        /// <summary>
        /// Preamble type is Ble 0 or Gecko 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleType_Gecko   = 1;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_PreambleLength
		public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_8Us   = 0;

        /// <summary>
        /// Preamble length index runs 0 to 3. The number in each name is eight times one more than
        /// the value, so 8Us is 0 and 32Us is 3.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_16Us   = 1;

        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_24Us   = 2;

        public const byte AuroraDTMTest_SetGeckoParameters_PreambleLength_32Us   = 3;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Ext_PA_power_mode
		public const byte AuroraDTMTest_SetGeckoParameters_Ext_PA_power_mode_Normal   = 0;

        /// <summary>
        /// PA power mode is Normal 0 or Reduced 1.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Ext_PA_power_mode_Reduced   = 1;
        //Constants of Field: AuroraDTMTest_SetGeckoParameters_Status
		public const byte AuroraDTMTest_SetGeckoParameters_Status_Failed   = 0;

        /// <summary>
        /// SetGeckoParameters status is Failed 0 or Success 1, with no Unavailable value.
        /// </summary>
        public const byte AuroraDTMTest_SetGeckoParameters_Status_Success   = 1;
        //Constants of Field: AuroraDTMTest_Start_Status
		public const byte AuroraDTMTest_Start_Status_Failed   = 0;

        /// <summary>
        /// Start and Stop, commands 5 and 6, use Failed 0 and Success 1.
        /// </summary>
        public const byte AuroraDTMTest_Start_Status_Success   = 1;
        //Constants of Field: AuroraDTMTest_Stop_Status
		public const byte AuroraDTMTest_Stop_Status_Failed   = 0;

        public const byte AuroraDTMTest_Stop_Status_Success   = 1;
        //Constants of Field: Cpld_Open_Status
		public const byte Cpld_Open_Status_Success   = 0;

        /// <summary>
        /// Every Cpld status group puts Success at 0 and Failed at 1, the reverse of most groups in
        /// this class.
        /// </summary>
        public const byte Cpld_Open_Status_Failed   = 1;
        //Constants of Field: Cpld_GetErrorType_Status
		public const byte Cpld_GetErrorType_Status_NoError   = 0;

        /// <summary>
        /// Error types run 0 to 23 without gaps, with NoError at 0.
        /// </summary>
        public const byte Cpld_GetErrorType_Status_CouldNotOpen   = 1;

        public const byte Cpld_GetErrorType_Status_CouldNotFindCpld   = 2;

        public const byte Cpld_GetErrorType_Status_CmdFailed   = 3;

        public const byte Cpld_GetErrorType_Status_ReadDeviceIdFailed   = 4;

        public const byte Cpld_GetErrorType_Status_StatusFailAfterEraseNvcm   = 5;

        public const byte Cpld_GetErrorType_Status_ProgrammingInterfaceNotEnabled   = 6;

        /// <summary>
        /// ProgrammingInitGeneralError is 7.
        /// </summary>
        public const byte Cpld_GetErrorType_Status_ProgrammingInitGeneralError   = 7;

        public const byte Cpld_GetErrorType_Status_WriteFlashFailed   = 8;

        public const byte Cpld_GetErrorType_Status_ProgrammingFinalizationFailed   = 9;

        public const byte Cpld_GetErrorType_Status_OpenForReadFlashFailed   = 10;

        public const byte Cpld_GetErrorType_Status_ReadFlashFailed   = 11;

        public const byte Cpld_GetErrorType_Status_CloseAfterReadFlashFailed   = 12;

        /// <summary>
        /// ReadBusyFlagFailed is 13.
        /// </summary>
        public const byte Cpld_GetErrorType_Status_ReadBusyFlagFailed   = 13;

        public const byte Cpld_GetErrorType_Status_EraseNvcmFailed   = 14;

        public const byte Cpld_GetErrorType_Status_ResetFeatureRowFailed   = 15;

        public const byte Cpld_GetErrorType_Status_WriteFeatureRowFailed   = 16;

        public const byte Cpld_GetErrorType_Status_EraseSramFailed   = 17;

        public const byte Cpld_GetErrorType_Status_DisableInterfaceFailed   = 18;

        public const byte Cpld_GetErrorType_Status_BypassFailed   = 19;

        public const byte Cpld_GetErrorType_Status_ResetConfAddressFailed   = 20;

        public const byte Cpld_GetErrorType_Status_ReadFeatureRowFailed   = 21;

        public const byte Cpld_GetErrorType_Status_WriteFeatureBitsFailed   = 22;

        /// <summary>
        /// ReadFeatureBitsFailed at 23 is the highest error type.
        /// </summary>
        public const byte Cpld_GetErrorType_Status_ReadFeatureBitsFailed   = 23;
        //Constants of Field: Cpld_WriteFlashRaw_Status
		public const byte Cpld_WriteFlashRaw_Status_Success   = 0;

        public const byte Cpld_WriteFlashRaw_Status_Failed   = 1;
        //Constants of Field: Cpld_EnableInterface_Status
		public const byte Cpld_EnableInterface_Status_Success   = 0;

        /// <summary>
        /// EnableInterface, command 5, pairs with DisableInterface, command 9.
        /// </summary>
        public const byte Cpld_EnableInterface_Status_Failed   = 1;
        //Constants of Field: Cpld_ResetFeatureRow_Status
		public const byte Cpld_ResetFeatureRow_Status_Success   = 0;

        public const byte Cpld_ResetFeatureRow_Status_Failed   = 1;
        //Constants of Field: Cpld_WriteFeatureRow_Status
		public const byte Cpld_WriteFeatureRow_Status_Success   = 0;

        public const byte Cpld_WriteFeatureRow_Status_Failed   = 1;
        //Constants of Field: Cpld_EraseSram_Status
		public const byte Cpld_EraseSram_Status_Success   = 0;

        public const byte Cpld_EraseSram_Status_Failed   = 1;
        //Constants of Field: Cpld_DisableInterface_Status
		public const byte Cpld_DisableInterface_Status_Success   = 0;

        public const byte Cpld_DisableInterface_Status_Failed   = 1;
        //Constants of Field: Cpld_Bypass_Status
		public const byte Cpld_Bypass_Status_Success   = 0;

        /// <summary>
        /// Bypass is command 10.
        /// </summary>
        public const byte Cpld_Bypass_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashPreCommands_Status
		public const byte Cpld_FlashPreCommands_Status_Success   = 0;

        public const byte Cpld_FlashPreCommands_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashPostCommands_Status
		public const byte Cpld_FlashPostCommands_Status_Success   = 0;

        public const byte Cpld_FlashPostCommands_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashOpenForRead_Status
		public const byte Cpld_FlashOpenForRead_Status_Success   = 0;

        /// <summary>
        /// FlashOpenForRead, FlashRead and FlashCloseAfterRead are commands 13 to 15. FlashRead has
        /// LengthRecv_ 257.
        /// </summary>
        public const byte Cpld_FlashOpenForRead_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashRead_Status
		public const byte Cpld_FlashRead_Status_Success   = 0;

        public const byte Cpld_FlashRead_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashCloseAfterRead_Status
		public const byte Cpld_FlashCloseAfterRead_Status_Success   = 0;

        public const byte Cpld_FlashCloseAfterRead_Status_Failed   = 1;
        //Constants of Field: Cpld_Identify_Status
		public const byte Cpld_Identify_Status_Success   = 0;

        /// <summary>
        /// Identify has LengthRecv_ 6.
        /// </summary>
        public const byte Cpld_Identify_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashProgramDone_Status
		public const byte Cpld_FlashProgramDone_Status_Success   = 0;

        public const byte Cpld_FlashProgramDone_Status_Failed   = 1;
        //Constants of Field: Cpld_FlashPostCommandsNoCheck_Status
		public const byte Cpld_FlashPostCommandsNoCheck_Status_Success   = 0;

        /// <summary>
        /// FlashPostCommandsNoCheck is command 18; FlashPostCommands is 12.
        /// </summary>
        public const byte Cpld_FlashPostCommandsNoCheck_Status_Failed   = 1;
        //Constants of Field: Cpld_WriteUserCode_Status
		public const byte Cpld_WriteUserCode_Status_Success   = 0;

        public const byte Cpld_WriteUserCode_Status_Failed   = 1;
        //Constants of Field: Cpld_ReadUserCode_Status
		public const byte Cpld_ReadUserCode_Status_Success   = 0;

        /// <summary>
        /// ReadUserCode has LengthRecv_ 5.
        /// </summary>
        public const byte Cpld_ReadUserCode_Status_Failed   = 1;
        //Constants of Field: Cpld_InitializeCpldAddress_Status
		public const byte Cpld_InitializeCpldAddress_Status_Success   = 0;

        /// <summary>
        /// InitializeCpldAddress, command 21, is the last Cpld command with a status group.
        /// ReadAttemptsNeeded, command 22, has a LengthRecv_ of 4.
        /// </summary>
        public const byte Cpld_InitializeCpldAddress_Status_Failed   = 1;
		// Opcode constants

		private const byte Opcode_protocol = 0;
		/// <summary>
		/// Opcodes are private, so only code in LunaProtocol sees them. Each group value, such as
		/// UsageLogger 113, is followed by command values that restart from small numbers. The same
		/// command number recurs in many groups, so a command value alone does not identify a
		/// command.
		/// </summary>
		private const byte Opcode_UsageLogger = 113;
		private const byte Opcode_UsageLoggerLogCount = 0;
		/// <summary>
		/// ReadLog is 1 within UsageLogger.
		/// </summary>
		private const byte Opcode_UsageLoggerReadLog = 1;
		private const byte Opcode_UsageLoggerClearLog = 2;
		/// <summary>
		/// Service, Application and TestModule take 128, 129 and 130, the only group values above
		/// 127. The two DebugOutput commands also use 128, but as command numbers.
		/// </summary>
		private const byte Opcode_Service = 128;
		/// <summary>
		/// Service commands run 1 to 8, then 17 to 22. Numbers 9 to 16 are unused here, and Service
		/// has no command 0.
		/// </summary>
		private const byte Opcode_ServiceSetAutoPowerOff = 1;
		private const byte Opcode_ServiceGetAutoPowerOff = 2;
		private const byte Opcode_ServiceBluecoreReset = 3;
		private const byte Opcode_ServiceIndicateFirmwareUpgrade = 4;
		private const byte Opcode_ServiceGetBluecoreBootStatus = 5;
		private const byte Opcode_ServiceChargerControl = 6;
		private const byte Opcode_ServiceLoadTest = 7;
		private const byte Opcode_ServiceSetProfiling = 8;
		/// <summary>
		/// I2cRead restarts the Service numbering at 17.
		/// </summary>
		private const byte Opcode_ServiceI2cRead = 17;
		private const byte Opcode_ServiceI2cWrite = 18;
		private const byte Opcode_ServiceEnableJackAudio = 19;
		private const byte Opcode_ServiceGetPairedDeviceList = 20;
		private const byte Opcode_ServiceGetLocalAddr = 21;
		/// <summary>
		/// IsBluecoreReady at 22 is the last Service command.
		/// </summary>
		private const byte Opcode_ServiceIsBluecoreReady = 22;
		/// <summary>
		/// Mfi commands use 0 to 14 except 3 and 7.
		/// </summary>
		private const byte Opcode_Mfi = 33;
		private const byte Opcode_MfiReset = 0;
		private const byte Opcode_MfiInfo = 1;
		private const byte Opcode_MfiRequestAuthentificationCertificate = 2;
		private const byte Opcode_MfiRequestAuthentificationChallengeResponse = 4;
		private const byte Opcode_MfiGenerateChallenge = 5;
		private const byte Opcode_MfiGenerateSignature = 6;
		private const byte Opcode_MfiWriteDeviceCertificate = 8;
		private const byte Opcode_MfiValidateDeviceCertificate = 9;
		private const byte Opcode_MfiVerifySignature = 10;
		/// <summary>
		/// The Async challenge response is 11.
		/// </summary>
		private const byte Opcode_MfiRequestAuthentificationChallengeResponseAsync = 11;
		private const byte Opcode_MfiLingoInfo = 13;
		private const byte Opcode_MfiGetAppBundleId = 14;
		/// <summary>
		/// Value 12 falls between 11 and 13 but is declared after 14. No LengthRecv_ constant bears
		/// its name.
		/// </summary>
		private const byte Opcode_MfiRequestAuthentificationChallengeResponseEvent = 12;
		/// <summary>
		/// Auth has one subgroup, McramMd5 at 0, holding Begin 0 and End 1. The LengthRecv_ names
		/// join all three levels, as in AuthMcramMd5Begin.
		/// </summary>
		private const byte Opcode_Auth = 34;
		private const byte Opcode_McramMd5 = 0;
		private const byte Opcode_McramMd5Begin = 0;
		/// <summary>
		/// End is 1 inside McramMd5.
		/// </summary>
		private const byte Opcode_McramMd5End = 1;
		/// <summary>
		/// App has commands 0 and 1.
		/// </summary>
		private const byte Opcode_App = 35;
		private const byte Opcode_AppRequestNode = 0;
		private const byte Opcode_AppGatewayInfo = 1;
		/// <summary>
		/// Aurora commands run 0 to 15 with no gaps.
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
		/// <summary>
		/// ReadEndpoint 12 follows WriteEndpoint 11.
		/// </summary>
		private const byte Opcode_AuroraReadEndpoint = 12;
		private const byte Opcode_AuroraSetSpiBitRate = 13;
		private const byte Opcode_AuroraSetSpiResetEnable = 14;
		private const byte Opcode_AuroraSpiReset = 15;
		/// <summary>
		/// AuroraSystem commands sit at 0, 16 and 32.
		/// </summary>
		private const byte Opcode_AuroraSystem = 37;
		private const byte Opcode_AuroraSystemGetStatus = 0;
		private const byte Opcode_AuroraSystemInfoVersion = 16;
		private const byte Opcode_AuroraSystemTestEcho = 32;
		/// <summary>
		/// AuroraGatt at 40 is declared with no command values after it.
		/// </summary>
		private const byte Opcode_AuroraGatt = 40;
		/// <summary>
		/// AudioManager commands run 0 to 9 with no gaps.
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
		/// ToneGenerator nests several levels: CSR 0, with Config 0 and Waveform 1 inside it;
		/// ConfigI2S 0 inside Config; Sine 0 inside Waveform, with SineStart 0 and SineStop 1. The
		/// LengthRecv_ names follow the path, as in ToneGeneratorCSRWaveformSineStart.
		/// </summary>
		private const byte Opcode_ToneGenerator = 49;
		private const byte Opcode_CSR = 0;
		private const byte Opcode_Config = 0;
		private const byte Opcode_ConfigI2S = 0;
		/// <summary>
		/// Waveform is 1 within CSR.
		/// </summary>
		private const byte Opcode_Waveform = 1;
		private const byte Opcode_Sine = 0;
		private const byte Opcode_SineStart = 0;
		private const byte Opcode_SineStop = 1;
		/// <summary>
		/// MAPX 1 and Codec 2 take the values after CSR 0. No LengthRecv_ name includes them.
		/// </summary>
		private const byte Opcode_MAPX = 1;
		private const byte Opcode_Codec = 2;
		/// <summary>
		/// Application commands run 0 to 6.
		/// </summary>
		private const byte Opcode_Application = 129;
		private const byte Opcode_ApplicationCsrTestMode = 0;
		private const byte Opcode_ApplicationAuroraTestMode = 1;
		private const byte Opcode_ApplicationCsrSelfTest = 2;
		private const byte Opcode_ApplicationGetButtonEventCounts = 3;
		private const byte Opcode_ApplicationClearButtonEventCounts = 4;
		private const byte Opcode_ApplicationReadEventTimes = 5;
		private const byte Opcode_ApplicationResetEventTimes = 6;
		/// <summary>
		/// TestModule commands run 0 to 6.
		/// </summary>
		private const byte Opcode_TestModule = 130;
		private const byte Opcode_TestModuleGetBatteryChargingStatus = 0;
		private const byte Opcode_TestModuleGetBatteryPercentage = 1;
		private const byte Opcode_TestModuleSetBatteryChargerControl = 2;
		private const byte Opcode_TestModuleBluecoreFillPs = 3;
		private const byte Opcode_TestModuleSetProfiling = 4;
		private const byte Opcode_TestModuleGetNoOfConnectedHIs = 5;
		private const byte Opcode_TestModuleLastNumberRedial = 6;
		/// <summary>
		/// AuroraAudio commands: info at 0 and 1, audio at 16 to 30, then DebugOutput at 128.
		/// </summary>
		private const byte Opcode_AuroraAudio = 38;
		private const byte Opcode_AuroraAudioInfoVersion = 0;
		private const byte Opcode_AuroraAudioInfoCompatibility = 1;
		/// <summary>
		/// AudioReset starts the second run at 16.
		/// </summary>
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
		/// <summary>
		/// 128 here is a command number inside AuroraAudio. It coincides with the Service group
		/// value and with AuroraConnectionDebugOutput.
		/// </summary>
		private const byte Opcode_AuroraAudioDebugOutput = 128;
		/// <summary>
		/// AuroraConnection commands run 1 to 10, plus DebugOutput at 128; no command is 0.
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
		/// AuroraSettings commands run 0 to 36 with gaps: 8, 9, 14 to 16, 19, 20, 24, 25, 31 and 32
		/// are unused.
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
		/// <summary>
		/// CommitRF3FrequencyTrim jumps from 7 to 10.
		/// </summary>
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
		/// AuroraControlFSM commands run 0 to 8.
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
		/// BtControlFSM commands run 0 to 10.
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
		/// <summary>
		/// ClearPairing 10 differs from ClearPairings 8. Their LengthRecv_ values are 0 and 1.
		/// </summary>
		private const byte Opcode_BtControlFSMClearPairing = 10;
		/// <summary>
		/// Info is group 0, the same value as Opcode_protocol.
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
		/// <summary>
		/// InfoBuild at 10 is the last Info command.
		/// </summary>
		private const byte Opcode_InfoBuild = 10;
		/// <summary>
		/// Boot is group 1, with commands 0 to 7.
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
		/// Button is group 11, with commands 0 to 3.
		/// </summary>
		private const byte Opcode_Button = 11;
		private const byte Opcode_ButtonCount = 0;
		private const byte Opcode_ButtonGet = 1;
		private const byte Opcode_ButtonSet = 2;
		private const byte Opcode_ButtonSetMultiple = 3;
		/// <summary>
		/// Fsm is group 16, with commands 0 to 5.
		/// </summary>
		private const byte Opcode_Fsm = 16;
		private const byte Opcode_FsmCount = 0;
		private const byte Opcode_FsmInfo = 1;
		private const byte Opcode_FsmStateInfo = 2;
		private const byte Opcode_FsmActiveStateNames = 3;
		private const byte Opcode_FsmActiveStates = 4;
		private const byte Opcode_FsmReadLog = 5;
		/// <summary>
		/// DebugLogger is group 12, with commands 0 to 7.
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
		/// Flash is group 5, with commands 0 to 6.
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
		/// InputOutput is group 7. Command 5 is unused between AnalogInputCount 4 and
		/// AnalogInputInfo 6.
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
		/// NautilusGPIO is group 2, with commands 1 to 12; none is 0.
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
		/// CodecControl is group 3, with commands 1 to 5.
		/// </summary>
		private const byte Opcode_CodecControl = 3;
		private const byte Opcode_CodecControlRead = 1;
		private const byte Opcode_CodecControlWrite = 2;
		private const byte Opcode_CodecControlReadArray = 3;
		private const byte Opcode_CodecControlWriteArray = 4;
		private const byte Opcode_CodecControlReset = 5;
		/// <summary>
		/// SelfTest is group 17, with commands 0 to 7.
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
		/// Spi is group 13, with commands 0 to 6.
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
		/// SettingsInterface is group 10, with commands 0 to 11.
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
		/// ExternalFlash is group 9, with commands 0 to 8.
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
		/// TextStream is group 8, with commands 0 to 4.
		/// </summary>
		private const byte Opcode_TextStream = 8;
		private const byte Opcode_TextStreamCount = 0;
		private const byte Opcode_TextStreamInfo = 1;
		private const byte Opcode_TextStreamEnable = 2;
		private const byte Opcode_TextStreamWrite = 3;
		private const byte Opcode_TextStreamRead = 4;
		/// <summary>
		/// CsrDfu is group 23, with commands 1 to 8, then 13.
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
		/// <summary>
		/// GetCsrVersion jumps to 13.
		/// </summary>
		private const byte Opcode_CsrDfuGetCsrVersion = 13;
		/// <summary>
		/// CsrPs is group 24, with commands 1 to 5.
		/// </summary>
		private const byte Opcode_CsrPs = 24;
		private const byte Opcode_CsrPsGetStatus = 1;
		private const byte Opcode_CsrPsOpen = 2;
		private const byte Opcode_CsrPsClose = 3;
		private const byte Opcode_CsrPsSet = 4;
		private const byte Opcode_CsrPsGet = 5;
		/// <summary>
		/// CsrBcsp is group 25. The first nine values listed (1 to 3, 5, 6, 8, 9, 10 and 12) each
		/// have a LengthRecv_ constant; the four listed after them fill 4, 7, 11 and 13.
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
		/// LinkStatus at 4 sits next to GetLinkStatus at 3. No LengthRecv_ constant uses the
		/// LinkStatus, HciEvent, VmMsg or HqCmd names.
		/// </summary>
		private const byte Opcode_CsrBcspLinkStatus = 4;
		private const byte Opcode_CsrBcspHciEvent = 7;
		private const byte Opcode_CsrBcspVmMsg = 11;
		private const byte Opcode_CsrBcspHqCmd = 13;
		/// <summary>
		/// Pif2 is group 48, with commands 1 to 21 and no gaps.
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
		/// AuroraDTMTest is group 53, with commands 1 to 6.
		/// </summary>
		private const byte Opcode_AuroraDTMTest = 53;
		private const byte Opcode_AuroraDTMTestStartTxTest = 1;
		private const byte Opcode_AuroraDTMTestStartRxTest = 2;
		private const byte Opcode_AuroraDTMTestEndTest = 3;
		private const byte Opcode_AuroraDTMTestSetGeckoParameters = 4;
		private const byte Opcode_AuroraDTMTestStart = 5;
		private const byte Opcode_AuroraDTMTestStop = 6;
		/// <summary>
		/// Cpld is group 52, with commands 1 to 22.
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
		/// <summary>
		/// ReadAttemptsNeeded at 22 is the last Cpld command.
		/// </summary>
		private const byte Opcode_CpldReadAttemptsNeeded = 22;
		// Packet length constants
		
		private const int LengthRecv_UsageLoggerLogCount = 1;
		/// <summary>
		/// Receive lengths are int because some exceed a byte's maximum of 255, for example 258
		/// here and 267 for CsrBcspBcCmd. UsageLoggerReadLog, FsmReadLog and DebugLoggerReadEntries
		/// all hold 258.
		/// </summary>
		private const int LengthRecv_UsageLoggerReadLog = 258;
		/// <summary>
		/// ClearLog holds 0, like many Service, Application and TestModule entries.
		/// </summary>
		private const int LengthRecv_UsageLoggerClearLog = 0;
		private const int LengthRecv_ServiceSetAutoPowerOff = 0;
		private const int LengthRecv_ServiceGetAutoPowerOff = 1;
		private const int LengthRecv_ServiceBluecoreReset = 0;
		private const int LengthRecv_ServiceIndicateFirmwareUpgrade = 0;
		private const int LengthRecv_ServiceGetBluecoreBootStatus = 1;
		private const int LengthRecv_ServiceChargerControl = 0;
		private const int LengthRecv_ServiceLoadTest = 0;
		private const int LengthRecv_ServiceSetProfiling = 0;
		/// <summary>
		/// 257 is shared by many read and transfer commands, among them ServiceI2cRead, FlashRead,
		/// SpiTransfer, Pif2I2CRead and CpldFlashRead.
		/// </summary>
		private const int LengthRecv_ServiceI2cRead = 257;
		private const int LengthRecv_ServiceI2cWrite = 1;
		private const int LengthRecv_ServiceEnableJackAudio = 0;
		/// <summary>
		/// GetPairedDeviceList holds 256, one less than the 257 used by the I2C read above.
		/// </summary>
		private const int LengthRecv_ServiceGetPairedDeviceList = 256;
		/// <summary>
		/// GetLocalAddr holds 12.
		/// </summary>
		private const int LengthRecv_ServiceGetLocalAddr = 12;
		private const int LengthRecv_ServiceIsBluecoreReady = 1;
		private const int LengthRecv_MfiReset = 0;
		private const int LengthRecv_MfiInfo = 10;
		/// <summary>
		/// Four Mfi commands share 131.
		/// </summary>
		private const int LengthRecv_MfiRequestAuthentificationCertificate = 131;
		private const int LengthRecv_MfiRequestAuthentificationChallengeResponse = 131;
		private const int LengthRecv_MfiGenerateChallenge = 131;
		private const int LengthRecv_MfiGenerateSignature = 131;
		private const int LengthRecv_MfiWriteDeviceCertificate = 1;
		private const int LengthRecv_MfiValidateDeviceCertificate = 1;
		private const int LengthRecv_MfiVerifySignature = 1;
		private const int LengthRecv_MfiRequestAuthentificationChallengeResponseAsync = 1;
		/// <summary>
		/// LingoInfo holds 103 and GetAppBundleId holds 64.
		/// </summary>
		private const int LengthRecv_MfiLingoInfo = 103;
		private const int LengthRecv_MfiGetAppBundleId = 64;
		/// <summary>
		/// The Auth entries are named by the full path, AuthMcramMd5Begin and AuthMcramMd5End.
		/// Begin holds 32 and End holds 1.
		/// </summary>
		private const int LengthRecv_AuthMcramMd5Begin = 32;
		private const int LengthRecv_AuthMcramMd5End = 1;
		private const int LengthRecv_AppRequestNode = 8;
		/// <summary>
		/// GatewayInfo holds 109 and RequestNode holds 8.
		/// </summary>
		private const int LengthRecv_AppGatewayInfo = 109;
		/// <summary>
		/// ReadChipId holds 12.
		/// </summary>
		private const int LengthRecv_AuroraReadChipId = 12;
		private const int LengthRecv_AuroraReadStatus = 9;
		private const int LengthRecv_AuroraWriteClearInterrupt = 1;
		private const int LengthRecv_AuroraWriteCmdDataWritten = 1;
		private const int LengthRecv_AuroraWriteReqFreeSize = 1;
		private const int LengthRecv_AuroraWriteReqMaxSize = 1;
		private const int LengthRecv_AuroraWriteFifo = 1;
		/// <summary>
		/// ReadFifo holds 129 and ReadEndpoint 127, the two largest Aurora values.
		/// </summary>
		private const int LengthRecv_AuroraReadFifo = 129;
		private const int LengthRecv_AuroraStart = 1;
		private const int LengthRecv_AuroraStop = 1;
		private const int LengthRecv_AuroraWriteMessage = 1;
		/// <summary>
		/// WriteEndpoint holds 2, one more than the other Aurora writes. It also has both Status
		/// and Error groups.
		/// </summary>
		private const int LengthRecv_AuroraWriteEndpoint = 2;
		private const int LengthRecv_AuroraReadEndpoint = 127;
		private const int LengthRecv_AuroraSetSpiBitRate = 1;
		private const int LengthRecv_AuroraSetSpiResetEnable = 1;
		private const int LengthRecv_AuroraSpiReset = 1;
		private const int LengthRecv_AuroraSystemGetStatus = 1;
		private const int LengthRecv_AuroraSystemInfoVersion = 2;
		/// <summary>
		/// TestEcho holds 122.
		/// </summary>
		private const int LengthRecv_AuroraSystemTestEcho = 122;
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
		/// ToneGenerator lengths are named by their opcode path, ToneGeneratorCSRConfigI2S and
		/// ToneGeneratorCSRWaveformSineStart or SineStop, and each holds 1.
		/// </summary>
		private const int LengthRecv_ToneGeneratorCSRConfigI2S = 1;
		private const int LengthRecv_ToneGeneratorCSRWaveformSineStart = 1;
		private const int LengthRecv_ToneGeneratorCSRWaveformSineStop = 1;
		private const int LengthRecv_ApplicationCsrTestMode = 0;
		private const int LengthRecv_ApplicationAuroraTestMode = 0;
		private const int LengthRecv_ApplicationCsrSelfTest = 0;
		/// <summary>
		/// GetButtonEventCounts holds 10.
		/// </summary>
		private const int LengthRecv_ApplicationGetButtonEventCounts = 10;
		private const int LengthRecv_ApplicationClearButtonEventCounts = 0;
		/// <summary>
		/// ReadEventTimes holds 257.
		/// </summary>
		private const int LengthRecv_ApplicationReadEventTimes = 257;
		private const int LengthRecv_ApplicationResetEventTimes = 0;
		private const int LengthRecv_TestModuleGetBatteryChargingStatus = 1;
		private const int LengthRecv_TestModuleGetBatteryPercentage = 1;
		private const int LengthRecv_TestModuleSetBatteryChargerControl = 0;
		private const int LengthRecv_TestModuleBluecoreFillPs = 0;
		private const int LengthRecv_TestModuleSetProfiling = 0;
		/// <summary>
		/// GetNoOfConnectedHIs holds 1.
		/// </summary>
		private const int LengthRecv_TestModuleGetNoOfConnectedHIs = 1;
		private const int LengthRecv_TestModuleLastNumberRedial = 0;
		private const int LengthRecv_AuroraAudioInfoVersion = 2;
		/// <summary>
		/// InfoCompatibility holds 3, the largest AuroraAudio value.
		/// </summary>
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
		/// <summary>
		/// AuroraAudioDebugOutput and AuroraConnectionDebugOutput both hold 0.
		/// </summary>
		private const int LengthRecv_AuroraAudioDebugOutput = 0;
		private const int LengthRecv_AuroraConnectionMicVolChange = 1;
		private const int LengthRecv_AuroraConnectionMicVolChangeRel = 1;
		private const int LengthRecv_AuroraConnectionMasterStart = 1;
		private const int LengthRecv_AuroraConnectionLinksBLEStart = 1;
		private const int LengthRecv_AuroraConnectionLinksBLEStop = 1;
		private const int LengthRecv_AuroraConnectionLinksBLEPairingEnable = 1;
		private const int LengthRecv_AuroraConnectionLinksBLEPairingClear = 1;
		private const int LengthRecv_AuroraConnectionLinksBLESystemModeChange = 1;
		private const int LengthRecv_AuroraConnectionHISendBasicControlCommand = 1;
		/// <summary>
		/// InfoAuroraFWVersion holds 4.
		/// </summary>
		private const int LengthRecv_AuroraConnectionInfoAuroraFWVersion = 4;
		private const int LengthRecv_AuroraConnectionDebugOutput = 0;
		private const int LengthRecv_AuroraSettingsInfoVersion = 2;
		private const int LengthRecv_AuroraSettingsStartI2sLoopBack = 1;
		private const int LengthRecv_AuroraSettingsStopI2sLoopBack = 1;
		private const int LengthRecv_AuroraSettingsStart = 1;
		private const int LengthRecv_AuroraSettingsStop = 1;
		private const int LengthRecv_AuroraSettingsWriteBdAddr = 1;
		private const int LengthRecv_AuroraSettingsPreReadBdAddr = 1;
		/// <summary>
		/// ReadBdAddr holds 7.
		/// </summary>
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
		/// <summary>
		/// ControlCoexPins holds 2.
		/// </summary>
		private const int LengthRecv_AuroraSettingsControlCoexPins = 2;
		/// <summary>
		/// The MicMatchBandX and MicLevel results hold 6, and MicLevelIDX holds 5.
		/// </summary>
		private const int LengthRecv_AuroraSettingsReadMicMatchBandXCalibResult = 6;
		private const int LengthRecv_AuroraSettingsReadMicLevelCalibResult = 6;
		private const int LengthRecv_AuroraSettingsReadMicLevelIDXCalibResult = 5;
		/// <summary>
		/// Every AuroraControlFSM entry holds 1.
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
		/// BtControlFSM entries hold 1, except ClearPairing, which holds 0.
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
		/// InfoPing holds 0.
		/// </summary>
		private const int LengthRecv_InfoPing = 0;
		/// <summary>
		/// Vendor and Product hold 16, Board and Name hold 32, and Build holds 80.
		/// </summary>
		private const int LengthRecv_InfoVendor = 16;
		private const int LengthRecv_InfoProduct = 16;
		private const int LengthRecv_InfoVersion = 4;
		private const int LengthRecv_InfoBoard = 32;
		private const int LengthRecv_InfoReadUniqueId = 16;
		private const int LengthRecv_InfoWriteUniqueId = 1;
		private const int LengthRecv_InfoName = 32;
		/// <summary>
		/// ProtocolVersion and BootloaderVersion hold 3, and Version holds 4.
		/// </summary>
		private const int LengthRecv_InfoProtocolVersion = 3;
		private const int LengthRecv_InfoBootloaderVersion = 3;
		private const int LengthRecv_InfoBuild = 80;
		private const int LengthRecv_BootReset = 1;
		private const int LengthRecv_BootRunImage = 1;
		private const int LengthRecv_BootVerifyImage = 1;
		private const int LengthRecv_BootRunAddress = 1;
		private const int LengthRecv_BootVerifyAddress = 1;
		/// <summary>
		/// ReadBootFlags holds 54; the other Boot entries hold 1.
		/// </summary>
		private const int LengthRecv_BootReadBootFlags = 54;
		private const int LengthRecv_BootWriteBootFlags = 1;
		private const int LengthRecv_BootRunImageArgs = 1;
		/// <summary>
		/// ButtonCount holds 4, ButtonGet 41, ButtonSet 1 and ButtonSetMultiple 4.
		/// </summary>
		private const int LengthRecv_ButtonCount = 4;
		private const int LengthRecv_ButtonGet = 41;
		private const int LengthRecv_ButtonSet = 1;
		private const int LengthRecv_ButtonSetMultiple = 4;
		/// <summary>
		/// Fsm entries: Count 2, Info 38, StateInfo 71, ActiveStateNames 256, ActiveStates 64,
		/// ReadLog 258.
		/// </summary>
		private const int LengthRecv_FsmCount = 2;
		private const int LengthRecv_FsmInfo = 38;
		private const int LengthRecv_FsmStateInfo = 71;
		private const int LengthRecv_FsmActiveStateNames = 256;
		private const int LengthRecv_FsmActiveStates = 64;
		private const int LengthRecv_FsmReadLog = 258;
		private const int LengthRecv_DebugLoggerCount = 1;
		/// <summary>
		/// DebugLogger Info and SourceInfo hold 32; TimeResolution and Time hold 4.
		/// </summary>
		private const int LengthRecv_DebugLoggerInfo = 32;
		private const int LengthRecv_DebugLoggerSourceCount = 1;
		private const int LengthRecv_DebugLoggerSourceInfo = 32;
		private const int LengthRecv_DebugLoggerTimeResolution = 4;
		private const int LengthRecv_DebugLoggerReadEntries = 258;
		private const int LengthRecv_DebugLoggerDeleteEntry = 1;
		private const int LengthRecv_DebugLoggerTime = 4;
		/// <summary>
		/// Flash: PageInfo 12, Read 257, AddressInfo 13. ExternalFlash has the same 12, 257 and 13
		/// for its PageInfo, Read and AddressInfo.
		/// </summary>
		private const int LengthRecv_FlashOpen = 1;
		private const int LengthRecv_FlashPageCount = 4;
		private const int LengthRecv_FlashPageInfo = 12;
		private const int LengthRecv_FlashWrite = 1;
		private const int LengthRecv_FlashRead = 257;
		private const int LengthRecv_FlashErasePage = 1;
		private const int LengthRecv_FlashAddressInfo = 13;
		private const int LengthRecv_InputOutputAnalogOutputCount = 4;
		/// <summary>
		/// AnalogOutputGet holds 30, AnalogInputInfo 26 and AnalogInputGet 5.
		/// </summary>
		private const int LengthRecv_InputOutputAnalogOutputGet = 30;
		private const int LengthRecv_InputOutputAnalogOutputSet = 1;
		private const int LengthRecv_InputOutputAnalogOutputEnable = 1;
		private const int LengthRecv_InputOutputAnalogInputCount = 4;
		private const int LengthRecv_InputOutputAnalogInputInfo = 26;
		private const int LengthRecv_InputOutputAnalogInputGet = 5;
		private const int LengthRecv_InputOutputAnalogInputEnable = 1;
		private const int LengthRecv_InputOutputAnalogOutputScalingGet = 3;
		private const int LengthRecv_InputOutputAnalogOutputScalingSet = 1;
		private const int LengthRecv_NautilusGPIOGetPorts = 1;
		private const int LengthRecv_NautilusGPIOGetPins = 1;
		private const int LengthRecv_NautilusGPIOClearOutputPin = 1;
		private const int LengthRecv_NautilusGPIOSetOutputPin = 1;
		private const int LengthRecv_NautilusGPIOReadPin = 2;
		/// <summary>
		/// ReadPort, ReadPortConfig and ReadPortPeriph all hold 64, while the matching pin reads
		/// hold 2.
		/// </summary>
		private const int LengthRecv_NautilusGPIOReadPort = 64;
		private const int LengthRecv_NautilusGPIOConfigurePin = 1;
		private const int LengthRecv_NautilusGPIOReadPinConfig = 2;
		private const int LengthRecv_NautilusGPIOReadPortConfig = 64;
		private const int LengthRecv_NautilusGPIOConfigurePinPeriph = 1;
		private const int LengthRecv_NautilusGPIOReadPinPeriph = 2;
		private const int LengthRecv_NautilusGPIOReadPortPeriph = 64;
		private const int LengthRecv_CodecControlRead = 2;
		private const int LengthRecv_CodecControlWrite = 1;
		/// <summary>
		/// CodecControl ReadArray holds 17.
		/// </summary>
		private const int LengthRecv_CodecControlReadArray = 17;
		private const int LengthRecv_CodecControlWriteArray = 1;
		private const int LengthRecv_CodecControlReset = 1;
		/// <summary>
		/// WatchdogInfo holds 9; SafeModeInfo and RunAwayTest hold 81; DeviceLastResetType holds
		/// 20; DeviceFirmwareVersion holds 65.
		/// </summary>
		private const int LengthRecv_SelfTestWatchdogInfo = 9;
		private const int LengthRecv_SelfTestWatchdogTest = 0;
		private const int LengthRecv_SelfTestSafeModeInfo = 81;
		private const int LengthRecv_SelfTestSafeModeTest = 0;
		private const int LengthRecv_SelfTestDeviceLastResetType = 20;
		private const int LengthRecv_SelfTestDeviceFirmwareVersion = 65;
		private const int LengthRecv_SelfTestDeviceIntegrity = 1;
		private const int LengthRecv_SelfTestRunAwayTest = 81;
		private const int LengthRecv_SpiOpen = 1;
		private const int LengthRecv_SpiClose = 0;
		private const int LengthRecv_SpiIsOpen = 1;
		/// <summary>
		/// SpiTransfer and SpiReceive hold 257, Transmit holds 1, and Close and EndPartial hold 0.
		/// </summary>
		private const int LengthRecv_SpiTransfer = 257;
		private const int LengthRecv_SpiTransmit = 1;
		private const int LengthRecv_SpiReceive = 257;
		private const int LengthRecv_SpiEndPartial = 0;
		private const int LengthRecv_SettingsInterfaceWrite = 1;
		private const int LengthRecv_SettingsInterfaceWriteArray = 1;
		private const int LengthRecv_SettingsInterfaceWriteByteArray = 1;
		/// <summary>
		/// SettingsInterfaceRead holds 5; ReadCollectionSize holds 5 and ReadKeySize 9.
		/// </summary>
		private const int LengthRecv_SettingsInterfaceRead = 5;
		private const int LengthRecv_SettingsInterfaceReadArray = 257;
		private const int LengthRecv_SettingsInterfaceReadByteArray = 257;
		private const int LengthRecv_SettingsInterfaceRestoreFactory = 1;
		private const int LengthRecv_SettingsInterfaceValidate = 1;
		private const int LengthRecv_SettingsInterfaceOpen = 1;
		private const int LengthRecv_SettingsInterfaceClose = 1;
		private const int LengthRecv_SettingsInterfaceReadCollectionSize = 5;
		private const int LengthRecv_SettingsInterfaceReadKeySize = 9;
		private const int LengthRecv_ExternalFlashPageCount = 4;
		private const int LengthRecv_ExternalFlashPageInfo = 12;
		private const int LengthRecv_ExternalFlashWrite = 1;
		private const int LengthRecv_ExternalFlashRead = 257;
		private const int LengthRecv_ExternalFlashErasePage = 1;
		private const int LengthRecv_ExternalFlashEraseAll = 1;
		private const int LengthRecv_ExternalFlashAddressInfo = 13;
		private const int LengthRecv_ExternalFlashGetPageCrc = 5;
		/// <summary>
		/// ReadJedec holds 4 and GetPageCrc holds 5.
		/// </summary>
		private const int LengthRecv_ExternalFlashReadJedec = 4;
		private const int LengthRecv_TextStreamCount = 1;
		/// <summary>
		/// TextStream Info holds 17, Write 3 and Read 51.
		/// </summary>
		private const int LengthRecv_TextStreamInfo = 17;
		private const int LengthRecv_TextStreamEnable = 1;
		private const int LengthRecv_TextStreamWrite = 3;
		private const int LengthRecv_TextStreamRead = 51;
		/// <summary>
		/// CsrDfu: GetStatus 12, Upload 16, Download 18, Write 4, Read 260, Progress 8,
		/// GetCsrVersion 16.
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
		private const int LengthRecv_CsrPsGetStatus = 1;
		private const int LengthRecv_CsrPsOpen = 1;
		private const int LengthRecv_CsrPsClose = 1;
		/// <summary>
		/// CsrPsSet holds 3 and CsrPsGet holds 261.
		/// </summary>
		private const int LengthRecv_CsrPsSet = 3;
		private const int LengthRecv_CsrPsGet = 261;
		private const int LengthRecv_CsrBcspOpen = 0;
		private const int LengthRecv_CsrBcspClose = 0;
		private const int LengthRecv_CsrBcspGetLinkStatus = 1;
		/// <summary>
		/// CsrBcsp: HciCmd 258, HciGetEvent 257, BcCmd 267 (the largest value in this table),
		/// VmGetMsg 260, HqGetCmd 266.
		/// </summary>
		private const int LengthRecv_CsrBcspHciCmd = 258;
		private const int LengthRecv_CsrBcspHciGetEvent = 257;
		private const int LengthRecv_CsrBcspBcCmd = 267;
		private const int LengthRecv_CsrBcspVmSendMsg = 1;
		private const int LengthRecv_CsrBcspVmGetMsg = 260;
		private const int LengthRecv_CsrBcspHqGetCmd = 266;
		private const int LengthRecv_Pif2Open = 1;
		private const int LengthRecv_Pif2Close = 0;
		private const int LengthRecv_Pif2ControlCommand = 1;
		/// <summary>
		/// Pif2GetId holds 12 and GetStatus holds 2.
		/// </summary>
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
		/// <summary>
		/// GetFileInfo holds 8, GetFileSystemInfo 7 and GetTargetParams 10.
		/// </summary>
		private const int LengthRecv_Pif2GetFileInfo = 8;
		private const int LengthRecv_Pif2GetFileSystemInfo = 7;
		private const int LengthRecv_Pif2GetTargetParams = 10;
		private const int LengthRecv_Pif2ClearOpQueue = 1;
		private const int LengthRecv_Pif2GetLastFwOpStatus = 1;
		private const int LengthRecv_Pif2I2CRead = 257;
		private const int LengthRecv_Pif2I2CWrite = 1;
		private const int LengthRecv_Pif2I2CWriteRead = 257;
		private const int LengthRecv_AuroraDTMTestStartTxTest = 1;
		private const int LengthRecv_AuroraDTMTestStartRxTest = 1;
		/// <summary>
		/// EndTest holds 71; the other DTM entries hold 1.
		/// </summary>
		private const int LengthRecv_AuroraDTMTestEndTest = 71;
		private const int LengthRecv_AuroraDTMTestSetGeckoParameters = 1;
		private const int LengthRecv_AuroraDTMTestStart = 1;
		private const int LengthRecv_AuroraDTMTestStop = 1;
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
		/// <summary>
		/// CpldFlashRead holds 257, Identify 6 and ReadUserCode 5.
		/// </summary>
		private const int LengthRecv_CpldFlashRead = 257;
		private const int LengthRecv_CpldFlashCloseAfterRead = 1;
		private const int LengthRecv_CpldIdentify = 6;
		private const int LengthRecv_CpldFlashProgramDone = 1;
		private const int LengthRecv_CpldFlashPostCommandsNoCheck = 1;
		private const int LengthRecv_CpldWriteUserCode = 1;
		private const int LengthRecv_CpldReadUserCode = 5;
		private const int LengthRecv_CpldInitializeCpldAddress = 1;
		/// <summary>
		/// ReadAttemptsNeeded holds 4, the last entry in the table.
		/// </summary>
		private const int LengthRecv_CpldReadAttemptsNeeded = 4;
	}
}
