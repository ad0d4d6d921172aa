/*
 * Declares the numeric vocabulary of EnlilProtocol, a partial class deriving from
 * NautilusProtocol, with no fields, state or methods. Public byte constants, plus one ushort set,
 * name the allowed numbers of each command's fields under a Group_Command_Field_Value pattern, so
 * one meaning often appears under several names. Private opcode bytes pair a group value with
 * per-command sub-opcodes, and private int receive lengths sit beside them, one per command.
 * Numbers are reused freely across groups and fields, so any value is meaningful only together
 * with the group, command and field its constant names.
 */
namespace Galmeria.Cosmos
{
	using System;

	public partial class EnlilProtocol : NautilusProtocol
	{
		#region Enums and constants

		#region Constants

		/// <summary>
		/// Values for the AutoPowerOff field of SetAutoPowerOff: 0 switches the feature off and 1
		/// switches it on. The GetAutoPowerOff pair below carries the same two numbers under its
		/// own names, so a value read back can be compared with either set. Code handling one
		/// command should still use that command's constants, so that renumbering one command can
		/// never quietly change how the other is read.
		/// </summary>
		public const byte Service_SetAutoPowerOff_AutoPowerOff_Disabled = 0;
		public const byte Service_SetAutoPowerOff_AutoPowerOff_Enabled = 1;

		/// <summary>
		/// Read-side counterpart of the SetAutoPowerOff values, with identical numbers: 0 disabled,
		/// 1 enabled. The receive length for GetAutoPowerOff is 1, while SetAutoPowerOff has a
		/// receive length of 0.
		/// </summary>
		public const byte Service_GetAutoPowerOff_AutoPowerOff_Disabled = 0;
		public const byte Service_GetAutoPowerOff_AutoPowerOff_Enabled = 1;

		/// <summary>
		/// State rather than Status: this pair names an on/off setting, not the outcome of a call,
		/// and follows the same 0 off / 1 on order as the AutoPowerOff values above.
		/// </summary>
		public const byte Service_IndicateFirmwareUpgrade_State_Disabled = 0;
		public const byte Service_IndicateFirmwareUpgrade_State_Enabled = 1;

		/// <summary>
		/// Failed is 0 and Success is 1, the layout that most Status pairs in this class use, so a
		/// zero status means failure here. That layout is not universal. The NautilusGPIO,
		/// CodecControl and Pif2 groups put their Ok or Success value at 0 instead, so a status
		/// should always be tested against the constant for its own command rather than treated as
		/// true when nonzero.
		/// </summary>
		public const byte Service_I2cRead_Status_Failed = 0;
		public const byte Service_I2cRead_Status_Success = 1;

		public const byte Service_I2cWrite_Status_Failed = 0;
		public const byte Service_I2cWrite_Status_Success = 1;

		/// <summary>
		/// Mode picks the DAC channel for ConfigureDac: 0 disables it, 1 is left and 2 is right.
		/// The I2S configuration sets further down reuse this 0–2 prefix and extend it with Mono at
		/// 3 and Stereo at 4, so a value of 3 or 4 has a name there but none here.
		/// </summary>
		public const byte Service_ConfigureDac_Mode_Disable = 0;
		public const byte Service_ConfigureDac_Mode_Left = 1;
		public const byte Service_ConfigureDac_Mode_Right = 2;

		/// <summary>
		/// Outcome of ConfigureDac, kept apart from its Mode field even though both start at 0: a 0
		/// here means the call failed, whereas a Mode of 0 means the DAC is disabled.
		/// </summary>
		public const byte Service_ConfigureDac_Status_Failed = 0;
		public const byte Service_ConfigureDac_Status_Success = 1;

		/// <summary>
		/// Each Aurora command with a Status_Failed/Status_Success pair, from ReadChipId through
		/// WriteMessage and on to the SPI reset and bit-rate commands, uses 0 for failure and 1 for
		/// success. Their receive lengths are mostly 1, except ReadChipId at 12, ReadStatus at 9
		/// and ReadFifo at 129.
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
		/// Endpoint numbers for WriteEndpoint run from 0 to 15, sixteen values in all. Only 0–3
		/// have descriptive names (System, Xble, Audio, Gatt); 4–15 are named by their number, so
		/// Ep9 is 9. The top value 15 is 0xF, so every named endpoint fits in the low four bits.
		/// ReadEndpoint declares the identical numbering below, so an endpoint written to can be
		/// matched by value on the read side.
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
		/// WriteEndpoint reports a Status and also a separate Error field. Status alone only says
		/// whether the write went through. The Error values below distinguish the named causes.
		/// </summary>
		public const byte Aurora_WriteEndpoint_Status_Failed = 0;
		public const byte Aurora_WriteEndpoint_Status_Success = 1;

		/// <summary>
		/// Error codes for WriteEndpoint, 0 to 3. Zero is named Na rather than None or Ok, and the
		/// three named causes are NotOpen 1, LinkDown 2 and Parameters 3. Because both
		/// Status_Failed and Error_Na are 0, a zeroed two-field result reads as a failed write with
		/// no stated cause.
		/// </summary>
		public const byte Aurora_WriteEndpoint_Error_Na = 0;
		public const byte Aurora_WriteEndpoint_Error_NotOpen = 1;
		public const byte Aurora_WriteEndpoint_Error_LinkDown = 2;
		public const byte Aurora_WriteEndpoint_Error_Parameters = 3;

		/// <summary>
		/// Same sixteen endpoint numbers as WriteEndpoint, 0–15 with 0–3 named and 4–15 numbered.
		/// These are separate constants, so a change to one list does not carry over to the other.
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
		/// ReadEndpoint does not use a Failed/Success pair. Its Status has three values, Empty 0,
		/// Payload 1 and Overflow 2, and a zero here means the endpoint had nothing to return, not
		/// that the call failed. Code that treats 0 as an error would misread every empty read.
		/// </summary>
		public const byte Aurora_ReadEndpoint_Status_Empty = 0;
		public const byte Aurora_ReadEndpoint_Status_Payload = 1;
		public const byte Aurora_ReadEndpoint_Status_Overflow = 2;

		/// <summary>
		/// NextStatus repeats the three Status numbers (Empty 0, Payload 1, Overflow 2) for a
		/// second field of the same reply. The same number has the same name in both fields, but
		/// the two must still be read from their own positions.
		/// </summary>
		public const byte Aurora_ReadEndpoint_NextStatus_Empty = 0;
		public const byte Aurora_ReadEndpoint_NextStatus_Payload = 1;
		public const byte Aurora_ReadEndpoint_NextStatus_Overflow = 2;

		/// <summary>
		/// The enable value 1 is declared before the disable value 0. Declaration order has no
		/// effect on the numbers, which keep the usual 1 on, 0 off meaning. The repeated word in
		/// the name comes from the Group_Command_Field_Value pattern, where both the command and
		/// its field are called SpiResetEnable.
		/// </summary>
		public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetEnable = 1;
		public const byte Aurora_SetSpiResetEnable_SpiResetEnable_SpiResetDisable = 0;

		/// <summary>
		/// Outcome of SetSpiResetEnable, separate from the requested value above, although both use
		/// 0 and 1.
		/// </summary>
		public const byte Aurora_SetSpiResetEnable_Status_Failed = 0;
		public const byte Aurora_SetSpiResetEnable_Status_Success = 1;

		/// <summary>
		/// SpiReset and SetSpiBitRate report outcomes with the standard 0 failed / 1 success pair.
		/// Both have a receive length of 1.
		/// </summary>
		public const byte Aurora_SpiReset_Status_Failed = 0;
		public const byte Aurora_SpiReset_Status_Success = 1;

		public const byte Aurora_SetSpiBitRate_Status_Failed = 0;
		public const byte Aurora_SetSpiBitRate_Status_Success = 1;

		/// <summary>
		/// AuroraSystem GetStatus describes readiness on a three-step scale: Unavailable 0, Waiting
		/// 1, Ready 2. It is not a call outcome, so only 2 means ready, and 0 and 1 are both
		/// not-ready states rather than errors.
		/// </summary>
		public const byte AuroraSystem_GetStatus_Status_Unavailable = 0;
		public const byte AuroraSystem_GetStatus_Status_Waiting = 1;
		public const byte AuroraSystem_GetStatus_Status_Ready = 2;

		/// <summary>
		/// InfoVersion and TestEcho use the standard 0 failed / 1 success pair. Their receive
		/// lengths differ widely: 2 for InfoVersion and 122 for TestEcho.
		/// </summary>
		public const byte AuroraSystem_InfoVersion_Status_Failed = 0;
		public const byte AuroraSystem_InfoVersion_Status_Success = 1;

		public const byte AuroraSystem_TestEcho_Status_Failed = 0;
		public const byte AuroraSystem_TestEcho_Status_Success = 1;

		/// <summary>
		/// The three AuroraConnection commands (MicVolChange, MicVolChangeRel, MasterStart) share
		/// the 0 failed / 1 success layout. Each has a receive length of 1.
		/// </summary>
		public const byte AuroraConnection_MicVolChange_Status_Failed = 0;
		public const byte AuroraConnection_MicVolChange_Status_Success = 1;

		public const byte AuroraConnection_MicVolChangeRel_Status_Failed = 0;
		public const byte AuroraConnection_MicVolChangeRel_Status_Success = 1;

		public const byte AuroraConnection_MasterStart_Status_Failed = 0;
		public const byte AuroraConnection_MasterStart_Status_Success = 1;

		/// <summary>
		/// AudioManager outcome pairs use 0 failed / 1 success for every command that declares one.
		/// ClearMAPXCommandList declares no pair and has a receive length of 0.
		/// </summary>
		public const byte AudioManager_Reset_Status_Failed = 0;
		public const byte AudioManager_Reset_Status_Success = 1;

		/// <summary>
		/// Config chooses the setup for AudioManager Start, from 0 to 3. Analog is 0 and Toslink is
		/// 1. The two Test values at 2 and 3 both start from I2S and differ in the output named
		/// after "to". These numbers are independent of the I2SConfig values below, although both
		/// lists start at 0.
		/// </summary>
		public const byte AudioManager_Start_Config_Analog = 0;
		public const byte AudioManager_Start_Config_Toslink = 1;
		public const byte AudioManager_Start_Config_Testi2stoddc = 2;
		public const byte AudioManager_Start_Config_Testi2stooble = 3;

		/// <summary>
		/// Start, Stop, Mute, Play and Ready each declare their own 0 failed / 1 success pair with
		/// identical numbers.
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
		/// Five-value I2S layout: Disable 0, Left 1, Right 2, Mono 3, Stereo 4. The same numbers
		/// reappear for AuroraAudio AudioSetupAudioInput and AudioStartOutputI2S, and the first
		/// three match ConfigureDac Mode.
		/// </summary>
		public const byte AudioManager_Configure_I2SConfig_Disable = 0;
		public const byte AudioManager_Configure_I2SConfig_Left = 1;
		public const byte AudioManager_Configure_I2SConfig_Right = 2;
		public const byte AudioManager_Configure_I2SConfig_Mono = 3;
		public const byte AudioManager_Configure_I2SConfig_Stereo = 4;

		/// <summary>
		/// OBLEOut and DDCOut are flags stored as bytes, False 0 and True 1, one per output path.
		/// Setting both to 1 enables both, since the two are separate fields.
		/// </summary>
		public const byte AudioManager_Configure_OBLEOut_False = 0;
		public const byte AudioManager_Configure_OBLEOut_True = 1;

		public const byte AudioManager_Configure_DDCOut_False = 0;
		public const byte AudioManager_Configure_DDCOut_True = 1;

		/// <summary>
		/// Content type for the OBLE output, 0 to 7, from Phone to Fm. AuroraAudio
		/// AudioStartOutputOBLE uses the same eight numbers as bytes, and AudioSetOutputContent
		/// uses them as ushort values.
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
		/// Codec selector: None 0, G722 1, Celt 2. Zero means no codec, and AudioStartOutputOBLE
		/// repeats this numbering.
		/// </summary>
		public const byte AudioManager_Configure_OBLECodec_None = 0;
		public const byte AudioManager_Configure_OBLECodec_G722 = 1;
		public const byte AudioManager_Configure_OBLECodec_Celt = 2;

		/// <summary>
		/// The rate field carries an index, not the rate in the name. F20000 goes out as 0 and
		/// F25000 as 1. The figures themselves could not be stored in this byte field anyway,
		/// because 20000 is far above a byte's maximum of 255.
		/// </summary>
		public const byte AudioManager_Configure_OBLERate_F20000 = 0;
		public const byte AudioManager_Configure_OBLERate_F25000 = 1;

		/// <summary>
		/// Channel values start at 1, so each number equals the channel count: 1 for mono, 2 for
		/// stereo, and 0 has no name. This differs from the I2S layout above, where Mono is 3 and
		/// Stereo is 4, so the two sets must not be swapped.
		/// </summary>
		public const byte AudioManager_Configure_OBLEChannels_Mono = 1;
		public const byte AudioManager_Configure_OBLEChannels_Stereo = 2;

		/// <summary>
		/// Sample-rate conversion mode, Synchronous 0 and Asynchronous 1. The same numbers are
		/// declared again as AuroraAudio AudioSetSampleRate Mode.
		/// </summary>
		public const byte AudioManager_Configure_SRateConvMode_Synchronous = 0;
		public const byte AudioManager_Configure_SRateConvMode_Asynchronous = 1;

		/// <summary>
		/// Configure, Open and Close each report 0 failed / 1 success, the same layout the
		/// AudioManager outcome pairs use throughout.
		/// </summary>
		public const byte AudioManager_Configure_Status_Failed = 0;
		public const byte AudioManager_Configure_Status_Success = 1;

		public const byte AudioManager_Open_Status_Failed = 0;
		public const byte AudioManager_Open_Status_Success = 1;

		public const byte AudioManager_Close_Status_Failed = 0;
		public const byte AudioManager_Close_Status_Success = 1;

		/// <summary>
		/// The three AddMAPX commands (Route, ClearRoutes, WriteRegister) use the 0 failed / 1
		/// success layout, each with a receive length of 1.
		/// </summary>
		public const byte AudioManager_AddMAPXRoute_Status_Failed = 0;
		public const byte AudioManager_AddMAPXRoute_Status_Success = 1;

		public const byte AudioManager_AddMAPXClearRoutes_Status_Failed = 0;
		public const byte AudioManager_AddMAPXClearRoutes_Status_Success = 1;

		public const byte AudioManager_AddMAPXWriteRegister_Status_Failed = 0;
		public const byte AudioManager_AddMAPXWriteRegister_Status_Success = 1;

		/// <summary>
		/// AuroraSettings outcome pairs, starting with InfoVersion, use 0 failed / 1 success.
		/// InfoVersion has a receive length of 2, unlike the 1 of most of its group.
		/// </summary>
		public const byte AuroraSettings_InfoVersion_Status_Failed = 0;
		public const byte AuroraSettings_InfoVersion_Status_Success = 1;

		/// <summary>
		/// Width codes start at 1, not 0, and are ordinal codes rather than bit counts: 12 bits is
		/// 1, 16 is 2, 20 is 3, 24 is 4 and 32 is 5. Passing the bit count itself, such as 16,
		/// would match no named width, and 0 has no name at all.
		/// </summary>
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_12Bits = 1;
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_16Bits = 2;
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_20Bits = 3;
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_24Bits = 4;
		public const byte AuroraSettings_StartI2sLoopBack_I2sWidth_32Bits = 5;

		/// <summary>
		/// Start and stop of the I2S loopback each have their own 0 failed / 1 success pair. They
		/// are declared separately from the plain AuroraSettings Start and Stop pairs that follow.
		/// </summary>
		public const byte AuroraSettings_StartI2sLoopBack_Status_Failed = 0;
		public const byte AuroraSettings_StartI2sLoopBack_Status_Success = 1;

		public const byte AuroraSettings_StopI2sLoopBack_Status_Failed = 0;
		public const byte AuroraSettings_StopI2sLoopBack_Status_Success = 1;

		public const byte AuroraSettings_Start_Status_Failed = 0;
		public const byte AuroraSettings_Start_Status_Success = 1;

		public const byte AuroraSettings_Stop_Status_Failed = 0;
		public const byte AuroraSettings_Stop_Status_Success = 1;

		/// <summary>
		/// The continuous-transmit enable and disable commands are separate commands with separate
		/// outcome pairs, rather than one command taking a flag.
		/// </summary>
		public const byte AuroraSettings_EnableContinuousTx_Status_Failed = 0;
		public const byte AuroraSettings_EnableContinuousTx_Status_Success = 1;

		public const byte AuroraSettings_DisableContinuousTx_Status_Failed = 0;
		public const byte AuroraSettings_DisableContinuousTx_Status_Success = 1;

		/// <summary>
		/// WriteBdAddr, PreReadBdAddr and ReadBdAddr each declare a 0 failed / 1 success pair.
		/// ReadBdAddr's receive length of 8 is the largest in the AuroraSettings group, and the
		/// other two have 1.
		/// </summary>
		public const byte AuroraSettings_WriteBdAddr_Status_Failed = 0;
		public const byte AuroraSettings_WriteBdAddr_Status_Success = 1;

		public const byte AuroraSettings_PreReadBdAddr_Status_Failed = 0;
		public const byte AuroraSettings_PreReadBdAddr_Status_Success = 1;

		public const byte AuroraSettings_ReadBdAddr_Status_Failed = 0;
		public const byte AuroraSettings_ReadBdAddr_Status_Success = 1;

		/// <summary>
		/// The remaining AuroraSettings commands, from CommitRF3FrequencyTrim through SetGtlMode,
		/// keep the same 0 failed / 1 success layout and a receive length of 1 each.
		/// </summary>
		public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Failed = 0;
		public const byte AuroraSettings_CommitRF3FrequencyTrim_Status_Success = 1;

		public const byte AuroraSettings_CommitDtmAutoTest_Status_Failed = 0;
		public const byte AuroraSettings_CommitDtmAutoTest_Status_Success = 1;

		public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Failed = 0;
		public const byte AuroraSettings_SetGeckoDefaultParameters_Status_Success = 1;

		public const byte AuroraSettings_UpdatePaRegister_Status_Failed = 0;
		public const byte AuroraSettings_UpdatePaRegister_Status_Success = 1;

		public const byte AuroraSettings_SetGtlMode_Status_Failed = 0;
		public const byte AuroraSettings_SetGtlMode_Status_Success = 1;

		/// <summary>
		/// TestModule outcome pairs for SetContentTestPattern, ResetAurora and ResetMAPX use 0
		/// failed / 1 success.
		/// </summary>
		public const byte TestModule_SetContentTestPattern_Status_Failed = 0;
		public const byte TestModule_SetContentTestPattern_Status_Success = 1;

		public const byte TestModule_ResetAurora_Status_Failed = 0;
		public const byte TestModule_ResetAurora_Status_Success = 1;

		public const byte TestModule_ResetMAPX_Status_Failed = 0;
		public const byte TestModule_ResetMAPX_Status_Success = 1;

		/// <summary>
		/// A yes/no answer rather than an outcome: False 0 means no pairing event was received, and
		/// True 1 means one was.
		/// </summary>
		public const byte TestModule_ReceivedPairingEvent_Received_False = 0;
		public const byte TestModule_ReceivedPairingEvent_Received_True = 1;

		/// <summary>
		/// ClearPairings is the only BLEControl command declared, and it reports 0 failed / 1
		/// success.
		/// </summary>
		public const byte BLEControl_ClearPairings_Status_Failed = 0;
		public const byte BLEControl_ClearPairings_Status_Success = 1;

		public const byte AuroraAudio_InfoVersion_Status_Failed = 0;
		public const byte AuroraAudio_InfoVersion_Status_Success = 1;

		/// <summary>
		/// AuroraAudio commands with inputs declare two outcome pairs, InStatus and Status, with
		/// identical numbers. This holds for InfoCompatibility, AudioSetupAudioInput,
		/// AudioMixerOutConfig, the three AudioStartOutput commands and AudioSetSampleRate. A 0 or
		/// 1 alone therefore cannot say which field it came from, and both must be read from their
		/// own positions.
		/// </summary>
		public const byte AuroraAudio_InfoCompatibility_InStatus_Failed = 0;
		public const byte AuroraAudio_InfoCompatibility_InStatus_Success = 1;

		public const byte AuroraAudio_InfoCompatibility_Status_Failed = 0;
		public const byte AuroraAudio_InfoCompatibility_Status_Success = 1;

		public const byte AuroraAudio_AudioReset_Status_Failed = 0;
		public const byte AuroraAudio_AudioReset_Status_Success = 1;

		/// <summary>
		/// Same five-value I2S layout as AudioManager Configure, Disable 0 through Stereo 4,
		/// declared again for AudioSetupAudioInput.
		/// </summary>
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Left = 1;
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Right = 2;
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Mono = 3;
		public const byte AuroraAudio_AudioSetupAudioInput_I2SConfig_Stereo = 4;

		/// <summary>
		/// Four numbered OBLE receive flags, 0 to 3, plus one ABLE flag. Each is an independent
		/// enable with Disable 0 and Enable 1, so enabling one flag does not change the others.
		/// </summary>
		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig0_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig0_Enable = 1;

		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig1_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig1_Enable = 1;

		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig2_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig2_Enable = 1;

		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig3_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_OBLERxConfig3_Enable = 1;

		public const byte AuroraAudio_AudioSetupAudioInput_ABLERxConfig_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_ABLERxConfig_Enable = 1;

		/// <summary>
		/// Telecoil and microphone settings share Disable 0 and Passthrough 1, then split. Value 2
		/// is AutoLevelControl for telecoil but Dir for the microphone, which goes on to Omni 3 and
		/// EnhancedOmni 4. A 2 must therefore be read against its own field.
		/// </summary>
		public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_Passthrough = 1;
		public const byte AuroraAudio_AudioSetupAudioInput_TelecoilConfig_AutoLevelControl = 2;

		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Disable = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Passthrough = 1;
		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Dir = 2;
		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_Omni = 3;
		public const byte AuroraAudio_AudioSetupAudioInput_MicConfig_EnhancedOmni = 4;

		/// <summary>
		/// Paired outcomes for AudioSetupAudioInput: InStatus and Status both use 0 failed / 1
		/// success.
		/// </summary>
		public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Failed = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_InStatus_Success = 1;

		public const byte AuroraAudio_AudioSetupAudioInput_Status_Failed = 0;
		public const byte AuroraAudio_AudioSetupAudioInput_Status_Success = 1;

		public const byte AuroraAudio_AudioClearAudioInput_Status_Failed = 0;
		public const byte AuroraAudio_AudioClearAudioInput_Status_Success = 1;

		/// <summary>
		/// Mixer outputs are numbered 0 to 2, and the number equals the digit in the name, so
		/// MixerOutput1 is 1.
		/// </summary>
		public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput0 = 0;
		public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput1 = 1;
		public const byte AuroraAudio_AudioMixerOutConfig_MixerOutput_MixerOutput2 = 2;

		public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Failed = 0;
		public const byte AuroraAudio_AudioMixerOutConfig_InStatus_Success = 1;

		public const byte AuroraAudio_AudioMixerOutConfig_Status_Failed = 0;
		public const byte AuroraAudio_AudioMixerOutConfig_Status_Success = 1;

		/// <summary>
		/// Play and Mute report single 0 failed / 1 success outcomes, as do ClearAudioInput and
		/// AudioReset above.
		/// </summary>
		public const byte AuroraAudio_AudioPlay_Status_Failed = 0;
		public const byte AuroraAudio_AudioPlay_Status_Success = 1;

		public const byte AuroraAudio_AudioMute_Status_Failed = 0;
		public const byte AuroraAudio_AudioMute_Status_Success = 1;

		/// <summary>
		/// AudioStartOutputI2S repeats the I2S layout, Disable 0 through Stereo 4, followed by its
		/// InStatus/Status pair.
		/// </summary>
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Disable = 0;
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Left = 1;
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Right = 2;
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Mono = 3;
		public const byte AuroraAudio_AudioStartOutputI2S_I2SConfig_Stereo = 4;

		public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Failed = 0;
		public const byte AuroraAudio_AudioStartOutputI2S_InStatus_Success = 1;

		public const byte AuroraAudio_AudioStartOutputI2S_Status_Failed = 0;
		public const byte AuroraAudio_AudioStartOutputI2S_Status_Success = 1;

		public const byte AuroraAudio_AudioStopOutputI2S_Status_Failed = 0;
		public const byte AuroraAudio_AudioStopOutputI2S_Status_Success = 1;

		/// <summary>
		/// Content numbering for AudioStartOutputOBLE, Phone 0 through Fm 7, identical to the
		/// AudioManager Configure OBLEContent values. Codec, Rate and Channels below also repeat
		/// the AudioManager numbering, including Channels starting at 1.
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

		/// <summary>
		/// Rate is an index, 0 for F20000 and 1 for F25000, and not the frequency itself.
		/// </summary>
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

		/// <summary>
		/// AudioStartOutputDDC takes no selector constants and reports only the paired InStatus and
		/// Status values, each 0 failed / 1 success.
		/// </summary>
		public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Failed = 0;
		public const byte AuroraAudio_AudioStartOutputDDC_InStatus_Success = 1;

		public const byte AuroraAudio_AudioStartOutputDDC_Status_Failed = 0;
		public const byte AuroraAudio_AudioStartOutputDDC_Status_Success = 1;

		public const byte AuroraAudio_AudioStopOutputDDC_Status_Failed = 0;
		public const byte AuroraAudio_AudioStopOutputDDC_Status_Success = 1;

		/// <summary>
		/// Same two conversion modes as AudioManager Configure SRateConvMode: Synchronous 0,
		/// Asynchronous 1.
		/// </summary>
		public const byte AuroraAudio_AudioSetSampleRate_Mode_Synchronous = 0;
		public const byte AuroraAudio_AudioSetSampleRate_Mode_Asynchronous = 1;

		public const byte AuroraAudio_AudioSetSampleRate_InStatus_Failed = 0;
		public const byte AuroraAudio_AudioSetSampleRate_InStatus_Success = 1;

		public const byte AuroraAudio_AudioSetSampleRate_Status_Failed = 0;
		public const byte AuroraAudio_AudioSetSampleRate_Status_Success = 1;

		/// <summary>
		/// GetErrorEventCode reports whether the query itself succeeded, 0 or 1. Its receive length
		/// is 2.
		/// </summary>
		public const byte AuroraAudio_AudioGetErrorEventCode_Status_Failed = 0;
		public const byte AuroraAudio_AudioGetErrorEventCode_Status_Success = 1;

		/// <summary>
		/// These content values are typed ushort, unlike the byte content sets above that share
		/// their numbers. C# only converts int constants implicitly to byte, so passing one of
		/// these where a byte is expected needs an explicit cast, while a byte content constant
		/// widens to ushort on its own.
		/// </summary>
		public const ushort AuroraAudio_AudioSetOutputContent_Content_Phone = 0;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_Tv = 1;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_RemoteMic = 2;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_WideBandSpeech = 3;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_LineInput = 4;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_A2dp = 5;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_Telecoil = 6;
		public const ushort AuroraAudio_AudioSetOutputContent_Content_Fm = 7;

		/// <summary>
		/// The outcome of AudioSetOutputContent stays a byte, even though its Content field values
		/// are ushort.
		/// </summary>
		public const byte AuroraAudio_AudioSetOutputContent_Status_Failed = 0;
		public const byte AuroraAudio_AudioSetOutputContent_Status_Success = 1;

		/// <summary>
		/// DebugOutput's Enable field is a flag, False 0 and True 1. Its opcode is 0x80 and its
		/// receive length is 0.
		/// </summary>
		public const byte AuroraAudio_DebugOutput_Enable_False = 0;
		public const byte AuroraAudio_DebugOutput_Enable_True = 1;

		/// <summary>
		/// Boot outcome pairs use 0 failed / 1 success, starting with Reset. Each Boot command
		/// except ReadBootFlags has a receive length of 1.
		/// </summary>
		public const byte Boot_Reset_Status_Failed = 0;
		public const byte Boot_Reset_Status_Success = 1;

		/// <summary>
		/// Image modes span 0 to 7. Loader 0, Application 1 and Service 2 are named, and 3–7 are
		/// reserved. The top value 7 is binary 111, so every mode fits in three bits. VerifyImage
		/// and RunImageArgs declare the identical eight values.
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
		/// Same eight image modes as RunImage, re-declared for VerifyImage.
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
		/// RunAddress and VerifyAddress report 0 failed / 1 success and declare no mode values.
		/// </summary>
		public const byte Boot_RunAddress_Status_Failed = 0;
		public const byte Boot_RunAddress_Status_Success = 1;

		public const byte Boot_VerifyAddress_Status_Failed = 0;
		public const byte Boot_VerifyAddress_Status_Success = 1;

		/// <summary>
		/// The boot-flag read and write commands use the common outcome pair. ReadBootFlags has the
		/// largest Boot receive length, 54.
		/// </summary>
		public const byte Boot_ReadBootFlags_Status_Failed = 0;
		public const byte Boot_ReadBootFlags_Status_Success = 1;

		public const byte Boot_WriteBootFlags_Status_Failed = 0;
		public const byte Boot_WriteBootFlags_Status_Success = 1;

		/// <summary>
		/// RunImageArgs repeats the eight image modes 0–7, followed by its own outcome pair.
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
		/// Version modes reuse the first three Boot image numbers, Loader 0, Application 1 and
		/// Service 2, without the reserved 3–7.
		/// </summary>
		public const byte Info_Version_Mode_Loader = 0;
		public const byte Info_Version_Mode_Application = 1;
		public const byte Info_Version_Mode_Service = 2;

		/// <summary>
		/// WriteUniqueId is the only Info command with an outcome pair, 0 failed / 1 success.
		/// </summary>
		public const byte Info_WriteUniqueId_Status_Failed = 0;
		public const byte Info_WriteUniqueId_Status_Success = 1;

		/// <summary>
		/// Button modes: Normal 0, Mix 1, Override 2, Off 3. Off is 3, not 0, so a zeroed mode byte
		/// selects Normal. Set and SetMultiple repeat these four numbers.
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
		/// Outcome of Button Set, separate from its mode values, which also start at 0.
		/// </summary>
		public const byte Button_Set_Status_Failed = 0;
		public const byte Button_Set_Status_Success = 1;

		/// <summary>
		/// SetMultiple uses the same four modes and its own outcome pair. Its receive length is 4,
		/// where Set's is 1.
		/// </summary>
		public const byte Button_SetMultiple_Mode_Normal = 0;
		public const byte Button_SetMultiple_Mode_Mix = 1;
		public const byte Button_SetMultiple_Mode_Override = 2;
		public const byte Button_SetMultiple_Mode_Off = 3;

		public const byte Button_SetMultiple_Status_Failed = 0;
		public const byte Button_SetMultiple_Status_Success = 1;

		/// <summary>
		/// ReadEntries has four outcomes: Empty 0, Ok 1, Datalost 2, Badid 3. A 0 means the log had
		/// nothing to return, not that the read failed. Fsm ReadLog uses the same first three
		/// numbers but has no Badid.
		/// </summary>
		public const byte DebugLogger_ReadEntries_Status_Empty = 0;
		public const byte DebugLogger_ReadEntries_Status_Ok = 1;
		public const byte DebugLogger_ReadEntries_Status_Datalost = 2;
		public const byte DebugLogger_ReadEntries_Status_Badid = 3;

		/// <summary>
		/// DeleteEntry pairs Empty 0 with Success 1 and has no Failed value, so 0 here again means
		/// nothing was there.
		/// </summary>
		public const byte DebugLogger_DeleteEntry_Status_Empty = 0;
		public const byte DebugLogger_DeleteEntry_Status_Success = 1;

		/// <summary>
		/// Analog output type: Na 0, Pwm 1, Dac 2. Zero is named Na rather than a real output kind.
		/// </summary>
		public const byte InputOutput_AnalogOutputGet_Type_Na = 0;
		public const byte InputOutput_AnalogOutputGet_Type_Pwm = 1;
		public const byte InputOutput_AnalogOutputGet_Type_Dac = 2;

		/// <summary>
		/// Enabled state reported by AnalogOutputGet, Disabled 0 and Enabled 1. This describes the
		/// output, not the outcome of the call.
		/// </summary>
		public const byte InputOutput_AnalogOutputGet_State_Disabled = 0;
		public const byte InputOutput_AnalogOutputGet_State_Enabled = 1;

		public const byte InputOutput_AnalogOutputSet_Status_Failed = 0;
		public const byte InputOutput_AnalogOutputSet_Status_Success = 1;

		/// <summary>
		/// Enable field for AnalogOutputEnable. Field and value share the word, so Enable_Enable is
		/// 1 and Enable_Disable is 0.
		/// </summary>
		public const byte InputOutput_AnalogOutputEnable_Enable_Disable = 0;
		public const byte InputOutput_AnalogOutputEnable_Enable_Enable = 1;

		public const byte InputOutput_AnalogOutputEnable_Status_Failed = 0;
		public const byte InputOutput_AnalogOutputEnable_Status_Success = 1;

		/// <summary>
		/// Analog input type: Na 0 and Voltage 1. The State pair below reports Disabled 0 and
		/// Enabled 1.
		/// </summary>
		public const byte InputOutput_AnalogInputInfo_Type_Na = 0;
		public const byte InputOutput_AnalogInputInfo_Type_Voltage = 1;

		public const byte InputOutput_AnalogInputInfo_State_Disabled = 0;
		public const byte InputOutput_AnalogInputInfo_State_Enabled = 1;

		/// <summary>
		/// AnalogInputGet, AnalogInputEnable and both scaling commands report 0 failed / 1 success.
		/// </summary>
		public const byte InputOutput_AnalogInputGet_Status_Failed = 0;
		public const byte InputOutput_AnalogInputGet_Status_Success = 1;

		public const byte InputOutput_AnalogInputEnable_Enable_Disable = 0;
		public const byte InputOutput_AnalogInputEnable_Enable_Enable = 1;

		public const byte InputOutput_AnalogInputEnable_Status_Failed = 0;
		public const byte InputOutput_AnalogInputEnable_Status_Success = 1;

		public const byte InputOutput_AnalogOutputScalingGet_Status_Failed = 0;
		public const byte InputOutput_AnalogOutputScalingGet_Status_Success = 1;

		public const byte InputOutput_AnalogOutputScalingSet_Status_Failed = 0;
		public const byte InputOutput_AnalogOutputScalingSet_Status_Success = 1;

		/// <summary>
		/// The internal Flash outcome pairs use 0 failed / 1 success for Open, Write, Read,
		/// ErasePage and AddressInfo.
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
		/// Parallel marks a state entry as a plain State 0 or a Parallel 1 region.
		/// </summary>
		public const byte Fsm_StateInfo_Parallel_State = 0;
		public const byte Fsm_StateInfo_Parallel_Parallel = 1;

		/// <summary>
		/// ReadLog outcomes Empty 0, Ok 1 and Datalost 2 match the first three DebugLogger
		/// ReadEntries values.
		/// </summary>
		public const byte Fsm_ReadLog_Status_Empty = 0;
		public const byte Fsm_ReadLog_Status_Ok = 1;
		public const byte Fsm_ReadLog_Status_Datalost = 2;

		/// <summary>
		/// Ports A to P map to 0 to 15 in alphabetical order, so a port letter converts by
		/// subtracting 'A'. For port D, 'D' - 'A' = 3, which equals Port_D. Every NautilusGPIO
		/// command that declares Port values uses these same sixteen numbers.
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
		/// ClearOutputPin uses the same port numbering, A 0 through P 15.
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
		/// GPIO pin outcomes invert the usual layout: Ok is 0, PinNotOutput 1 and Na 2. Here a zero
		/// means success.
		/// </summary>
		public const byte NautilusGPIO_ClearOutputPin_Status_Ok = 0;
		public const byte NautilusGPIO_ClearOutputPin_Status_PinNotOutput = 1;
		public const byte NautilusGPIO_ClearOutputPin_Status_Na = 2;

		/// <summary>
		/// SetOutputPin uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// Same three outcomes as ClearOutputPin, Ok 0, PinNotOutput 1 and Na 2.
		/// </summary>
		public const byte NautilusGPIO_SetOutputPin_Status_Ok = 0;
		public const byte NautilusGPIO_SetOutputPin_Status_PinNotOutput = 1;
		public const byte NautilusGPIO_SetOutputPin_Status_Na = 2;

		/// <summary>
		/// ReadPin uses the same port numbering, A 0 through P 15.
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
		/// ReadPin's Status names the pin direction, Output 0 or Input 1, with Na 2 for neither.
		/// The level is in a separate Value field, so a 0 status is a valid output pin, not an
		/// error.
		/// </summary>
		public const byte NautilusGPIO_ReadPin_Status_Output = 0;
		public const byte NautilusGPIO_ReadPin_Status_Input = 1;
		public const byte NautilusGPIO_ReadPin_Status_Na = 2;

		/// <summary>
		/// Pin level, Cleared 0 and Set 1, reported apart from the direction in Status.
		/// </summary>
		public const byte NautilusGPIO_ReadPin_Value_Cleared = 0;
		public const byte NautilusGPIO_ReadPin_Value_Set = 1;

		/// <summary>
		/// ReadPort uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// ReadPort repeats ReadPin's Status (Output 0, Input 1, Na 2) and Value (Cleared 0, Set 1)
		/// numbering. Its receive length is 64, against 2 for a single pin.
		/// </summary>
		public const byte NautilusGPIO_ReadPort_Status_Output = 0;
		public const byte NautilusGPIO_ReadPort_Status_Input = 1;
		public const byte NautilusGPIO_ReadPort_Status_Na = 2;

		public const byte NautilusGPIO_ReadPort_Value_Cleared = 0;
		public const byte NautilusGPIO_ReadPort_Value_Set = 1;

		/// <summary>
		/// ConfigurePin uses the same port numbering, A 0 through P 15.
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
		/// Pin configurations 0–2 are inputs (floating, pull-up, pull-down) and 3–5 are outputs
		/// (open-drain with or without pull-up, then push-pull). A value of 3 or more therefore
		/// names an output setting. ReadPinConfig and ReadPortConfig declare the same six numbers.
		/// </summary>
		public const byte NautilusGPIO_ConfigurePin_Config_InputFloating = 0;
		public const byte NautilusGPIO_ConfigurePin_Config_InputPullUp = 1;
		public const byte NautilusGPIO_ConfigurePin_Config_InputPullDown = 2;
		public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainNoPull = 3;
		public const byte NautilusGPIO_ConfigurePin_Config_OutputOpenDrainPullUp = 4;
		public const byte NautilusGPIO_ConfigurePin_Config_OutputPushPull = 5;

		/// <summary>
		/// ConfigurePin outcomes: Ok 0, NotSupported 1, Na 2, with success at zero.
		/// </summary>
		public const byte NautilusGPIO_ConfigurePin_Status_Ok = 0;
		public const byte NautilusGPIO_ConfigurePin_Status_NotSupported = 1;
		public const byte NautilusGPIO_ConfigurePin_Status_Na = 2;

		/// <summary>
		/// ReadPinConfig uses the same port numbering, A 0 through P 15.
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
		/// Here Na is 1, while the pin-output commands above put Na at 2. A status must be compared
		/// with its own command's constant, not with a shared meaning.
		/// </summary>
		public const byte NautilusGPIO_ReadPinConfig_Status_Ok = 0;
		public const byte NautilusGPIO_ReadPinConfig_Status_Na = 1;

		/// <summary>
		/// Same six configurations as ConfigurePin, inputs 0–2 and outputs 3–5.
		/// </summary>
		public const byte NautilusGPIO_ReadPinConfig_Config_InputFloating = 0;
		public const byte NautilusGPIO_ReadPinConfig_Config_InputPullUp = 1;
		public const byte NautilusGPIO_ReadPinConfig_Config_InputPullDown = 2;
		public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainNoPull = 3;
		public const byte NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainPullUp = 4;
		public const byte NautilusGPIO_ReadPinConfig_Config_OutputPushPull = 5;

		/// <summary>
		/// ReadPortConfig uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// Ok 0 and Na 1, the same as ReadPinConfig.
		/// </summary>
		public const byte NautilusGPIO_ReadPortConfig_Status_Ok = 0;
		public const byte NautilusGPIO_ReadPortConfig_Status_Na = 1;

		/// <summary>
		/// Same six configurations as ConfigurePin, inputs 0–2 and outputs 3–5.
		/// </summary>
		public const byte NautilusGPIO_ReadPortConfig_Config_InputFloating = 0;
		public const byte NautilusGPIO_ReadPortConfig_Config_InputPullUp = 1;
		public const byte NautilusGPIO_ReadPortConfig_Config_InputPullDown = 2;
		public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainNoPull = 3;
		public const byte NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainPullUp = 4;
		public const byte NautilusGPIO_ReadPortConfig_Config_OutputPushPull = 5;

		/// <summary>
		/// ConfigurePinPeriph uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// A pin is either under GPIO control, 0, or handed to a peripheral, 1. The read commands
		/// below use the same two values.
		/// </summary>
		public const byte NautilusGPIO_ConfigurePinPeriph_Config_Gpio = 0;
		public const byte NautilusGPIO_ConfigurePinPeriph_Config_Peripheral = 1;

		/// <summary>
		/// Ok 0 and Na 1, matching the other configuration reads rather than the pin-output
		/// commands.
		/// </summary>
		public const byte NautilusGPIO_ConfigurePinPeriph_Status_Ok = 0;
		public const byte NautilusGPIO_ConfigurePinPeriph_Status_Na = 1;

		/// <summary>
		/// ReadPinPeriph uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// Ok 0 and Na 1, followed by the same Gpio 0 / Peripheral 1 values as ConfigurePinPeriph.
		/// </summary>
		public const byte NautilusGPIO_ReadPinPeriph_Status_Ok = 0;
		public const byte NautilusGPIO_ReadPinPeriph_Status_Na = 1;

		public const byte NautilusGPIO_ReadPinPeriph_Config_Gpio = 0;
		public const byte NautilusGPIO_ReadPinPeriph_Config_Peripheral = 1;

		/// <summary>
		/// ReadPortPeriph uses the same port numbering, A 0 through P 15.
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

		/// <summary>
		/// Ok 0 and Na 1, followed by the same Gpio 0 / Peripheral 1 values as ConfigurePinPeriph.
		/// </summary>
		public const byte NautilusGPIO_ReadPortPeriph_Status_Ok = 0;
		public const byte NautilusGPIO_ReadPortPeriph_Status_Na = 1;

		public const byte NautilusGPIO_ReadPortPeriph_Config_Gpio = 0;
		public const byte NautilusGPIO_ReadPortPeriph_Config_Peripheral = 1;

		/// <summary>
		/// CodecControl reverses the common pair: Ok is 0 and Failed is 1 for Read, Write,
		/// ReadArray, WriteArray and Reset. A check written for the 0-means-failed layout would
		/// report every successful codec call as a failure.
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
		/// Watchdog state, Disabled 0 and Enabled 1. It describes the current setting, not the
		/// outcome of a call.
		/// </summary>
		public const byte SelfTest_WatchdogInfo_State_Disabled = 0;
		public const byte SelfTest_WatchdogInfo_State_Enabled = 1;

		/// <summary>
		/// SafeModeInfo and RunAwayTest both report Normal 0 or Safemode 1, and both have a receive
		/// length of 81.
		/// </summary>
		public const byte SelfTest_SafeModeInfo_State_Normal = 0;
		public const byte SelfTest_SafeModeInfo_State_Safemode = 1;

		/// <summary>
		/// Firmware support is reported as Unsupported 0 or Supported 1, with no separate failure
		/// value.
		/// </summary>
		public const byte SelfTest_DeviceFirmwareVersion_Status_Unsupported = 0;
		public const byte SelfTest_DeviceFirmwareVersion_Status_Supported = 1;

		/// <summary>
		/// Integrity has three states: Pending 0, Ok 1, Fail 2. A zero means the result is not yet
		/// known, so only 2 signals a failed check.
		/// </summary>
		public const byte SelfTest_DeviceIntegrity_Status_Pending = 0;
		public const byte SelfTest_DeviceIntegrity_Status_Ok = 1;
		public const byte SelfTest_DeviceIntegrity_Status_Fail = 2;

		public const byte SelfTest_RunAwayTest_State_Normal = 0;
		public const byte SelfTest_RunAwayTest_State_Safemode = 1;

		/// <summary>
		/// SPI mode values equal the mode number, so SPI mode 2 is sent as 2.
		/// </summary>
		public const byte Spi_Open_Mode_Mode0 = 0;
		public const byte Spi_Open_Mode_Mode1 = 1;
		public const byte Spi_Open_Mode_Mode2 = 2;
		public const byte Spi_Open_Mode_Mode3 = 3;

		/// <summary>
		/// Spi Open reports 0 failed / 1 success, and IsOpen reports Closed 0 or Open 1 as a state
		/// rather than an outcome.
		/// </summary>
		public const byte Spi_Open_Status_Failed = 0;
		public const byte Spi_Open_Status_Success = 1;

		public const byte Spi_IsOpen_Status_Closed = 0;
		public const byte Spi_IsOpen_Status_Open = 1;

		/// <summary>
		/// Transfer, Transmit and Receive share 0 failed / 1 success. Transfer and Receive have
		/// receive lengths of 257, and Transmit has 1.
		/// </summary>
		public const byte Spi_Transfer_Status_Failed = 0;
		public const byte Spi_Transfer_Status_Success = 1;

		public const byte Spi_Transmit_Status_Failed = 0;
		public const byte Spi_Transmit_Status_Success = 1;

		public const byte Spi_Receive_Status_Failed = 0;
		public const byte Spi_Receive_Status_Success = 1;

		/// <summary>
		/// SettingsInterface outcome pairs use 0 failed / 1 success for the write, read, restore,
		/// open, close and size commands.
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
		/// All collections
		/// </summary>
		public const byte SettingsInterface_Validate_Collection_All = 255; // 0xFF

		/// <summary>
		/// Validate has three outcomes: Invalid 0, Valid 1, Inaccessible 2. Zero means the data was
		/// checked and found invalid, while 2 is a separate outcome, so not every non-Valid result
		/// is Invalid.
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
		/// ExternalFlash outcome pairs use 0 failed / 1 success.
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
		/// ReadJedec adds Unsupported at 2, so a result other than Success is not necessarily
		/// Failed.
		/// </summary>
		public const byte ExternalFlash_ReadJedec_Status_Failed = 0;
		public const byte ExternalFlash_ReadJedec_Status_Success = 1;
		public const byte ExternalFlash_ReadJedec_Status_Unsupported = 2;

		/// <summary>
		/// Cannot create another stream, resources exceeded
		/// </summary>
		public const byte MapxControl_CreateStream_Stream_Failed = 255; // 0xFF

		/// <summary>
		/// MapxControl WriteRegister, Open, GetVersion and ReadRegister report 0 failed / 1
		/// success. CreateStream instead reports failure as 255 in its stream value.
		/// </summary>
		public const byte MapxControl_WriteRegister_Status_Failed = 0;
		public const byte MapxControl_WriteRegister_Status_Success = 1;

		public const byte MapxControl_Open_Status_Failed = 0;
		public const byte MapxControl_Open_Status_Success = 1;

		public const byte MapxControl_GetVersion_Status_Failed = 0;
		public const byte MapxControl_GetVersion_Status_Success = 1;

		public const byte MapxControl_ReadRegister_Status_Failed = 0;
		public const byte MapxControl_ReadRegister_Status_Success = 1;

		/// <summary>
		/// Protocol successfully opened
		/// </summary>
		public const byte Pif2_Open_Status_Success = 0;
		/// <summary>
		/// Failed to open protocol
		/// </summary>
		public const byte Pif2_Open_Status_Failed = 1;

		/// <summary>
		/// Success
		/// </summary>
		public const byte Pif2_GetStatus_Status_Ok = 0;
		/// <summary>
		/// CRC error
		/// </summary>
		public const byte Pif2_GetStatus_Status_CrcErrorHeader = 1;
		/// <summary>
		/// CRC error
		/// </summary>
		public const byte Pif2_GetStatus_Status_CrcErrorPayload = 2;
		/// <summary>
		/// Protocol not enabled
		/// </summary>
		public const byte Pif2_GetStatus_Status_ProtocolNotEnabled = 3;
		/// <summary>
		/// Invalid header
		/// </summary>
		public const byte Pif2_GetStatus_Status_InvalidHeader = 4;
		/// <summary>
		/// Route error
		/// </summary>
		public const byte Pif2_GetStatus_Status_RouteError = 5;
		/// <summary>
		/// Transfer mode and Payload size error
		/// </summary>
		public const byte Pif2_GetStatus_Status_TransferModeVsPayload = 6;
		/// <summary>
		/// Transfer mode and Payload address error
		/// </summary>
		public const byte Pif2_GetStatus_Status_TransferModeVsAddress = 7;
		/// <summary>
		/// Timeout on primary MCU
		/// </summary>
		public const byte Pif2_GetStatus_Status_TimeoutMcu = 8;
		/// <summary>
		/// Timeout on secondary MCU (usually I2C)
		/// </summary>
		public const byte Pif2_GetStatus_Status_TimeoutI2c = 9;
		/// <summary>
		/// NACK on primary MCU
		/// </summary>
		public const byte Pif2_GetStatus_Status_Nack = 10;
		/// <summary>
		/// Buffer size error
		/// </summary>
		public const byte Pif2_GetStatus_Status_BufferSize = 11;
		/// <summary>
		/// No status
		/// </summary>
		public const byte Pif2_GetStatus_Status_NoStatus = 12;
		/// <summary>
		/// Reset command was executed
		/// </summary>
		public const byte Pif2_GetStatus_Status_ResetCmd = 13;
		/// <summary>
		/// Detailed error is not specified
		/// </summary>
		public const byte Pif2_GetStatus_Status_UnspecifiedError = 20;
		/// <summary>
		/// Protocol not open
		/// </summary>
		public const byte Pif2_GetStatus_Status_NotOpen = 100;
		/// <summary>
		/// NACK on I2C bus
		/// </summary>
		public const byte Pif2_GetStatus_Status_I2cNack = 101;
		/// <summary>
		/// CRC error
		/// </summary>
		public const byte Pif2_GetStatus_Status_CrcError = 102;
		/// <summary>
		/// Sequence error
		/// </summary>
		public const byte Pif2_GetStatus_Status_SeqError = 103;
		/// <summary>
		/// Sequence timeout
		/// </summary>
		public const byte Pif2_GetStatus_Status_SeqTimeout = 104;
		/// <summary>
		/// Error in sequence operation or FW
		/// </summary>
		public const byte Pif2_GetStatus_Status_FwOpError = 105;

		/// <summary>
		/// Pif2 I2C outcomes put Ok at 0, like the other Pif2 status values, followed by NotOpen 1,
		/// length out of range 2 and bus failure 3.
		/// </summary>
		public const byte Pif2_I2CRead_Status_Ok = 0;
		public const byte Pif2_I2CRead_Status_Pif2NotOpen = 1;
		public const byte Pif2_I2CRead_Status_ReadLengthOutOfRange = 2;
		public const byte Pif2_I2CRead_Status_ReadI2cFailed = 3;

		/// <summary>
		/// Same layout as I2CRead, with WriteLengthOutOfRange at 2 and WriteI2cFailed at 3.
		/// </summary>
		public const byte Pif2_I2CWrite_Status_Ok = 0;
		public const byte Pif2_I2CWrite_Status_Pif2NotOpen = 1;
		public const byte Pif2_I2CWrite_Status_WriteLengthOutOfRange = 2;
		public const byte Pif2_I2CWrite_Status_WriteI2cFailed = 3;

		/// <summary>
		/// WriteRead skips 2 and shifts its failures: WriteLengthOutOfRange is 3 here but 2 for
		/// I2CWrite. The same name therefore has different numbers in different commands, and each
		/// must be compared with its own command's constant.
		/// </summary>
		public const byte Pif2_I2CWriteRead_Status_Ok = 0;
		public const byte Pif2_I2CWriteRead_Status_Pif2NotOpen = 1;
		public const byte Pif2_I2CWriteRead_Status_WriteLengthOutOfRange = 3;
		public const byte Pif2_I2CWriteRead_Status_ReadLengthOutOfRange = 4;
		public const byte Pif2_I2CWriteRead_Status_WriteI2cFailed = 5;
		public const byte Pif2_I2CWriteRead_Status_ReadI2cFailed = 6;

		#endregion

		#region Opcodes

		/// <summary>
		/// Opcode_protocol has the value 0x00, the same as Opcode_Info. These and every opcode
		/// below are private, so only members of EnlilProtocol can use them.
		/// </summary>
		private const byte Opcode_protocol = 0x00;

		/// <summary>
		/// Each group opcode is followed by its commands' sub-opcodes. Sub-opcode numbering
		/// restarts in every group, so 0x01 is ServiceSetAutoPowerOff here but AuroraReadStatus and
		/// BootRunImage elsewhere. A command is identified only by the group and sub-opcode
		/// together.
		/// </summary>
		private const byte Opcode_Service = 0x80;
		private const byte Opcode_ServiceSetAutoPowerOff = 0x01;
		private const byte Opcode_ServiceGetAutoPowerOff = 0x02;
		private const byte Opcode_ServiceIndicateFirmwareUpgrade = 0x03;
		/// <summary>
		/// The Service I2C and DAC sub-opcodes continue at 0x11 rather than 0x04, so this group's
		/// numbers are not contiguous.
		/// </summary>
		private const byte Opcode_ServiceI2cRead = 0x11;
		private const byte Opcode_ServiceI2cWrite = 0x12;
		private const byte Opcode_ServiceConfigureDac = 0x13;

		/// <summary>
		/// Aurora group 0x24 has eighteen sub-opcodes, 0x00 to 0x11, with no gaps. Reset (0x0d) and
		/// Halt (0x11) declare no outcome constants and have receive lengths of 0.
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
		private const byte Opcode_AuroraReset = 0x0d;
		private const byte Opcode_AuroraSetSpiResetEnable = 0x0e;
		private const byte Opcode_AuroraSpiReset = 0x0f;
		private const byte Opcode_AuroraSetSpiBitRate = 0x10;
		private const byte Opcode_AuroraHalt = 0x11;

		/// <summary>
		/// AuroraSystem sub-opcodes are spaced 16 apart: 0x00, 0x10, 0x20.
		/// </summary>
		private const byte Opcode_AuroraSystem = 0x25;
		private const byte Opcode_AuroraSystemGetStatus = 0x00;
		private const byte Opcode_AuroraSystemInfoVersion = 0x10;
		private const byte Opcode_AuroraSystemTestEcho = 0x20;

		/// <summary>
		/// AuroraConnection sub-opcodes start at 0x01, not 0x00.
		/// </summary>
		private const byte Opcode_AuroraConnection = 0x27;
		private const byte Opcode_AuroraConnectionMicVolChange = 0x01;
		private const byte Opcode_AuroraConnectionMicVolChangeRel = 0x02;
		private const byte Opcode_AuroraConnectionMasterStart = 0x03;

		/// <summary>
		/// Gatt group value 0x28 sits between AuroraConnection 0x27 and AudioManager 0x29.
		/// </summary>
		private const byte Opcode_AuroraGatt = 0x28;

		/// <summary>
		/// AudioManager runs from 0x00 to 0x0c. ClearMAPXCommandList (0x09) declares no outcome
		/// pair and has a receive length of 0.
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
		private const byte Opcode_AudioManagerClearMAPXCommandList = 0x09;
		private const byte Opcode_AudioManagerAddMAPXRoute = 0x0a;
		private const byte Opcode_AudioManagerAddMAPXClearRoutes = 0x0b;
		private const byte Opcode_AudioManagerAddMAPXWriteRegister = 0x0c;

		/// <summary>
		/// AuroraSettings runs from 0x00 to 0x0e, with InfoVersion at 0x00.
		/// </summary>
		private const byte Opcode_AuroraSettings = 0x2a;
		private const byte Opcode_AuroraSettingsInfoVersion = 0x00;
		private const byte Opcode_AuroraSettingsStartI2sLoopBack = 0x01;
		private const byte Opcode_AuroraSettingsStopI2sLoopBack = 0x02;
		private const byte Opcode_AuroraSettingsStart = 0x03;
		private const byte Opcode_AuroraSettingsStop = 0x04;
		private const byte Opcode_AuroraSettingsEnableContinuousTx = 0x05;
		private const byte Opcode_AuroraSettingsDisableContinuousTx = 0x06;
		private const byte Opcode_AuroraSettingsWriteBdAddr = 0x07;
		private const byte Opcode_AuroraSettingsPreReadBdAddr = 0x08;
		private const byte Opcode_AuroraSettingsReadBdAddr = 0x09;
		private const byte Opcode_AuroraSettingsCommitRF3FrequencyTrim = 0x0a;
		private const byte Opcode_AuroraSettingsCommitDtmAutoTest = 0x0b;
		private const byte Opcode_AuroraSettingsSetGeckoDefaultParameters = 0x0c;
		private const byte Opcode_AuroraSettingsUpdatePaRegister = 0x0d;
		private const byte Opcode_AuroraSettingsSetGtlMode = 0x0e;

		/// <summary>
		/// TestModule runs from 0x00 to 0x03 under group 0x2f.
		/// </summary>
		private const byte Opcode_TestModule = 0x2f;
		private const byte Opcode_TestModuleSetContentTestPattern = 0x00;
		private const byte Opcode_TestModuleResetAurora = 0x01;
		private const byte Opcode_TestModuleResetMAPX = 0x02;
		private const byte Opcode_TestModuleReceivedPairingEvent = 0x03;

		/// <summary>
		/// BLEControl, group 0x31, declares a single command at 0x00.
		/// </summary>
		private const byte Opcode_BLEControl = 0x31;
		private const byte Opcode_BLEControlClearPairings = 0x00;

		/// <summary>
		/// AuroraAudio is 0x26 although it is declared after BLEControl 0x31. Declaration order of
		/// constants has no effect. Its sub-opcodes jump from 0x01 to 0x10 and run contiguously to
		/// 0x1e.
		/// </summary>
		private const byte Opcode_AuroraAudio = 0x26;
		private const byte Opcode_AuroraAudioInfoVersion = 0x00;
		private const byte Opcode_AuroraAudioInfoCompatibility = 0x01;
		private const byte Opcode_AuroraAudioAudioReset = 0x10;
		private const byte Opcode_AuroraAudioAudioSetupAudioInput = 0x11;
		private const byte Opcode_AuroraAudioAudioClearAudioInput = 0x12;
		private const byte Opcode_AuroraAudioAudioMixerOutConfig = 0x13;
		private const byte Opcode_AuroraAudioAudioPlay = 0x14;
		private const byte Opcode_AuroraAudioAudioMute = 0x15;
		private const byte Opcode_AuroraAudioAudioStartOutputI2S = 0x16;
		private const byte Opcode_AuroraAudioAudioStopOutputI2S = 0x17;
		private const byte Opcode_AuroraAudioAudioStartOutputOBLE = 0x18;
		private const byte Opcode_AuroraAudioAudioStopOutputOBLE = 0x19;
		private const byte Opcode_AuroraAudioAudioStartOutputDDC = 0x1a;
		private const byte Opcode_AuroraAudioAudioStopOutputDDC = 0x1b;
		private const byte Opcode_AuroraAudioAudioSetSampleRate = 0x1c;
		private const byte Opcode_AuroraAudioAudioGetErrorEventCode = 0x1d;
		private const byte Opcode_AuroraAudioAudioSetOutputContent = 0x1e;
		/// <summary>
		/// DebugOutput sits at 0x80, well above the other AuroraAudio sub-opcodes, and has a
		/// receive length of 0.
		/// </summary>
		private const byte Opcode_AuroraAudioDebugOutput = 0x80;

		/// <summary>
		/// Boot runs from 0x00 to 0x07 under group 0x01.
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
		/// Info runs from 0x00 to 0x0a under group 0x00, the same group value as Opcode_protocol.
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
		/// Button, group 0x0b, has four sub-opcodes from 0x00 to 0x03.
		/// </summary>
		private const byte Opcode_Button = 0x0b;
		private const byte Opcode_ButtonCount = 0x00;
		private const byte Opcode_ButtonGet = 0x01;
		private const byte Opcode_ButtonSet = 0x02;
		private const byte Opcode_ButtonSetMultiple = 0x03;

		/// <summary>
		/// DebugLogger, group 0x0c, runs from 0x00 to 0x07.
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
		/// InputOutput sub-opcodes skip 0x05 between AnalogInputCount 0x04 and AnalogInputInfo
		/// 0x06. The next free value cannot be inferred from the number of commands.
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
		/// Flash starts with Open at 0x00, so its Write is 0x03 and Read 0x04. ExternalFlash below
		/// puts Write at 0x02 and Read at 0x03, so same-named sub-opcodes must not be copied
		/// between the two groups.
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
		/// Fsm, group 0x10, runs from 0x00 to 0x05.
		/// </summary>
		private const byte Opcode_Fsm = 0x10;
		private const byte Opcode_FsmCount = 0x00;
		private const byte Opcode_FsmInfo = 0x01;
		private const byte Opcode_FsmStateInfo = 0x02;
		private const byte Opcode_FsmActiveStateNames = 0x03;
		private const byte Opcode_FsmActiveStates = 0x04;
		private const byte Opcode_FsmReadLog = 0x05;

		/// <summary>
		/// NautilusGPIO sub-opcodes start at 0x01 and run to 0x0c.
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
		/// CodecControl sub-opcodes start at 0x01 and run to 0x05.
		/// </summary>
		private const byte Opcode_CodecControl = 0x03;
		private const byte Opcode_CodecControlRead = 0x01;
		private const byte Opcode_CodecControlWrite = 0x02;
		private const byte Opcode_CodecControlReadArray = 0x03;
		private const byte Opcode_CodecControlWriteArray = 0x04;
		private const byte Opcode_CodecControlReset = 0x05;

		/// <summary>
		/// SelfTest, group 0x11, runs from 0x00 to 0x07.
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
		/// Spi runs from 0x00 to 0x06. Close and EndPartial declare no outcome constants and have
		/// receive lengths of 0.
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
		/// SettingsInterface runs from 0x00 to 0x07 in this block and continues below.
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

		/// <summary>
		/// This block continues the SettingsInterface numbering at 0x08 to 0x0B. Upper-case hex
		/// digits give the same values as lower-case.
		/// </summary>
		private const byte Opcode_SettingsInterfaceOpen = 0x08;
		private const byte Opcode_SettingsInterfaceClose = 0x09;
		private const byte Opcode_SettingsInterfaceReadCollectionSize = 0x0A;
		private const byte Opcode_SettingsInterfaceReadKeySize = 0x0B;

		/// <summary>
		/// ExternalFlash, group 0x09, has no Open command, so its numbering starts with PageCount
		/// at 0x00.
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
		/// MapxControl, group 0x2c, runs from 0x00 to 0x07.
		/// </summary>
		private const byte Opcode_MapxControl = 0x2c;
		private const byte Opcode_MapxControlCreateStream = 0x00;
		private const byte Opcode_MapxControlClearRouting = 0x01;
		private const byte Opcode_MapxControlWriteRegister = 0x02;
		private const byte Opcode_MapxControlOpen = 0x03;
		private const byte Opcode_MapxControlClose = 0x04;
		private const byte Opcode_MapxControlGetVersion = 0x05;
		private const byte Opcode_MapxControlClearAll = 0x06;
		private const byte Opcode_MapxControlReadRegister = 0x07;

		/// <summary>
		/// Pif2, group 0x30, starts at 0x01 and runs to 0x15, twenty-one sub-opcodes.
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

		#endregion // Opcodes

		#region Receive message lengths

		/// <summary>
		/// Receive lengths are named LengthRecv_ plus the opcode name without its Opcode_ prefix,
		/// one per command. They are typed int because several exceed a byte's maximum of 255, for
		/// example 257 and 258. Fifteen commands have a length of 0, including SetAutoPowerOff,
		/// InfoPing, SpiClose and Pif2Close.
		/// </summary>
		private const int LengthRecv_ServiceSetAutoPowerOff = 0;
		private const int LengthRecv_ServiceGetAutoPowerOff = 1;
		private const int LengthRecv_ServiceIndicateFirmwareUpgrade = 0;
		/// <summary>
		/// 257 is the most common large length. Twelve commands share it, among them
		/// ServiceI2cRead, FlashRead, SpiTransfer, SpiReceive, ExternalFlashRead and the Pif2
		/// reads.
		/// </summary>
		private const int LengthRecv_ServiceI2cRead = 257;
		private const int LengthRecv_ServiceI2cWrite = 1;
		private const int LengthRecv_ServiceConfigureDac = 1;
		/// <summary>
		/// ReadChipId, at 12, and ReadStatus, at 9, are the only Aurora commands below 100 with a
		/// length above 2.
		/// </summary>
		private const int LengthRecv_AuroraReadChipId = 12;
		private const int LengthRecv_AuroraReadStatus = 9;
		private const int LengthRecv_AuroraWriteClearInterrupt = 1;
		private const int LengthRecv_AuroraWriteCmdDataWritten = 1;
		private const int LengthRecv_AuroraWriteReqFreeSize = 1;
		private const int LengthRecv_AuroraWriteReqMaxSize = 1;
		private const int LengthRecv_AuroraWriteFifo = 1;
		/// <summary>
		/// The largest Aurora lengths are ReadFifo at 129 and ReadEndpoint at 127. AuroraSystem
		/// TestEcho below is 122.
		/// </summary>
		private const int LengthRecv_AuroraReadFifo = 129;
		private const int LengthRecv_AuroraStart = 1;
		private const int LengthRecv_AuroraStop = 1;
		private const int LengthRecv_AuroraWriteMessage = 1;
		/// <summary>
		/// WriteEndpoint is the only Aurora write with a length of 2; every other Aurora write has
		/// 1.
		/// </summary>
		private const int LengthRecv_AuroraWriteEndpoint = 2;
		private const int LengthRecv_AuroraReadEndpoint = 127;
		/// <summary>
		/// AuroraReset and AuroraHalt both have a length of 0.
		/// </summary>
		private const int LengthRecv_AuroraReset = 0;
		private const int LengthRecv_AuroraSetSpiResetEnable = 1;
		private const int LengthRecv_AuroraSpiReset = 1;
		private const int LengthRecv_AuroraSetSpiBitRate = 1;
		private const int LengthRecv_AuroraHalt = 0;
		private const int LengthRecv_AuroraSystemGetStatus = 1;
		private const int LengthRecv_AuroraSystemInfoVersion = 2;
		private const int LengthRecv_AuroraSystemTestEcho = 122;
		private const int LengthRecv_AuroraConnectionMicVolChange = 1;
		private const int LengthRecv_AuroraConnectionMicVolChangeRel = 1;
		private const int LengthRecv_AuroraConnectionMasterStart = 1;
		/// <summary>
		/// Every AudioManager length is 1 except ClearMAPXCommandList, which is 0.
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
		private const int LengthRecv_AudioManagerClearMAPXCommandList = 0;
		private const int LengthRecv_AudioManagerAddMAPXRoute = 1;
		private const int LengthRecv_AudioManagerAddMAPXClearRoutes = 1;
		private const int LengthRecv_AudioManagerAddMAPXWriteRegister = 1;
		/// <summary>
		/// Every AuroraSettings length is 1 except InfoVersion at 2 and ReadBdAddr at 8.
		/// </summary>
		private const int LengthRecv_AuroraSettingsInfoVersion = 2;
		private const int LengthRecv_AuroraSettingsStartI2sLoopBack = 1;
		private const int LengthRecv_AuroraSettingsStopI2sLoopBack = 1;
		private const int LengthRecv_AuroraSettingsStart = 1;
		private const int LengthRecv_AuroraSettingsStop = 1;
		private const int LengthRecv_AuroraSettingsEnableContinuousTx = 1;
		private const int LengthRecv_AuroraSettingsDisableContinuousTx = 1;
		private const int LengthRecv_AuroraSettingsWriteBdAddr = 1;
		private const int LengthRecv_AuroraSettingsPreReadBdAddr = 1;
		private const int LengthRecv_AuroraSettingsReadBdAddr = 8;
		private const int LengthRecv_AuroraSettingsCommitRF3FrequencyTrim = 1;
		private const int LengthRecv_AuroraSettingsCommitDtmAutoTest = 1;
		private const int LengthRecv_AuroraSettingsSetGeckoDefaultParameters = 1;
		private const int LengthRecv_AuroraSettingsUpdatePaRegister = 1;
		private const int LengthRecv_AuroraSettingsSetGtlMode = 1;
		private const int LengthRecv_TestModuleSetContentTestPattern = 1;
		private const int LengthRecv_TestModuleResetAurora = 1;
		private const int LengthRecv_TestModuleResetMAPX = 1;
		private const int LengthRecv_TestModuleReceivedPairingEvent = 1;
		private const int LengthRecv_BLEControlClearPairings = 1;
		/// <summary>
		/// AuroraAudio lengths are 2 or 3 for the paired InStatus/Status commands and 1 for the
		/// single-outcome ones. InfoVersion, GetErrorEventCode and DebugOutput fall outside that
		/// pattern with 2, 2 and 0.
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
		/// Every Boot length is 1 except ReadBootFlags at 54.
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
		/// Info lengths: Ping 0, Vendor, Product and ReadUniqueId 16, Board and Name 32, Build 80,
		/// Version 4, and the two version queries after Name 3.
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
		/// Button lengths: Count 4, Get 41, Set 1, SetMultiple 4.
		/// </summary>
		private const int LengthRecv_ButtonCount = 4;
		private const int LengthRecv_ButtonGet = 41;
		private const int LengthRecv_ButtonSet = 1;
		private const int LengthRecv_ButtonSetMultiple = 4;
		/// <summary>
		/// Info and SourceInfo are 32 each, and ReadEntries at 258 is one of only two lengths of
		/// 258, the other being Fsm ReadLog.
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
		/// Output and input counts are both 4, and AnalogOutputGet, at 30, exceeds AnalogInputInfo,
		/// at 26.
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
		/// PageCount 4, PageInfo 12, Read 257 and AddressInfo 13 are the same as their
		/// ExternalFlash counterparts.
		/// </summary>
		private const int LengthRecv_FlashOpen = 1;
		private const int LengthRecv_FlashPageCount = 4;
		private const int LengthRecv_FlashPageInfo = 12;
		private const int LengthRecv_FlashWrite = 1;
		private const int LengthRecv_FlashRead = 257;
		private const int LengthRecv_FlashErasePage = 1;
		private const int LengthRecv_FlashAddressInfo = 13;
		/// <summary>
		/// ActiveStateNames is 256, one less than the common 257, and ReadLog is 258.
		/// </summary>
		private const int LengthRecv_FsmCount = 2;
		private const int LengthRecv_FsmInfo = 38;
		private const int LengthRecv_FsmStateInfo = 71;
		private const int LengthRecv_FsmActiveStateNames = 256;
		private const int LengthRecv_FsmActiveStates = 64;
		private const int LengthRecv_FsmReadLog = 258;
		/// <summary>
		/// Single-pin reads have length 2 and whole-port reads 64. Every command that changes a pin
		/// has 1.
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
		/// ReadArray is 17, and the other CodecControl commands have 1 or 2.
		/// </summary>
		private const int LengthRecv_CodecControlRead = 2;
		private const int LengthRecv_CodecControlWrite = 1;
		private const int LengthRecv_CodecControlReadArray = 17;
		private const int LengthRecv_CodecControlWriteArray = 1;
		private const int LengthRecv_CodecControlReset = 1;
		/// <summary>
		/// WatchdogTest and SafeModeTest have a length of 0. SafeModeInfo and RunAwayTest share 81.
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
		/// Close and EndPartial are 0. Transfer and Receive are 257.
		/// </summary>
		private const int LengthRecv_SpiOpen = 1;
		private const int LengthRecv_SpiClose = 0;
		private const int LengthRecv_SpiIsOpen = 1;
		private const int LengthRecv_SpiTransfer = 257;
		private const int LengthRecv_SpiTransmit = 1;
		private const int LengthRecv_SpiReceive = 257;
		private const int LengthRecv_SpiEndPartial = 0;
		/// <summary>
		/// SettingsInterface writes have 1, Read has 5, both array reads have 257, and ReadKeySize
		/// has 9.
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
		/// ExternalFlash adds GetPageCrc at 5 and ReadJedec at 4 to the lengths it shares with
		/// Flash.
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
		/// ClearRouting, Close and ClearAll have a length of 0. GetVersion has 5 and ReadRegister
		/// 3.
		/// </summary>
		private const int LengthRecv_MapxControlCreateStream = 1;
		private const int LengthRecv_MapxControlClearRouting = 0;
		private const int LengthRecv_MapxControlWriteRegister = 1;
		private const int LengthRecv_MapxControlOpen = 1;
		private const int LengthRecv_MapxControlClose = 0;
		private const int LengthRecv_MapxControlGetVersion = 5;
		private const int LengthRecv_MapxControlClearAll = 0;
		private const int LengthRecv_MapxControlReadRegister = 3;
		/// <summary>
		/// Pif2 lengths are 1 for writes and controls and 257 for the NVRAM, file, RAM and I2C
		/// reads. GetId is 12, GetTargetParams 10, GetFileInfo 8 and GetFileSystemInfo 7.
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

		#endregion // Receive message lengths

		#endregion // Enums and constants
	}
}
