/*
 * Names the byte codes the device protocol uses for its asynchronous replies and events.
 * DeviceTypes holds the area byte, Messages holds the reply id within an area, and Events holds
 * the ids of the CSR BCSP link events. Messages reuses the same byte in several areas, so a reply
 * is identified only by the pair of area byte and message id, never by the message id alone.
 */
using System;

namespace Galmeria.Cosmos
{
    public partial class OlympusProtocol
    {
        /// <summary>
        /// Area byte of the asynchronous replies and events (the first opcode byte of the area's
        /// requests).
        /// </summary>
        private enum DeviceTypes : byte
        {
            /// <summary>
            /// Every member has an explicit value, so the members can be reordered freely. The
            /// values are not contiguous, and any other byte cast to DeviceTypes keeps its number
            /// without a name.
            /// </summary>
            Aurora_System_Info = 0x25,
            Aurora_Audio = 0x26,
            Aurora_Connection_Info = 0x27,
            AudioManger = 0x29,
            Aurora_Settings = 0x2A,
            Aurora_DTMTest = 0x35,
            CsrBcsp = 0x19,
        }

        /// <summary>
        /// Message id of a reply within its area: the second opcode byte of the request it answers.
        /// </summary>
        private enum Messages : byte
        {
            AudioManagerClose = 0x08,
            AudioManagerConfigure = 0x06,
            AudioManagerOpen = 0x07,
            AudioManagerRequest = 0x09,
            /// <summary>
            /// Values repeat across areas: 0x00 is also Aurora_Audio_InfoVersion and
            /// Aurora_Settings_InfoVersion. So Messages.AudioManagerReset ==
            /// Messages.Aurora_Audio_InfoVersion is true, and ToString on a 0x00 value gives only
            /// one of those names, not necessarily the one for the reply's area.
            /// </summary>
            AudioManagerReset = 0x00,
            AudioManagerStart = 0x01,
            AudioManagerStop = 0x02,
            Aurora_Audio_AudioClearAudioInput = 0x12,
            Aurora_Audio_AudioGetOutputContent = 0x1F,
            Aurora_Audio_AudioGetSampleRate = 0x1D,
            Aurora_Audio_AudioMixerOutConfig = 0x13,
            Aurora_Audio_AudioMute = 0x15,
            Aurora_Audio_AudioPlay = 0x14,
            Aurora_Audio_AudioReset = 0x10,
            Aurora_Audio_AudioSetOutputContent = 0x1E,
            Aurora_Audio_AudioSetSampleRate = 0x1C,
            Aurora_Audio_AudioSetupAudioInput = 0x11,
            Aurora_Audio_AudioStartOutputDDC = 0x1A,
            Aurora_Audio_AudioStartOutputI2S = 0x16,
            Aurora_Audio_AudioStartOutputOBLE = 0x18,
            Aurora_Audio_AudioStopOutputDDC = 0x1B,
            Aurora_Audio_AudioStopOutputI2S = 0x17,
            Aurora_Audio_AudioStopOutputOBLE = 0x19,
            Aurora_Audio_InfoCompatibility = 0x01,
            Aurora_Audio_InfoVersion = 0x00,
            Aurora_Connection_Info_AuroraFWVersion = 0x0A,
            Aurora_DTMTest_EndTest = 0x03,
            Aurora_DTMTest_Start = 0x05,
            Aurora_DTMTest_StartRxTest = 0x02,
            /// <summary>
            /// 0x01 is shared by four members: AudioManagerStart, Aurora_Audio_InfoCompatibility,
            /// this one and Aurora_Settings_StartI2sLoopBack. A switch on Messages cannot have case
            /// labels for two of them, because equal constant values collide as duplicate labels.
            /// </summary>
            Aurora_DTMTest_StartTxTest = 0x01,
            Aurora_DTMTest_StopTest = 0x04,
            Aurora_Settings_CommitDtmAutoTest = 0x0B,
            Aurora_Settings_CommitRF3FrequencyTrim = 0x0A,
            Aurora_Settings_ConfigureAudioSpi = 0x1E,
            Aurora_Settings_ControlCoexPins = 0x21,
            Aurora_Settings_DisableContinuousTx = 0x0D,
            Aurora_Settings_EnableBoundaryScan = 0x15,
            Aurora_Settings_EnableContinuousTx = 0x0C,
            Aurora_Settings_InfoVersion = 0x00,
            Aurora_Settings_PreReadBdAddr = 0x06,
            Aurora_Settings_ReadBdAddr = 0x07,
            Aurora_Settings_ReadMicLevelCalibResult = 0x23,
            Aurora_Settings_ReadMicLevelIDXCalibResult = 0x24,
            Aurora_Settings_ReadMicMatchBandXCalibResult = 0x22,
            Aurora_Settings_SetGeckoDefaultParameters = 0x16,
            Aurora_Settings_Start = 0x03,
            Aurora_Settings_StartI2sLoopBack = 0x01,
            Aurora_Settings_StartMICtoI2S = 0x1A,
            Aurora_Settings_StartMicLevelCalibration = 0x1C,
            Aurora_Settings_StartMicMatchCalibration = 0x11,
            Aurora_Settings_Stop = 0x04,
            Aurora_Settings_StopI2sLoopBack = 0x02,
            Aurora_Settings_StopMICtoI2S = 0x1B,
            Aurora_Settings_StopMicCalibrationAndCommit = 0x12,
            Aurora_Settings_StopMicLevelCalibrationAndCommit = 0x1D,
            Aurora_Settings_UpdatePaRegister = 0x17,
            Aurora_Settings_WriteBdAddr = 0x05,
            Aurora_System_Info_Version = 0x10,
            Aurora_System_Test_Echo = 0x20,
        }

        /// <summary>
        /// Event id of the CSR BCSP link events.
        /// </summary>
        private enum Events : byte
        {
            /// <summary>
            /// Events has its own value space, and 0x04 is also three Messages values
            /// (AudioManagerStop, Aurora_DTMTest_StopTest, Aurora_Settings_Stop). A byte therefore
            /// means something only once it is known which of the two enums to read it as.
            /// </summary>
            CSR_Bcsp_LinkStatus = 0x04,
            CSR_Bcsp_HciEvent = 0x07,
            CSR_Bcsp_VmEvent = 0x0B,
            CSR_Bcsp_DebugEvent = 0x0D,
        }
    }
}
