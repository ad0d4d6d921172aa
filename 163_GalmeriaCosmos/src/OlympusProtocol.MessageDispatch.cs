/*
 * Decodes responses and unsolicited events that arrive from a connected device, and hands their
 * fields to subscribers of this class's events. Every incoming ByteStream starts with a
 * device-type byte and then a message or event ID byte. The two overrides read these header bytes
 * in that order, pick a case through nested switches, then read the payload fields in a fixed
 * order and width before raising the matching event. Response handlers also receive an opaque
 * handle that is passed through unchanged; event handlers receive only the decoded fields.
 * OnNautilusEvent also builds and returns a reply stream holding only the two header bytes it
 * read.
 */
namespace Galmeria.Cosmos
{
    using System;

    public partial class OlympusProtocol : NautilusProtocol
    {
       /// <summary>
       /// The base protocol calls this with one response frame. Nothing is returned, so the only
       /// output is the handler raised for the recognised device type and message ID. A combination
       /// that matches no case raises nothing and leaves its payload unread. The handle argument is
       /// never inspected here; it is forwarded as the last argument of every response handler so a
       /// subscriber can relate the reply to its request.
       /// </summary>
       protected override void OnNautilusResponse(ByteStream message, object handle)
       {
           // The header must be read before any payload field: device type first, then message ID.
           // Every payload read below assumes both header bytes have already been taken.
           Byte deviceType = message.GetByte();
           Byte msgId = message.GetByte();

           // The outer switch selects the subsystem, and each subsystem case holds an inner switch
           // on msgId. C# forbids falling from one outer section into the next, so each inner
           // switch is followed by its own break.
           switch (deviceType)
           {
               #region Audio Manger Messages

               // Every audio manager response has the same layout: a single result byte after the
               // header. A three-byte frame therefore carries everything these handlers receive.
               case (byte)DeviceTypes.AudioManger:
                   {
                       switch (msgId)
                       {
                           case (Byte)Messages.AudioManagerReset:
                               // Locals declared without a surrounding block are in scope across
                               // the whole inner switch. That is why each case below uses a
                               // distinct name: declaring Result a second time in another section
                               // of this switch would not compile.
                               Byte Result;
                               message.Get(out Result);
                               // The null check means a response with no subscriber is still
                               // decoded and then dropped without error.
                               if (AudioManagerResetRsp != null)
                               {
                                   AudioManagerResetRsp(Result, handle);
                               }
                               break;

                           // The start reply uses the same single result byte. For example, a
                           // frame of device type, message ID and 0x00 gives the handler 0x00.
                           case (Byte)Messages.AudioManagerStart:
                               Byte AudioManagerStartResult;
                               message.Get(out AudioManagerStartResult);
                               if (AudioManagerStartRsp != null)
                               {
                                   AudioManagerStartRsp(AudioManagerStartResult, handle);
                               }
                               break;

                           // The stop reply is laid out like the start reply: one result byte
                           // forwarded with the handle.
                           case (Byte)Messages.AudioManagerStop:
                               Byte AudioManagerStopResult;
                               message.Get(out AudioManagerStopResult);
                               if (AudioManagerStopRsp != null)
                               {
                                   AudioManagerStopRsp(AudioManagerStopResult, handle);
                               }
                               break;

                           // The configure reply carries only a result byte. Any configuration
                           // values are not echoed back in this frame.
                           case (Byte)Messages.AudioManagerConfigure:
                               Byte AudioManagerConfigureResult;
                               message.Get(out AudioManagerConfigureResult);
                               if (AudioManagerConfigureRsp != null)
                               {
                                   AudioManagerConfigureRsp(AudioManagerConfigureResult, handle);
                               }
                               break;

                           // The open reply follows the same one-byte result layout as the other
                           // audio manager replies.
                           case (Byte)Messages.AudioManagerOpen:
                               Byte AudioManagerOpenResult;
                               message.Get(out AudioManagerOpenResult);
                               if (AudioManagerOpenRsp != null)
                               {
                                   AudioManagerOpenRsp(AudioManagerOpenResult, handle);
                               }
                               break;

                           // The close reply has a single result byte, forwarded with the handle
                           // and nothing else.
                           case (Byte)Messages.AudioManagerClose:
                               Byte AudioManagerCloseResult;
                               message.Get(out AudioManagerCloseResult);
                               if (AudioManagerCloseRsp != null)
                               {
                                   AudioManagerCloseRsp(AudioManagerCloseResult, handle);
                               }
                               break;

                           // The request reply is read the same way. Adding a field to this reply
                           // would need a matching Get in the right position, before the handler
                           // call.
                           case (Byte)Messages.AudioManagerRequest:
                               Byte AudioManagerRequestResult;
                               message.Get(out AudioManagerRequestResult);
                               if (AudioManagerRequestRsp != null)
                               {
                                   AudioManagerRequestRsp(AudioManagerRequestResult, handle);
                               }
                               break;
                       }
                   }
                   // This break ends the outer audio manager case. The breaks inside the inner
                   // switch only leave the inner switch.
                   break;
               #endregion

               #region Aurora Settings Messages
               // Most Aurora settings responses carry one result byte. The exceptions below add a
               // version byte, a six-byte array, a command byte or a four-byte value, and each
               // case must read its fields in exactly the order they appear in the frame.
               case (byte)DeviceTypes.Aurora_Settings:
            
                   switch (msgId)
                   {
                       // The result comes first and the version byte second. Swapping the two Get
                       // calls would hand each value to the wrong handler parameter.
                       case (Byte)Messages.Aurora_Settings_InfoVersion:
                           // Like the audio manager locals, these are declared without braces, so
                           // they are visible to the rest of this inner switch and their names
                           // must not be reused there.
                           Byte AuroraSettingsInfoVersionResult;
                           Byte AuroraSettingsInfoVersion_Version;
                           message.Get(out AuroraSettingsInfoVersionResult);
                           message.Get(out AuroraSettingsInfoVersion_Version);
                           if (AuroraSettingsInfoVersionRsp != null)
                           {
                               AuroraSettingsInfoVersionRsp(AuroraSettingsInfoVersionResult,
                                                            AuroraSettingsInfoVersion_Version,
                                                            handle);
                           }
                           break;

                       // From here on, each case wraps its locals in braces, which limits their
                       // scope to that case.
                       case (Byte)Messages.Aurora_Settings_StartI2sLoopBack:
                           {
                               Byte AuroraSettingsStartI2sLoopBackResult;
                               message.Get(out AuroraSettingsStartI2sLoopBackResult);
                               if (AuroraSettingsStartI2sLoopBackRsp != null)
                               {
                                   AuroraSettingsStartI2sLoopBackRsp(AuroraSettingsStartI2sLoopBackResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_StopI2sLoopBack:
                           {
                               Byte AuroraSettingsStopI2sLoopBackResult;
                               message.Get(out AuroraSettingsStopI2sLoopBackResult);
                               if (AuroraSettingsStopI2sLoopBackRsp != null)
                               {
                                   AuroraSettingsStopI2sLoopBackRsp(AuroraSettingsStopI2sLoopBackResult, handle);
                               }
                           }
                           break;

                       // The settings start and stop replies each carry only a result byte.
                       case (Byte)Messages.Aurora_Settings_Start:
                           {
                               Byte AuroraSettingsStartResult;
                               message.Get(out AuroraSettingsStartResult);
                               if (AuroraSettingsStartRsp != null)
                               {
                                   AuroraSettingsStartRsp(AuroraSettingsStartResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_Stop:
                           {
                               Byte AuroraSettingsStopResult;
                               message.Get(out AuroraSettingsStopResult);
                               if (AuroraSettingsStopRsp != null)
                               {
                                   AuroraSettingsStopRsp(AuroraSettingsStopResult, handle);
                               }
                           }
                           break;

                       // The write-address reply returns only a status byte. The address itself is
                       // not echoed; it comes back through the read-address reply below.
                       case (Byte)Messages.Aurora_Settings_WriteBdAddr:
                           {
                               Byte AuroraSettingsWriteBdAddrResult;
                               message.Get(out AuroraSettingsWriteBdAddrResult);
                               if (AuroraSettingsWriteBdAddrRsp != null)
                               {
                                   AuroraSettingsWriteBdAddrRsp(AuroraSettingsWriteBdAddrResult, handle);
                               }
                           }
                           break;

                       // The pre-read reply carries only a result byte, read and forwarded like
                       // the other single-byte replies.
                       case (Byte)Messages.Aurora_Settings_PreReadBdAddr:
                           {
                               Byte AuroraSettingsPreReadBdAddrResult;
                               message.Get(out AuroraSettingsPreReadBdAddrResult);
                               if (AuroraSettingsPreReadBdAddrRsp != null)
                               {
                                   AuroraSettingsPreReadBdAddrRsp(AuroraSettingsPreReadBdAddrResult, handle);
                               }
                           }
                           break;

                       // Unlike the other settings responses, here the array comes before the
                       // result byte. For example, header bytes followed by a0..a5 and then r give
                       // the handler the six-element array a0..a5 and then r, a frame of 2 + 6 + 1
                       // = 9 bytes.
                       case (Byte)Messages.Aurora_Settings_ReadBdAddr:
                           {
                               Byte[] Aurora_Settings_ReadBdAddrRsp_BdAddr;
                               Byte AuroraSettingsReadBdAddrResult;
                               // The count 6 is fixed, so the result read only lands on the
                               // correct byte if exactly six array bytes precede it in the frame.
                               message.Get(out Aurora_Settings_ReadBdAddrRsp_BdAddr, 6);
                               message.Get(out AuroraSettingsReadBdAddrResult);
                               if (AuroraSettingsReadBdAddrRsp != null)
                               {
                                   AuroraSettingsReadBdAddrRsp(
                                      Aurora_Settings_ReadBdAddrRsp_BdAddr,
                                      AuroraSettingsReadBdAddrResult,
                                      handle);
                               }
                           }
                           break;

                       // The commit replies for frequency trim and DTM auto test are single result
                       // bytes.
                       case (Byte)Messages.Aurora_Settings_CommitRF3FrequencyTrim:
                           {
                               Byte AuroraSettingsCommitRF3FrequencyTrimResult;
                               message.Get(out AuroraSettingsCommitRF3FrequencyTrimResult);
                               if (AuroraSettingsCommitRF3FrequencyTrimRsp != null)
                               {
                                   AuroraSettingsCommitRF3FrequencyTrimRsp(AuroraSettingsCommitRF3FrequencyTrimResult, handle);
                               }
                           }
                           break;

                       // The local name spells DTM in capitals while the event uses Dtm. They are
                       // separate identifiers, and only the event name matters to subscribers.
                       case (Byte)Messages.Aurora_Settings_CommitDtmAutoTest:
                           {
                               Byte AuroraSettingsCommitDTMAutoTestResult;
                               message.Get(out AuroraSettingsCommitDTMAutoTestResult);
                               if (AuroraSettingsCommitDtmAutoTestRsp != null)
                               {
                                   AuroraSettingsCommitDtmAutoTestRsp(AuroraSettingsCommitDTMAutoTestResult, handle);
                               }
                           }
                           break;

                       // The enable and disable continuous-transmit replies are single result
                       // bytes, each raised on its own event.
                       case (Byte)Messages.Aurora_Settings_EnableContinuousTx:
                           {
                               Byte AuroraSettingsEnableContinuousTxResult;
                               message.Get(out AuroraSettingsEnableContinuousTxResult);
                               if (AuroraSettingsEnableContinuousTxRsp != null)
                               {
                                   AuroraSettingsEnableContinuousTxRsp(AuroraSettingsEnableContinuousTxResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_DisableContinuousTx:
                           {
                               Byte AuroraSettingsDisableContinuousTxResult;
                               message.Get(out AuroraSettingsDisableContinuousTxResult);
                               if (AuroraSettingsDisableContinuousTxRsp != null)
                               {
                                  AuroraSettingsDisableContinuousTxRsp(AuroraSettingsDisableContinuousTxResult, handle);
                               }
                           }
                           break;

                       // The start and stop replies for mic-match calibration each carry one
                       // result byte.
                       case (Byte)Messages.Aurora_Settings_StartMicMatchCalibration:
                           {
                               Byte AuroraSettingsStartMicMatchCalibrationResult;
                               message.Get(out AuroraSettingsStartMicMatchCalibrationResult);
                               if (AuroraSettingsStartMicMatchCalibrationRsp != null)
                               {
                                   AuroraSettingsStartMicMatchCalibrationRsp(AuroraSettingsStartMicMatchCalibrationResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_StopMicCalibrationAndCommit:
                           {
                               Byte AuroraSettingsStopMicCalibrationAndCommitResult;
                               message.Get(out AuroraSettingsStopMicCalibrationAndCommitResult);
                               if (AuroraSettingsStopMicCalibrationAndCommitRsp != null)
                               {
                                   AuroraSettingsStopMicCalibrationAndCommitRsp(AuroraSettingsStopMicCalibrationAndCommitResult, handle);
                               }
                           }
                           break;

                       // The boundary-scan, default-parameter and PA-register replies below all
                       // use the single result byte layout.
                       case (Byte)Messages.Aurora_Settings_EnableBoundaryScan:
                           {
                               Byte AuroraSettingsEnableBoundaryScanResult;
                               message.Get(out AuroraSettingsEnableBoundaryScanResult);
                               if (AuroraSettingsEnableBoundaryScanRsp != null)
                               {
                                   AuroraSettingsEnableBoundaryScanRsp(AuroraSettingsEnableBoundaryScanResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_SetGeckoDefaultParameters:
                           {
                               Byte AuroraSettingsSetGeckoDefaultParametersResult;
                               message.Get(out AuroraSettingsSetGeckoDefaultParametersResult);
                               if (AuroraSettingsSetGeckoDefaultParametersRsp != null)
                               {
                                   AuroraSettingsSetGeckoDefaultParametersRsp(AuroraSettingsSetGeckoDefaultParametersResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_UpdatePaRegister:
                           {
                               Byte AuroraSettingsUpdatePaRegisterResult;
                               message.Get(out AuroraSettingsUpdatePaRegisterResult);
                               if (AuroraSettingsUpdatePaRegisterRsp != null)
                               {
                                   AuroraSettingsUpdatePaRegisterRsp(AuroraSettingsUpdatePaRegisterResult, handle);
                               }
                           }
                           break;

                       // The start and stop replies for mic-to-I2S routing carry one result byte
                       // each.
                       case (Byte)Messages.Aurora_Settings_StartMICtoI2S:
                           {
                               Byte AuroraSettingsStartMICtoI2SResult;
                               message.Get(out AuroraSettingsStartMICtoI2SResult);
                               if (AuroraSettingsStartMICtoI2SRsp != null)
                               {
                                   AuroraSettingsStartMICtoI2SRsp(AuroraSettingsStartMICtoI2SResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_StopMICtoI2S:
                           {
                               Byte AuroraSettingsStopMICtoI2SResult;
                               message.Get(out AuroraSettingsStopMICtoI2SResult);
                               if (AuroraSettingsStopMICtoI2SRsp != null)
                               {
                                   AuroraSettingsStopMICtoI2SRsp(AuroraSettingsStopMICtoI2SResult, handle);
                               }
                           }
                           break;

                       // The mic level calibration start and stop-and-commit replies also return
                       // one result byte.
                       case (Byte)Messages.Aurora_Settings_StartMicLevelCalibration:
                           {
                               Byte AuroraSettingsStartMicLevelCalibrationResult;
                               message.Get(out AuroraSettingsStartMicLevelCalibrationResult);
                               if (AuroraSettingsStartMicLevelCalibrationRsp != null)
                               {
                                  AuroraSettingsStartMicLevelCalibrationRsp(AuroraSettingsStartMicLevelCalibrationResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Settings_StopMicLevelCalibrationAndCommit:
                           {
                               Byte AuroraSettingsStopMicLevelCalibrationAndCommitResult;
                               message.Get(out AuroraSettingsStopMicLevelCalibrationAndCommitResult);
                               if (AuroraSettingsStopMicLevelCalibrationAndCommitRsp != null)
                               {
                                   AuroraSettingsStopMicLevelCalibrationAndCommitRsp(AuroraSettingsStopMicLevelCalibrationAndCommitResult, handle);
                               }
                           }
                           break;

                       // The audio SPI configure reply forwards its single result byte. The event
                       // name uses SPI in capitals to match the local.
                       case (Byte)Messages.Aurora_Settings_ConfigureAudioSpi:
                           {
                               Byte AuroraSettingsConfigureAudioSPIResult;
                               message.Get(out AuroraSettingsConfigureAudioSPIResult);
                               if (AuroraSettingsConfigureAudioSPIRsp != null)
                               {
                                   AuroraSettingsConfigureAudioSPIRsp(AuroraSettingsConfigureAudioSPIResult, handle);
                               }
                           }
                           break;

                       // The coex pins reply echoes a command byte before the result byte. Both
                       // are passed to the handler in that order, followed by the handle.
                       case (Byte)Messages.Aurora_Settings_ControlCoexPins:
                           {
                               Byte AuroraSettingsControlCoexPinsCommand;
                               Byte AuroraSettingsControlCoexPinsResult;
                               message.Get(out AuroraSettingsControlCoexPinsCommand);
                               message.Get(out AuroraSettingsControlCoexPinsResult);
                               if (AuroraSettingsControlCoexPinsRsp != null)
                               {
                                   AuroraSettingsControlCoexPinsRsp(AuroraSettingsControlCoexPinsCommand,
                                                                    AuroraSettingsControlCoexPinsResult,
                                                                    handle);
                               }
                           }
                           break;

                       // After the header the layout is: channel byte, four-byte value, result
                       // byte, so 1 + 4 + 1 = 6 payload bytes. The four value bytes are handed
                       // over as a raw array; this code does not combine them into a number.
                       case (Byte)Messages.Aurora_Settings_ReadMicMatchBandXCalibResult:
                           {
                               Byte AuroraSettingsReadMicMatchBandXCalibResultMicChannel;
                               Byte[] AuroraSettingsReadMicMatchBandXCalibResultValue;
                               Byte AuroraSettingsReadMicMatchBandXCalibResultCalResult;
                               message.Get(out AuroraSettingsReadMicMatchBandXCalibResultMicChannel);
                               // The fixed count of 4 has to match the width sent in the frame.
                               // Otherwise the following result read takes a value byte instead.
                               message.Get(out AuroraSettingsReadMicMatchBandXCalibResultValue, 4);
                               message.Get(out AuroraSettingsReadMicMatchBandXCalibResultCalResult);
                               if (AuroraSettingsReadMicMatchBandXCalibResultRsp != null)
                               {
                                  AuroraSettingsReadMicMatchBandXCalibResultRsp(AuroraSettingsReadMicMatchBandXCalibResultMicChannel,
                                                                                AuroraSettingsReadMicMatchBandXCalibResultValue,
                                                                                AuroraSettingsReadMicMatchBandXCalibResultCalResult,
                                                                                handle);
                               }
                           }
                           break;

                       // This has the same shape as the mic-match read: channel byte, four-byte
                       // array, then one trailing byte. Here the trailing byte is passed to the
                       // handler as the index value rather than as a result.
                       case (Byte)Messages.Aurora_Settings_ReadMicLevelCalibResult:
                           {
                               Byte AuroraSettingsReadMicLevelCalibResultMicChannel;
                               Byte[] AuroraSettingsReadMicLevelCalibResultValue;
                               Byte AuroraSettingsReadMicLevelCalibResultIdxValue;
                               message.Get(out AuroraSettingsReadMicLevelCalibResultMicChannel);
                               message.Get(out AuroraSettingsReadMicLevelCalibResultValue, 4);
                               message.Get(out AuroraSettingsReadMicLevelCalibResultIdxValue);
                               if (AuroraSettingsReadMicLevelCalibResultRsp != null)
                               {
                                   AuroraSettingsReadMicLevelCalibResultRsp(AuroraSettingsReadMicLevelCalibResultMicChannel,
                                                                            AuroraSettingsReadMicLevelCalibResultValue,
                                                                            AuroraSettingsReadMicLevelCalibResultIdxValue,
                                                                            handle);
                               }
                           }
                           break;

                       // There is no channel byte here. The four-byte array comes first, then the
                       // status byte: 5 payload bytes in all.
                       case (Byte)Messages.Aurora_Settings_ReadMicLevelIDXCalibResult:
                           {
                               Byte[] AuroraSettingsReadMicLevelIDXCalibResultIdxValue;
                               Byte AuroraSettingsReadMicLevelIDXCalibResultStatus;
                               message.Get(out AuroraSettingsReadMicLevelIDXCalibResultIdxValue, 4);
                               message.Get(out AuroraSettingsReadMicLevelIDXCalibResultStatus);
                               if (AuroraSettingsReadMicLevelIDXCalibResultRsp != null)
                               {
                                   AuroraSettingsReadMicLevelIDXCalibResultRsp(AuroraSettingsReadMicLevelIDXCalibResultIdxValue,
                                                                               AuroraSettingsReadMicLevelIDXCalibResultStatus,
                                                                               handle);
                               }
                           }
                           break;
                   }
                   // This break leaves the outer Aurora settings case once the inner switch has
                   // finished or matched nothing.
                   break;
               #endregion

               #region Aurora Connection Info Messages
               // Only the firmware version message is decoded for connection info. Any other msgId
               // under this device type raises nothing.
               case (byte)DeviceTypes.Aurora_Connection_Info:
                   switch (msgId)
                   {
                       // Four bytes follow the header: result, major, minor, then a fourth byte
                       // that is forwarded as Byte4. This code assigns the fourth byte no meaning.
                       case (Byte)Messages.Aurora_Connection_Info_AuroraFWVersion:
                           {
                               Byte AuroraConnectionInfoFirmwareVersionResult;
                               Byte AuroraFirmwareAppVersionMajor;
                               Byte AuroraFirmwareAppVersionMinor;
                               Byte Byte4;
                               message.Get(out AuroraConnectionInfoFirmwareVersionResult);
                               message.Get(out AuroraFirmwareAppVersionMajor);
                               message.Get(out AuroraFirmwareAppVersionMinor);
                               message.Get(out Byte4);
                               if (AuroraConnectionInfoAuroraFWVersionRsp != null)
                               {
                                   AuroraConnectionInfoAuroraFWVersionRsp(AuroraConnectionInfoFirmwareVersionResult,
                                                                          AuroraFirmwareAppVersionMajor,
                                                                          AuroraFirmwareAppVersionMinor,
                                                                          Byte4,
                                                                          handle);
                               }
                           }
                           break;
                   }      
                   break;

               #endregion

               #region Aurora Audio Messages
               // Audio responses come in three shapes: a lone result byte; a result followed by
               // one more byte (a version, a length or a handle byte); or a result followed by two
               // version bytes for the compatibility query.
               case (byte)DeviceTypes.Aurora_Audio:
                   switch (msgId)
                   {
                       case (Byte)Messages.Aurora_Audio_InfoVersion:
                           {
                               Byte AuroraAudioInfoVersionResult;
                               Byte AuroraAudioInfoVersion;
                               message.Get(out AuroraAudioInfoVersionResult);
                               message.Get(out AuroraAudioInfoVersion);
                               if (AuroraAudioInfoVersionRsp != null)
                               {
                                   AuroraAudioInfoVersionRsp(AuroraAudioInfoVersionResult, AuroraAudioInfoVersion, handle);
                               }
                           }
                           break;

                       // Compatibility layout after the header: result, audio version, settings
                       // version. The handler receives them in that order, then the handle.
                       case (Byte)Messages.Aurora_Audio_InfoCompatibility:
                           {
                               Byte AuroraAudioInfoCompatibilityResult;
                               Byte AuroraAudioInfoCompatibilityAudioVersion;
                               Byte AuroraAudioInfoCompatibilitySettingsVersion;
                               message.Get(out AuroraAudioInfoCompatibilityResult);
                               message.Get(out AuroraAudioInfoCompatibilityAudioVersion);
                               message.Get(out AuroraAudioInfoCompatibilitySettingsVersion);
                               if (AuroraAudioInfoCompatibilityRsp != null)
                               {
                                   AuroraAudioInfoCompatibilityRsp(AuroraAudioInfoCompatibilityResult, AuroraAudioInfoCompatibilityAudioVersion, AuroraAudioInfoCompatibilitySettingsVersion, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioReset:
                           {
                               Byte AuroraAudioAudioResetResult;
                               message.Get(out AuroraAudioAudioResetResult);
                               if (AuroraAudioAudioResetRsp != null)
                               {
                                   AuroraAudioAudioResetRsp(AuroraAudioAudioResetResult, handle);
                               }
                           }
                           break;

                       // The setup-input reply adds a length byte after the result. It is
                       // forwarded as read, without being checked against anything.
                       case (Byte)Messages.Aurora_Audio_AudioSetupAudioInput:
                           {
                               Byte AuroraAudioAudioSetupAudioInputResult;
                               Byte AuroraAudioAudioSetupAudioInputLength;
                               message.Get(out AuroraAudioAudioSetupAudioInputResult);
                               message.Get(out AuroraAudioAudioSetupAudioInputLength);
                               if (AuroraAudioAudioSetupAudioInputRsp != null)
                               {
                                   AuroraAudioAudioSetupAudioInputRsp(AuroraAudioAudioSetupAudioInputResult, AuroraAudioAudioSetupAudioInputLength, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioClearAudioInput:
                           {
                               Byte AuroraAudioAudioClearAudioInputResult;
                               message.Get(out AuroraAudioAudioClearAudioInputResult);
                               if (AuroraAudioAudioClearAudioInputRsp != null)
                               {
                                   AuroraAudioAudioClearAudioInputRsp(AuroraAudioAudioClearAudioInputResult, handle);
                               }
                           }
                           break;

                       // The second byte is read from the frame and passed as a byte handle. It is
                       // separate from the object handle argument, which is still passed last.
                       case (Byte)Messages.Aurora_Audio_AudioMixerOutConfig:
                           {
                               Byte AuroraAudioAudioMixerOutConfigResult;
                               Byte AuroraAudioAudioMixerOutConfigHandle;
                               message.Get(out AuroraAudioAudioMixerOutConfigResult);
                               message.Get(out AuroraAudioAudioMixerOutConfigHandle);
                               if (AuroraAudioAudioMixerOutConfigRsp != null)
                               {
                                   AuroraAudioAudioMixerOutConfigRsp(AuroraAudioAudioMixerOutConfigResult, AuroraAudioAudioMixerOutConfigHandle, handle);
                               }
                           }
                           break;

                       // The play and mute replies carry only a result byte.
                       case (Byte)Messages.Aurora_Audio_AudioPlay:
                           {
                               Byte AuroraAudioAudioPlayResult;
                               message.Get(out AuroraAudioAudioPlayResult);
                               if (AuroraAudioAudioPlayRsp != null)
                               {
                                   AuroraAudioAudioPlayRsp(AuroraAudioAudioPlayResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioMute:
                           {
                               Byte AuroraAudioAudioMuteResult;
                               message.Get(out AuroraAudioAudioMuteResult);
                               if (AuroraAudioAudioMuteRsp != null)
                               {
                                   AuroraAudioAudioMuteRsp(AuroraAudioAudioMuteResult, handle);
                               }
                           }
                           break;

                       // The I2S, OBLE and DDC start replies each return a result byte and then a
                       // handle byte. The matching stop replies return only the result.
                       case (Byte)Messages.Aurora_Audio_AudioStartOutputI2S:
                           {
                               Byte AuroraAudioAudioStartOutputI2SResult;
                               Byte AuroraAudioAudioStartOutputI2SHandle;
                               message.Get(out AuroraAudioAudioStartOutputI2SResult);
                               message.Get(out AuroraAudioAudioStartOutputI2SHandle);
                               if (AuroraAudioAudioStartOutputI2SRsp != null)
                               {
                                   AuroraAudioAudioStartOutputI2SRsp(AuroraAudioAudioStartOutputI2SResult, AuroraAudioAudioStartOutputI2SHandle, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioStopOutputI2S:
                           {
                               Byte AuroraAudioAudioStopOutputI2SResult;
                               message.Get(out AuroraAudioAudioStopOutputI2SResult);
                               if (AuroraAudioAudioStopOutputI2SRsp != null)
                               {
                                   AuroraAudioAudioStopOutputI2SRsp(AuroraAudioAudioStopOutputI2SResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioStartOutputOBLE:
                           {
                               Byte AuroraAudioAudioStartOutputOBLEResult;
                               Byte AuroraAudioAudioStartOutputOBLEHandle;
                               message.Get(out AuroraAudioAudioStartOutputOBLEResult);
                               message.Get(out AuroraAudioAudioStartOutputOBLEHandle);
                               if (AuroraAudioAudioStartOutputOBLERsp != null)
                               {
                                   AuroraAudioAudioStartOutputOBLERsp(AuroraAudioAudioStartOutputOBLEResult, AuroraAudioAudioStartOutputOBLEHandle, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioStopOutputOBLE:
                           {
                               Byte AuroraAudioAudioStopOutputOBLEResult;
                               message.Get(out AuroraAudioAudioStopOutputOBLEResult);
                               if (AuroraAudioAudioStopOutputOBLERsp != null)
                               {
                                   AuroraAudioAudioStopOutputOBLERsp(AuroraAudioAudioStopOutputOBLEResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioStartOutputDDC:
                           {
                               Byte AuroraAudioAudioStartOutputDDCResult;
                               Byte AuroraAudioAudioStartOutputDDCHandle;
                               message.Get(out AuroraAudioAudioStartOutputDDCResult);
                               message.Get(out AuroraAudioAudioStartOutputDDCHandle);
                               if (AuroraAudioAudioStartOutputDDCRsp != null)
                               {
                                   AuroraAudioAudioStartOutputDDCRsp(AuroraAudioAudioStartOutputDDCResult, AuroraAudioAudioStartOutputDDCHandle, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioStopOutputDDC:
                           {
                               Byte AuroraAudioAudioStopOutputDDCResult;
                               message.Get(out AuroraAudioAudioStopOutputDDCResult);
                               if (AuroraAudioAudioStopOutputDDCRsp != null)
                               {
                                   AuroraAudioAudioStopOutputDDCRsp(AuroraAudioAudioStopOutputDDCResult, handle);
                               }
                           }
                           break;

                       case (Byte)Messages.Aurora_Audio_AudioSetSampleRate:
                           {
                               Byte AuroraAudioAudioSetSampleRateResult;
                               // The lowercase byte is the C# alias for System.Byte, so this local
                               // has the same type as the Byte locals around it.
                               byte AuroraAudioAudioSetSampleRateHandle;
                               message.Get(out AuroraAudioAudioSetSampleRateResult);
                               message.Get(out AuroraAudioAudioSetSampleRateHandle);
                               if(AuroraAudioAudioSetSampleRateRsp != null)
                               {
                                   AuroraAudioAudioSetSampleRateRsp(AuroraAudioAudioSetSampleRateResult, AuroraAudioAudioSetSampleRateHandle, handle);
                               }
                           }
                           break;

                       // Get-sample-rate responses match this case, but nothing is read and no
                       // handler is raised, so only the header of such a frame is consumed.
                       case (Byte)Messages.Aurora_Audio_AudioGetSampleRate:
                           break;

                       // The set-output-content reply carries only a result byte.
                       case (Byte)Messages.Aurora_Audio_AudioSetOutputContent:
                           {
                               Byte AuroraAudioAudioSetOutputContentRspResult;
                               message.Get(out AuroraAudioAudioSetOutputContentRspResult);
                               if (AuroraAudioAudioSetOutputContentRsp != null)
                               {
                                   AuroraAudioAudioSetOutputContentRsp(AuroraAudioAudioSetOutputContentRspResult, handle);
                               }
                           }
                           break;

                       // Like the get-sample-rate reply, this case reads no payload and raises no
                       // event.
                       case (Byte)Messages.Aurora_Audio_AudioGetOutputContent:
                           break;
                   }
                   break;
               #endregion

               #region Aurora System Info
               // System info covers a version query and an echo test. Both cases declare locals
               // without braces, so the names must stay unique within this inner switch.
               case (Byte)DeviceTypes.Aurora_System_Info:       
                    switch (msgId)
                   {
                       // The version reply is a sub-code byte followed by a value byte, forwarded
                       // to the handler in that order.
                       case (byte)Messages.Aurora_System_Info_Version:
                           Byte VersionSubCode;
                           Byte VersionValue;
                           message.Get(out VersionSubCode);
                           message.Get(out VersionValue);
                           if (AuroraSystemInfoVersionRsp != null)
                           {
                               AuroraSystemInfoVersionRsp(VersionSubCode, VersionValue, handle);
                           }
                           break;

                       // Echo layout after the header: status byte, a fixed 120-byte block, then a
                       // length byte. A full frame is 2 + 1 + 120 + 1 = 124 bytes.
                       case (Byte)Messages.Aurora_System_Test_Echo:

                           Byte SubStatusCode;
                           Byte[] pTestVector;
                           Byte TestVectorLength;

                           message.Get(out SubStatusCode);
                           // The block is always read with a count of 120, whatever
                           // TestVectorLength holds, because the length byte only arrives after
                           // the block. The handler receives both values, and this code does not
                           // trim the array to the length.
                           message.Get(out pTestVector, 120);
                           message.Get(out TestVectorLength);
                           if (AuroraSystemTestEchoRsp != null)
                           {

                               AuroraSystemTestEchoRsp(SubStatusCode, pTestVector, TestVectorLength, handle);
                           }
                           break;
                       
                   }
                   break;

               #endregion

               #region Aurora DTM Test Messages

               // DTM test responses are single result bytes, except end-of-test, which carries two
               // fixed-size arrays before its result.
               case (Byte)DeviceTypes.Aurora_DTMTest:
                   switch (msgId)
                   {
                       case (byte)Messages.Aurora_DTMTest_StartTxTest:
                           {
                               Byte StartTxTestResult;
                               message.Get(out StartTxTestResult);
                               if (AuroraDTMTestStartTxTestRsp != null)
                               {
                                   AuroraDTMTestStartTxTestRsp(StartTxTestResult, handle);
                               }
                           }
                           break;

                       case (byte)Messages.Aurora_DTMTest_StartRxTest:
                           {
                               Byte StartRxTestResult;
                               message.Get(out StartRxTestResult);
                               if (AuroraDTMTestStartRxTestRsp != null)
                               {
                                   AuroraDTMTestStartRxTestRsp(StartRxTestResult, handle);
                               }
                           }
                           break;

                       // End-of-test layout: 64 status bytes, 6 count bytes, then one result byte,
                       // 71 payload bytes in all. The result therefore sits at zero-based offset 2
                       // + 64 + 6 = 72 from the frame start.
                       case (byte)Messages.Aurora_DTMTest_EndTest:
                           {
                               Byte[] Status;
                               Byte[] Count;
                               Byte TestResult;

                               // Both counts are fixed. Changing either one shifts every later
                               // read in this case, including the result byte.
                               message.Get(out Status, 64);
                               message.Get(out Count, 6);
                               message.Get(out TestResult);
                               if (AuroraDTMTestEndTestRsp != null)
                               {
                                   AuroraDTMTestEndTestRsp(Status, Count, TestResult, handle);
                               }
                           }
                           break;

                       // The stop-test reply is raised on AuroraDTMTestStopRsp. The start-test
                       // reply below is a separate message with its own event.
                       case (byte)Messages.Aurora_DTMTest_StopTest:
                           {
                               Byte StopTestResult;
                               message.Get(out StopTestResult);
                               if (AuroraDTMTestStopRsp != null)
                               {
                                   AuroraDTMTestStopRsp(StopTestResult, handle);
                               }
                           }
                           break;

                       case (byte)Messages.Aurora_DTMTest_Start:
                           {
                               Byte DTMTestStartResult;
                               message.Get(out DTMTestStartResult);
                               if (AuroraDTMTestStartRsp != null)
                               {
                                   AuroraDTMTestStartRsp(DTMTestStartResult, handle);
                               }
                           }
                           break;
                   }
                   break;
               #endregion
           }
       }

       /// <summary>
       /// These four events are raised only from OnNautilusEvent for CSR BCSP events. Unlike the
       /// response events, their handlers receive no handle argument.
       /// </summary>
       public event CsrBcspLinkStatusEvent CsrBcspLinkStatus;
       public event CsrBcspHciEventEvent CsrBcspHciEvent;
       public event CsrBcspVmMsgEvent CsrBcspVmMsg;
       /// <summary>
       /// This event is raised when the debug event ID arrives. It carries five 16-bit words and a
       /// 128-element array.
       /// </summary>
       public event CsrBcspHqCmdEvent CsrBcspHqCmd;

       /// <summary>
       /// Decodes one unsolicited event frame and returns a new stream to the base class. The
       /// returned stream holds only the device-type and event-ID bytes copied from the input,
       /// whether or not the event was recognised; no payload data is added.
       /// </summary>
       protected override ByteStream OnNautilusEvent(ByteStream message)
       {
           ByteStream returnStream = new ByteStream();

           // The header bytes are read and echoed before dispatch, so the reply is built even when
           // the switch below matches nothing.
           Byte deviceType = message.GetByte();
           Byte eventId = message.GetByte();
           returnStream.Put(deviceType);
           returnStream.Put(eventId);

           // Only CSR BCSP events are decoded. Any other device type gets the header-only reply,
           // and its payload is left unread.
           switch (deviceType)
           {
               #region CSR Events
               case (Byte)DeviceTypes.CsrBcsp:
                   switch (eventId)
                   {
                       case (byte)Events.CSR_Bcsp_LinkStatus:
                           {
                               // The initial zero is always replaced, because the callee must
                               // assign an out parameter before returning.
                               Byte str = 0;
                               message.Get(out str);
                               if (CsrBcspLinkStatus != null)
                               {
                                   CsrBcspLinkStatus(str);
                               }
                           }
                           break;

                       case (byte)Events.CSR_Bcsp_HciEvent:
                           {
                               // HCI event layout after the header: type byte, count byte, then a
                               // fixed 255-byte block. A frame is 2 + 1 + 1 + 255 = 259 bytes.
                               Byte UnsolMessageType = 0;          
                               message.Get(out UnsolMessageType);
                               Byte NumberMessages = 0;
                               message.Get(out NumberMessages);
                               Byte[] Messages = null;
                               // The block size is fixed at 255 and does not depend on
                               // NumberMessages. This code passes both values through without
                               // relating them.
                               message.Get(out Messages, 255);

                               if (CsrBcspHciEvent != null)
                               {
                                   CsrBcspHciEvent(UnsolMessageType, NumberMessages, Messages);
                               }
                           }
                           break;

                       case (byte)Events.CSR_Bcsp_VmEvent:
                           {
                               // VM event layout: two 16-bit IDs, then a 128-element UInt16 array.
                               // How the two bytes of each 16-bit value are combined is decided
                               // inside ByteStream, not here.
                               UInt16 VmAppId = 0;
                               message.Get(out VmAppId);
                               UInt16 EventAppId = 0;
                               message.Get(out EventAppId);
                               UInt16[] VmMessage = null;
                               message.Get(out VmMessage, 128);
                               if (CsrBcspVmMsg != null)
                               {
                                   CsrBcspVmMsg(VmAppId, EventAppId, VmMessage);
                               }
                           }
                           break;

                       case (byte)Events.CSR_Bcsp_DebugEvent:
                           {
                               // Debug event layout: five 16-bit words, a code and four data
                               // words, followed by a 128-element UInt16 array. All are forwarded
                               // to CsrBcspHqCmd in read order.
                               UInt16 HqEvCode = 0;
                               message.Get(out HqEvCode);
                               UInt16 HqEvData1 = 0;
                               message.Get(out HqEvData1);
                               UInt16 HqEvData2 = 0;
                               message.Get(out HqEvData2);
                               UInt16 HqEvData3 = 0;
                               message.Get(out HqEvData3);
                               UInt16 HqEvData4 = 0;
                               message.Get(out HqEvData4);
                               UInt16[] DebugMessage = null;
                               message.Get(out DebugMessage, 128);

                               if (CsrBcspHqCmd != null)
                               {
                                   CsrBcspHqCmd(HqEvCode, HqEvData1, HqEvData2, HqEvData3, HqEvData4, DebugMessage);
                               }
                           }
                           break;
                   }
                   break;
               #endregion
           }
           // Handlers are invoked directly above, so any raised handler has returned before this
           // header-only reply goes back to the base class.
           return returnStream;
       }
    }
}
