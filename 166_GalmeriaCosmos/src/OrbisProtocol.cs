/*
 * Turns a device command set into typed C# methods on top of NautilusProtocol. Each command method
 * starts a ByteStream with a static opcode prefix, appends its arguments in a fixed order with
 * fixed array widths, and passes the message to the inherited SendAndReceive together with the
 * same prefix and an expected reply length. The prefix is a group byte and a command byte, with a
 * third byte for the Auth commands. The method then reads the reply fields in wire order into its
 * out parameters. It returns false if the exchange fails or any read throws, and every out gets a
 * zero or null default first so it is assigned on every path. Messages that the device starts
 * arrive through OnNautilusEvent, which dispatches on their two leading opcode bytes to two public
 * events and builds a reply that begins with the same two bytes; apart from those event subscriber
 * lists, every field the class uses is static and read-only.
 */
using System;


namespace Galmeria.Cosmos {
 public class OrbisProtocol : NautilusProtocol {

  private const byte Opcode_protocol = 0x00;
  /// <summary>
  /// Group byte for the Info commands. Command bytes only need to differ within their own group, so
  /// Info.Ping goes out as the pair 0x00,0x00 while Boot.Reset in group 0x01 reuses command 0x00
  /// without clashing.
  /// </summary>
  private const byte Opcode_Info =  0x00;
  private const byte Opcode_InfoPing =   0x00;
  private const byte Opcode_InfoVendor = 0x01;
  private const byte Opcode_InfoProduct =  0x02;
  private const byte Opcode_InfoVersion =  0x03;
  private const byte Opcode_InfoBoard =  0x04;
  private const byte Opcode_InfoReadUniqueId =  0x05;
  private const byte Opcode_InfoWriteUniqueId =  0x06;
  private const byte Opcode_InfoName =  0x07;

  /// <summary>
  /// Service command values are not contiguous: 0x03 is absent and the list jumps to 0x10 and 0x20,
  /// so a new command needs a value not already taken inside this group.
  /// </summary>
  private const byte Opcode_Service =  0x04;
  private const byte Opcode_ServiceCodecConfig =  0x00;
  private const byte Opcode_ServiceNearlinkRemote =  0x01;
  private const byte Opcode_ServiceSerialPortConfig =  0x02;
  private const byte Opcode_ServiceSetStayOn =  0x04;
  private const byte Opcode_ServiceGetStayOn =  0x05;
  private const byte Opcode_ServiceSetAutoPowerOff =  0x06;
  private const byte Opcode_ServiceGetAutoPowerOff =  0x07;
  private const byte Opcode_ServiceConfigExternalClock =  0x10;
  private const byte Opcode_ServiceI2cRead =  0x11;
  private const byte Opcode_ServiceI2cWrite =  0x12;
  private const byte Opcode_ServiceNearlinkTx =  0x20;

  private const byte Opcode_Audio =  0x06;
  private const byte Opcode_AudioReadFifo =  0x00;
  private const byte Opcode_AudioCmd =  0x01;

  private const byte Opcode_Application =  0x80;
  private const byte Opcode_ApplicationGetState =  0x00;
  private const byte Opcode_ApplicationGetAudioState =  0x01;
  private const byte Opcode_ApplicationGetUiState =  0x02;
  private const byte Opcode_ApplicationGetUiPhoneState =  0x03;
  private const byte Opcode_ApplicationGetStreamVolume =  0x04;
  private const byte Opcode_ApplicationGetNearlinkAddress =  0x05;
  private const byte Opcode_ApplicationBusyLoop =  0x10;
  private const byte Opcode_ApplicationWatchdogTimeout =  0x11;
  private const byte Opcode_ApplicationLastResetType =  0x12;
  private const byte Opcode_ApplicationCsrTestMode =  0x13;
  private const byte Opcode_ApplicationDspTestMode =  0x14;
  private const byte Opcode_ApplicationIsSafeMode =  0x15;
  private const byte Opcode_ApplicationClearPairings =  0x16;
  private const byte Opcode_ApplicationSafeModeCause =  0x17;
  private const byte Opcode_ApplicationBluetoothVersion =  0x18;
  private const byte Opcode_ApplicationDspVersion =  0x19;
  private const byte Opcode_ApplicationIntegrity =  0x1A;
  private const byte Opcode_ApplicationSendTrigger =  0x1B;
  private const byte Opcode_ApplicationNearlinkRadioMasterControl =  0x1C;

  private const byte Opcode_Button = 0x0B;
  private const byte Opcode_ButtonCount =  0x00;
  private const byte Opcode_ButtonGet =  0x01;
  private const byte Opcode_ButtonSet =  0x02;
  private const byte Opcode_ButtonSetMultiple =  0x03;

  private const byte Opcode_CsrDfu =  0x17;
  private const byte Opcode_CsrDfuGetStatus =  0x01;
  private const byte Opcode_CsrDfuOpen =  0x02;
  private const byte Opcode_CsrDfuUpload =  0x03;
  private const byte Opcode_CsrDfuDownload =  0x04;
  private const byte Opcode_CsrDfuWrite =  0x05;
  private const byte Opcode_CsrDfuRead =  0x06;
  private const byte Opcode_CsrDfuClose =  0x07;
  private const byte Opcode_CsrDfuProgress =  0x08;
  private const byte Opcode_CsrDfuGetCsrVersion =  0x0D;

  private const byte Opcode_CsrPs =   0x18;
  private const byte Opcode_CsrPsGetStatus =  0x01;
  private const byte Opcode_CsrPsOpen =  0x02;
  private const byte Opcode_CsrPsClose =  0x03;
  private const byte Opcode_CsrPsSet =  0x04;
  private const byte Opcode_CsrPsGet =  0x05;

  private const byte Opcode_DspControl =  0x19;
  private const byte Opcode_DspControlSet =  0x00;
  private const byte Opcode_DspControlGet =  0x01;

  /// <summary>
  /// Mfi command values skip 0x03 and 0x07, and 0x0C belongs to the challenge-response event
  /// constant declared after this list, which OnNautilusEvent matches on incoming messages instead
  /// of sending it as a request.
  /// </summary>
  private const byte Opcode_Mfi =  0x21;
  private const byte Opcode_MfiReset =  0x00;
  private const byte Opcode_MfiInfo =  0x01;
  private const byte Opcode_MfiRequestAuthentificationCertificate =  0x02;
  private const byte Opcode_MfiRequestAuthentificationChallengeResponse =  0x04;
  private const byte Opcode_MfiGenerateChallenge =  0x05;
  private const byte Opcode_MfiGenerateSignature =  0x06;
  private const byte Opcode_MfiWriteDeviceCertificate =  0x08;
  private const byte Opcode_MfiValidateDeviceCertificate =  0x09;
  private const byte Opcode_MfiVerifySignature =  0x0A;
  private const byte Opcode_MfiRequestAuthentificationChallengeResponseAsync =  0x0B;
  private const byte Opcode_MfiLingoInfo =  0x0D;
  private const byte Opcode_MfiGetAppBundleId =  0x0E;
  // EventInfo  1
  private const byte Opcode_MfiRequestAuthentificationChallengeResponseEvent =  0x0C;  // EventInfo  2, Payload: byte Status; byte[] Response; ushort ResponseLength; uint ReferenceId;

  /// <summary>
  /// Gatt request values skip 0x04, the value of the attribute event constant that OnNautilusEvent
  /// checks for on incoming messages.
  /// </summary>
  private const byte Opcode_Gatt =  0x22;
  private const byte Opcode_GattWriteAttribute =  0x00;
  private const byte Opcode_GattReadAttribute =  0x01;
  private const byte Opcode_GattInquireAttributes =  0x02;
  private const byte Opcode_GattAttributeInfo =  0x03;
  private const byte Opcode_GattConnect =  0x05;
  private const byte Opcode_GattDisconnect =  0x06;
  // EventInfo  1
  private const byte Opcode_GattAttributeEvent =  0x04;  // EventInfo  2, Payload: ushort AttributeHandleIn; ushort Size; byte[] Data; -> ushort AttributeHandleOut;

  private const byte Opcode_App =  0x23;
  private const byte Opcode_AppRequestNode =  0x00;
  private const byte Opcode_AppGatewayInfo =  0x01;

  /// <summary>
  /// Auth commands carry three opcode bytes: the group, the McramMd5 sub-group and the step. Begin
  /// therefore goes out as 0x24,0x00,0x00 and End as 0x24,0x00,0x01.
  /// </summary>
  private const byte Opcode_Auth =  0x24;
  private const byte Opcode_McramMd5 =  0x00;
  private const byte Opcode_McramMd5Begin =  0x00;
  private const byte Opcode_McramMd5End =  0x01;

  /// <summary>
  /// Groups are declared out of numeric order (Boot 0x01 after Auth 0x24). Only the values reach
  /// the wire, and each group byte in this class is distinct from every other.
  /// </summary>
  private const byte Opcode_Boot = 0x01;
  private const byte Opcode_BootReset =  0x00;
  private const byte Opcode_BootRunImage =  0x01;
  private const byte Opcode_BootVerifyImage =  0x02;
  private const byte Opcode_BootRunAddress =  0x03;
  private const byte Opcode_BootVerifyAddress =  0x04;
  private const byte Opcode_BootReadBootFlags =  0x05;
  private const byte Opcode_BootWriteBootFlags =  0x06;
  private const byte Opcode_BootRunImageArgs =  0x07;

  private const byte Opcode_Flash =  0x05;
  private const byte Opcode_FlashOpen =  0x00;
  private const byte Opcode_FlashPageCount =  0x01;
  private const byte Opcode_FlashPageInfo =  0x02;
  private const byte Opcode_FlashWrite =  0x03;
  private const byte Opcode_FlashRead =  0x04;
  private const byte Opcode_FlashErasePage =  0x05;
  private const byte Opcode_FlashAddressInfo =  0x06;

  /// <summary>
  /// NautilusGPIO command numbering starts at 0x01, not 0x00 as in most other groups.
  /// </summary>
  private const byte Opcode_NautilusGPIO =  0x02;
  private const byte Opcode_NautilusGPIOGetPorts = 0x01;
  private const byte Opcode_NautilusGPIOGetPins =  0x02;
  private const byte Opcode_NautilusGPIOClearOutputPin =  0x03;
  private const byte Opcode_NautilusGPIOSetOutputPin =  0x04;
  private const byte Opcode_NautilusGPIOReadPin =  0x05;
  private const byte Opcode_NautilusGPIOReadPort =  0x06;
  private const byte Opcode_NautilusGPIOConfigurePin =  0x07;
  private const byte Opcode_NautilusGPIOReadPinConfig =  0x08;
  private const byte Opcode_NautilusGPIOReadPortConfig =  0x09;
  private const byte Opcode_NautilusGPIOConfigurePinPeriph =  0x0A;
  private const byte Opcode_NautilusGPIOReadPinPeriph =  0x0B;
  private const byte Opcode_NautilusGPIOReadPortPeriph =  0x0C;

  /// <summary>
  /// InputOutput skips command 0x05 between AnalogInputCount and AnalogInputInfo.
  /// </summary>
  private const byte Opcode_InputOutput =  0x07;
  private const byte Opcode_InputOutputAnalogOutputCount =  0x00;
  private const byte Opcode_InputOutputAnalogOutputGet =  0x01;
  private const byte Opcode_InputOutputAnalogOutputSet =  0x02;
  private const byte Opcode_InputOutputAnalogOutputEnable =  0x03;
  private const byte Opcode_InputOutputAnalogInputCount =  0x04;
  private const byte Opcode_InputOutputAnalogInputInfo =  0x06;
  private const byte Opcode_InputOutputAnalogInputGet =  0x07;
  private const byte Opcode_InputOutputAnalogInputEnable =  0x08;
  private const byte Opcode_InputOutputAnalogOutputScalingGet =  0x09;
  private const byte Opcode_InputOutputAnalogOutputScalingSet =  0x0A;

  private const byte Opcode_TextStream =  0x08;
  private const byte Opcode_TextStreamCount =  0x00;
  private const byte Opcode_TextStreamInfo =  0x01;
  private const byte Opcode_TextStreamEnable =  0x02;
  private const byte Opcode_TextStreamWrite =  0x03;
  private const byte Opcode_TextStreamRead =  0x04;

  /// <summary>
  /// CodecControl numbering also starts at 0x01.
  /// </summary>
  private const byte Opcode_CodecControl =  0x03;
  private const byte Opcode_CodecControlRead =  0x01;
  private const byte Opcode_CodecControlWrite =  0x02;
  private const byte Opcode_CodecControlReadArray =  0x03;
  private const byte Opcode_CodecControlWriteArray =  0x04;
  private const byte Opcode_CodecControlReset =  0x05;

  private const byte Opcode_ExternalFlash =  0x09;
  private const byte Opcode_ExternalFlashPageCount =  0x00;
  private const byte Opcode_ExternalFlashPageInfo =  0x01;
  private const byte Opcode_ExternalFlashWrite =  0x02;
  private const byte Opcode_ExternalFlashRead =  0x03;
  private const byte Opcode_ExternalFlashErasePage =  0x04;
  private const byte Opcode_ExternalFlashEraseAll =  0x05;
  private const byte Opcode_ExternalFlashAddressInfo =  0x06;
  private const byte Opcode_ExternalFlashGetPageCrc =  0x07;

  /// <summary>
  /// SettingsInterface uses every value from 0x00 to 0x0A without gaps.
  /// </summary>
  private const byte Opcode_SettingsInterface =  0x0A;
  private const byte Opcode_SettingsInterfaceWrite =  0x00;
  private const byte Opcode_SettingsInterfaceWriteArray =  0x01;
  private const byte Opcode_SettingsInterfaceWriteByteArray =  0x02;
  private const byte Opcode_SettingsInterfaceRead =  0x03;
  private const byte Opcode_SettingsInterfaceReadArray =  0x04;
  private const byte Opcode_SettingsInterfaceReadByteArray =  0x05;
  private const byte Opcode_SettingsInterfaceRestoreFactory =  0x06;
  private const byte Opcode_SettingsInterfaceValidate =  0x07;
  private const byte Opcode_SettingsInterfaceOpen =  0x08;
  private const byte Opcode_SettingsInterfaceClose =  0x09;
  private const byte Opcode_SettingsInterfaceReadCollectionSize =  0x0A;

  /// <summary>
  /// DebugLogger commands run from 0x00 to 0x07; each of them except Count takes a logger Id byte
  /// in its payload.
  /// </summary>
  private const byte Opcode_DebugLogger =  0x0C;
  private const byte Opcode_DebugLoggerCount =  0x00;
  private const byte Opcode_DebugLoggerInfo =  0x01;
  private const byte Opcode_DebugLoggerSourceCount =  0x02;
  private const byte Opcode_DebugLoggerSourceInfo =  0x03;
  private const byte Opcode_DebugLoggerTimeResolution =  0x04;
  private const byte Opcode_DebugLoggerReadEntries =  0x05;
  private const byte Opcode_DebugLoggerDeleteEntry =  0x06;
  private const byte Opcode_DebugLoggerTime =  0x07;


  /// <summary>
  /// Each command pairs a static opcode prefix array with a LengthRecv constant. The constant
  /// equals the bytes its method decodes from the reply, counting one per byte or char element, two
  /// per ushort and four per int or uint. Every instance and call shares these arrays, so they must
  /// never be written to.
  /// </summary>
  private static readonly byte[] Opcodes_InfoPing = new byte[] { Opcode_Info, Opcode_InfoPing };
  /// <summary>
  /// A reply length of 0 marks commands whose methods decode nothing. The same holds for
  /// SetAutoPowerOff, BusyLoop, the two test modes, ClearPairings, SendTrigger,
  /// NearlinkRadioMasterControl and MfiReset; all of them report only the SendAndReceive result.
  /// </summary>
  private const int LengthRecv_InfoPing = 0;

  private static readonly byte[] Opcodes_InfoVendor = new byte[] { Opcode_Info, Opcode_InfoVendor };
  private const int LengthRecv_InfoVendor = 16;

  private static readonly byte[] Opcodes_InfoProduct = new byte[] { Opcode_Info, Opcode_InfoProduct };
  private const int LengthRecv_InfoProduct = 16;

  private static readonly byte[] Opcodes_InfoVersion = new byte[] { Opcode_Info, Opcode_InfoVersion };
  /// <summary>
  /// Four single bytes: Mode, Major, Minor and Build.
  /// </summary>
  private const int LengthRecv_InfoVersion = 4;

  private static readonly byte[] Opcodes_InfoBoard = new byte[] { Opcode_Info, Opcode_InfoBoard };
  private const int LengthRecv_InfoBoard = 32;

  private static readonly byte[] Opcodes_InfoReadUniqueId = new byte[] { Opcode_Info, Opcode_InfoReadUniqueId };
  private const int LengthRecv_InfoReadUniqueId = 16;

  private static readonly byte[] Opcodes_InfoWriteUniqueId = new byte[] { Opcode_Info, Opcode_InfoWriteUniqueId };
  /// <summary>
  /// A single status byte, although the request itself carries a 16-element Id.
  /// </summary>
  private const int LengthRecv_InfoWriteUniqueId = 1;

  private static readonly byte[] Opcodes_InfoName = new byte[] { Opcode_Info, Opcode_InfoName };
  private const int LengthRecv_InfoName = 32;

  private static readonly byte[] Opcodes_ServiceCodecConfig = new byte[] { Opcode_Service, Opcode_ServiceCodecConfig };
  private const int LengthRecv_ServiceCodecConfig = 1;

  private static readonly byte[] Opcodes_ServiceNearlinkRemote = new byte[] { Opcode_Service, Opcode_ServiceNearlinkRemote };
  private const int LengthRecv_ServiceNearlinkRemote = 1;

  private static readonly byte[] Opcodes_ServiceSerialPortConfig = new byte[] { Opcode_Service, Opcode_ServiceSerialPortConfig };
  private const int LengthRecv_ServiceSerialPortConfig = 1;

  private static readonly byte[] Opcodes_ServiceSetStayOn = new byte[] { Opcode_Service, Opcode_ServiceSetStayOn };
  private const int LengthRecv_ServiceSetStayOn = 1;

  private static readonly byte[] Opcodes_ServiceGetStayOn = new byte[] { Opcode_Service, Opcode_ServiceGetStayOn };
  /// <summary>
  /// The Value byte followed by the Status byte, 1 + 1.
  /// </summary>
  private const int LengthRecv_ServiceGetStayOn = 2;

  private static readonly byte[] Opcodes_ServiceSetAutoPowerOff = new byte[] { Opcode_Service, Opcode_ServiceSetAutoPowerOff };
  /// <summary>
  /// SetAutoPowerOff expects no reply payload, unlike SetStayOn, which reads back a status byte.
  /// </summary>
  private const int LengthRecv_ServiceSetAutoPowerOff = 0;

  private static readonly byte[] Opcodes_ServiceGetAutoPowerOff = new byte[] { Opcode_Service, Opcode_ServiceGetAutoPowerOff };
  private const int LengthRecv_ServiceGetAutoPowerOff = 1;

  private static readonly byte[] Opcodes_ServiceConfigExternalClock = new byte[] { Opcode_Service, Opcode_ServiceConfigExternalClock };
  private const int LengthRecv_ServiceConfigExternalClock = 1;

  private static readonly byte[] Opcodes_ServiceI2cRead = new byte[] { Opcode_Service, Opcode_ServiceI2cRead };
  /// <summary>
  /// A 256-byte data block plus one status byte. The block is read at full width whatever Length
  /// the request asked for.
  /// </summary>
  private const int LengthRecv_ServiceI2cRead = 257;

  private static readonly byte[] Opcodes_ServiceI2cWrite = new byte[] { Opcode_Service, Opcode_ServiceI2cWrite };
  private const int LengthRecv_ServiceI2cWrite = 1;

  private static readonly byte[] Opcodes_ServiceNearlinkTx = new byte[] { Opcode_Service, Opcode_ServiceNearlinkTx };
  private const int LengthRecv_ServiceNearlinkTx = 1;

  private static readonly byte[] Opcodes_AudioReadFifo = new byte[] { Opcode_Audio, Opcode_AudioReadFifo };
  /// <summary>
  /// 256 + 4 + 1: a data block, a uint Count and a status byte.
  /// </summary>
  private const int LengthRecv_AudioReadFifo = 261;

  private static readonly byte[] Opcodes_AudioCmd = new byte[] { Opcode_Audio, Opcode_AudioCmd };
  private const int LengthRecv_AudioCmd = 1;

  private static readonly byte[] Opcodes_ApplicationGetState = new byte[] { Opcode_Application, Opcode_ApplicationGetState };
  /// <summary>
  /// 256 one-byte chars of text; GetAudioState uses the same size.
  /// </summary>
  private const int LengthRecv_ApplicationGetState = 256;

  private static readonly byte[] Opcodes_ApplicationGetAudioState = new byte[] { Opcode_Application, Opcode_ApplicationGetAudioState };
  private const int LengthRecv_ApplicationGetAudioState = 256;

  private static readonly byte[] Opcodes_ApplicationGetUiState = new byte[] { Opcode_Application, Opcode_ApplicationGetUiState };
  private const int LengthRecv_ApplicationGetUiState = 32;

  private static readonly byte[] Opcodes_ApplicationGetUiPhoneState = new byte[] { Opcode_Application, Opcode_ApplicationGetUiPhoneState };
  private const int LengthRecv_ApplicationGetUiPhoneState = 32;

  private static readonly byte[] Opcodes_ApplicationGetStreamVolume = new byte[] { Opcode_Application, Opcode_ApplicationGetStreamVolume };
  private const int LengthRecv_ApplicationGetStreamVolume = 1;

  private static readonly byte[] Opcodes_ApplicationGetNearlinkAddress = new byte[] { Opcode_Application, Opcode_ApplicationGetNearlinkAddress };
  /// <summary>
  /// Five bytes, the same width that ServiceNearlinkRemote sends for each address.
  /// </summary>
  private const int LengthRecv_ApplicationGetNearlinkAddress = 5;

  private static readonly byte[] Opcodes_ApplicationBusyLoop = new byte[] { Opcode_Application, Opcode_ApplicationBusyLoop };
  private const int LengthRecv_ApplicationBusyLoop = 0;

  private static readonly byte[] Opcodes_ApplicationWatchdogTimeout = new byte[] { Opcode_Application, Opcode_ApplicationWatchdogTimeout };
  private const int LengthRecv_ApplicationWatchdogTimeout = 4;

  private static readonly byte[] Opcodes_ApplicationLastResetType = new byte[] { Opcode_Application, Opcode_ApplicationLastResetType };
  /// <summary>
  /// 20 chars of reset-type text.
  /// </summary>
  private const int LengthRecv_ApplicationLastResetType = 20;

  private static readonly byte[] Opcodes_ApplicationCsrTestMode = new byte[] { Opcode_Application, Opcode_ApplicationCsrTestMode };
  private const int LengthRecv_ApplicationCsrTestMode = 0;

  private static readonly byte[] Opcodes_ApplicationDspTestMode = new byte[] { Opcode_Application, Opcode_ApplicationDspTestMode };
  private const int LengthRecv_ApplicationDspTestMode = 0;

  private static readonly byte[] Opcodes_ApplicationIsSafeMode = new byte[] { Opcode_Application, Opcode_ApplicationIsSafeMode };
  private const int LengthRecv_ApplicationIsSafeMode = 1;

  private static readonly byte[] Opcodes_ApplicationClearPairings = new byte[] { Opcode_Application, Opcode_ApplicationClearPairings };
  private const int LengthRecv_ApplicationClearPairings = 0;

  private static readonly byte[] Opcodes_ApplicationSafeModeCause = new byte[] { Opcode_Application, Opcode_ApplicationSafeModeCause };
  /// <summary>
  /// 80 chars, the longest text reply in the Application group apart from the two 256-char state
  /// reads.
  /// </summary>
  private const int LengthRecv_ApplicationSafeModeCause = 80;

  private static readonly byte[] Opcodes_ApplicationBluetoothVersion = new byte[] { Opcode_Application, Opcode_ApplicationBluetoothVersion };
  private const int LengthRecv_ApplicationBluetoothVersion = 32;

  private static readonly byte[] Opcodes_ApplicationDspVersion = new byte[] { Opcode_Application, Opcode_ApplicationDspVersion };
  private const int LengthRecv_ApplicationDspVersion = 32;

  private static readonly byte[] Opcodes_ApplicationIntegrity = new byte[] { Opcode_Application, Opcode_ApplicationIntegrity };
  private const int LengthRecv_ApplicationIntegrity = 1;

  private static readonly byte[] Opcodes_ApplicationSendTrigger = new byte[] { Opcode_Application, Opcode_ApplicationSendTrigger };
  private const int LengthRecv_ApplicationSendTrigger = 0;

  private static readonly byte[] Opcodes_ApplicationNearlinkRadioMasterControl = new byte[] { Opcode_Application, Opcode_ApplicationNearlinkRadioMasterControl };
  private const int LengthRecv_ApplicationNearlinkRadioMasterControl = 0;

  private static readonly byte[] Opcodes_ButtonCount = new byte[] { Opcode_Button, Opcode_ButtonCount };
  private const int LengthRecv_ButtonCount = 4;

  private static readonly byte[] Opcodes_ButtonGet = new byte[] { Opcode_Button, Opcode_ButtonGet };
  /// <summary>
  /// 4 (int Input) + 4 (int Stimuli) + 1 (Mode) + 16 (Type chars) + 16 (Descriptor chars) = 41.
  /// </summary>
  private const int LengthRecv_ButtonGet = 41;

  private static readonly byte[] Opcodes_ButtonSet = new byte[] { Opcode_Button, Opcode_ButtonSet };
  private const int LengthRecv_ButtonSet = 1;

  private static readonly byte[] Opcodes_ButtonSetMultiple = new byte[] { Opcode_Button, Opcode_ButtonSetMultiple };
  /// <summary>
  /// Four status bytes, one for each slot of the four-wide arrays that ButtonSetMultiple sends.
  /// </summary>
  private const int LengthRecv_ButtonSetMultiple = 4;

  private static readonly byte[] Opcodes_CsrDfuGetStatus = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuGetStatus };
  /// <summary>
  /// Three four-byte values: Mode, WriteFree and ReadAvailable, 3 × 4 = 12.
  /// </summary>
  private const int LengthRecv_CsrDfuGetStatus = 12;

  private static readonly byte[] Opcodes_CsrDfuOpen = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuOpen };
  private const int LengthRecv_CsrDfuOpen = 1;

  private static readonly byte[] Opcodes_CsrDfuUpload = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuUpload };
  /// <summary>
  /// A four-byte Error followed by six ushorts: 4 + 6 × 2 = 16.
  /// </summary>
  private const int LengthRecv_CsrDfuUpload = 16;

  private static readonly byte[] Opcodes_CsrDfuDownload = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuDownload };
  /// <summary>
  /// The Upload layout with a seventh ushort, TransferSize: 4 + 7 × 2 = 18.
  /// </summary>
  private const int LengthRecv_CsrDfuDownload = 18;

  private static readonly byte[] Opcodes_CsrDfuWrite = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuWrite };
  private const int LengthRecv_CsrDfuWrite = 4;

  private static readonly byte[] Opcodes_CsrDfuRead = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuRead };
  /// <summary>
  /// A 256-byte block plus a uint Read count, 256 + 4 = 260.
  /// </summary>
  private const int LengthRecv_CsrDfuRead = 260;

  private static readonly byte[] Opcodes_CsrDfuClose = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuClose };
  private const int LengthRecv_CsrDfuClose = 1;

  private static readonly byte[] Opcodes_CsrDfuProgress = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuProgress };
  private const int LengthRecv_CsrDfuProgress = 8;

  private static readonly byte[] Opcodes_CsrDfuGetCsrVersion = new byte[] { Opcode_CsrDfu, Opcode_CsrDfuGetCsrVersion };
  private const int LengthRecv_CsrDfuGetCsrVersion = 16;

  private static readonly byte[] Opcodes_CsrPsGetStatus = new byte[] { Opcode_CsrPs, Opcode_CsrPsGetStatus };
  private const int LengthRecv_CsrPsGetStatus = 1;

  private static readonly byte[] Opcodes_CsrPsOpen = new byte[] { Opcode_CsrPs, Opcode_CsrPsOpen };
  private const int LengthRecv_CsrPsOpen = 1;

  private static readonly byte[] Opcodes_CsrPsClose = new byte[] { Opcode_CsrPs, Opcode_CsrPsClose };
  private const int LengthRecv_CsrPsClose = 1;

  private static readonly byte[] Opcodes_CsrPsSet = new byte[] { Opcode_CsrPs, Opcode_CsrPsSet };
  /// <summary>
  /// A status byte plus a ushort BccmdStatus, 1 + 2 = 3.
  /// </summary>
  private const int LengthRecv_CsrPsSet = 3;

  private static readonly byte[] Opcodes_CsrPsGet = new byte[] { Opcode_CsrPs, Opcode_CsrPsGet };
  /// <summary>
  /// ushort Length + 128 ushorts of data + status byte + ushort BccmdStatus = 2 + 256 + 1 + 2 =
  /// 261.
  /// </summary>
  private const int LengthRecv_CsrPsGet = 261;

  private static readonly byte[] Opcodes_DspControlSet = new byte[] { Opcode_DspControl, Opcode_DspControlSet };
  private const int LengthRecv_DspControlSet = 1;

  private static readonly byte[] Opcodes_DspControlGet = new byte[] { Opcode_DspControl, Opcode_DspControlGet };
  /// <summary>
  /// A signed int Value plus a status byte, 4 + 1.
  /// </summary>
  private const int LengthRecv_DspControlGet = 5;

  private static readonly byte[] Opcodes_MfiReset = new byte[] { Opcode_Mfi, Opcode_MfiReset };
  private const int LengthRecv_MfiReset = 0;

  private static readonly byte[] Opcodes_MfiInfo = new byte[] { Opcode_Mfi, Opcode_MfiInfo };
  /// <summary>
  /// Five single bytes, a uint DeviceID and an ErrorCode byte: 5 + 4 + 1 = 10.
  /// </summary>
  private const int LengthRecv_MfiInfo = 10;

  private static readonly byte[] Opcodes_MfiRequestAuthentificationCertificate = new byte[] { Opcode_Mfi, Opcode_MfiRequestAuthentificationCertificate };
  /// <summary>
  /// Status byte + 128-byte block + ushort length = 131. The challenge-response, challenge and
  /// signature commands below use the same layout and size.
  /// </summary>
  private const int LengthRecv_MfiRequestAuthentificationCertificate = 131;

  private static readonly byte[] Opcodes_MfiRequestAuthentificationChallengeResponse = new byte[] { Opcode_Mfi, Opcode_MfiRequestAuthentificationChallengeResponse };
  private const int LengthRecv_MfiRequestAuthentificationChallengeResponse = 131;

  private static readonly byte[] Opcodes_MfiGenerateChallenge = new byte[] { Opcode_Mfi, Opcode_MfiGenerateChallenge };
  private const int LengthRecv_MfiGenerateChallenge = 131;

  private static readonly byte[] Opcodes_MfiGenerateSignature = new byte[] { Opcode_Mfi, Opcode_MfiGenerateSignature };
  private const int LengthRecv_MfiGenerateSignature = 131;

  private static readonly byte[] Opcodes_MfiWriteDeviceCertificate = new byte[] { Opcode_Mfi, Opcode_MfiWriteDeviceCertificate };
  private const int LengthRecv_MfiWriteDeviceCertificate = 1;

  private static readonly byte[] Opcodes_MfiValidateDeviceCertificate = new byte[] { Opcode_Mfi, Opcode_MfiValidateDeviceCertificate };
  private const int LengthRecv_MfiValidateDeviceCertificate = 1;

  private static readonly byte[] Opcodes_MfiVerifySignature = new byte[] { Opcode_Mfi, Opcode_MfiVerifySignature };
  private const int LengthRecv_MfiVerifySignature = 1;

  private static readonly byte[] Opcodes_MfiRequestAuthentificationChallengeResponseAsync = new byte[] { Opcode_Mfi, Opcode_MfiRequestAuthentificationChallengeResponseAsync };
  /// <summary>
  /// The async variant only returns an accept status. The Mfi event decoded in OnNautilusEvent
  /// carries a response block and a uint ReferenceId of the same name that this request sends.
  /// </summary>
  private const int LengthRecv_MfiRequestAuthentificationChallengeResponseAsync = 1;

  private static readonly byte[] Opcodes_MfiLingoInfo = new byte[] { Opcode_Mfi, Opcode_MfiLingoInfo };
  /// <summary>
  /// 3 + 3 + 4 + 32 + 25 + 25 + 11 = 103, matching the seven fields MfiLingoInfo reads.
  /// </summary>
  private const int LengthRecv_MfiLingoInfo = 103;

  private static readonly byte[] Opcodes_MfiGetAppBundleId = new byte[] { Opcode_Mfi, Opcode_MfiGetAppBundleId };
  private const int LengthRecv_MfiGetAppBundleId = 64;

  private static readonly byte[] Opcodes_GattWriteAttribute = new byte[] { Opcode_Gatt, Opcode_GattWriteAttribute };
  /// <summary>
  /// A ushort handle plus a status byte, 2 + 1 = 3.
  /// </summary>
  private const int LengthRecv_GattWriteAttribute = 3;

  private static readonly byte[] Opcodes_GattReadAttribute = new byte[] { Opcode_Gatt, Opcode_GattReadAttribute };
  /// <summary>
  /// 2 + 1 + 2 + 20 = 25: handle, status, Size and a 20-byte data block.
  /// </summary>
  private const int LengthRecv_GattReadAttribute = 25;

  private static readonly byte[] Opcodes_GattInquireAttributes = new byte[] { Opcode_Gatt, Opcode_GattInquireAttributes };
  /// <summary>
  /// Status + ushort Count + 50 ushort handles = 1 + 2 + 100 = 103.
  /// </summary>
  private const int LengthRecv_GattInquireAttributes = 103;

  private static readonly byte[] Opcodes_GattAttributeInfo = new byte[] { Opcode_Gatt, Opcode_GattAttributeInfo };
  /// <summary>
  /// 1 + 2 + 2 + 1 + 1 + 1 = 8: status, handle, size and three flag bytes.
  /// </summary>
  private const int LengthRecv_GattAttributeInfo = 8;

  private static readonly byte[] Opcodes_GattConnect = new byte[] { Opcode_Gatt, Opcode_GattConnect };
  private const int LengthRecv_GattConnect = 1;

  private static readonly byte[] Opcodes_GattDisconnect = new byte[] { Opcode_Gatt, Opcode_GattDisconnect };
  private const int LengthRecv_GattDisconnect = 1;

  private static readonly byte[] Opcodes_AppRequestNode = new byte[] { Opcode_App, Opcode_AppRequestNode };
  /// <summary>
  /// A Node byte, a six-byte address and a status byte, 1 + 6 + 1 = 8.
  /// </summary>
  private const int LengthRecv_AppRequestNode = 8;

  private static readonly byte[] Opcodes_AppGatewayInfo = new byte[] { Opcode_App, Opcode_AppGatewayInfo };
  /// <summary>
  /// 3 + 3 + 4 + 32 + 16 + 25 + 25 + 1 = 109. The leading fields match MfiLingoInfo, with a 16-byte
  /// ProtocolVersion inserted and a status byte at the end.
  /// </summary>
  private const int LengthRecv_AppGatewayInfo = 109;

  /// <summary>
  /// Auth prefixes are three bytes long, so the opcodes passed to SendAndReceive for these two
  /// commands differ in length from those of every other command.
  /// </summary>
  private static readonly byte[] Opcodes_AuthMcramMd5Begin = new byte[] { Opcode_Auth, Opcode_McramMd5, Opcode_McramMd5Begin };
  /// <summary>
  /// Two 16-byte blocks, BChallenge and BChallengeResponse.
  /// </summary>
  private const int LengthRecv_AuthMcramMd5Begin = 32;

  private static readonly byte[] Opcodes_AuthMcramMd5End = new byte[] { Opcode_Auth, Opcode_McramMd5, Opcode_McramMd5End };
  private const int LengthRecv_AuthMcramMd5End = 1;

  private static readonly byte[] Opcodes_BootReset = new byte[] { Opcode_Boot, Opcode_BootReset };
  private const int LengthRecv_BootReset = 1;

  private static readonly byte[] Opcodes_BootRunImage = new byte[] { Opcode_Boot, Opcode_BootRunImage };
  private const int LengthRecv_BootRunImage = 1;

  private static readonly byte[] Opcodes_BootVerifyImage = new byte[] { Opcode_Boot, Opcode_BootVerifyImage };
  private const int LengthRecv_BootVerifyImage = 1;

  private static readonly byte[] Opcodes_BootRunAddress = new byte[] { Opcode_Boot, Opcode_BootRunAddress };
  private const int LengthRecv_BootRunAddress = 1;

  private static readonly byte[] Opcodes_BootVerifyAddress = new byte[] { Opcode_Boot, Opcode_BootVerifyAddress };
  private const int LengthRecv_BootVerifyAddress = 1;

  private static readonly byte[] Opcodes_BootReadBootFlags = new byte[] { Opcode_Boot, Opcode_BootReadBootFlags };
  /// <summary>
  /// uint BootIndex + 12 uints + two bytes = 4 + 48 + 2 = 54.
  /// </summary>
  private const int LengthRecv_BootReadBootFlags = 54;

  private static readonly byte[] Opcodes_BootWriteBootFlags = new byte[] { Opcode_Boot, Opcode_BootWriteBootFlags };
  private const int LengthRecv_BootWriteBootFlags = 1;

  private static readonly byte[] Opcodes_BootRunImageArgs = new byte[] { Opcode_Boot, Opcode_BootRunImageArgs };
  private const int LengthRecv_BootRunImageArgs = 1;

  private static readonly byte[] Opcodes_FlashOpen = new byte[] { Opcode_Flash, Opcode_FlashOpen };
  private const int LengthRecv_FlashOpen = 1;

  private static readonly byte[] Opcodes_FlashPageCount = new byte[] { Opcode_Flash, Opcode_FlashPageCount };
  private const int LengthRecv_FlashPageCount = 4;

  private static readonly byte[] Opcodes_FlashPageInfo = new byte[] { Opcode_Flash, Opcode_FlashPageInfo };
  private const int LengthRecv_FlashPageInfo = 12;

  private static readonly byte[] Opcodes_FlashWrite = new byte[] { Opcode_Flash, Opcode_FlashWrite };
  private const int LengthRecv_FlashWrite = 1;

  private static readonly byte[] Opcodes_FlashRead = new byte[] { Opcode_Flash, Opcode_FlashRead };
  /// <summary>
  /// A status byte and then 256 data bytes. This is the reverse of the Service.I2cRead order, where
  /// the data comes before the status.
  /// </summary>
  private const int LengthRecv_FlashRead = 257;

  private static readonly byte[] Opcodes_FlashErasePage = new byte[] { Opcode_Flash, Opcode_FlashErasePage };
  private const int LengthRecv_FlashErasePage = 1;

  private static readonly byte[] Opcodes_FlashAddressInfo = new byte[] { Opcode_Flash, Opcode_FlashAddressInfo };
  /// <summary>
  /// Three uints and a status byte: 12 + 1 = 13.
  /// </summary>
  private const int LengthRecv_FlashAddressInfo = 13;

  private static readonly byte[] Opcodes_NautilusGPIOGetPorts = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOGetPorts };
  private const int LengthRecv_NautilusGPIOGetPorts = 1;

  private static readonly byte[] Opcodes_NautilusGPIOGetPins = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOGetPins };
  private const int LengthRecv_NautilusGPIOGetPins = 1;

  private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOClearOutputPin };
  private const int LengthRecv_NautilusGPIOClearOutputPin = 1;

  private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOSetOutputPin };
  private const int LengthRecv_NautilusGPIOSetOutputPin = 1;

  private static readonly byte[] Opcodes_NautilusGPIOReadPin = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPin };
  private const int LengthRecv_NautilusGPIOReadPin = 2;

  private static readonly byte[] Opcodes_NautilusGPIOReadPort = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPort };
  /// <summary>
  /// 32 status bytes and then 32 value bytes, 64 in all. ReadPortConfig and ReadPortPeriph have the
  /// same size.
  /// </summary>
  private const int LengthRecv_NautilusGPIOReadPort = 64;

  private static readonly byte[] Opcodes_NautilusGPIOConfigurePin = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOConfigurePin };
  private const int LengthRecv_NautilusGPIOConfigurePin = 1;

  private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPinConfig };
  private const int LengthRecv_NautilusGPIOReadPinConfig = 2;

  private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPortConfig };
  private const int LengthRecv_NautilusGPIOReadPortConfig = 64;

  private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOConfigurePinPeriph };
  private const int LengthRecv_NautilusGPIOConfigurePinPeriph = 1;

  private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPinPeriph };
  private const int LengthRecv_NautilusGPIOReadPinPeriph = 2;

  private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = new byte[] { Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPortPeriph };
  private const int LengthRecv_NautilusGPIOReadPortPeriph = 64;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputCount = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputCount };
  private const int LengthRecv_InputOutputAnalogOutputCount = 4;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputGet };
  /// <summary>
  /// Value, Min and Max as ints (12) + Type and State (2) + 16 chars = 30.
  /// </summary>
  private const int LengthRecv_InputOutputAnalogOutputGet = 30;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputSet };
  private const int LengthRecv_InputOutputAnalogOutputSet = 1;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputEnable };
  private const int LengthRecv_InputOutputAnalogOutputEnable = 1;

  private static readonly byte[] Opcodes_InputOutputAnalogInputCount = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogInputCount };
  private const int LengthRecv_InputOutputAnalogInputCount = 4;

  private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogInputInfo };
  /// <summary>
  /// The AnalogOutputGet layout without the leading Value int: 30 − 4 = 26.
  /// </summary>
  private const int LengthRecv_InputOutputAnalogInputInfo = 26;

  private static readonly byte[] Opcodes_InputOutputAnalogInputGet = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogInputGet };
  private const int LengthRecv_InputOutputAnalogInputGet = 5;

  private static readonly byte[] Opcodes_InputOutputAnalogInputEnable = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogInputEnable };
  private const int LengthRecv_InputOutputAnalogInputEnable = 1;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputScalingGet };
  /// <summary>
  /// A ushort Scaling plus a status byte, 2 + 1 = 3.
  /// </summary>
  private const int LengthRecv_InputOutputAnalogOutputScalingGet = 3;

  private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = new byte[] { Opcode_InputOutput, Opcode_InputOutputAnalogOutputScalingSet };
  private const int LengthRecv_InputOutputAnalogOutputScalingSet = 1;

  private static readonly byte[] Opcodes_TextStreamCount = new byte[] { Opcode_TextStream, Opcode_TextStreamCount };
  private const int LengthRecv_TextStreamCount = 1;

  private static readonly byte[] Opcodes_TextStreamInfo = new byte[] { Opcode_TextStream, Opcode_TextStreamInfo };
  /// <summary>
  /// A State byte plus 16 descriptor chars = 17.
  /// </summary>
  private const int LengthRecv_TextStreamInfo = 17;

  private static readonly byte[] Opcodes_TextStreamEnable = new byte[] { Opcode_TextStream, Opcode_TextStreamEnable };
  private const int LengthRecv_TextStreamEnable = 1;

  private static readonly byte[] Opcodes_TextStreamWrite = new byte[] { Opcode_TextStream, Opcode_TextStreamWrite };
  /// <summary>
  /// A ushort Written plus a status byte, 2 + 1 = 3.
  /// </summary>
  private const int LengthRecv_TextStreamWrite = 3;

  private static readonly byte[] Opcodes_TextStreamRead = new byte[] { Opcode_TextStream, Opcode_TextStreamRead };
  /// <summary>
  /// 48 data bytes + ushort Read + status = 51.
  /// </summary>
  private const int LengthRecv_TextStreamRead = 51;

  private static readonly byte[] Opcodes_CodecControlRead = new byte[] { Opcode_CodecControl, Opcode_CodecControlRead };
  private const int LengthRecv_CodecControlRead = 2;

  private static readonly byte[] Opcodes_CodecControlWrite = new byte[] { Opcode_CodecControl, Opcode_CodecControlWrite };
  private const int LengthRecv_CodecControlWrite = 1;

  private static readonly byte[] Opcodes_CodecControlReadArray = new byte[] { Opcode_CodecControl, Opcode_CodecControlReadArray };
  /// <summary>
  /// 16 value bytes plus a status byte = 17.
  /// </summary>
  private const int LengthRecv_CodecControlReadArray = 17;

  private static readonly byte[] Opcodes_CodecControlWriteArray = new byte[] { Opcode_CodecControl, Opcode_CodecControlWriteArray };
  private const int LengthRecv_CodecControlWriteArray = 1;

  private static readonly byte[] Opcodes_CodecControlReset = new byte[] { Opcode_CodecControl, Opcode_CodecControlReset };
  private const int LengthRecv_CodecControlReset = 1;

  private static readonly byte[] Opcodes_ExternalFlashPageCount = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashPageCount };
  private const int LengthRecv_ExternalFlashPageCount = 4;

  private static readonly byte[] Opcodes_ExternalFlashPageInfo = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashPageInfo };
  private const int LengthRecv_ExternalFlashPageInfo = 12;

  private static readonly byte[] Opcodes_ExternalFlashWrite = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashWrite };
  private const int LengthRecv_ExternalFlashWrite = 1;

  private static readonly byte[] Opcodes_ExternalFlashRead = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashRead };
  private const int LengthRecv_ExternalFlashRead = 257;

  private static readonly byte[] Opcodes_ExternalFlashErasePage = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashErasePage };
  private const int LengthRecv_ExternalFlashErasePage = 1;

  private static readonly byte[] Opcodes_ExternalFlashEraseAll = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashEraseAll };
  private const int LengthRecv_ExternalFlashEraseAll = 1;

  private static readonly byte[] Opcodes_ExternalFlashAddressInfo = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashAddressInfo };
  private const int LengthRecv_ExternalFlashAddressInfo = 13;

  private static readonly byte[] Opcodes_ExternalFlashGetPageCrc = new byte[] { Opcode_ExternalFlash, Opcode_ExternalFlashGetPageCrc };
  /// <summary>
  /// A uint Crc plus a status byte, 4 + 1 = 5.
  /// </summary>
  private const int LengthRecv_ExternalFlashGetPageCrc = 5;

  private static readonly byte[] Opcodes_SettingsInterfaceWrite = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceWrite };
  private const int LengthRecv_SettingsInterfaceWrite = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceWriteArray = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceWriteArray };
  private const int LengthRecv_SettingsInterfaceWriteArray = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceWriteByteArray };
  private const int LengthRecv_SettingsInterfaceWriteByteArray = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceRead = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceRead };
  /// <summary>
  /// An int Value plus a status byte, 4 + 1 = 5.
  /// </summary>
  private const int LengthRecv_SettingsInterfaceRead = 5;

  private static readonly byte[] Opcodes_SettingsInterfaceReadArray = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceReadArray };
  /// <summary>
  /// 64 ints (256 bytes) + status = 257. ReadByteArray reaches the same total with 256 single
  /// bytes.
  /// </summary>
  private const int LengthRecv_SettingsInterfaceReadArray = 257;

  private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceReadByteArray };
  private const int LengthRecv_SettingsInterfaceReadByteArray = 257;

  private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceRestoreFactory };
  private const int LengthRecv_SettingsInterfaceRestoreFactory = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceValidate = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceValidate };
  private const int LengthRecv_SettingsInterfaceValidate = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceOpen = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceOpen };
  private const int LengthRecv_SettingsInterfaceOpen = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceClose = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceClose };
  private const int LengthRecv_SettingsInterfaceClose = 1;

  private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = new byte[] { Opcode_SettingsInterface, Opcode_SettingsInterfaceReadCollectionSize };
  private const int LengthRecv_SettingsInterfaceReadCollectionSize = 5;

  private static readonly byte[] Opcodes_DebugLoggerCount = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerCount };
  private const int LengthRecv_DebugLoggerCount = 1;

  private static readonly byte[] Opcodes_DebugLoggerInfo = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerInfo };
  private const int LengthRecv_DebugLoggerInfo = 32;

  private static readonly byte[] Opcodes_DebugLoggerSourceCount = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerSourceCount };
  private const int LengthRecv_DebugLoggerSourceCount = 1;

  private static readonly byte[] Opcodes_DebugLoggerSourceInfo = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerSourceInfo };
  private const int LengthRecv_DebugLoggerSourceInfo = 32;

  private static readonly byte[] Opcodes_DebugLoggerTimeResolution = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerTimeResolution };
  private const int LengthRecv_DebugLoggerTimeResolution = 4;

  private static readonly byte[] Opcodes_DebugLoggerReadEntries = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerReadEntries };
  /// <summary>
  /// 256 data bytes + an Entries byte + a status byte = 258.
  /// </summary>
  private const int LengthRecv_DebugLoggerReadEntries = 258;

  private static readonly byte[] Opcodes_DebugLoggerDeleteEntry = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerDeleteEntry };
  private const int LengthRecv_DebugLoggerDeleteEntry = 1;

  private static readonly byte[] Opcodes_DebugLoggerTime = new byte[] { Opcode_DebugLogger, Opcode_DebugLoggerTime };
  private const int LengthRecv_DebugLoggerTime = 4;

  /// <summary>
  /// Only forwards the endpoint to NautilusProtocol. The constructor adds no setup of its own, and
  /// the opcode tables are static, so they are ready before any instance exists.
  /// </summary>
  public OrbisProtocol(ProtocolEndpoint e) : base(e) { 
  }

  /// <summary>
  /// These three version values are constants fixed in the code. They are not read from the device,
  /// and none of the command methods below sends them.
  /// </summary>
  public byte PROTOCOL_VERSION_NAUTILUS() {
   return 1;
  }

  public byte PROTOCOL_VERSION_MAJOR() {
   return 0;
  }

  public byte PROTOCOL_VERSION_MINOR() {
   return 0;
  }

  /*
   This is the documentation for the Info.Ping command
  */
  public virtual bool InfoPing() {
   // Ping sends only the two-byte prefix and decodes nothing. The result is simply whether
   // SendAndReceive succeeded with an expected reply length of 0.
   byte[] opcodes = Opcodes_InfoPing;
   int lenRecv = LengthRecv_InfoPing;
   // The message begins with the opcode prefix. Commands that take arguments append them to this
   // same stream, after the prefix and in wire order.
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   // The prefix is passed again next to the message and the expected length. A false here is
   // handed straight back to the caller, a pattern every command method repeats.
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.Vendor command
  */
  public virtual bool InfoVendor(out char[] VendorName) {

   // Outputs get defaults before any I/O, so they are definitely assigned on every return path. A
   // failed exchange leaves VendorName null.
   VendorName = null;
   byte[] opcodes = Opcodes_InfoVendor;
   int lenRecv = LengthRecv_InfoVendor;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   // Any exception thrown while decoding is caught and reported as false, the same as a failed
   // exchange, so callers see a single failure signal.
   try {
    // Reads 16 chars, the whole LengthRecv_InfoVendor payload. No terminator search or trimming is
    // done here.
    VendorName = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.Product command
  */
  public virtual bool InfoProduct(out char[] ProductName) {

   // Same flow as InfoVendor under the Product command. ProductName stays null unless both the
   // exchange and the read succeed.
   ProductName = null;
   byte[] opcodes = Opcodes_InfoProduct;
   int lenRecv = LengthRecv_InfoProduct;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // 16 chars, the same width as the vendor name.
    ProductName = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.Version command
  */
  public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build) {

   Mode = 0;
   Major = 0;
   Minor = 0;
   Build = 0;
   byte[] opcodes = Opcodes_InfoVersion;
   int lenRecv = LengthRecv_InfoVersion;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // The reads must stay in wire order: Mode, Major, Minor, Build. If one of them throws, the
    // ones before it keep their decoded values while the method returns false.
    Mode = msgRecv.GetByte();
    Major = msgRecv.GetByte();
    Minor = msgRecv.GetByte();
    Build = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.Board command
  */
  public virtual bool InfoBoard(out char[] BoardName) {

   // Same pattern as InfoVendor with a 32-char field, matching LengthRecv_InfoBoard.
   BoardName = null;
   byte[] opcodes = Opcodes_InfoBoard;
   int lenRecv = LengthRecv_InfoBoard;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    BoardName = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.ReadUniqueId command
  */
  public virtual bool InfoReadUniqueId(out byte[] Id) {

   // Id stays null unless a 16-byte block is decoded from the reply.
   Id = null;
   byte[] opcodes = Opcodes_InfoReadUniqueId;
   int lenRecv = LengthRecv_InfoReadUniqueId;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Raw bytes rather than chars: the value is returned as read, with no text conversion.
    Id = msgRecv.GetByte(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.WriteUniqueId command
  */
  public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status) {

   // Status means something only when the method returns true. On a failed exchange it stays 0,
   // which cannot be told apart from a device status of 0 without the return value.
   Status = 0;
   byte[] opcodes = Opcodes_InfoWriteUniqueId;
   int lenRecv = LengthRecv_InfoWriteUniqueId;
   // Id is appended after this prefix with an element count of 16, the same width InfoReadUniqueId
   // reads back. The reply is a single status byte.
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id, 16);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Info.Name command
  */
  public virtual bool InfoName(out char[] Name) {

   // Same flow as InfoBoard: a 32-char Name decoded from a 32-byte reply.
   Name = null;
   byte[] opcodes = Opcodes_InfoName;
   int lenRecv = LengthRecv_InfoName;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Name = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.CodecConfig command
  */
  public virtual bool ServiceCodecConfig(byte Config, out byte Status) {

   // Sends one Config byte after the prefix and returns the device's one-byte status. The boolean
   // reports only whether the exchange and decode worked, not what Status contains.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceCodecConfig;
   int lenRecv = LengthRecv_ServiceCodecConfig;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Config);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.NearlinkRemote command
  */
  public virtual bool ServiceNearlinkRemote(byte[] AddressSource, byte[] AddressDest, byte[] Message, byte Size, out byte Status) {

   // Payload has a fixed layout: two five-element addresses, a 64-element Message and a Size byte.
   // The caller's message length travels only in Size.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceNearlinkRemote;
   int lenRecv = LengthRecv_ServiceNearlinkRemote;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AddressSource, 5);
    // The destination address follows the source address. The order of these Put calls is the
    // order of the bytes on the wire.
    msgSend.Put(AddressDest, 5);
    // Message always goes with an element count of 64. The Size byte after it is sent as given and
    // is not checked against Message here.
    msgSend.Put(Message, 64);
    msgSend.Put(Size);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.SerialPortConfig command
  */
  public virtual bool ServiceSerialPortConfig(byte SerialPort, uint Baudrate, byte Parity, byte Stopbits, out byte Status) {

   // Payload is the port byte, the uint Baudrate, the Parity byte and the Stopbits byte, appended
   // in that order.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceSerialPortConfig;
   int lenRecv = LengthRecv_ServiceSerialPortConfig;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(SerialPort);
    // Baudrate is a uint, so this call binds to the uint overload of Put, while the neighbouring
    // calls bind to the byte overload.
    msgSend.Put(Baudrate);
    msgSend.Put(Parity);
    msgSend.Put(Stopbits);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.SetStayOn command
  */
  public virtual bool ServiceSetStayOn(byte Value, out byte Status) {

   // Writes one Value byte. ServiceGetStayOn reads the value back together with its own status
   // byte.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceSetStayOn;
   int lenRecv = LengthRecv_ServiceSetStayOn;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Value);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.GetStayOn command
  */
  public virtual bool ServiceGetStayOn(out byte Value, out byte Status) {

   // Both outputs default to 0. A failure while reading Status can leave Value already filled in
   // while the method returns false.
   Value = 0;
   Status = 0;
   byte[] opcodes = Opcodes_ServiceGetStayOn;
   int lenRecv = LengthRecv_ServiceGetStayOn;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Value comes before Status in the reply, and LengthRecv_ServiceGetStayOn of 2 covers both.
    Value = msgRecv.GetByte();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.SetAutoPowerOff command
  */
  public virtual bool ServiceSetAutoPowerOff(byte AutoPowerOff) {
   // Unlike the other setters in this group there is no out: the reply length is 0, and success
   // means only that SendAndReceive returned true.
   byte[] opcodes = Opcodes_ServiceSetAutoPowerOff;
   int lenRecv = LengthRecv_ServiceSetAutoPowerOff;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AutoPowerOff);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.GetAutoPowerOff command
  */
  public virtual bool ServiceGetAutoPowerOff(out byte AutoPowerOff) {

   // AutoPowerOff is the single reply byte. It stays 0 when the exchange fails.
   AutoPowerOff = 0;
   byte[] opcodes = Opcodes_ServiceGetAutoPowerOff;
   int lenRecv = LengthRecv_ServiceGetAutoPowerOff;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    AutoPowerOff = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.ConfigExternalClock command
  */
  public virtual bool ServiceConfigExternalClock(byte Mode, out byte Status) {

   // Sends one Mode byte under command 0x10 and returns the status byte.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceConfigExternalClock;
   int lenRecv = LengthRecv_ServiceConfigExternalClock;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Mode);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.I2cRead command
  */
  public virtual bool ServiceI2cRead(byte I2cAddress, byte Length, out byte[] Data, out byte Status) {

   // The request carries the bus address and the requested Length. The reply is read as a 256-byte
   // data block followed by a status byte, regardless of Length.
   Data = null;
   Status = 0;
   byte[] opcodes = Opcodes_ServiceI2cRead;
   int lenRecv = LengthRecv_ServiceI2cRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(I2cAddress);
    msgSend.Put(Length);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Read with a fixed count of 256. The method does not cut the block down to the requested
    // Length, so the caller has to use only the part it asked for.
    Data = msgRecv.GetByte(256);
    // Status follows the data block. On a decode failure here, Data may already be set while
    // Status stays 0.
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.I2cWrite command
  */
  public virtual bool ServiceI2cWrite(byte I2cAddress, byte Length, byte[] Data, out byte Status) {

   // Sends the address, Length and a 256-element Data field. Length is passed as given and is not
   // checked against Data.Length.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceI2cWrite;
   int lenRecv = LengthRecv_ServiceI2cWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(I2cAddress);
    // Length travels as its own byte, before the data block.
    msgSend.Put(Length);
    // Data always goes with a count of 256, the same width ServiceI2cRead returns.
    msgSend.Put(Data, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Service.NearlinkTx command
  */
  public virtual bool ServiceNearlinkTx(byte PreambleLength, byte DataLength, byte[] Data, out byte Status) {

   // Sends PreambleLength, DataLength and a 255-element Data field. The reply is one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_ServiceNearlinkTx;
   int lenRecv = LengthRecv_ServiceNearlinkTx;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(PreambleLength);
    msgSend.Put(DataLength);
    // The width here is 255, not 256 as in the I2C and flash writes. 255 is also the largest value
    // the byte DataLength can hold.
    msgSend.Put(Data, 255);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Audio.ReadFifo command
  */
  public virtual bool AudioReadFifo(out byte[] Data, out uint Count, out byte Status) {

   // Takes no arguments and decodes a 256-byte data block, a uint Count and a status byte, 261
   // bytes in all.
   Data = null;
   Count = 0;
   Status = 0;
   byte[] opcodes = Opcodes_AudioReadFifo;
   int lenRecv = LengthRecv_AudioReadFifo;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Data = msgRecv.GetByte(256);
    // Count comes after the block, so Data has already been read at full 256-byte width before
    // Count is known. The method does not trim Data to Count.
    Count = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Audio.Cmd command
  */
  public virtual bool AudioCmd(byte Type, out byte Status) {

   // Sends a single Type byte in the Audio group and returns the device status.
   Status = 0;
   byte[] opcodes = Opcodes_AudioCmd;
   int lenRecv = LengthRecv_AudioCmd;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Type);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetState command
  */
  public virtual bool ApplicationGetState(out char[] Text) {

   // Reads the whole 256-byte reply into Text as a 256-element char array, without searching for a
   // terminator.
   Text = null;
   byte[] opcodes = Opcodes_ApplicationGetState;
   int lenRecv = LengthRecv_ApplicationGetState;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Text = msgRecv.GetChar(256);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetAudioState command
  */
  public virtual bool ApplicationGetAudioState(out char[] Text) {

   // Same layout and length as ApplicationGetState, under command byte 0x01.
   Text = null;
   byte[] opcodes = Opcodes_ApplicationGetAudioState;
   int lenRecv = LengthRecv_ApplicationGetAudioState;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Text = msgRecv.GetChar(256);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetUiState command
  */
  public virtual bool ApplicationGetUiState(out char[] Text) {

   // A 32-char Text field. GetUiPhoneState below uses the same width.
   Text = null;
   byte[] opcodes = Opcodes_ApplicationGetUiState;
   int lenRecv = LengthRecv_ApplicationGetUiState;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Text = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetUiPhoneState command
  */
  public virtual bool ApplicationGetUiPhoneState(out char[] Text) {

   // Identical flow to ApplicationGetUiState except for command byte 0x03.
   Text = null;
   byte[] opcodes = Opcodes_ApplicationGetUiPhoneState;
   int lenRecv = LengthRecv_ApplicationGetUiPhoneState;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Text = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetStreamVolume command
  */
  public virtual bool ApplicationGetStreamVolume(out sbyte Volume) {

   // Volume is signed: the single reply byte is read as an sbyte, so a raw 0xFF comes back as −1
   // and 0x80 as −128.
   Volume = 0;
   byte[] opcodes = Opcodes_ApplicationGetStreamVolume;
   int lenRecv = LengthRecv_ApplicationGetStreamVolume;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Volume = msgRecv.GetSByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.GetNearlinkAddress command
  */
  public virtual bool ApplicationGetNearlinkAddress(out byte[] AddressSource) {

   // Returns five raw bytes, the same width ServiceNearlinkRemote sends for each address.
   AddressSource = null;
   byte[] opcodes = Opcodes_ApplicationGetNearlinkAddress;
   int lenRecv = LengthRecv_ApplicationGetNearlinkAddress;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    AddressSource = msgRecv.GetByte(5);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.BusyLoop command
  */
  public virtual bool ApplicationBusyLoop(uint Duration) {
   // Sends a uint Duration and expects no reply payload. True means only that SendAndReceive
   // returned true.
   byte[] opcodes = Opcodes_ApplicationBusyLoop;
   int lenRecv = LengthRecv_ApplicationBusyLoop;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Duration);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.WatchdogTimeout command
  */
  public virtual bool ApplicationWatchdogTimeout(out uint Timeout) {

   // Decodes one uint from a four-byte reply.
   Timeout = 0;
   byte[] opcodes = Opcodes_ApplicationWatchdogTimeout;
   int lenRecv = LengthRecv_ApplicationWatchdogTimeout;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Timeout = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.LastResetType command
  */
  public virtual bool ApplicationLastResetType(out char[] Type) {

   // Type is 20 chars taken from a 20-byte reply.
   Type = null;
   byte[] opcodes = Opcodes_ApplicationLastResetType;
   int lenRecv = LengthRecv_ApplicationLastResetType;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Type = msgRecv.GetChar(20);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.CsrTestMode command
  */
  public virtual bool ApplicationCsrTestMode(byte Enable, byte Reboot) {
   // Sends Enable and then Reboot as two bytes, with no reply payload. ApplicationDspTestMode has
   // the same shape.
   byte[] opcodes = Opcodes_ApplicationCsrTestMode;
   int lenRecv = LengthRecv_ApplicationCsrTestMode;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Enable);
    msgSend.Put(Reboot);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.DspTestMode command
  */
  public virtual bool ApplicationDspTestMode(byte Enable, byte Reboot) {
   // Same two-byte payload as ApplicationCsrTestMode, under command 0x14.
   byte[] opcodes = Opcodes_ApplicationDspTestMode;
   int lenRecv = LengthRecv_ApplicationDspTestMode;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Enable);
    msgSend.Put(Reboot);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.IsSafeMode command
  */
  public virtual bool ApplicationIsSafeMode(out byte SafeMode) {

   // SafeMode is the raw reply byte. No conversion to bool is done here.
   SafeMode = 0;
   byte[] opcodes = Opcodes_ApplicationIsSafeMode;
   int lenRecv = LengthRecv_ApplicationIsSafeMode;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    SafeMode = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.ClearPairings command
  */
  public virtual bool ApplicationClearPairings() {
   // No arguments and no reply payload. The only result is whether SendAndReceive returned true.
   byte[] opcodes = Opcodes_ApplicationClearPairings;
   int lenRecv = LengthRecv_ApplicationClearPairings;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.SafeModeCause command
  */
  public virtual bool ApplicationSafeModeCause(out char[] Cause) {

   // Reads an 80-char Cause from an 80-byte reply.
   Cause = null;
   byte[] opcodes = Opcodes_ApplicationSafeModeCause;
   int lenRecv = LengthRecv_ApplicationSafeModeCause;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Cause = msgRecv.GetChar(80);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.BluetoothVersion command
  */
  public virtual bool ApplicationBluetoothVersion(out char[] Version) {

   // 32-char version text. ApplicationDspVersion has the same layout.
   Version = null;
   byte[] opcodes = Opcodes_ApplicationBluetoothVersion;
   int lenRecv = LengthRecv_ApplicationBluetoothVersion;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Version = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.DspVersion command
  */
  public virtual bool ApplicationDspVersion(out char[] Version) {

   // Same as ApplicationBluetoothVersion, under command 0x19.
   Version = null;
   byte[] opcodes = Opcodes_ApplicationDspVersion;
   int lenRecv = LengthRecv_ApplicationDspVersion;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Version = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.Integrity command
  */
  public virtual bool ApplicationIntegrity(out byte Status) {

   // A status byte from a one-byte reply. The request has no payload.
   Status = 0;
   byte[] opcodes = Opcodes_ApplicationIntegrity;
   int lenRecv = LengthRecv_ApplicationIntegrity;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.SendTrigger command
  */
  public virtual bool ApplicationSendTrigger(uint[] Triggers, byte Count) {
   // Sends the triggers as a fixed ten-element uint array followed by a Count byte, and expects no
   // reply payload.
   byte[] opcodes = Opcodes_ApplicationSendTrigger;
   int lenRecv = LengthRecv_ApplicationSendTrigger;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Triggers, 10);
    // Count goes after the fixed-width array. Nothing here checks it against Triggers.Length.
    msgSend.Put(Count);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Application.NearlinkRadioMasterControl command
  */
  public virtual bool ApplicationNearlinkRadioMasterControl(byte Enable) {
   // One Enable byte and no reply payload.
   byte[] opcodes = Opcodes_ApplicationNearlinkRadioMasterControl;
   int lenRecv = LengthRecv_ApplicationNearlinkRadioMasterControl;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Enable);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Button.Count command
  */
  public virtual bool ButtonCount(out uint Count) {

   // Count is a uint decoded from a four-byte reply.
   Count = 0;
   byte[] opcodes = Opcodes_ButtonCount;
   int lenRecv = LengthRecv_ButtonCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Count = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Button.Get command
  */
  public virtual bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor) {

   // Sends a uint Id and decodes 41 bytes: two ints, a Mode byte and two 16-char strings.
   Input = 0;
   Stimuli = 0;
   Mode = 0;
   Type = null;
   Descriptor = null;
   byte[] opcodes = Opcodes_ButtonGet;
   int lenRecv = LengthRecv_ButtonGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Field order is Input, Stimuli, Mode, Type, Descriptor. Reordering these reads would misalign
    // every field after the change.
    Input = msgRecv.GetInt();
    Stimuli = msgRecv.GetInt();
    Mode = msgRecv.GetByte();
    Type = msgRecv.GetChar(16);
    Descriptor = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Button.Set command
  */
  public virtual bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status) {

   // Sends Id, Stimuli and Mode in the same types ButtonGet uses (uint, int, byte) and reads back
   // a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_ButtonSet;
   int lenRecv = LengthRecv_ButtonSet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Stimuli);
    msgSend.Put(Mode);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Button.SetMultiple command
  */
  public virtual bool ButtonSetMultiple(byte Count, uint[] Id, int[] Stimuli, byte[] Mode, out byte[] Status) {

   // Batches button updates: the Count byte comes first, then three four-slot arrays of Ids,
   // Stimuli and Modes, each sent with a count of 4.
   Status = null;
   byte[] opcodes = Opcodes_ButtonSetMultiple;
   int lenRecv = LengthRecv_ButtonSetMultiple;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Count);
    // The three arrays are sent one after another, each four wide, not interleaved per button.
    msgSend.Put(Id, 4);
    msgSend.Put(Stimuli, 4);
    msgSend.Put(Mode, 4);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Four status bytes come back, one per slot, whatever Count was sent.
    Status = msgRecv.GetByte(4);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.GetStatus command
  */
  public virtual bool CsrDfuGetStatus(out uint Mode, out int WriteFree, out int ReadAvailable) {

   // Decodes Mode as a uint, and WriteFree and ReadAvailable as signed ints, from a 12-byte reply.
   Mode = 0;
   WriteFree = 0;
   ReadAvailable = 0;
   byte[] opcodes = Opcodes_CsrDfuGetStatus;
   int lenRecv = LengthRecv_CsrDfuGetStatus;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Mode = msgRecv.GetUInt();
    WriteFree = msgRecv.GetInt();
    ReadAvailable = msgRecv.GetInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Open command
  */
  public virtual bool CsrDfuOpen(out byte Status) {

   // Takes no arguments and returns a status byte. CsrDfuClose has the same shape.
   Status = 0;
   byte[] opcodes = Opcodes_CsrDfuOpen;
   int lenRecv = LengthRecv_CsrDfuOpen;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Upload command
  */
  public virtual bool CsrDfuUpload(out uint Error, out ushort DeviceClass, out ushort DeviceSubClass, out ushort DeviceProtocol, out ushort Vendor, out ushort Product, out ushort Device) {

   // All seven outputs start at 0. The reply is a uint Error followed by six ushorts.
   Error = 0;
   DeviceClass = 0;
   DeviceSubClass = 0;
   DeviceProtocol = 0;
   Vendor = 0;
   Product = 0;
   Device = 0;
   byte[] opcodes = Opcodes_CsrDfuUpload;
   int lenRecv = LengthRecv_CsrDfuUpload;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Error comes first. The six ushorts follow in the order class, subclass, protocol, vendor,
    // product, device, which CsrDfuDownload repeats.
    Error = msgRecv.GetUInt();
    DeviceClass = msgRecv.GetUShort();
    DeviceSubClass = msgRecv.GetUShort();
    DeviceProtocol = msgRecv.GetUShort();
    Vendor = msgRecv.GetUShort();
    Product = msgRecv.GetUShort();
    Device = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Download command
  */
  public virtual bool CsrDfuDownload(uint DfuSize, out uint Error, out ushort DeviceClass, out ushort DeviceSubClass, out ushort DeviceProtocol, out ushort Vendor, out ushort Product, out ushort Device, out ushort TransferSize) {

   // Sends a uint DfuSize and decodes the Upload layout plus a trailing ushort TransferSize.
   Error = 0;
   DeviceClass = 0;
   DeviceSubClass = 0;
   DeviceProtocol = 0;
   Vendor = 0;
   Product = 0;
   Device = 0;
   TransferSize = 0;
   byte[] opcodes = Opcodes_CsrDfuDownload;
   int lenRecv = LengthRecv_CsrDfuDownload;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(DfuSize);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Error = msgRecv.GetUInt();
    DeviceClass = msgRecv.GetUShort();
    DeviceSubClass = msgRecv.GetUShort();
    DeviceProtocol = msgRecv.GetUShort();
    Vendor = msgRecv.GetUShort();
    Product = msgRecv.GetUShort();
    Device = msgRecv.GetUShort();
    // TransferSize is the one field Upload does not return. It is read last, so a short reply
    // leaves only this output at 0.
    TransferSize = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Write command
  */
  public virtual bool CsrDfuWrite(uint Count, byte[] Data, out uint Written) {

   // Sends a uint Count and a 256-element Data block, and reads back the number written as a uint.
   Written = 0;
   byte[] opcodes = Opcodes_CsrDfuWrite;
   int lenRecv = LengthRecv_CsrDfuWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Count);
    // The block always goes with a count of 256. The Count sent before it is the caller's value
    // and is not derived from Data here.
    msgSend.Put(Data, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Written = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Read command
  */
  public virtual bool CsrDfuRead(uint Count, out byte[] Data, out uint Read) {

   // Sends the requested uint Count. The reply holds a 256-byte block followed by the uint Read,
   // and Data is not trimmed to Read.
   Data = null;
   Read = 0;
   byte[] opcodes = Opcodes_CsrDfuRead;
   int lenRecv = LengthRecv_CsrDfuRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Count);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Data = msgRecv.GetByte(256);
    Read = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Close command
  */
  public virtual bool CsrDfuClose(out byte Status) {

   // Mirror of CsrDfuOpen: no payload and one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_CsrDfuClose;
   int lenRecv = LengthRecv_CsrDfuClose;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.Progress command
  */
  public virtual bool CsrDfuProgress(out uint Completed, out uint Total) {

   // Completed and Total are uints read in that order from eight bytes. No ratio is computed here.
   Completed = 0;
   Total = 0;
   byte[] opcodes = Opcodes_CsrDfuProgress;
   int lenRecv = LengthRecv_CsrDfuProgress;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Completed = msgRecv.GetUInt();
    Total = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrDfu.GetCsrVersion command
  */
  public virtual bool CsrDfuGetCsrVersion(out char[] CsrVersion) {

   // 16-char version text in the CsrDfu group.
   CsrVersion = null;
   byte[] opcodes = Opcodes_CsrDfuGetCsrVersion;
   int lenRecv = LengthRecv_CsrDfuGetCsrVersion;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    CsrVersion = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrPs.GetStatus command
  */
  public virtual bool CsrPsGetStatus(out byte Mode) {

   // Mode here is a single byte, unlike the four-byte Mode in CsrDfuGetStatus.
   Mode = 0;
   byte[] opcodes = Opcodes_CsrPsGetStatus;
   int lenRecv = LengthRecv_CsrPsGetStatus;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Mode = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrPs.Open command
  */
  public virtual bool CsrPsOpen(out byte Status) {

   // No payload; the reply is a single status byte. CsrPsClose has the same shape.
   Status = 0;
   byte[] opcodes = Opcodes_CsrPsOpen;
   int lenRecv = LengthRecv_CsrPsOpen;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrPs.Close command
  */
  public virtual bool CsrPsClose(out byte Status) {

   // Same as CsrPsOpen, under command 0x03.
   Status = 0;
   byte[] opcodes = Opcodes_CsrPsClose;
   int lenRecv = LengthRecv_CsrPsClose;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrPs.Set command
  */
  public virtual bool CsrPsSet(ushort Pskey, ushort Length, ushort[] Data, out byte Status, out ushort BccmdStatus) {

   // Sends Pskey, Length and a 128-element ushort Data array. Returns both a status byte and a
   // ushort BccmdStatus.
   Status = 0;
   BccmdStatus = 0;
   byte[] opcodes = Opcodes_CsrPsSet;
   int lenRecv = LengthRecv_CsrPsSet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Pskey);
    // Length is sent as given, before the fixed 128-wide array. It is not derived from Data.
    msgSend.Put(Length);
    msgSend.Put(Data, 128);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    // BccmdStatus follows Status, for 1 + 2 = 3 reply bytes.
    BccmdStatus = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CsrPs.Get command
  */
  public virtual bool CsrPsGet(ushort Pskey, out ushort Length, out ushort[] Data, out byte Status, out ushort BccmdStatus) {

   // Only Pskey is sent. The reply gives Length first, then a 128-element ushort array, Status and
   // BccmdStatus.
   Length = 0;
   Data = null;
   Status = 0;
   BccmdStatus = 0;
   byte[] opcodes = Opcodes_CsrPsGet;
   int lenRecv = LengthRecv_CsrPsGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Pskey);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Length = msgRecv.GetUShort();
    // Data is read at its full 128 ushorts. The Length read just before it is returned as is and
    // not used to shorten the array.
    Data = msgRecv.GetUShort(128);
    Status = msgRecv.GetByte();
    BccmdStatus = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DspControl.Set command
  */
  public virtual bool DspControlSet(byte Node, byte Param, int Value, out byte Status) {

   // Addresses a value by Node and Param bytes and sends it as a signed int. Returns a status
   // byte.
   Status = 0;
   byte[] opcodes = Opcodes_DspControlSet;
   int lenRecv = LengthRecv_DspControlSet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Node);
    msgSend.Put(Param);
    msgSend.Put(Value);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DspControl.Get command
  */
  public virtual bool DspControlGet(byte Node, byte Param, out int Value, out byte Status) {

   // Same addressing as DspControlSet. The reply is the int Value followed by a status byte.
   Value = 0;
   Status = 0;
   byte[] opcodes = Opcodes_DspControlGet;
   int lenRecv = LengthRecv_DspControlGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Node);
    msgSend.Put(Param);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.Reset command
  */
  public virtual bool MfiReset() {
   // No payload and no reply payload. Success reflects only SendAndReceive.
   byte[] opcodes = Opcodes_MfiReset;
   int lenRecv = LengthRecv_MfiReset;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.Info command
  */
  public virtual bool MfiInfo(out byte Status, out byte DeviceVersion, out byte FirmwareVersion, out byte ProtocolMajor, out byte ProtocolMinor, out uint DeviceID, out byte ErrorCode) {

   // Decodes five single bytes, a uint DeviceID and an ErrorCode byte, 10 bytes in all.
   Status = 0;
   DeviceVersion = 0;
   FirmwareVersion = 0;
   ProtocolMajor = 0;
   ProtocolMinor = 0;
   DeviceID = 0;
   ErrorCode = 0;
   byte[] opcodes = Opcodes_MfiInfo;
   int lenRecv = LengthRecv_MfiInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Status is read first, then the version bytes. ErrorCode is the last field, so it stays 0 if
    // anything before it fails.
    Status = msgRecv.GetByte();
    DeviceVersion = msgRecv.GetByte();
    FirmwareVersion = msgRecv.GetByte();
    ProtocolMajor = msgRecv.GetByte();
    ProtocolMinor = msgRecv.GetByte();
    DeviceID = msgRecv.GetUInt();
    ErrorCode = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.RequestAuthentificationCertificate command
  */
  public virtual bool MfiRequestAuthentificationCertificate(byte Page, out byte Status, out byte[] Certificate, out ushort CertificateLength) {

   // Sends a Page byte and reads Status, a 128-byte Certificate chunk and a ushort
   // CertificateLength.
   Status = 0;
   Certificate = null;
   CertificateLength = 0;
   byte[] opcodes = Opcodes_MfiRequestAuthentificationCertificate;
   int lenRecv = LengthRecv_MfiRequestAuthentificationCertificate;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    // Certificate is read with a count of 128. CertificateLength, read after it, is returned
    // separately and not applied to the array.
    Certificate = msgRecv.GetByte(128);
    CertificateLength = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.RequestAuthentificationChallengeResponse command
  */
  public virtual bool MfiRequestAuthentificationChallengeResponse(byte[] Challenge, ushort ChallengeLength, out byte Status, out byte[] Response, out ushort ResponseLength) {

   // Sends a 128-element Challenge plus its ushort length. Reads back the same status, 128-byte
   // block and length layout as the certificate request.
   Status = 0;
   Response = null;
   ResponseLength = 0;
   byte[] opcodes = Opcodes_MfiRequestAuthentificationChallengeResponse;
   int lenRecv = LengthRecv_MfiRequestAuthentificationChallengeResponse;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Challenge, 128);
    // The challenge length travels separately, after the fixed-width block.
    msgSend.Put(ChallengeLength);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Response = msgRecv.GetByte(128);
    ResponseLength = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.GenerateChallenge command
  */
  public virtual bool MfiGenerateChallenge(out byte Status, out byte[] Challenge, out ushort ChallengeLength) {

   // No payload. The reply uses the 131-byte layout: status, 128-byte block, ushort length.
   Status = 0;
   Challenge = null;
   ChallengeLength = 0;
   byte[] opcodes = Opcodes_MfiGenerateChallenge;
   int lenRecv = LengthRecv_MfiGenerateChallenge;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Challenge = msgRecv.GetByte(128);
    ChallengeLength = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.GenerateSignature command
  */
  public virtual bool MfiGenerateSignature(out byte Status, out byte[] Signature, out ushort SignatureLength) {

   // Same reply layout as MfiGenerateChallenge, under command 0x06.
   Status = 0;
   Signature = null;
   SignatureLength = 0;
   byte[] opcodes = Opcodes_MfiGenerateSignature;
   int lenRecv = LengthRecv_MfiGenerateSignature;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Signature = msgRecv.GetByte(128);
    SignatureLength = msgRecv.GetUShort();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.WriteDeviceCertificate command
  */
  public virtual bool MfiWriteDeviceCertificate(byte Page, byte[] Certificate, out byte Status) {

   // Sends a Page byte and a 128-element chunk, the width MfiRequestAuthentificationCertificate
   // returns, and reads a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_MfiWriteDeviceCertificate;
   int lenRecv = LengthRecv_MfiWriteDeviceCertificate;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Certificate, 128);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.ValidateDeviceCertificate command
  */
  public virtual bool MfiValidateDeviceCertificate(ushort CertificateLength, out byte Status) {

   // Sends only the ushort CertificateLength and returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_MfiValidateDeviceCertificate;
   int lenRecv = LengthRecv_MfiValidateDeviceCertificate;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(CertificateLength);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.VerifySignature command
  */
  public virtual bool MfiVerifySignature(byte[] Signature, ushort SignatureLength, out byte Status) {

   // Sends a 128-element Signature and its ushort length, the layout MfiGenerateSignature returns,
   // and reads a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_MfiVerifySignature;
   int lenRecv = LengthRecv_MfiVerifySignature;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Signature, 128);
    msgSend.Put(SignatureLength);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.RequestAuthentificationChallengeResponseAsync command
  */
  public virtual bool MfiRequestAuthentificationChallengeResponseAsync(byte[] Challenge, ushort ChallengeLength, uint ReferenceId, out byte Status) {

   // Same request as MfiRequestAuthentificationChallengeResponse plus a uint ReferenceId. The
   // reply is only a status byte, so Status here reports acceptance, not a response.
   Status = 0;
   byte[] opcodes = Opcodes_MfiRequestAuthentificationChallengeResponseAsync;
   int lenRecv = LengthRecv_MfiRequestAuthentificationChallengeResponseAsync;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Challenge, 128);
    msgSend.Put(ChallengeLength);
    // ReferenceId is appended last. The Mfi event decoded in OnNautilusEvent ends with a uint
    // ReferenceId as well.
    msgSend.Put(ReferenceId);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.LingoInfo command
  */
  public virtual bool MfiLingoInfo(out byte[] FirmwareVersion, out byte[] HardwareVersion, out uint SerialNumber, out byte[] AppProtocolDomain, out byte[] Manufacturer, out byte[] Model, out byte[] AppBundleSeedId) {

   // Seven outputs decoded from 103 bytes. All of them except SerialNumber are raw byte arrays,
   // not chars.
   FirmwareVersion = null;
   HardwareVersion = null;
   SerialNumber = 0;
   AppProtocolDomain = null;
   Manufacturer = null;
   Model = null;
   AppBundleSeedId = null;
   byte[] opcodes = Opcodes_MfiLingoInfo;
   int lenRecv = LengthRecv_MfiLingoInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    FirmwareVersion = msgRecv.GetByte(3);
    HardwareVersion = msgRecv.GetByte(3);
    // SerialNumber sits between the two three-byte version fields and the 32-byte domain. The
    // order of these reads is the reply layout.
    SerialNumber = msgRecv.GetUInt();
    AppProtocolDomain = msgRecv.GetByte(32);
    Manufacturer = msgRecv.GetByte(25);
    Model = msgRecv.GetByte(25);
    AppBundleSeedId = msgRecv.GetByte(11);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Mfi.GetAppBundleId command
  */
  public virtual bool MfiGetAppBundleId(out byte[] AppBundleId) {

   // 64 raw bytes, returned as read.
   AppBundleId = null;
   byte[] opcodes = Opcodes_MfiGetAppBundleId;
   int lenRecv = LengthRecv_MfiGetAppBundleId;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    AppBundleId = msgRecv.GetByte(64);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.WriteAttribute command
  */
  public virtual bool GattWriteAttribute(ushort AttributeHandleIn, ushort Size, byte[] Data, out ushort AttributeHandleOut, out byte Status) {

   // Sends a ushort handle, a ushort Size and a 20-element Data block. The reply gives a handle as
   // AttributeHandleOut, then a status byte.
   AttributeHandleOut = 0;
   Status = 0;
   byte[] opcodes = Opcodes_GattWriteAttribute;
   int lenRecv = LengthRecv_GattWriteAttribute;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AttributeHandleIn);
    msgSend.Put(Size);
    // Data always goes with a count of 20, the width GattReadAttribute returns and the Gatt event
    // carries.
    msgSend.Put(Data, 20);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    AttributeHandleOut = msgRecv.GetUShort();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.ReadAttribute command
  */
  public virtual bool GattReadAttribute(ushort AttributeHandleIn, out ushort AttributeHandleOut, out byte Status, out ushort Size, out byte[] Data) {

   // Sends the handle and decodes a handle, a status byte, Size and a 20-byte block, 25 bytes.
   AttributeHandleOut = 0;
   Status = 0;
   Size = 0;
   Data = null;
   byte[] opcodes = Opcodes_GattReadAttribute;
   int lenRecv = LengthRecv_GattReadAttribute;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AttributeHandleIn);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    AttributeHandleOut = msgRecv.GetUShort();
    Status = msgRecv.GetByte();
    Size = msgRecv.GetUShort();
    // Data is read at the full 20 bytes. The Size read before it is returned alongside and not
    // applied.
    Data = msgRecv.GetByte(20);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.InquireAttributes command
  */
  public virtual bool GattInquireAttributes(out byte Status, out ushort Count, out ushort[] AttributeHandles) {

   // No payload. The reply is a status byte, a ushort Count and a fixed 50-element ushort handle
   // list.
   Status = 0;
   Count = 0;
   AttributeHandles = null;
   byte[] opcodes = Opcodes_GattInquireAttributes;
   int lenRecv = LengthRecv_GattInquireAttributes;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Count = msgRecv.GetUShort();
    // All 50 handles are read whatever Count says. Entries at index Count and above are returned
    // as they arrived.
    AttributeHandles = msgRecv.GetUShort(50);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.AttributeInfo command
  */
  public virtual bool GattAttributeInfo(ushort AttributeHandleIn, out byte Status, out ushort AttributeHandleOut, out ushort Size, out byte Read, out byte Write, out byte Indicate) {

   // Sends one handle. Status comes first in this reply, unlike WriteAttribute and ReadAttribute,
   // which return the handle first.
   Status = 0;
   AttributeHandleOut = 0;
   Size = 0;
   Read = 0;
   Write = 0;
   Indicate = 0;
   byte[] opcodes = Opcodes_GattAttributeInfo;
   int lenRecv = LengthRecv_GattAttributeInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AttributeHandleIn);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    AttributeHandleOut = msgRecv.GetUShort();
    Size = msgRecv.GetUShort();
    // Read, Write and Indicate are returned as raw bytes, with no conversion to bool.
    Read = msgRecv.GetByte();
    Write = msgRecv.GetByte();
    Indicate = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.Connect command
  */
  public virtual bool GattConnect(byte FilterType, byte FilterLength, ushort[] FilterHandles, out byte Status) {

   // Sends FilterType, FilterLength and an eight-element ushort FilterHandles array, and returns a
   // status byte.
   Status = 0;
   byte[] opcodes = Opcodes_GattConnect;
   int lenRecv = LengthRecv_GattConnect;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(FilterType);
    msgSend.Put(FilterLength);
    // Handles go with a count of 8. FilterLength is sent before them and is not derived from the
    // array.
    msgSend.Put(FilterHandles, 8);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Gatt.Disconnect command
  */
  public virtual bool GattDisconnect(out byte Status) {

   // No payload; one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_GattDisconnect;
   int lenRecv = LengthRecv_GattDisconnect;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the App.RequestNode command
  */
  public virtual bool AppRequestNode(out byte Node, out byte[] BtAddress, out byte Status) {

   // No payload. Decodes a Node byte, a six-byte BtAddress and a status byte.
   Node = 0;
   BtAddress = null;
   Status = 0;
   byte[] opcodes = Opcodes_AppRequestNode;
   int lenRecv = LengthRecv_AppRequestNode;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Node = msgRecv.GetByte();
    BtAddress = msgRecv.GetByte(6);
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the App.GatewayInfo command
  */
  public virtual bool AppGatewayInfo(out byte[] FirmwareVersion, out byte[] HardwareVersion, out uint SerialNumber, out byte[] ProtocolDomain, out byte[] ProtocolVersion, out byte[] Manufacturer, out byte[] Model, out byte Status) {

   // Eight outputs from a 109-byte reply. Status is the last byte, after all the descriptive
   // fields.
   FirmwareVersion = null;
   HardwareVersion = null;
   SerialNumber = 0;
   ProtocolDomain = null;
   ProtocolVersion = null;
   Manufacturer = null;
   Model = null;
   Status = 0;
   byte[] opcodes = Opcodes_AppGatewayInfo;
   int lenRecv = LengthRecv_AppGatewayInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    FirmwareVersion = msgRecv.GetByte(3);
    HardwareVersion = msgRecv.GetByte(3);
    SerialNumber = msgRecv.GetUInt();
    ProtocolDomain = msgRecv.GetByte(32);
    ProtocolVersion = msgRecv.GetByte(16);
    Manufacturer = msgRecv.GetByte(25);
    Model = msgRecv.GetByte(25);
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Auth.McramMd5Begin command
  */
  public virtual bool AuthMcramMd5Begin(byte[] AChallenge, out byte[] BChallenge, out byte[] BChallengeResponse) {

   // Uses a three-byte prefix. Sends a 16-byte AChallenge and reads back two 16-byte blocks,
   // BChallenge and then BChallengeResponse.
   BChallenge = null;
   BChallengeResponse = null;
   byte[] opcodes = Opcodes_AuthMcramMd5Begin;
   int lenRecv = LengthRecv_AuthMcramMd5Begin;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AChallenge, 16);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // BChallenge is read before BChallengeResponse. The reply is exactly these 32 bytes.
    BChallenge = msgRecv.GetByte(16);
    BChallengeResponse = msgRecv.GetByte(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Auth.McramMd5End command
  */
  public virtual bool AuthMcramMd5End(byte[] AChallengeResponse, out byte Status) {

   // Uses the same three-byte Auth prefix with step byte 0x01. Sends a 16-byte AChallengeResponse
   // and reads one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_AuthMcramMd5End;
   int lenRecv = LengthRecv_AuthMcramMd5End;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(AChallengeResponse, 16);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.Reset command
  */
  public virtual bool BootReset(out byte Status) {

   // No payload; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_BootReset;
   int lenRecv = LengthRecv_BootReset;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.RunImage command
  */
  public virtual bool BootRunImage(byte Mode, out byte Status) {

   // Sends one Mode byte and returns a status byte. BootVerifyImage has the same shape.
   Status = 0;
   byte[] opcodes = Opcodes_BootRunImage;
   int lenRecv = LengthRecv_BootRunImage;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Mode);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.VerifyImage command
  */
  public virtual bool BootVerifyImage(byte Mode, out byte Status) {

   // Same as BootRunImage, under command 0x02.
   Status = 0;
   byte[] opcodes = Opcodes_BootVerifyImage;
   int lenRecv = LengthRecv_BootVerifyImage;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Mode);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.RunAddress command
  */
  public virtual bool BootRunAddress(uint Address, out byte Status) {

   // Sends a uint Address and returns a status byte. BootVerifyAddress mirrors this with command
   // 0x04.
   Status = 0;
   byte[] opcodes = Opcodes_BootRunAddress;
   int lenRecv = LengthRecv_BootRunAddress;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Address);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.VerifyAddress command
  */
  public virtual bool BootVerifyAddress(uint Address, out byte Status) {

   // Same payload as BootRunAddress.
   Status = 0;
   byte[] opcodes = Opcodes_BootVerifyAddress;
   int lenRecv = LengthRecv_BootVerifyAddress;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Address);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.ReadBootFlags command
  */
  public virtual bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status) {

   // Decodes a uint BootIndex, a 12-element uint array, a BackdoorEnabled byte and a status byte,
   // 54 bytes.
   BootIndex = 0;
   Executables = null;
   BackdoorEnabled = 0;
   Status = 0;
   byte[] opcodes = Opcodes_BootReadBootFlags;
   int lenRecv = LengthRecv_BootReadBootFlags;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    BootIndex = msgRecv.GetUInt();
    // Executables is 12 uints, the width BootWriteBootFlags sends.
    Executables = msgRecv.GetUInt(12);
    BackdoorEnabled = msgRecv.GetByte();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.WriteBootFlags command
  */
  public virtual bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status) {

   // Writes the three fields BootReadBootFlags returns, in the same order, and reads only a status
   // byte.
   Status = 0;
   byte[] opcodes = Opcodes_BootWriteBootFlags;
   int lenRecv = LengthRecv_BootWriteBootFlags;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(BootIndex);
    // 12 elements, matching the read side.
    msgSend.Put(Executables, 12);
    msgSend.Put(BackdoorEnabled);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Boot.RunImageArgs command
  */
  public virtual bool BootRunImageArgs(byte Mode, char[] Args, out byte Status) {

   // Sends a Mode byte and a 230-element char Args field. The reply is a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_BootRunImageArgs;
   int lenRecv = LengthRecv_BootRunImageArgs;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Mode);
    // The Args field always goes with a count of 230.
    msgSend.Put(Args, 230);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.Open command
  */
  public virtual bool FlashOpen(char[] Password, out byte Status) {

   // Sends a 12-element char Password and returns the device's status byte. No other Flash method
   // here takes or checks it.
   Status = 0;
   byte[] opcodes = Opcodes_FlashOpen;
   int lenRecv = LengthRecv_FlashOpen;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Password, 12);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.PageCount command
  */
  public virtual bool FlashPageCount(out uint Pages) {

   // One uint from a four-byte reply.
   Pages = 0;
   byte[] opcodes = Opcodes_FlashPageCount;
   int lenRecv = LengthRecv_FlashPageCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Pages = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.PageInfo command
  */
  public virtual bool FlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize) {

   // Sends a page index and decodes PageSize, SegmentCount and SegmentSize as uints, 12 bytes.
   PageSize = 0;
   SegmentCount = 0;
   SegmentSize = 0;
   byte[] opcodes = Opcodes_FlashPageInfo;
   int lenRecv = LengthRecv_FlashPageInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    PageSize = msgRecv.GetUInt();
    SegmentCount = msgRecv.GetUInt();
    SegmentSize = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.Write command
  */
  public virtual bool FlashWrite(uint Page, uint Segment, byte[] Data, out byte Status) {

   // Addresses a segment by Page and Segment uints and sends a 256-element Data block. The reply
   // is a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_FlashWrite;
   int lenRecv = LengthRecv_FlashWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Segment);
    // 256 matches the block width FlashRead returns.
    msgSend.Put(Data, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.Read command
  */
  public virtual bool FlashRead(uint Page, uint Segment, out byte Status, out byte[] Data) {

   // Sends Page and Segment. In this reply the status byte comes before the 256-byte block.
   Status = 0;
   Data = null;
   byte[] opcodes = Opcodes_FlashRead;
   int lenRecv = LengthRecv_FlashRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Segment);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    // Data is read only after Status, so a failure here leaves Status set and Data null.
    Data = msgRecv.GetByte(256);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.ErasePage command
  */
  public virtual bool FlashErasePage(uint Page, out byte Status) {

   // Sends one uint page index and returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_FlashErasePage;
   int lenRecv = LengthRecv_FlashErasePage;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the Flash.AddressInfo command
  */
  public virtual bool FlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status) {

   // Sends a uint Address and decodes Page, Segment and Offset as uints followed by a status byte,
   // 13 bytes.
   Page = 0;
   Segment = 0;
   Offset = 0;
   Status = 0;
   byte[] opcodes = Opcodes_FlashAddressInfo;
   int lenRecv = LengthRecv_FlashAddressInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Address);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Page = msgRecv.GetUInt();
    Segment = msgRecv.GetUInt();
    Offset = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.GetPorts command
  */
  public virtual bool NautilusGPIOGetPorts(out byte Ports) {

   // Ports is the single reply byte.
   Ports = 0;
   byte[] opcodes = Opcodes_NautilusGPIOGetPorts;
   int lenRecv = LengthRecv_NautilusGPIOGetPorts;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Ports = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.GetPins command
  */
  public virtual bool NautilusGPIOGetPins(byte Port, out byte Pins) {

   // Sends a Port byte and reads one byte, Pins.
   Pins = 0;
   byte[] opcodes = Opcodes_NautilusGPIOGetPins;
   int lenRecv = LengthRecv_NautilusGPIOGetPins;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Pins = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ClearOutputPin command
  */
  public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status) {

   // Sends Port and Pin bytes and reads a status byte. SetOutputPin has the same shape.
   Status = 0;
   byte[] opcodes = Opcodes_NautilusGPIOClearOutputPin;
   int lenRecv = LengthRecv_NautilusGPIOClearOutputPin;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.SetOutputPin command
  */
  public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status) {

   // Same as ClearOutputPin, under command 0x04.
   Status = 0;
   byte[] opcodes = Opcodes_NautilusGPIOSetOutputPin;
   int lenRecv = LengthRecv_NautilusGPIOSetOutputPin;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPin command
  */
  public virtual bool NautilusGPIOReadPin(byte Port, byte Pin, out byte Status, out byte Value) {

   // Status is read before Value here, so a decode failure can leave Status set and Value 0.
   Status = 0;
   Value = 0;
   byte[] opcodes = Opcodes_NautilusGPIOReadPin;
   int lenRecv = LengthRecv_NautilusGPIOReadPin;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Value = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPort command
  */
  public virtual bool NautilusGPIOReadPort(byte Port, out byte[] Status, out byte[] Value) {

   // Per-port read: 32 status bytes and then 32 value bytes.
   Status = null;
   Value = null;
   byte[] opcodes = Opcodes_NautilusGPIOReadPort;
   int lenRecv = LengthRecv_NautilusGPIOReadPort;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // The two arrays are read back to back. The first 32 bytes go to Status.
    Status = msgRecv.GetByte(32);
    Value = msgRecv.GetByte(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ConfigurePin command
  */
  public virtual bool NautilusGPIOConfigurePin(byte Port, byte Pin, byte Config, out byte Status) {

   // Sends Port, Pin and a Config byte. ConfigurePinPeriph uses the same payload.
   Status = 0;
   byte[] opcodes = Opcodes_NautilusGPIOConfigurePin;
   int lenRecv = LengthRecv_NautilusGPIOConfigurePin;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
    msgSend.Put(Config);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPinConfig command
  */
  public virtual bool NautilusGPIOReadPinConfig(byte Port, byte Pin, out byte Status, out byte Config) {

   // Same request as ReadPin. Returns a status byte, then the pin's Config byte.
   Status = 0;
   Config = 0;
   byte[] opcodes = Opcodes_NautilusGPIOReadPinConfig;
   int lenRecv = LengthRecv_NautilusGPIOReadPinConfig;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Config = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPortConfig command
  */
  public virtual bool NautilusGPIOReadPortConfig(byte Port, out byte[] Status, out byte[] Config) {

   // Same 32 + 32 layout as NautilusGPIOReadPort, with configuration bytes in the second array.
   Status = null;
   Config = null;
   byte[] opcodes = Opcodes_NautilusGPIOReadPortConfig;
   int lenRecv = LengthRecv_NautilusGPIOReadPortConfig;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte(32);
    Config = msgRecv.GetByte(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ConfigurePinPeriph command
  */
  public virtual bool NautilusGPIOConfigurePinPeriph(byte Port, byte Pin, byte Config, out byte Status) {

   // Same payload as NautilusGPIOConfigurePin, under command 0x0A.
   Status = 0;
   byte[] opcodes = Opcodes_NautilusGPIOConfigurePinPeriph;
   int lenRecv = LengthRecv_NautilusGPIOConfigurePinPeriph;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
    msgSend.Put(Config);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPinPeriph command
  */
  public virtual bool NautilusGPIOReadPinPeriph(byte Port, byte Pin, out byte Status, out byte Config) {

   // Same layout as ReadPinConfig, under command 0x0B.
   Status = 0;
   Config = 0;
   byte[] opcodes = Opcodes_NautilusGPIOReadPinPeriph;
   int lenRecv = LengthRecv_NautilusGPIOReadPinPeriph;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
    msgSend.Put(Pin);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Config = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the NautilusGPIO.ReadPortPeriph command
  */
  public virtual bool NautilusGPIOReadPortPeriph(byte Port, out byte[] Status, out byte[] Config) {

   // Same 64-byte layout as ReadPortConfig, under command 0x0C.
   Status = null;
   Config = null;
   byte[] opcodes = Opcodes_NautilusGPIOReadPortPeriph;
   int lenRecv = LengthRecv_NautilusGPIOReadPortPeriph;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Port);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte(32);
    Config = msgRecv.GetByte(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputCount command
  */
  public virtual bool InputOutputAnalogOutputCount(out uint Count) {

   // One uint from a four-byte reply.
   Count = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputCount;
   int lenRecv = LengthRecv_InputOutputAnalogOutputCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Count = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputGet command
  */
  public virtual bool InputOutputAnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor) {

   // Sends a uint Id and decodes three ints, Type, State and a 16-char Descriptor, 30 bytes.
   Value = 0;
   Min = 0;
   Max = 0;
   Type = 0;
   State = 0;
   Descriptor = null;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputGet;
   int lenRecv = LengthRecv_InputOutputAnalogOutputGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Value, Min and Max are signed ints, read in that order.
    Value = msgRecv.GetInt();
    Min = msgRecv.GetInt();
    Max = msgRecv.GetInt();
    Type = msgRecv.GetByte();
    State = msgRecv.GetByte();
    Descriptor = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputSet command
  */
  public virtual bool InputOutputAnalogOutputSet(uint Id, int Value, out byte Status) {

   // Sends Id and a signed int Value; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputSet;
   int lenRecv = LengthRecv_InputOutputAnalogOutputSet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Value);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputEnable command
  */
  public virtual bool InputOutputAnalogOutputEnable(uint Id, byte Enable, out byte Status) {

   // Sends Id and one Enable byte. AnalogInputEnable mirrors this.
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputEnable;
   int lenRecv = LengthRecv_InputOutputAnalogOutputEnable;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Enable);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogInputCount command
  */
  public virtual bool InputOutputAnalogInputCount(out uint Count) {

   // Input-side counterpart of AnalogOutputCount: one uint from four bytes.
   Count = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogInputCount;
   int lenRecv = LengthRecv_InputOutputAnalogInputCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Count = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogInputInfo command
  */
  public virtual bool InputOutputAnalogInputInfo(uint Id, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor) {

   // Same as AnalogOutputGet minus the leading Value int: 26 bytes.
   Min = 0;
   Max = 0;
   Type = 0;
   State = 0;
   Descriptor = null;
   byte[] opcodes = Opcodes_InputOutputAnalogInputInfo;
   int lenRecv = LengthRecv_InputOutputAnalogInputInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Min = msgRecv.GetInt();
    Max = msgRecv.GetInt();
    Type = msgRecv.GetByte();
    State = msgRecv.GetByte();
    Descriptor = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogInputGet command
  */
  public virtual bool InputOutputAnalogInputGet(uint Id, out int Value, out byte Status) {

   // Sends Id and reads the int Value followed by a status byte.
   Value = 0;
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogInputGet;
   int lenRecv = LengthRecv_InputOutputAnalogInputGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogInputEnable command
  */
  public virtual bool InputOutputAnalogInputEnable(uint Id, byte Enable, out byte Status) {

   // Same payload as AnalogOutputEnable, under command 0x08.
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogInputEnable;
   int lenRecv = LengthRecv_InputOutputAnalogInputEnable;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Enable);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputScalingGet command
  */
  public virtual bool InputOutputAnalogOutputScalingGet(uint Id, out ushort Scaling, out byte Status) {

   // Scaling is a ushort read before the status byte, 3 bytes.
   Scaling = 0;
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputScalingGet;
   int lenRecv = LengthRecv_InputOutputAnalogOutputScalingGet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Scaling = msgRecv.GetUShort();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the InputOutput.AnalogOutputScalingSet command
  */
  public virtual bool InputOutputAnalogOutputScalingSet(uint Id, ushort Scaling, out byte Status) {

   // Sends Id and a ushort Scaling, the same type ScalingGet returns.
   Status = 0;
   byte[] opcodes = Opcodes_InputOutputAnalogOutputScalingSet;
   int lenRecv = LengthRecv_InputOutputAnalogOutputScalingSet;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Scaling);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the TextStream.Count command
  */
  public virtual bool TextStreamCount(out byte Count) {

   // One byte Count. TextStream ids are bytes, unlike the uint ids in InputOutput.
   Count = 0;
   byte[] opcodes = Opcodes_TextStreamCount;
   int lenRecv = LengthRecv_TextStreamCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Count = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the TextStream.Info command
  */
  public virtual bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor) {

   // Sends a byte Id; reads a State byte and a 16-char Descriptor.
   State = 0;
   Descriptor = null;
   byte[] opcodes = Opcodes_TextStreamInfo;
   int lenRecv = LengthRecv_TextStreamInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    State = msgRecv.GetByte();
    Descriptor = msgRecv.GetChar(16);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the TextStream.Enable command
  */
  public virtual bool TextStreamEnable(byte Id, byte Enable, out byte Status) {

   // Sends Id and Enable bytes; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_TextStreamEnable;
   int lenRecv = LengthRecv_TextStreamEnable;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Enable);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the TextStream.Write command
  */
  public virtual bool TextStreamWrite(byte Id, byte[] Data, ushort Size, out ushort Written, out byte Status) {

   // Sends Id, a 48-element Data block and a ushort Size. The reply is the ushort Written count
   // and a status byte.
   Written = 0;
   Status = 0;
   byte[] opcodes = Opcodes_TextStreamWrite;
   int lenRecv = LengthRecv_TextStreamWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    // Data always goes with a count of 48, and Size follows the block.
    msgSend.Put(Data, 48);
    msgSend.Put(Size);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Written = msgRecv.GetUShort();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the TextStream.Read command
  */
  public virtual bool TextStreamRead(byte Id, ushort Size, out byte[] Data, out ushort Read, out byte Status) {

   // Sends Id and the requested ushort Size. Reads a 48-byte block, the ushort Read count and a
   // status byte.
   Data = null;
   Read = 0;
   Status = 0;
   byte[] opcodes = Opcodes_TextStreamRead;
   int lenRecv = LengthRecv_TextStreamRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(Size);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // Data is read with a count of 48. Read, decoded after it, is not applied to shorten it.
    Data = msgRecv.GetByte(48);
    Read = msgRecv.GetUShort();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CodecControl.Read command
  */
  public virtual bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status) {

   // Addresses a register by Page and Address bytes. Value comes before the status byte in the
   // reply.
   Value = 0;
   Status = 0;
   byte[] opcodes = Opcodes_CodecControlRead;
   int lenRecv = LengthRecv_CodecControlRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Address);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetByte();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CodecControl.Write command
  */
  public virtual bool CodecControlWrite(byte Page, byte Address, byte Value, out byte Status) {

   // Sends Page, Address and Value bytes; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_CodecControlWrite;
   int lenRecv = LengthRecv_CodecControlWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Address);
    msgSend.Put(Value);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CodecControl.ReadArray command
  */
  public virtual bool CodecControlReadArray(byte Page, byte Address, byte Length, out byte[] Value, out byte Status) {

   // Sends Page, Address and a Length byte. The reply is read as a 16-byte Value block and a
   // status byte, whatever Length was.
   Value = null;
   Status = 0;
   byte[] opcodes = Opcodes_CodecControlReadArray;
   int lenRecv = LengthRecv_CodecControlReadArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Address);
    msgSend.Put(Length);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetByte(16);
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CodecControl.WriteArray command
  */
  public virtual bool CodecControlWriteArray(byte Page, byte Address, byte Length, byte[] Value, out byte Status) {

   // Sends Page, Address, Length and a 16-element Value block, the width ReadArray returns.
   Status = 0;
   byte[] opcodes = Opcodes_CodecControlWriteArray;
   int lenRecv = LengthRecv_CodecControlWriteArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Address);
    msgSend.Put(Length);
    msgSend.Put(Value, 16);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the CodecControl.Reset command
  */
  public virtual bool CodecControlReset(out byte Status) {

   // No payload; one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_CodecControlReset;
   int lenRecv = LengthRecv_CodecControlReset;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.PageCount command
  */
  public virtual bool ExternalFlashPageCount(out uint Pages) {

   // One uint from four bytes, as in FlashPageCount.
   Pages = 0;
   byte[] opcodes = Opcodes_ExternalFlashPageCount;
   int lenRecv = LengthRecv_ExternalFlashPageCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Pages = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.PageInfo command
  */
  public virtual bool ExternalFlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize) {

   // Same layout as FlashPageInfo, in the ExternalFlash group.
   PageSize = 0;
   SegmentCount = 0;
   SegmentSize = 0;
   byte[] opcodes = Opcodes_ExternalFlashPageInfo;
   int lenRecv = LengthRecv_ExternalFlashPageInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    PageSize = msgRecv.GetUInt();
    SegmentCount = msgRecv.GetUInt();
    SegmentSize = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.Write command
  */
  public virtual bool ExternalFlashWrite(uint Page, uint Segment, uint Size, byte[] Data, out byte Status) {

   // Unlike FlashWrite, a uint Size is sent between Segment and the 256-element Data block.
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashWrite;
   int lenRecv = LengthRecv_ExternalFlashWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Segment);
    // Size is sent as given. The data field after it always has a count of 256.
    msgSend.Put(Size);
    msgSend.Put(Data, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.Read command
  */
  public virtual bool ExternalFlashRead(uint Page, uint Segment, out byte Status, out byte[] Data) {

   // Same layout as FlashRead: a status byte, then a 256-byte block.
   Status = 0;
   Data = null;
   byte[] opcodes = Opcodes_ExternalFlashRead;
   int lenRecv = LengthRecv_ExternalFlashRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
    msgSend.Put(Segment);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
    Data = msgRecv.GetByte(256);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.ErasePage command
  */
  public virtual bool ExternalFlashErasePage(uint Page, out byte Status) {

   // Sends a uint page index; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashErasePage;
   int lenRecv = LengthRecv_ExternalFlashErasePage;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.EraseAll command
  */
  public virtual bool ExternalFlashEraseAll(out byte Status) {

   // No payload; returns one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashEraseAll;
   int lenRecv = LengthRecv_ExternalFlashEraseAll;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.AddressInfo command
  */
  public virtual bool ExternalFlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status) {

   // Same layout as FlashAddressInfo: three uints, then a status byte.
   Page = 0;
   Segment = 0;
   Offset = 0;
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashAddressInfo;
   int lenRecv = LengthRecv_ExternalFlashAddressInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Address);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Page = msgRecv.GetUInt();
    Segment = msgRecv.GetUInt();
    Offset = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the ExternalFlash.GetPageCrc command
  */
  public virtual bool ExternalFlashGetPageCrc(uint Page, out uint Crc, out byte Status) {

   // Sends a page index and reads a uint Crc, then a status byte, 5 bytes. No CRC is computed
   // locally.
   Crc = 0;
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashGetPageCrc;
   int lenRecv = LengthRecv_ExternalFlashGetPageCrc;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Crc = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.Write command
  */
  public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, ushort Key, int Value, out byte Status) {

   // Addresses one value by Target, Collection and a ushort Key, and sends it as a signed int.
   // Returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceWrite;
   int lenRecv = LengthRecv_SettingsInterfaceWrite;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
    msgSend.Put(Value);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.WriteArray command
  */
  public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, int[] Value, out byte Status) {

   // Sends Target, Collection, Key, Offset and Count, then a 64-element int Value field. Returns a
   // status byte.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceWriteArray;
   int lenRecv = LengthRecv_SettingsInterfaceWriteArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
    msgSend.Put(Offset);
    msgSend.Put(Count);
    // Count is sent before the fixed 64-wide array and is not derived from it.
    msgSend.Put(Value, 64);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.WriteByteArray command
  */
  public virtual bool SettingsInterfaceWriteByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, byte[] Value, out byte Status) {

   // Byte-array form of WriteArray: the same header, then a 256-element byte field.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceWriteByteArray;
   int lenRecv = LengthRecv_SettingsInterfaceWriteByteArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
    msgSend.Put(Offset);
    msgSend.Put(Count);
    // 256 elements, the width ReadByteArray returns.
    msgSend.Put(Value, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.Read command
  */
  public virtual bool SettingsInterfaceRead(byte Target, byte Collection, ushort Key, out int Value, out byte Status) {

   // Same addressing as SettingsInterfaceWrite. Value is read before the status byte.
   Value = 0;
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceRead;
   int lenRecv = LengthRecv_SettingsInterfaceRead;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.ReadArray command
  */
  public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out int[] Value, out byte Status) {

   // Same header as WriteArray, without the values. The reply is a 64-element int array, then a
   // status byte.
   Value = null;
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceReadArray;
   int lenRecv = LengthRecv_SettingsInterfaceReadArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
    msgSend.Put(Offset);
    msgSend.Put(Count);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    // All 64 ints are read whatever Count was sent.
    Value = msgRecv.GetInt(64);
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.ReadByteArray command
  */
  public virtual bool SettingsInterfaceReadByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out byte[] Value, out byte Status) {

   // Same as ReadArray, but decodes a 256-byte array.
   Value = null;
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceReadByteArray;
   int lenRecv = LengthRecv_SettingsInterfaceReadByteArray;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
    msgSend.Put(Key);
    msgSend.Put(Offset);
    msgSend.Put(Count);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Value = msgRecv.GetByte(256);
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.RestoreFactory command
  */
  public virtual bool SettingsInterfaceRestoreFactory(out byte Status) {

   // No payload; one status byte.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceRestoreFactory;
   int lenRecv = LengthRecv_SettingsInterfaceRestoreFactory;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.Validate command
  */
  public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status) {

   // Sends only Target and Collection; returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceValidate;
   int lenRecv = LengthRecv_SettingsInterfaceValidate;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.Open command
  */
  public virtual bool SettingsInterfaceOpen(byte Target, out byte Status) {

   // Sends Target and returns a status byte. SettingsInterfaceClose has the same shape.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceOpen;
   int lenRecv = LengthRecv_SettingsInterfaceOpen;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.Close command
  */
  public virtual bool SettingsInterfaceClose(byte Target, out byte Status) {

   // Same as SettingsInterfaceOpen, under command 0x09.
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceClose;
   int lenRecv = LengthRecv_SettingsInterfaceClose;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the SettingsInterface.ReadCollectionSize command
  */
  public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status) {

   // Sends Target and Collection; reads a uint Size, then a status byte.
   Size = 0;
   Status = 0;
   byte[] opcodes = Opcodes_SettingsInterfaceReadCollectionSize;
   int lenRecv = LengthRecv_SettingsInterfaceReadCollectionSize;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Target);
    msgSend.Put(Collection);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Size = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.Count command
  */
  public virtual bool DebugLoggerCount(out byte Count) {

   // One byte Count. Logger Ids are bytes.
   Count = 0;
   byte[] opcodes = Opcodes_DebugLoggerCount;
   int lenRecv = LengthRecv_DebugLoggerCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Count = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.Info command
  */
  public virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor) {

   // Sends a logger Id and reads a 32-char Descriptor.
   Descriptor = null;
   byte[] opcodes = Opcodes_DebugLoggerInfo;
   int lenRecv = LengthRecv_DebugLoggerInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Descriptor = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.SourceCount command
  */
  public virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount) {

   // Sends a logger Id and reads the number of its sources as a byte.
   SourceCount = 0;
   byte[] opcodes = Opcodes_DebugLoggerSourceCount;
   int lenRecv = LengthRecv_DebugLoggerSourceCount;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    SourceCount = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.SourceInfo command
  */
  public virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor) {

   // Sends a logger Id and a SourceId; reads a 32-char Descriptor, the same width as
   // DebugLoggerInfo.
   Descriptor = null;
   byte[] opcodes = Opcodes_DebugLoggerSourceInfo;
   int lenRecv = LengthRecv_DebugLoggerSourceInfo;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
    msgSend.Put(SourceId);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Descriptor = msgRecv.GetChar(32);
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.TimeResolution command
  */
  public virtual bool DebugLoggerTimeResolution(byte Id, out uint TicksPerSecond) {

   // Sends a logger Id and reads TicksPerSecond as a uint from four bytes.
   TicksPerSecond = 0;
   byte[] opcodes = Opcodes_DebugLoggerTimeResolution;
   int lenRecv = LengthRecv_DebugLoggerTimeResolution;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    TicksPerSecond = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.ReadEntries command
  */
  public virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte Status) {

   // Sends a logger Id and reads a 256-byte Data block, an Entries byte and a status byte, 258
   // bytes. The block is returned whole, not split into entries.
   Data = null;
   Entries = 0;
   Status = 0;
   byte[] opcodes = Opcodes_DebugLoggerReadEntries;
   int lenRecv = LengthRecv_DebugLoggerReadEntries;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Data = msgRecv.GetByte(256);
    Entries = msgRecv.GetByte();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.DeleteEntry command
  */
  public virtual bool DebugLoggerDeleteEntry(byte Id, out byte Status) {

   // Sends a logger Id and returns a status byte.
   Status = 0;
   byte[] opcodes = Opcodes_DebugLoggerDeleteEntry;
   int lenRecv = LengthRecv_DebugLoggerDeleteEntry;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /*
   This is the documentation for the DebugLogger.Time command
  */
  public virtual bool DebugLoggerTime(byte Id, out uint Time) {

   // Sends a logger Id and reads Time as a uint from four bytes.
   Time = 0;
   byte[] opcodes = Opcodes_DebugLoggerTime;
   int lenRecv = LengthRecv_DebugLoggerTime;
   var msgSend = new ByteStream(opcodes);

   // Payload

    msgSend.Put(Id);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Time = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  protected override void OnNautilusResponse(ByteStream message, object handle) {
   var opcodeBytes = message.GetByte();
   var version = message.GetByte();
  }

  /// <summary>
  /// Parameters follow the order in which OnNautilusEvent decodes the Mfi event payload.
  /// </summary>
  public delegate void MfiRequestAuthentificationChallengeResponseEventEvent(byte Status, byte[] Response, ushort ResponseLength, uint ReferenceId);
  /// <summary>
  /// Raised synchronously from inside OnNautilusEvent. With no subscribers, the payload is still
  /// decoded and then dropped.
  /// </summary>
  public event MfiRequestAuthentificationChallengeResponseEventEvent MfiRequestAuthentificationChallengeResponseEvent;

  /// <summary>
  /// The out parameter lets a subscriber hand back a handle, which OnNautilusEvent appends to the
  /// stream it returns.
  /// </summary>
  public delegate void GattAttributeEventEvent(ushort AttributeHandleIn, ushort Size, byte[] Data, out ushort AttributeHandleOut);
  /// <summary>
  /// Only one AttributeHandleOut can be returned. With several subscribers the delegates run in
  /// order, and the value the last one writes is what gets appended.
  /// </summary>
  public event GattAttributeEventEvent GattAttributeEvent;

  /// <summary>
  /// Handles a message the device starts. It reads the service and command bytes, decodes the
  /// payload for the two known events and raises the matching C# event. It returns a new stream
  /// that starts with the same two opcode bytes; for the Gatt attribute event the stream also
  /// carries the handle chosen by the subscriber, and otherwise it holds only those two bytes.
  /// </summary>
  protected override ByteStream OnNautilusEvent(ByteStream message) {
   // The reply is built in a separate stream, so reading from message does not disturb it.
   var opcodes = new ByteStream();
   byte OpcodeService = message.GetByte();
   byte OpcodeCommand = message.GetByte();
   // Both bytes go into the reply before any payload, so every return path starts with them.
   opcodes.Put(OpcodeService);
   opcodes.Put(OpcodeCommand);

  // Other groups, and other command bytes within Mfi or Gatt, pass through with nothing decoded,
  // so the reply is just the two opcode bytes.
  switch (OpcodeService) {

   case Opcode_Mfi :
    // Nothing is appended to the reply for this event, so its reply is the two opcode bytes alone.
    if (OpcodeCommand == Opcode_MfiRequestAuthentificationChallengeResponseEvent) {
      byte Status;
      message.Get(out Status);

      byte[] Response;
      // Response is read with the 128-byte width used by the synchronous challenge-response reply.
      // ResponseLength, read next, is passed on unchanged.
      message.Get(out Response, 128);

      ushort ResponseLength;
      message.Get(out ResponseLength);

      uint ReferenceId;
      message.Get(out ReferenceId);

      // Without subscribers the event field is null, and invoking it would throw. The payload has
      // been read either way.
      if (MfiRequestAuthentificationChallengeResponseEvent != null) {
       MfiRequestAuthentificationChallengeResponseEvent(Status, Response, ResponseLength, ReferenceId);
      }
    }
    break;

   case Opcode_Gatt :
    // The Gatt attribute event is the only one whose handler supplies data for the reply.
    if (OpcodeCommand == Opcode_GattAttributeEvent) {
      ushort AttributeHandleIn;
      message.Get(out AttributeHandleIn);

      ushort Size;
      message.Get(out Size);

      byte[] Data;
      // Read with the 20-byte width used by GattWriteAttribute and GattReadAttribute.
      message.Get(out Data, 20);

      // Starts at 0, so the reply carries a defined handle even when no handler is attached.
      ushort AttributeHandleOut = 0;
      if (GattAttributeEvent != null) {
       GattAttributeEvent(AttributeHandleIn, Size, Data, out AttributeHandleOut);
      }
      // Appended after the two opcode bytes, so the reply is opcode, command, handle.
      opcodes.Put(AttributeHandleOut);
    }
    break;
  }
  // The caller of this override receives the reply stream. For unmatched events it holds only the
  // two opcode bytes.
  return opcodes;
  }
 }
}
