/*
 * Implements a command-and-event protocol on top of NautilusProtocol. Each public command method
 * builds a request that starts with a two-byte group/command prefix taken from the Opcodes_
 * tables. It appends its arguments as fixed-width fields and hands the request to the inherited
 * SendAndReceive, together with the reply size in bytes from the matching LengthRecv_ constant.
 * Reply fields are then read from the returned stream in a fixed order, and any failure to send or
 * to parse becomes a false result, with the out values left at zero or null. NearlinkSendReceive
 * instead sends through base.Send and gets its reply later through the OnNautilusResponse
 * override, which raises NearlinkSendReceiveRsp. Frames passed to OnNautilusEvent are dispatched
 * to typed events, and the stream that override returns echoes the frame's group and command
 * bytes.
 */
using System;

namespace Galmeria.Cosmos
{
    public partial class LeylineProtocol : NautilusProtocol
    {
        /// <summary>
        /// Passes its argument straight to NautilusProtocol. The class keeps no per-instance state
        /// apart from its event fields, which start with no subscribers; every opcode, prefix and
        /// length table below is a static or const member shared by all instances.
        /// </summary>
        public LeylineProtocol(ProtocolEndpoint e)
            : base(e)
        {
        }

        /// <summary>
        /// Returns 1, the first of three local version parts. Together with PROTOCOL_VERSION_MAJOR
        /// (2) and PROTOCOL_VERSION_MINOR (11), it lines up with the three bytes
        /// InfoProtocolVersion reads from the device in the same order (Nautilus, Major, Minor), so
        /// the two can be compared part by part.
        /// </summary>
        public byte PROTOCOL_VERSION_NAUTILUS()
        {
            return 1;
        }

        /// <summary>
        /// Second local version part, 2; its device-side counterpart is the Major byte
        /// InfoProtocolVersion reads second.
        /// </summary>
        public byte PROTOCOL_VERSION_MAJOR()
        {
            return 2;
        }

        /// <summary>
        /// Third local version part, 11; its device-side counterpart is the Minor byte
        /// InfoProtocolVersion reads last.
        /// </summary>
        public byte PROTOCOL_VERSION_MINOR()
        {
            return 11;
        }

        private const byte Opcode_protocol = 0x00;

        /// <summary>
        /// The constants come in families: an unsuffixed group byte such as Opcode_Service (0x80),
        /// followed by the command bytes of that group. Command values restart in every group, so
        /// 0x01 is InfoVendor under group 0x00 but BootRunImage under group 0x01, and only the pair
        /// identifies a command. The seventeen group bytes used here (0x00, 0x01, 0x02, 0x05, 0x07,
        /// 0x08, 0x0A, 0x0B, 0x0C, 0x0F, 0x17, 0x18, 0x19, 0x1A, 0x80, 0x81, 0x83) are all
        /// different from one another.
        /// </summary>
        private const byte Opcode_Info = 0x00;
        /// <summary>
        /// The Info commands run without gaps from 0x00 to 0x08. Each has a matching Opcodes_ pair
        /// and a LengthRecv_ size further down, and the three tables must be kept in step when a
        /// command is added.
        /// </summary>
        private const byte Opcode_InfoPing = 0x00;
        private const byte Opcode_InfoVendor = 0x01;
        private const byte Opcode_InfoProduct = 0x02;
        private const byte Opcode_InfoVersion = 0x03;
        private const byte Opcode_InfoBoard = 0x04;
        private const byte Opcode_InfoReadUniqueId = 0x05;
        private const byte Opcode_InfoWriteUniqueId = 0x06;
        private const byte Opcode_InfoName = 0x07;
        private const byte Opcode_InfoProtocolVersion = 0x08;
        /// <summary>
        /// Service group 0x80. Its commands skip 0x00 and 0x03; only the six values listed have
        /// request methods.
        /// </summary>
        private const byte Opcode_Service = 0x80;
        private const byte Opcode_ServiceSetAutoPowerOff = 0x01;
        private const byte Opcode_ServiceGetAutoPowerOff = 0x02;
        private const byte Opcode_ServiceGetCpuUsage = 0x04;
        private const byte Opcode_ServiceLastResetType = 0x05;
        private const byte Opcode_ServiceI2cRead = 0x06;
        private const byte Opcode_ServiceI2cWrite = 0x07;
        /// <summary>
        /// Application group 0x81. Commands occupy 0x00 to 0x15. The two values from 0x20 up have
        /// no Opcodes_ pair and are never sent; OnNautilusEvent matches them on incoming frames.
        /// </summary>
        private const byte Opcode_Application = 0x81;
        private const byte Opcode_ApplicationGetState = 0x00;
        private const byte Opcode_ApplicationGetUiState = 0x01;
        private const byte Opcode_ApplicationGetLeftUiConnectionState = 0x02;
        private const byte Opcode_ApplicationGetRightUiConnectionState = 0x03;
        private const byte Opcode_ApplicationIsSafeMode = 0x04;
        private const byte Opcode_ApplicationSafeModeCause = 0x05;
        private const byte Opcode_ApplicationBusyLoop = 0x06;
        private const byte Opcode_ApplicationWatchdogTimeout = 0x07;
        private const byte Opcode_ApplicationLastResetType = 0x08;
        private const byte Opcode_ApplicationCsrTestMode = 0x09;
        private const byte Opcode_ApplicationUptime = 0x0A;
        private const byte Opcode_ApplicationReadBatteryStatus = 0x0B;
        private const byte Opcode_ApplicationIsOn = 0x0C;
        private const byte Opcode_ApplicationIsOff = 0x0D;
        private const byte Opcode_ApplicationBatteryLevelOverride = 0x0E;
        private const byte Opcode_ApplicationGetConnectedHIAddresses = 0x0F;
        private const byte Opcode_ApplicationTestMode = 0x10;
        private const byte Opcode_ApplicationConnect = 0x11;
        private const byte Opcode_ApplicationDisconnect = 0x12;
        private const byte Opcode_ApplicationConnectionKick = 0x13;
        private const byte Opcode_ApplicationBTDebugControl = 0x14;
        private const byte Opcode_ApplicationBTTestVector = 0x15;
        /// <summary>
        /// Event code matched in OnNautilusEvent, where the frame's payload is read as two bytes,
        /// On then Off.
        /// </summary>
        private const byte Opcode_ApplicationOnOffChanged = 0x20;
        /// <summary>
        /// Event code matched in OnNautilusEvent, where the payload is read as BatteryState then
        /// BatteryLevel, the first two of the three bytes ApplicationReadBatteryStatus returns.
        /// </summary>
        private const byte Opcode_ApplicationBatteryStatusChanged = 0x21;
        /// <summary>
        /// Button group 0x0B. Its four commands count buttons, read one button, set one button, and
        /// set several through four-wide arrays.
        /// </summary>
        private const byte Opcode_Button = 0x0B;
        private const byte Opcode_ButtonCount = 0x00;
        private const byte Opcode_ButtonGet = 0x01;
        private const byte Opcode_ButtonSet = 0x02;
        private const byte Opcode_ButtonSetMultiple = 0x03;
        /// <summary>
        /// NearlinkService group 0x0F. Its command bytes start at 0x03 and skip 0x09. This group is
        /// separate from the Nearlink group 0x1A below even where the names match, as with the two
        /// SetPreambleLength commands.
        /// </summary>
        private const byte Opcode_NearlinkService = 0x0F;
        private const byte Opcode_NearlinkServiceSetPreambleLength = 0x03;
        private const byte Opcode_NearlinkServiceSend = 0x04;
        private const byte Opcode_NearlinkServiceSendReceive = 0x05;
        private const byte Opcode_NearlinkServiceSendRaw = 0x06;
        private const byte Opcode_NearlinkServiceReceiveStart = 0x07;
        private const byte Opcode_NearlinkServiceReceiveStop = 0x08;
        private const byte Opcode_NearlinkServiceReceive = 0x0A;
        private const byte Opcode_NearlinkServiceSetReceiver = 0x0B;
        private const byte Opcode_NearlinkServiceGetLastError = 0x0C;
        private const byte Opcode_NearlinkServiceTestStart = 0x0D;
        private const byte Opcode_NearlinkServiceTestStop = 0x0E;
        private const byte Opcode_NearlinkServiceGetTestResult = 0x0F;
        /// <summary>
        /// Nearlink group 0x1A. Its command 0x0E is the one NearlinkSendReceive sends without
        /// waiting, and it is matched again when the reply arrives in OnNautilusResponse.
        /// </summary>
        private const byte Opcode_Nearlink = 0x1A;
        private const byte Opcode_NearlinkIsNeckloopConnected = 0x01;
        private const byte Opcode_NearlinkConnectHI = 0x04;
        private const byte Opcode_NearlinkDisconnectHI = 0x05;
        private const byte Opcode_NearlinkSendReceiveAsync = 0x06;
        private const byte Opcode_NearlinkSendReceiveComplete = 0x07;
        private const byte Opcode_NearlinkGetLinkStatus = 0x08;
        private const byte Opcode_NearlinkGetQueueSize = 0x09;
        private const byte Opcode_NearlinkSetPreambleLength = 0x0B;
        private const byte Opcode_NearlinkLinkQualityOverride = 0x0C;
        private const byte Opcode_NearlinkGetLQMState = 0x0D;
        private const byte Opcode_NearlinkSendReceive = 0x0E;
        private const byte Opcode_NearlinkSendReceiveMultiple = 0x0F;
        /// <summary>
        /// Event codes 0x20 and 0x21 of the Nearlink group, dispatched in OnNautilusEvent. They lie
        /// above every command value of the group, which runs from 0x01 to 0x0F.
        /// </summary>
        private const byte Opcode_NearlinkLinkStatusChanged = 0x20;
        private const byte Opcode_NearlinkNeckloopChanged = 0x21;
        /// <summary>
        /// Lego2 group 0x19. After SetSrcAddress (0x00) the command bytes jump to 0x11, run through
        /// 0x1A, and end with 0x1E and 0x1F.
        /// </summary>
        private const byte Opcode_Lego2 = 0x19;
        private const byte Opcode_Lego2SetSrcAddress = 0x00;
        private const byte Opcode_Lego2ReadRaw = 0x11;
        private const byte Opcode_Lego2WriteRaw = 0x12;
        private const byte Opcode_Lego2ReadEEProm = 0x13;
        private const byte Opcode_Lego2WriteEEProm = 0x14;
        private const byte Opcode_Lego2ReadRam = 0x15;
        private const byte Opcode_Lego2WriteRam = 0x16;
        private const byte Opcode_Lego2WriteBoth = 0x17;
        private const byte Opcode_Lego2Protect = 0x18;
        private const byte Opcode_Lego2Unprotect = 0x19;
        private const byte Opcode_Lego2Reset = 0x1A;
        private const byte Opcode_Lego2OpenBackdoor = 0x1E;
        private const byte Opcode_Lego2ReadStatus = 0x1F;
        /// <summary>
        /// CsrDfu group 0x17, with commands 0x01 to 0x08 plus 0x0D.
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
        private const byte Opcode_CsrDfuGetCsrVersion = 0x0D;
        /// <summary>
        /// CsrPs group 0x18, with five commands from 0x01 to 0x05.
        /// </summary>
        private const byte Opcode_CsrPs = 0x18;
        private const byte Opcode_CsrPsGetStatus = 0x01;
        private const byte Opcode_CsrPsOpen = 0x02;
        private const byte Opcode_CsrPsClose = 0x03;
        private const byte Opcode_CsrPsSet = 0x04;
        private const byte Opcode_CsrPsGet = 0x05;
        /// <summary>
        /// BtControl group 0x83. Command bytes and event bytes are interleaved in this group: the
        /// constants from Opcode_BtControlPairingEnd on are event codes that fill gaps left by the
        /// commands.
        /// </summary>
        private const byte Opcode_BtControl = 0x83;
        private const byte Opcode_BtControlGetDeviceStatus = 0x00;
        private const byte Opcode_BtControlGetLinkStatus = 0x01;
        private const byte Opcode_BtControlGetBdAddr = 0x02;
        private const byte Opcode_BtControlStartPairing = 0x03;
        private const byte Opcode_BtControlCancelPairing = 0x04;
        private const byte Opcode_BtControlClearPairings = 0x05;
        private const byte Opcode_BtControlIsPaired = 0x08;
        private const byte Opcode_BtControlConnect = 0x09;
        private const byte Opcode_BtControlDisconnect = 0x0A;
        private const byte Opcode_BtControlDfu = 0x0C;
        private const byte Opcode_BtControlReadLocalOOBData = 0x0D;
        private const byte Opcode_BtControlWriteRemoteOOBData = 0x0F;
        private const byte Opcode_BtControlDut = 0x14;
        private const byte Opcode_BtControlWriteRemoteSerialNumber = 0x15;
        private const byte Opcode_BtControlSilent = 0x16;
        private const byte Opcode_BtControlDebugControl = 0x17;
        private const byte Opcode_BtControlTestVector = 0x19;
        /// <summary>
        /// The eight event codes 0x07, 0x0B, 0x0E, 0x10, 0x11, 0x12, 0x13 and 0x18 are each handled
        /// in OnNautilusEvent. None equals a BtControl command byte above, so a group/command pair
        /// never names both a request and an event.
        /// </summary>
        private const byte Opcode_BtControlPairingEnd = 0x07;
        private const byte Opcode_BtControlLinkStatusChanged = 0x0B;
        private const byte Opcode_BtControlLocalOOBDataReady = 0x0E;
        private const byte Opcode_BtControlReady = 0x10;
        private const byte Opcode_BtControlPanic = 0x11;
        private const byte Opcode_BtControlFail = 0x12;
        private const byte Opcode_BtControlRebootRequest = 0x13;
        private const byte Opcode_BtControlDebugPrint = 0x18;
        /// <summary>
        /// Boot group 0x01, with commands 0x00 to 0x07.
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
        /// Flash group 0x05, with commands 0x00 to 0x06.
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
        /// NautilusGPIO group 0x02; its commands start at 0x01 and run to 0x0C.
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
        private const byte Opcode_NautilusGPIOConfigurePinPeriph = 0x0A;
        private const byte Opcode_NautilusGPIOReadPinPeriph = 0x0B;
        private const byte Opcode_NautilusGPIOReadPortPeriph = 0x0C;
        /// <summary>
        /// TextStream group 0x08, with commands 0x00 to 0x04.
        /// </summary>
        private const byte Opcode_TextStream = 0x08;
        private const byte Opcode_TextStreamCount = 0x00;
        private const byte Opcode_TextStreamInfo = 0x01;
        private const byte Opcode_TextStreamEnable = 0x02;
        private const byte Opcode_TextStreamWrite = 0x03;
        private const byte Opcode_TextStreamRead = 0x04;
        /// <summary>
        /// InputOutput group 0x07. Command 0x05 is not defined, so the analog-input commands
        /// continue at 0x06, and the two scaling commands follow at 0x09 and 0x0A.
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
        private const byte Opcode_InputOutputAnalogOutputScalingSet = 0x0A;
        /// <summary>
        /// SettingsInterface group 0x0A, with commands 0x00 to 0x0A.
        /// </summary>
        private const byte Opcode_SettingsInterface = 0x0A;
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
        private const byte Opcode_SettingsInterfaceReadCollectionSize = 0x0A;
        /// <summary>
        /// DebugLogger group 0x0C, with commands 0x00 to 0x07.
        /// </summary>
        private const byte Opcode_DebugLogger = 0x0C;
        private const byte Opcode_DebugLoggerCount = 0x00;
        private const byte Opcode_DebugLoggerInfo = 0x01;
        private const byte Opcode_DebugLoggerSourceCount = 0x02;
        private const byte Opcode_DebugLoggerSourceInfo = 0x03;
        private const byte Opcode_DebugLoggerTimeResolution = 0x04;
        private const byte Opcode_DebugLoggerReadEntries = 0x05;
        private const byte Opcode_DebugLoggerDeleteEntry = 0x06;
        private const byte Opcode_DebugLoggerTime = 0x07;

        /// <summary>
        /// Each Opcodes_ array is the two-byte prefix {group, command} of one request. A method
        /// uses the same array twice: to seed the outgoing ByteStream and as the Command argument
        /// of SendAndReceive. The arrays are static and shared by every instance, and readonly
        /// fixes only the reference, so their elements must never be written.
        /// </summary>
        private static readonly byte[] Opcodes_InfoPing = {Opcode_Info, Opcode_InfoPing};
        private static readonly byte[] Opcodes_InfoVendor = {Opcode_Info, Opcode_InfoVendor};
        private static readonly byte[] Opcodes_InfoProduct = {Opcode_Info, Opcode_InfoProduct};
        private static readonly byte[] Opcodes_InfoVersion = {Opcode_Info, Opcode_InfoVersion};
        private static readonly byte[] Opcodes_InfoBoard = {Opcode_Info, Opcode_InfoBoard};
        private static readonly byte[] Opcodes_InfoReadUniqueId = {Opcode_Info, Opcode_InfoReadUniqueId};
        private static readonly byte[] Opcodes_InfoWriteUniqueId = {Opcode_Info, Opcode_InfoWriteUniqueId};
        private static readonly byte[] Opcodes_InfoName = {Opcode_Info, Opcode_InfoName};
        private static readonly byte[] Opcodes_InfoProtocolVersion = {Opcode_Info, Opcode_InfoProtocolVersion};
        /// <summary>
        /// Service prefixes all start with 0x80; the second byte picks the command.
        /// </summary>
        private static readonly byte[] Opcodes_ServiceSetAutoPowerOff = {Opcode_Service, Opcode_ServiceSetAutoPowerOff};
        private static readonly byte[] Opcodes_ServiceGetAutoPowerOff = {Opcode_Service, Opcode_ServiceGetAutoPowerOff};
        private static readonly byte[] Opcodes_ServiceGetCpuUsage = {Opcode_Service, Opcode_ServiceGetCpuUsage};
        private static readonly byte[] Opcodes_ServiceLastResetType = {Opcode_Service, Opcode_ServiceLastResetType};
        private static readonly byte[] Opcodes_ServiceI2cRead = {Opcode_Service, Opcode_ServiceI2cRead};
        private static readonly byte[] Opcodes_ServiceI2cWrite = {Opcode_Service, Opcode_ServiceI2cWrite};
        /// <summary>
        /// Application prefixes start with 0x81. There are no arrays for the event codes 0x20 and
        /// 0x21, which are only received.
        /// </summary>
        private static readonly byte[] Opcodes_ApplicationGetState = {Opcode_Application, Opcode_ApplicationGetState};
        private static readonly byte[] Opcodes_ApplicationGetUiState = {Opcode_Application, Opcode_ApplicationGetUiState};
        private static readonly byte[] Opcodes_ApplicationGetLeftUiConnectionState = {Opcode_Application, Opcode_ApplicationGetLeftUiConnectionState};
        private static readonly byte[] Opcodes_ApplicationGetRightUiConnectionState = {Opcode_Application, Opcode_ApplicationGetRightUiConnectionState};
        private static readonly byte[] Opcodes_ApplicationIsSafeMode = {Opcode_Application, Opcode_ApplicationIsSafeMode};
        private static readonly byte[] Opcodes_ApplicationSafeModeCause = {Opcode_Application, Opcode_ApplicationSafeModeCause};
        private static readonly byte[] Opcodes_ApplicationBusyLoop = {Opcode_Application, Opcode_ApplicationBusyLoop};
        private static readonly byte[] Opcodes_ApplicationWatchdogTimeout = {Opcode_Application, Opcode_ApplicationWatchdogTimeout};
        private static readonly byte[] Opcodes_ApplicationLastResetType = {Opcode_Application, Opcode_ApplicationLastResetType};
        private static readonly byte[] Opcodes_ApplicationCsrTestMode = {Opcode_Application, Opcode_ApplicationCsrTestMode};
        private static readonly byte[] Opcodes_ApplicationUptime = {Opcode_Application, Opcode_ApplicationUptime};
        private static readonly byte[] Opcodes_ApplicationReadBatteryStatus = {Opcode_Application, Opcode_ApplicationReadBatteryStatus};
        private static readonly byte[] Opcodes_ApplicationIsOn = {Opcode_Application, Opcode_ApplicationIsOn};
        private static readonly byte[] Opcodes_ApplicationIsOff = {Opcode_Application, Opcode_ApplicationIsOff};
        private static readonly byte[] Opcodes_ApplicationBatteryLevelOverride = {Opcode_Application, Opcode_ApplicationBatteryLevelOverride};
        private static readonly byte[] Opcodes_ApplicationGetConnectedHIAddresses = {Opcode_Application, Opcode_ApplicationGetConnectedHIAddresses};
        private static readonly byte[] Opcodes_ApplicationTestMode = { Opcode_Application, Opcode_ApplicationTestMode };
        private static readonly byte[] Opcodes_ApplicationConnect = { Opcode_Application, Opcode_ApplicationConnect };
        private static readonly byte[] Opcodes_ApplicationDisconnect = { Opcode_Application, Opcode_ApplicationDisconnect };
        private static readonly byte[] Opcodes_ApplicationConnectionKick = { Opcode_Application, Opcode_ApplicationConnectionKick };
        private static readonly byte[] Opcodes_ApplicationBTDebugControl = { Opcode_Application, Opcode_ApplicationBTDebugControl };
        private static readonly byte[] Opcodes_ApplicationBTTestVector = { Opcode_Application, Opcode_ApplicationBTTestVector };
        /// <summary>
        /// Button prefixes start with 0x0B.
        /// </summary>
        private static readonly byte[] Opcodes_ButtonCount = {Opcode_Button, Opcode_ButtonCount};
        private static readonly byte[] Opcodes_ButtonGet = {Opcode_Button, Opcode_ButtonGet};
        private static readonly byte[] Opcodes_ButtonSet = {Opcode_Button, Opcode_ButtonSet};
        private static readonly byte[] Opcodes_ButtonSetMultiple = {Opcode_Button, Opcode_ButtonSetMultiple};
        /// <summary>
        /// NearlinkService prefixes start with 0x0F. Compare the Nearlink prefixes further down,
        /// which start with 0x1A.
        /// </summary>
        private static readonly byte[] Opcodes_NearlinkServiceSetPreambleLength = {Opcode_NearlinkService, Opcode_NearlinkServiceSetPreambleLength};
        private static readonly byte[] Opcodes_NearlinkServiceSend = {Opcode_NearlinkService, Opcode_NearlinkServiceSend};
        private static readonly byte[] Opcodes_NearlinkServiceSendReceive = {Opcode_NearlinkService, Opcode_NearlinkServiceSendReceive};
        private static readonly byte[] Opcodes_NearlinkServiceSendRaw = {Opcode_NearlinkService, Opcode_NearlinkServiceSendRaw};
        private static readonly byte[] Opcodes_NearlinkServiceReceiveStart = {Opcode_NearlinkService, Opcode_NearlinkServiceReceiveStart};
        private static readonly byte[] Opcodes_NearlinkServiceReceiveStop = {Opcode_NearlinkService, Opcode_NearlinkServiceReceiveStop};
        private static readonly byte[] Opcodes_NearlinkServiceReceive = {Opcode_NearlinkService, Opcode_NearlinkServiceReceive};
        private static readonly byte[] Opcodes_NearlinkServiceSetReceiver = {Opcode_NearlinkService, Opcode_NearlinkServiceSetReceiver};
        private static readonly byte[] Opcodes_NearlinkServiceGetLastError = {Opcode_NearlinkService, Opcode_NearlinkServiceGetLastError};
        private static readonly byte[] Opcodes_NearlinkServiceTestStart = {Opcode_NearlinkService, Opcode_NearlinkServiceTestStart};
        private static readonly byte[] Opcodes_NearlinkServiceTestStop = {Opcode_NearlinkService, Opcode_NearlinkServiceTestStop};
        private static readonly byte[] Opcodes_NearlinkServiceGetTestResult = {Opcode_NearlinkService, Opcode_NearlinkServiceGetTestResult};
        /// <summary>
        /// Nearlink prefixes start with 0x1A. There are no arrays for the event codes 0x20 and
        /// 0x21.
        /// </summary>
        private static readonly byte[] Opcodes_NearlinkIsNeckloopConnected = {Opcode_Nearlink, Opcode_NearlinkIsNeckloopConnected};
        private static readonly byte[] Opcodes_NearlinkConnectHI = {Opcode_Nearlink, Opcode_NearlinkConnectHI};
        private static readonly byte[] Opcodes_NearlinkDisconnectHI = {Opcode_Nearlink, Opcode_NearlinkDisconnectHI};
        private static readonly byte[] Opcodes_NearlinkSendReceiveAsync = {Opcode_Nearlink, Opcode_NearlinkSendReceiveAsync};
        private static readonly byte[] Opcodes_NearlinkSendReceiveComplete = {Opcode_Nearlink, Opcode_NearlinkSendReceiveComplete};
        private static readonly byte[] Opcodes_NearlinkGetLinkStatus = {Opcode_Nearlink, Opcode_NearlinkGetLinkStatus};
        private static readonly byte[] Opcodes_NearlinkGetQueueSize = {Opcode_Nearlink, Opcode_NearlinkGetQueueSize};
        private static readonly byte[] Opcodes_NearlinkSetPreambleLength = {Opcode_Nearlink, Opcode_NearlinkSetPreambleLength};
        private static readonly byte[] Opcodes_NearlinkLinkQualityOverride = {Opcode_Nearlink, Opcode_NearlinkLinkQualityOverride};
        private static readonly byte[] Opcodes_NearlinkGetLQMState = {Opcode_Nearlink, Opcode_NearlinkGetLQMState};
        /// <summary>
        /// {0x1A, 0x0E}. NearlinkSendReceive passes this array straight to the ByteStream
        /// constructor and sends it with base.Send, so it never reaches SendAndReceive.
        /// </summary>
        private static readonly byte[] Opcodes_NearlinkSendReceive = {Opcode_Nearlink, Opcode_NearlinkSendReceive};
        private static readonly byte[] Opcodes_NearlinkSendReceiveMultiple = { Opcode_Nearlink, Opcode_NearlinkSendReceiveMultiple };
        /// <summary>
        /// Lego2 prefixes start with 0x19.
        /// </summary>
        private static readonly byte[] Opcodes_Lego2SetSrcAddress = {Opcode_Lego2, Opcode_Lego2SetSrcAddress};
        private static readonly byte[] Opcodes_Lego2ReadRaw = {Opcode_Lego2, Opcode_Lego2ReadRaw};
        private static readonly byte[] Opcodes_Lego2WriteRaw = {Opcode_Lego2, Opcode_Lego2WriteRaw};
        private static readonly byte[] Opcodes_Lego2ReadEEProm = {Opcode_Lego2, Opcode_Lego2ReadEEProm};
        private static readonly byte[] Opcodes_Lego2WriteEEProm = {Opcode_Lego2, Opcode_Lego2WriteEEProm};
        private static readonly byte[] Opcodes_Lego2ReadRam = {Opcode_Lego2, Opcode_Lego2ReadRam};
        private static readonly byte[] Opcodes_Lego2WriteRam = {Opcode_Lego2, Opcode_Lego2WriteRam};
        private static readonly byte[] Opcodes_Lego2WriteBoth = {Opcode_Lego2, Opcode_Lego2WriteBoth};
        private static readonly byte[] Opcodes_Lego2Protect = {Opcode_Lego2, Opcode_Lego2Protect};
        private static readonly byte[] Opcodes_Lego2Unprotect = {Opcode_Lego2, Opcode_Lego2Unprotect};
        private static readonly byte[] Opcodes_Lego2Reset = {Opcode_Lego2, Opcode_Lego2Reset};
        private static readonly byte[] Opcodes_Lego2OpenBackdoor = {Opcode_Lego2, Opcode_Lego2OpenBackdoor};
        private static readonly byte[] Opcodes_Lego2ReadStatus = {Opcode_Lego2, Opcode_Lego2ReadStatus};
        /// <summary>
        /// CsrDfu prefixes start with 0x17.
        /// </summary>
        private static readonly byte[] Opcodes_CsrDfuGetStatus = { Opcode_CsrDfu, Opcode_CsrDfuGetStatus };
        private static readonly byte[] Opcodes_CsrDfuOpen = { Opcode_CsrDfu, Opcode_CsrDfuOpen };
        private static readonly byte[] Opcodes_CsrDfuUpload = { Opcode_CsrDfu, Opcode_CsrDfuUpload };
        private static readonly byte[] Opcodes_CsrDfuDownload = { Opcode_CsrDfu, Opcode_CsrDfuDownload };
        private static readonly byte[] Opcodes_CsrDfuWrite = { Opcode_CsrDfu, Opcode_CsrDfuWrite };
        private static readonly byte[] Opcodes_CsrDfuRead = { Opcode_CsrDfu, Opcode_CsrDfuRead };
        private static readonly byte[] Opcodes_CsrDfuClose = { Opcode_CsrDfu, Opcode_CsrDfuClose };
        private static readonly byte[] Opcodes_CsrDfuProgress = { Opcode_CsrDfu, Opcode_CsrDfuProgress };
        private static readonly byte[] Opcodes_CsrDfuGetCsrVersion = { Opcode_CsrDfu, Opcode_CsrDfuGetCsrVersion };
        /// <summary>
        /// CsrPs prefixes start with 0x18.
        /// </summary>
        private static readonly byte[] Opcodes_CsrPsGetStatus = { Opcode_CsrPs, Opcode_CsrPsGetStatus };
        private static readonly byte[] Opcodes_CsrPsOpen = { Opcode_CsrPs, Opcode_CsrPsOpen };
        private static readonly byte[] Opcodes_CsrPsClose = { Opcode_CsrPs, Opcode_CsrPsClose };
        private static readonly byte[] Opcodes_CsrPsSet = { Opcode_CsrPs, Opcode_CsrPsSet };
        private static readonly byte[] Opcodes_CsrPsGet = { Opcode_CsrPs, Opcode_CsrPsGet };
        /// <summary>
        /// BtControl prefixes start with 0x83. Only command bytes get arrays; the interleaved event
        /// codes do not.
        /// </summary>
        private static readonly byte[] Opcodes_BtControlGetDeviceStatus = {Opcode_BtControl, Opcode_BtControlGetDeviceStatus};
        private static readonly byte[] Opcodes_BtControlGetLinkStatus = {Opcode_BtControl, Opcode_BtControlGetLinkStatus};
        private static readonly byte[] Opcodes_BtControlGetBdAddr = {Opcode_BtControl, Opcode_BtControlGetBdAddr};
        private static readonly byte[] Opcodes_BtControlStartPairing = {Opcode_BtControl, Opcode_BtControlStartPairing};
        private static readonly byte[] Opcodes_BtControlCancelPairing = {Opcode_BtControl, Opcode_BtControlCancelPairing};
        private static readonly byte[] Opcodes_BtControlClearPairings = {Opcode_BtControl, Opcode_BtControlClearPairings};
        private static readonly byte[] Opcodes_BtControlIsPaired = { Opcode_BtControl, Opcode_BtControlIsPaired };
        private static readonly byte[] Opcodes_BtControlConnect = {Opcode_BtControl, Opcode_BtControlConnect};
        private static readonly byte[] Opcodes_BtControlDisconnect = {Opcode_BtControl, Opcode_BtControlDisconnect};
        private static readonly byte[] Opcodes_BtControlDfu = {Opcode_BtControl, Opcode_BtControlDfu};
        private static readonly byte[] Opcodes_BtControlReadLocalOOBData = {Opcode_BtControl, Opcode_BtControlReadLocalOOBData};
        private static readonly byte[] Opcodes_BtControlWriteRemoteOOBData = {Opcode_BtControl, Opcode_BtControlWriteRemoteOOBData};
        private static readonly byte[] Opcodes_BtControlDut = {Opcode_BtControl, Opcode_BtControlDut};
        private static readonly byte[] Opcodes_BtControlWriteRemoteSerialNumber = {Opcode_BtControl, Opcode_BtControlWriteRemoteSerialNumber};
        private static readonly byte[] Opcodes_BtControlSilent = {Opcode_BtControl, Opcode_BtControlSilent};
        private static readonly byte[] Opcodes_BtControlDebugControl = {Opcode_BtControl, Opcode_BtControlDebugControl};
        private static readonly byte[] Opcodes_BtControlTestVector = { Opcode_BtControl, Opcode_BtControlTestVector };
        /// <summary>
        /// Boot prefixes, {0x01, 0x00} through {0x01, 0x07}.
        /// </summary>
        private static readonly byte[] Opcodes_BootReset = {Opcode_Boot, Opcode_BootReset};
        private static readonly byte[] Opcodes_BootRunImage = {Opcode_Boot, Opcode_BootRunImage};
        private static readonly byte[] Opcodes_BootVerifyImage = {Opcode_Boot, Opcode_BootVerifyImage};
        private static readonly byte[] Opcodes_BootRunAddress = {Opcode_Boot, Opcode_BootRunAddress};
        private static readonly byte[] Opcodes_BootVerifyAddress = {Opcode_Boot, Opcode_BootVerifyAddress};
        private static readonly byte[] Opcodes_BootReadBootFlags = {Opcode_Boot, Opcode_BootReadBootFlags};
        private static readonly byte[] Opcodes_BootWriteBootFlags = {Opcode_Boot, Opcode_BootWriteBootFlags};
        private static readonly byte[] Opcodes_BootRunImageArgs = { Opcode_Boot, Opcode_BootRunImageArgs };
        /// <summary>
        /// Flash prefixes start with 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_FlashOpen = {Opcode_Flash, Opcode_FlashOpen};
        private static readonly byte[] Opcodes_FlashPageCount = {Opcode_Flash, Opcode_FlashPageCount};
        private static readonly byte[] Opcodes_FlashPageInfo = {Opcode_Flash, Opcode_FlashPageInfo};
        private static readonly byte[] Opcodes_FlashWrite = {Opcode_Flash, Opcode_FlashWrite};
        private static readonly byte[] Opcodes_FlashRead = {Opcode_Flash, Opcode_FlashRead};
        private static readonly byte[] Opcodes_FlashErasePage = {Opcode_Flash, Opcode_FlashErasePage};
        private static readonly byte[] Opcodes_FlashAddressInfo = {Opcode_Flash, Opcode_FlashAddressInfo};
        /// <summary>
        /// NautilusGPIO prefixes start with 0x02.
        /// </summary>
        private static readonly byte[] Opcodes_NautilusGPIOGetPorts = {Opcode_NautilusGPIO, Opcode_NautilusGPIOGetPorts};
        private static readonly byte[] Opcodes_NautilusGPIOGetPins = {Opcode_NautilusGPIO, Opcode_NautilusGPIOGetPins};
        private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = {Opcode_NautilusGPIO, Opcode_NautilusGPIOClearOutputPin};
        private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = {Opcode_NautilusGPIO, Opcode_NautilusGPIOSetOutputPin};
        private static readonly byte[] Opcodes_NautilusGPIOReadPin = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPin};
        private static readonly byte[] Opcodes_NautilusGPIOReadPort = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPort};
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePin = {Opcode_NautilusGPIO, Opcode_NautilusGPIOConfigurePin};
        private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPinConfig};
        private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPortConfig};
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = {Opcode_NautilusGPIO, Opcode_NautilusGPIOConfigurePinPeriph};
        private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPinPeriph};
        private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = {Opcode_NautilusGPIO, Opcode_NautilusGPIOReadPortPeriph};
        /// <summary>
        /// TextStream prefixes start with 0x08.
        /// </summary>
        private static readonly byte[] Opcodes_TextStreamCount = {Opcode_TextStream, Opcode_TextStreamCount};
        private static readonly byte[] Opcodes_TextStreamInfo = {Opcode_TextStream, Opcode_TextStreamInfo};
        private static readonly byte[] Opcodes_TextStreamEnable = {Opcode_TextStream, Opcode_TextStreamEnable};
        private static readonly byte[] Opcodes_TextStreamWrite = {Opcode_TextStream, Opcode_TextStreamWrite};
        private static readonly byte[] Opcodes_TextStreamRead = {Opcode_TextStream, Opcode_TextStreamRead};
        /// <summary>
        /// InputOutput prefixes start with 0x07.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputCount = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputCount};
        private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputGet};
        private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputSet};
        private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputEnable};
        private static readonly byte[] Opcodes_InputOutputAnalogInputCount = {Opcode_InputOutput, Opcode_InputOutputAnalogInputCount};
        private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = {Opcode_InputOutput, Opcode_InputOutputAnalogInputInfo};
        private static readonly byte[] Opcodes_InputOutputAnalogInputGet = {Opcode_InputOutput, Opcode_InputOutputAnalogInputGet};
        private static readonly byte[] Opcodes_InputOutputAnalogInputEnable = {Opcode_InputOutput, Opcode_InputOutputAnalogInputEnable};
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputScalingGet};
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = {Opcode_InputOutput, Opcode_InputOutputAnalogOutputScalingSet};
        /// <summary>
        /// SettingsInterface prefixes start with 0x0A.
        /// </summary>
        private static readonly byte[] Opcodes_SettingsInterfaceWrite = {Opcode_SettingsInterface, Opcode_SettingsInterfaceWrite};
        private static readonly byte[] Opcodes_SettingsInterfaceWriteArray = {Opcode_SettingsInterface, Opcode_SettingsInterfaceWriteArray};
        private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = {Opcode_SettingsInterface, Opcode_SettingsInterfaceWriteByteArray};
        private static readonly byte[] Opcodes_SettingsInterfaceRead = {Opcode_SettingsInterface, Opcode_SettingsInterfaceRead};
        private static readonly byte[] Opcodes_SettingsInterfaceReadArray = {Opcode_SettingsInterface, Opcode_SettingsInterfaceReadArray};
        private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = {Opcode_SettingsInterface, Opcode_SettingsInterfaceReadByteArray};
        private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = {Opcode_SettingsInterface, Opcode_SettingsInterfaceRestoreFactory};
        private static readonly byte[] Opcodes_SettingsInterfaceValidate = {Opcode_SettingsInterface, Opcode_SettingsInterfaceValidate};
        private static readonly byte[] Opcodes_SettingsInterfaceOpen = {Opcode_SettingsInterface, Opcode_SettingsInterfaceOpen};
        private static readonly byte[] Opcodes_SettingsInterfaceClose = {Opcode_SettingsInterface, Opcode_SettingsInterfaceClose};
        private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = {Opcode_SettingsInterface, Opcode_SettingsInterfaceReadCollectionSize};
        /// <summary>
        /// DebugLogger prefixes start with 0x0C.
        /// </summary>
        private static readonly byte[] Opcodes_DebugLoggerCount = {Opcode_DebugLogger, Opcode_DebugLoggerCount};
        private static readonly byte[] Opcodes_DebugLoggerInfo = {Opcode_DebugLogger, Opcode_DebugLoggerInfo};
        private static readonly byte[] Opcodes_DebugLoggerSourceCount = {Opcode_DebugLogger, Opcode_DebugLoggerSourceCount};
        private static readonly byte[] Opcodes_DebugLoggerSourceInfo = {Opcode_DebugLogger, Opcode_DebugLoggerSourceInfo};
        private static readonly byte[] Opcodes_DebugLoggerTimeResolution = {Opcode_DebugLogger, Opcode_DebugLoggerTimeResolution};
        private static readonly byte[] Opcodes_DebugLoggerReadEntries = {Opcode_DebugLogger, Opcode_DebugLoggerReadEntries};
        private static readonly byte[] Opcodes_DebugLoggerDeleteEntry = {Opcode_DebugLogger, Opcode_DebugLoggerDeleteEntry};
        private static readonly byte[] Opcodes_DebugLoggerTime = { Opcode_DebugLogger, Opcode_DebugLoggerTime };

        /// <summary>
        /// Each LengthRecv_ constant is the number of reply bytes a command expects, passed to
        /// SendAndReceive as ResponseLength. Where a value is written as a sum, its terms follow
        /// the fields the matching method reads back, in the same order, so a change to a method's
        /// reads must be mirrored here. Zero marks commands whose methods read nothing and only
        /// report whether the exchange itself succeeded.
        /// </summary>
        private const int LengthRecv_InfoPing = 0;
        /// <summary>
        /// 16 bytes of text. InfoVendor passes this same constant as the GetChar width, so the
        /// reply size and the read width cannot drift apart.
        /// </summary>
        private const int LengthRecv_InfoVendor = 16;
        /// <summary>
        /// 16 bytes of text, read whole by InfoProduct.
        /// </summary>
        private const int LengthRecv_InfoProduct = 16;
        /// <summary>
        /// Four single bytes: Mode, Major, Minor, Build.
        /// </summary>
        private const int LengthRecv_InfoVersion = 4;
        /// <summary>
        /// 32 bytes, used as both the reply size and the read width in InfoBoard.
        /// </summary>
        private const int LengthRecv_InfoBoard = 32;
        /// <summary>
        /// 16 bytes. This is also the width InfoWriteUniqueId uses for the Id it sends, so changing
        /// it resizes the field in both directions.
        /// </summary>
        private const int LengthRecv_InfoReadUniqueId = 16;
        /// <summary>
        /// One status byte answers a unique-id write.
        /// </summary>
        private const int LengthRecv_InfoWriteUniqueId = 1;
        private const int LengthRecv_InfoName = 32;
        /// <summary>
        /// Three single bytes: Nautilus, Major, Minor.
        /// </summary>
        private const int LengthRecv_InfoProtocolVersion = 3;
        /// <summary>
        /// Zero: setting the auto power-off value returns no fields.
        /// </summary>
        private const int LengthRecv_ServiceSetAutoPowerOff = 0;
        private const int LengthRecv_ServiceGetAutoPowerOff = 1;
        private const int LengthRecv_ServiceGetCpuUsage = 1;
        /// <summary>
        /// 20 + 255 = 275. The Type text uses the Application reset-type width and is followed by
        /// 255 bytes of Assert text. Changing LengthRecv_ApplicationLastResetType therefore changes
        /// this total and the Type read width in ServiceLastResetType at once.
        /// </summary>
        private const int LengthRecv_ServiceLastResetType = LengthRecv_ApplicationLastResetType + 255;
        /// <summary>
        /// 256 data bytes followed by one status byte, 257 in all, matching the fixed 256-wide read
        /// in ServiceI2cRead.
        /// </summary>
        private const int LengthRecv_ServiceI2cRead = 256 + 1;
        /// <summary>
        /// One status byte answers an I2c write.
        /// </summary>
        private const int LengthRecv_ServiceI2cWrite = 1;
        /// <summary>
        /// 256 bytes of state text.
        /// </summary>
        private const int LengthRecv_ApplicationGetState = 256;
        /// <summary>
        /// 32-byte texts; the left and right connection-state commands below use the same width.
        /// </summary>
        private const int LengthRecv_ApplicationGetUiState = 32;
        private const int LengthRecv_ApplicationGetLeftUiConnectionState = 32;
        private const int LengthRecv_ApplicationGetRightUiConnectionState = 32;
        private const int LengthRecv_ApplicationIsSafeMode = 1;
        /// <summary>
        /// 80 bytes of cause text.
        /// </summary>
        private const int LengthRecv_ApplicationSafeModeCause = 80;
        /// <summary>
        /// Zero: the busy-loop command returns no fields.
        /// </summary>
        private const int LengthRecv_ApplicationBusyLoop = 0;
        /// <summary>
        /// One UInt32, read with GetUInt.
        /// </summary>
        private const int LengthRecv_ApplicationWatchdogTimeout = 4;
        /// <summary>
        /// 20 bytes of reset-type text, shared with ServiceLastResetType.
        /// </summary>
        private const int LengthRecv_ApplicationLastResetType = 20;
        private const int LengthRecv_ApplicationCsrTestMode = 0;
        /// <summary>
        /// 11 bytes of uptime text.
        /// </summary>
        private const int LengthRecv_ApplicationUptime = 11;
        /// <summary>
        /// Three bytes: BatteryState, BatteryLevel, Status.
        /// </summary>
        private const int LengthRecv_ApplicationReadBatteryStatus = 3;
        private const int LengthRecv_ApplicationIsOn = 1;
        private const int LengthRecv_ApplicationIsOff = 1;
        private const int LengthRecv_ApplicationBatteryLevelOverride = 0;
        /// <summary>
        /// Two 5-byte addresses, left then right: 5 + 5 = 10.
        /// </summary>
        private const int LengthRecv_ApplicationGetConnectedHIAddresses = 10;
        /// <summary>
        /// The four Application commands from TestMode to ConnectionKick each reply with one status
        /// byte.
        /// </summary>
        private const int LengthRecv_ApplicationTestMode = 1;
        private const int LengthRecv_ApplicationConnect = 1;
        private const int LengthRecv_ApplicationDisconnect = 1;
        private const int LengthRecv_ApplicationConnectionKick = 1;
        /// <summary>
        /// The two BT debug and test-vector commands of the Application group return no fields.
        /// </summary>
        private const int LengthRecv_ApplicationBTDebugControl = 0;
        private const int LengthRecv_ApplicationBTTestVector = 0;
        /// <summary>
        /// One UInt32 count.
        /// </summary>
        private const int LengthRecv_ButtonCount = 4;
        /// <summary>
        /// 4 + 4 + 1 + 16 + 16 = 41: Input and Stimuli as Int32, a Mode byte, and 16-byte Type and
        /// Descriptor texts.
        /// </summary>
        private const int LengthRecv_ButtonGet = 4 + 4 + 1 + 16 + 16;
        private const int LengthRecv_ButtonSet = 1;
        /// <summary>
        /// Four status bytes, one per slot of the four-wide arrays ButtonSetMultiple sends.
        /// </summary>
        private const int LengthRecv_ButtonSetMultiple = 4;
        private const int LengthRecv_NearlinkServiceSetPreambleLength = 0;
        private const int LengthRecv_NearlinkServiceSend = 1;
        /// <summary>
        /// 1 + 256 + 4 + 4 + 1 = 266: ReceiveDataLength, 256 data bytes, CarrierLevel, NoiseLevel,
        /// Status.
        /// </summary>
        private const int LengthRecv_NearlinkServiceSendReceive = 1 + 256 + 4 + 4 + 1;
        private const int LengthRecv_NearlinkServiceSendRaw = 1;
        private const int LengthRecv_NearlinkServiceReceiveStart = 1;
        private const int LengthRecv_NearlinkServiceReceiveStop = 1;
        /// <summary>
        /// Defined through LengthRecv_NearlinkSendReceiveComplete (279 bytes) because
        /// NearlinkServiceReceive reads the same ten fields. C# allows this forward reference
        /// between constants as long as the chain is not circular.
        /// </summary>
        private const int LengthRecv_NearlinkServiceReceive = LengthRecv_NearlinkSendReceiveComplete;
        private const int LengthRecv_NearlinkServiceSetReceiver = 1;
        /// <summary>
        /// 1 + 4 + 4 = 9: Status, ErrorPosition, LastCodeWord.
        /// </summary>
        private const int LengthRecv_NearlinkServiceGetLastError = 1 + 4 + 4;
        private const int LengthRecv_NearlinkServiceTestStart = 1;
        private const int LengthRecv_NearlinkServiceTestStop = 0;
        /// <summary>
        /// Two UInt32 counters, 8 bytes.
        /// </summary>
        private const int LengthRecv_NearlinkServiceGetTestResult = 4 + 4;
        private const int LengthRecv_NearlinkIsNeckloopConnected = 1;
        private const int LengthRecv_NearlinkConnectHI = 1;
        private const int LengthRecv_NearlinkDisconnectHI = 1;
        private const int LengthRecv_NearlinkSendReceiveAsync = 1;
        /// <summary>
        /// 1 + 1 + 1 + 5 + 5 + 1 + 256 + 4 + 4 + 1 = 279: Crc, Protocol, RequestAck, 5-byte source
        /// and destination addresses, ReceiveDataLength, 256 data bytes, CarrierLevel, NoiseLevel,
        /// Status. OnNautilusResponse reads the same sequence from asynchronous replies.
        /// </summary>
        private const int LengthRecv_NearlinkSendReceiveComplete = 1 + 1 + 1 + 5 + 5 + 1 + 256 + 4 + 4 + 1;
        /// <summary>
        /// Connected and Quality, one byte each.
        /// </summary>
        private const int LengthRecv_NearlinkGetLinkStatus = 2;
        private const int LengthRecv_NearlinkGetQueueSize = 1;
        private const int LengthRecv_NearlinkSetPreambleLength = 0;
        private const int LengthRecv_NearlinkLinkQualityOverride = 0;
        /// <summary>
        /// 256 bytes of text.
        /// </summary>
        private const int LengthRecv_NearlinkGetLQMState = 256;
        /// <summary>
        /// The same 279-byte layout as the completion reply.
        /// </summary>
        private const int LengthRecv_NearlinkSendReceive = LengthRecv_NearlinkSendReceiveComplete;
        /// <summary>
        /// 1 + 8 + 256 = 265: Status, an 8-byte ReceiveDataLength array, then 256 data bytes.
        /// </summary>
        private const int LengthRecv_NearlinkSendReceiveMultiple = 1 + 8 + 256;
        private const int LengthRecv_Lego2SetSrcAddress = 0;
        /// <summary>
        /// 2 + 256 = 258: a length byte and a status byte around the 256-byte Response field. The
        /// EEProm read, Ram read and ReadStatus replies below have the same size.
        /// </summary>
        private const int LengthRecv_Lego2ReadRaw = 2 + 256;
        /// <summary>
        /// Every Lego2 write, protect, unprotect, reset and backdoor command replies with a single
        /// status byte.
        /// </summary>
        private const int LengthRecv_Lego2WriteRaw = 1;
        private const int LengthRecv_Lego2ReadEEProm = 2 + 256;
        private const int LengthRecv_Lego2WriteEEProm = 1;
        private const int LengthRecv_Lego2ReadRam = 2 + 256;
        private const int LengthRecv_Lego2WriteRam = 1;
        private const int LengthRecv_Lego2WriteBoth = 1;
        private const int LengthRecv_Lego2Protect = 1;
        private const int LengthRecv_Lego2Unprotect = 1;
        private const int LengthRecv_Lego2Reset = 1;
        private const int LengthRecv_Lego2OpenBackdoor = 1;
        private const int LengthRecv_Lego2ReadStatus = 2 + 256;
        /// <summary>
        /// Three 4-byte values, Mode, WriteFree and ReadAvailable: 12 bytes.
        /// </summary>
        private const int LengthRecv_CsrDfuGetStatus = 4 + 4 + 4;
        private const int LengthRecv_CsrDfuOpen = 1;
        /// <summary>
        /// 4 + 6 × 2 = 16: Error followed by six UInt16 fields.
        /// </summary>
        private const int LengthRecv_CsrDfuUpload = 4 + 2 + 2 + 2 + 2 + 2 + 2;
        /// <summary>
        /// 4 + 7 × 2 = 18: the Upload fields plus a trailing TransferSize.
        /// </summary>
        private const int LengthRecv_CsrDfuDownload = 4 + 2 + 2 + 2 + 2 + 2 + 2 + 2;
        /// <summary>
        /// One UInt32 Written count.
        /// </summary>
        private const int LengthRecv_CsrDfuWrite = 4;
        /// <summary>
        /// 256 data bytes, then the UInt32 Read count: 260.
        /// </summary>
        private const int LengthRecv_CsrDfuRead = 256 + 4;
        private const int LengthRecv_CsrDfuClose = 1;
        /// <summary>
        /// Completed and Total, 4 bytes each.
        /// </summary>
        private const int LengthRecv_CsrDfuProgress = 4 + 4;
        /// <summary>
        /// 16 bytes of version text.
        /// </summary>
        private const int LengthRecv_CsrDfuGetCsrVersion = 16;
        private const int LengthRecv_CsrPsGetStatus = 1;
        private const int LengthRecv_CsrPsOpen = 1;
        private const int LengthRecv_CsrPsClose = 1;
        /// <summary>
        /// A status byte plus a UInt16 BccmdStatus: 3.
        /// </summary>
        private const int LengthRecv_CsrPsSet = 1 + 2;
        /// <summary>
        /// 2 + 256 + 1 + 2 = 261: Length, 128 UInt16 values (256 bytes), Status, BccmdStatus.
        /// </summary>
        private const int LengthRecv_CsrPsGet = 2 + 256 + 1 + 2;
        private const int LengthRecv_BtControlGetDeviceStatus = 1;
        /// <summary>
        /// Connected and LinkQuality, one byte each.
        /// </summary>
        private const int LengthRecv_BtControlGetLinkStatus = 1 + 1;
        /// <summary>
        /// 6 bytes. Besides sizing this reply, it sets the BdAddr width in BtControlStartPairing,
        /// BtControlIsPaired and the pairing-end event, so all four change together.
        /// </summary>
        private const int LengthRecv_BtControlGetBdAddr = 6;
        private const int LengthRecv_BtControlStartPairing = 1;
        private const int LengthRecv_BtControlCancelPairing = 1;
        private const int LengthRecv_BtControlClearPairings = 1;
        /// <summary>
        /// 1 + 4 + 6 = 11: Status, Serial, BdAddr.
        /// </summary>
        private const int LengthRecv_BtControlIsPaired = 1 + 4 + 6;
        private const int LengthRecv_BtControlConnect = 1;
        /// <summary>
        /// Zero: the Disconnect, ReadLocalOOBData, WriteRemoteOOBData, Dut and
        /// WriteRemoteSerialNumber methods read no reply fields.
        /// </summary>
        private const int LengthRecv_BtControlDisconnect = 0;
        private const int LengthRecv_BtControlDfu = 1;
        private const int LengthRecv_BtControlReadLocalOOBData = 0;
        private const int LengthRecv_BtControlWriteRemoteOOBData = 0;
        private const int LengthRecv_BtControlDut = 0;
        private const int LengthRecv_BtControlWriteRemoteSerialNumber = 0;
        private const int LengthRecv_BtControlSilent = 1;
        private const int LengthRecv_BtControlDebugControl = 1;
        private const int LengthRecv_BtControlTestVector = 1;
        /// <summary>
        /// Every Boot command except ReadBootFlags replies with one status byte.
        /// </summary>
        private const int LengthRecv_BootReset = 1;
        private const int LengthRecv_BootRunImage = 1;
        private const int LengthRecv_BootVerifyImage = 1;
        private const int LengthRecv_BootRunAddress = 1;
        private const int LengthRecv_BootVerifyAddress = 1;
        /// <summary>
        /// 4 + 12 × 4 + 1 + 1 = 54: BootIndex, twelve UInt32 Executables, BackdoorEnabled, Status.
        /// </summary>
        private const int LengthRecv_BootReadBootFlags = 4 + 12 * 4 + 1 + 1;
        private const int LengthRecv_BootWriteBootFlags = 1;
        private const int LengthRecv_BootRunImageArgs = 1;
        private const int LengthRecv_FlashOpen = 1;
        /// <summary>
        /// One UInt32 page count.
        /// </summary>
        private const int LengthRecv_FlashPageCount = 4;
        /// <summary>
        /// PageSize, SegmentCount and SegmentSize, 4 bytes each: 12.
        /// </summary>
        private const int LengthRecv_FlashPageInfo = 4 + 4 + 4;
        private const int LengthRecv_FlashWrite = 1;
        /// <summary>
        /// The status byte comes first, then 256 data bytes: 257.
        /// </summary>
        private const int LengthRecv_FlashRead = 1 + 256;
        private const int LengthRecv_FlashErasePage = 1;
        /// <summary>
        /// Page, Segment and Offset as UInt32, then Status: 13.
        /// </summary>
        private const int LengthRecv_FlashAddressInfo = 4 + 4 + 4 + 1;
        private const int LengthRecv_NautilusGPIOGetPorts = 1;
        private const int LengthRecv_NautilusGPIOGetPins = 1;
        private const int LengthRecv_NautilusGPIOClearOutputPin = 1;
        private const int LengthRecv_NautilusGPIOSetOutputPin = 1;
        /// <summary>
        /// Status then Value for one pin.
        /// </summary>
        private const int LengthRecv_NautilusGPIOReadPin = 1 + 1;
        /// <summary>
        /// 32 status bytes followed by 32 value bytes: 64. The port readers return two separate
        /// arrays, not interleaved pairs.
        /// </summary>
        private const int LengthRecv_NautilusGPIOReadPort = 32 + 32;
        private const int LengthRecv_NautilusGPIOConfigurePin = 1;
        private const int LengthRecv_NautilusGPIOReadPinConfig = 1 + 1;
        private const int LengthRecv_NautilusGPIOReadPortConfig = 32 + 32;
        private const int LengthRecv_NautilusGPIOConfigurePinPeriph = 1;
        private const int LengthRecv_NautilusGPIOReadPinPeriph = 1 + 1;
        private const int LengthRecv_NautilusGPIOReadPortPeriph = 32 + 32;
        private const int LengthRecv_TextStreamCount = 1;
        /// <summary>
        /// A State byte plus a 16-byte Descriptor: 17.
        /// </summary>
        private const int LengthRecv_TextStreamInfo = 1 + 16;
        private const int LengthRecv_TextStreamEnable = 1;
        /// <summary>
        /// UInt16 Written, then Status: 3.
        /// </summary>
        private const int LengthRecv_TextStreamWrite = 1 + 2;
        /// <summary>
        /// 48 data bytes, a UInt16 Read count and Status: 51. 48 is also the data width
        /// TextStreamWrite sends.
        /// </summary>
        private const int LengthRecv_TextStreamRead = 48 + 2 + 1;
        private const int LengthRecv_InputOutputAnalogOutputCount = 4;
        /// <summary>
        /// 4 + 4 + 4 + 1 + 1 + 16 = 30: Value, Min, Max, Type, State, Descriptor.
        /// </summary>
        private const int LengthRecv_InputOutputAnalogOutputGet = 4 + 4 + 4 + 1 + 1 + 16;
        private const int LengthRecv_InputOutputAnalogOutputSet = 1;
        private const int LengthRecv_InputOutputAnalogOutputEnable = 1;
        private const int LengthRecv_InputOutputAnalogInputCount = 4;
        /// <summary>
        /// 4 + 4 + 1 + 1 + 16 = 26: Min, Max, Type, State, Descriptor. The value 26 is also a case
        /// label in OnNautilusResponse, so changing it changes which group byte that branch
        /// accepts.
        /// </summary>
        private const int LengthRecv_InputOutputAnalogInputInfo = 4 + 4 + 1 + 1 + 16;
        /// <summary>
        /// An Int32 Value plus Status: 5.
        /// </summary>
        private const int LengthRecv_InputOutputAnalogInputGet = 4 + 1;
        private const int LengthRecv_InputOutputAnalogInputEnable = 1;
        /// <summary>
        /// A UInt16 Scaling plus Status: 3.
        /// </summary>
        private const int LengthRecv_InputOutputAnalogOutputScalingGet = 2 + 1;
        private const int LengthRecv_InputOutputAnalogOutputScalingSet = 1;
        /// <summary>
        /// Every settings write, restore, validate, open and close replies with one status byte.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceWrite = 1;
        private const int LengthRecv_SettingsInterfaceWriteArray = 1;
        private const int LengthRecv_SettingsInterfaceWriteByteArray = 1;
        /// <summary>
        /// An Int32 Value, then Status: 5.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceRead = 4 + 1;
        /// <summary>
        /// 64 × 4 + 1 = 257: sixty-four Int32 values and a status byte. 64 is also the array width
        /// SettingsInterfaceWriteArray sends.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceReadArray = 64 * 4  + 1;
        /// <summary>
        /// 256 bytes plus Status: 257.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceReadByteArray = 256 + 1;
        private const int LengthRecv_SettingsInterfaceRestoreFactory = 1;
        private const int LengthRecv_SettingsInterfaceValidate = 1;
        private const int LengthRecv_SettingsInterfaceOpen = 1;
        private const int LengthRecv_SettingsInterfaceClose = 1;
        /// <summary>
        /// A UInt32 Size, then Status: 5.
        /// </summary>
        private const int LengthRecv_SettingsInterfaceReadCollectionSize = 4 + 1;
        private const int LengthRecv_DebugLoggerCount = 1;
        /// <summary>
        /// 32 bytes of descriptor text; source descriptors use the same width.
        /// </summary>
        private const int LengthRecv_DebugLoggerInfo = 32;
        private const int LengthRecv_DebugLoggerSourceCount = 1;
        private const int LengthRecv_DebugLoggerSourceInfo = 32;
        /// <summary>
        /// One UInt32 tick rate.
        /// </summary>
        private const int LengthRecv_DebugLoggerTimeResolution = 4;
        /// <summary>
        /// 256 data bytes, an Entries count and Status: 258.
        /// </summary>
        private const int LengthRecv_DebugLoggerReadEntries = 256 + 1 + 1;
        private const int LengthRecv_DebugLoggerDeleteEntry = 1;
        /// <summary>
        /// One UInt32 time value.
        /// </summary>
        private const int LengthRecv_DebugLoggerTime = 4;

        /// <summary>
        /// Sends only the two-byte prefix and expects an empty reply, so the result says only
        /// whether the exchange with the device worked.
        /// </summary>
        public virtual bool InfoPing()
        {
            byte[] Command = Opcodes_InfoPing;
            int ResponseLength = LengthRecv_InfoPing;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            // SendAndReceive gets the built request, the prefix again and the expected reply size.
            // When it returns false the method stops here and Receive is never read, which is why
            // each parse step sits after this check.
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Reads 16 bytes of vendor text.
        /// </summary>
        public virtual bool InfoVendor(out char[] VendorName)
        {
            // An out parameter must be assigned before any return, so it starts as null and stays
            // null on every failure path.
            VendorName = null;
            byte[] Command = Opcodes_InfoVendor;
            int ResponseLength = LengthRecv_InfoVendor;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            // Any exception a Get call throws is caught here and becomes a false result. Errors
            // raised earlier, while building the request or inside SendAndReceive, are not inside
            // this try.
            try
            {
                VendorName = Receive.GetChar(LengthRecv_InfoVendor);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same exchange shape as InfoVendor, using command 0x02; the reply is 16 bytes of product
        /// text.
        /// </summary>
        public virtual bool InfoProduct(out char[] ProductName)
        {
            ProductName = null;
            byte[] Command = Opcodes_InfoProduct;
            int ResponseLength = LengthRecv_InfoProduct;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The read width is the LengthRecv constant itself, so the text spans the whole
                // reply.
                ProductName = Receive.GetChar(LengthRecv_InfoProduct);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Four single-byte parts come back in the order Mode, Major, Minor, Build.
        /// </summary>
        public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build)
        {
            // All four outs start at zero, so a failed exchange reports every part as 0.
            Mode = 0;
            Major = 0;
            Minor = 0;
            Build = 0;
            byte[] Command = Opcodes_InfoVersion;
            int ResponseLength = LengthRecv_InfoVersion;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Fields come off the stream one after another, so these four lines must keep the
                // reply's order. If a read throws part way, the parts already read keep their
                // values while the method returns false.
                Mode = Receive.GetByte();
                Major = Receive.GetByte();
                Minor = Receive.GetByte();
                Build = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Board text is 32 bytes, twice the width of the vendor and product texts.
        /// </summary>
        public virtual bool InfoBoard(out char[] BoardName)
        {
            BoardName = null;
            byte[] Command = Opcodes_InfoBoard;
            int ResponseLength = LengthRecv_InfoBoard;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                BoardName = Receive.GetChar(LengthRecv_InfoBoard);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The 16-byte Id comes back as raw bytes rather than text, through the array form of
        /// GetByte.
        /// </summary>
        public virtual bool InfoReadUniqueId(out byte[] Id)
        {
            Id = null;
            byte[] Command = Opcodes_InfoReadUniqueId;
            int ResponseLength = LengthRecv_InfoReadUniqueId;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The read width equals the reply size, 16, so the whole reply becomes the Id
                // array.
                Id = Receive.GetByte(LengthRecv_InfoReadUniqueId);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a 16-byte Id and reads one status byte.
        /// </summary>
        public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_InfoWriteUniqueId;
            int ResponseLength = LengthRecv_InfoWriteUniqueId;
            ByteStream Send = new ByteStream(Command);
            // The Id field width is taken from the read command's reply size, 16, so reading and
            // writing an Id use the same width.
            Send.Put(Id, LengthRecv_InfoReadUniqueId);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The device's status byte is handed back unchanged. The method's own true result
                // only means that the exchange and the parse worked, not what that status says.
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Name text is 32 bytes, read as wide as the reply.
        /// </summary>
        public virtual bool InfoName(out char[] Name)
        {
            Name = null;
            byte[] Command = Opcodes_InfoName;
            int ResponseLength = LengthRecv_InfoName;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Name = Receive.GetChar(LengthRecv_InfoName);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads three version bytes that correspond to PROTOCOL_VERSION_NAUTILUS,
        /// PROTOCOL_VERSION_MAJOR and PROTOCOL_VERSION_MINOR.
        /// </summary>
        public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor)
        {
            Nautilus = 0;
            Major = 0;
            Minor = 0;
            byte[] Command = Opcodes_InfoProtocolVersion;
            int ResponseLength = LengthRecv_InfoProtocolVersion;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The order Nautilus, Major, Minor matches the three local getters, so a device
                // answering 1, 2, 11 reports the same parts the getters return.
                Nautilus = Receive.GetByte();
                Major = Receive.GetByte();
                Minor = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
		
		/// <summary>
		/// Sends one AutoPowerOff byte after the prefix. The reply is empty, so nothing is read,
		/// and success comes only from SendAndReceive.
		/// </summary>
		public virtual bool ServiceSetAutoPowerOff(byte AutoPowerOff)
        {
            byte[] Command = Opcodes_ServiceSetAutoPowerOff;
            int ResponseLength = LengthRecv_ServiceSetAutoPowerOff;
            ByteStream Send = new ByteStream(Command);
            // Arguments follow the prefix in the order they are put, and that order is the request
            // layout the device receives.
            Send.Put(AutoPowerOff);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Reads back one byte, the counterpart of the value ServiceSetAutoPowerOff sends.
        /// </summary>
        public virtual bool ServiceGetAutoPowerOff(out byte AutoPowerOff)
        {
            AutoPowerOff = 0;
            byte[] Command = Opcodes_ServiceGetAutoPowerOff;
            int ResponseLength = LengthRecv_ServiceGetAutoPowerOff;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                AutoPowerOff = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a single Load byte.
        /// </summary>
        public virtual bool ServiceGetCpuUsage(out byte Load)
        {
            Load = 0;
            byte[] Command = Opcodes_ServiceGetCpuUsage;
            int ResponseLength = LengthRecv_ServiceGetCpuUsage;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Load = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Two texts come back one after the other: Type, 20 bytes wide, then Assert, 255 bytes
        /// wide, 275 bytes in all.
        /// </summary>
        public virtual bool ServiceLastResetType(out char[] Type, out char[] Assert)
        {
            Type = null;
            Assert = null;
            byte[] Command = Opcodes_ServiceLastResetType;
            int ResponseLength = LengthRecv_ServiceLastResetType;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Type reuses the Application reset-type width, so both reset-type commands return
                // Type texts of the same size.
                Type = Receive.GetChar(LengthRecv_ApplicationLastResetType);
                // The Assert width 255 is a literal here and also a term of
                // LengthRecv_ServiceLastResetType; the two must stay equal.
                Assert = Receive.GetChar(255);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends an I2cAddress byte and a Length byte, then reads 256 data bytes and a status byte.
        /// </summary>
        public virtual bool ServiceI2cRead(byte I2cAddress, byte Length, out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0;
            byte[] Command = Opcodes_ServiceI2cRead;
            int ResponseLength = LengthRecv_ServiceI2cRead;
            ByteStream Send = new ByteStream(Command);
            Send.Put(I2cAddress);
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Data is read as a fixed 256-wide field, independent of the Length value that was
                // sent.
                Data = Receive.GetByte(256);
                // The status byte follows the full 256 bytes, so it is the 257th byte of the
                // reply.
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Request layout: I2cAddress, Length, then Data as a fixed 256-wide field. One status byte
        /// comes back.
        /// </summary>
        public virtual bool ServiceI2cWrite(byte I2cAddress, byte Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ServiceI2cWrite;
            int ResponseLength = LengthRecv_ServiceI2cWrite;
            ByteStream Send = new ByteStream(Command);
            Send.Put(I2cAddress);
            Send.Put(Length);
            // The Data field is 256 wide whatever the Length byte put before it says.
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads 256 bytes of state text, the widest text reply among the Application commands.
        /// </summary>
        public virtual bool ApplicationGetState(out char[] Text)
        {
            Text = null;
            byte[] Command = Opcodes_ApplicationGetState;
            int ResponseLength = LengthRecv_ApplicationGetState;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Text = Receive.GetChar(LengthRecv_ApplicationGetState);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads UI state text, 32 bytes.
        /// </summary>
        public virtual bool ApplicationGetUiState(out char[] Text)
        {
            Text = null;
            byte[] Command = Opcodes_ApplicationGetUiState;
            int ResponseLength = LengthRecv_ApplicationGetUiState;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Text = Receive.GetChar(LengthRecv_ApplicationGetUiState);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the left connection-state text, 32 bytes. The right-side method differs only in
        /// its command byte, 0x03 instead of 0x02.
        /// </summary>
        public virtual bool ApplicationGetLeftUiConnectionState(out char[] Text)
        {
            Text = null;
            byte[] Command = Opcodes_ApplicationGetLeftUiConnectionState;
            int ResponseLength = LengthRecv_ApplicationGetLeftUiConnectionState;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Text = Receive.GetChar(LengthRecv_ApplicationGetLeftUiConnectionState);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Right-side counterpart of ApplicationGetLeftUiConnectionState, using command 0x03.
        /// </summary>
        public virtual bool ApplicationGetRightUiConnectionState(out char[] Text)
        {
            Text = null;
            byte[] Command = Opcodes_ApplicationGetRightUiConnectionState;
            int ResponseLength = LengthRecv_ApplicationGetRightUiConnectionState;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Text = Receive.GetChar(LengthRecv_ApplicationGetRightUiConnectionState);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// One byte reports safe mode. The method returns the raw byte without converting it to a
        /// bool.
        /// </summary>
        public virtual bool ApplicationIsSafeMode(out byte SafeMode)
        {
            SafeMode = 0;
            byte[] Command = Opcodes_ApplicationIsSafeMode;
            int ResponseLength = LengthRecv_ApplicationIsSafeMode;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                SafeMode = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads 80 bytes of cause text.
        /// </summary>
        public virtual bool ApplicationSafeModeCause(out char[] Cause)
        {
            Cause = null;
            byte[] Command = Opcodes_ApplicationSafeModeCause;
            int ResponseLength = LengthRecv_ApplicationSafeModeCause;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Cause = Receive.GetChar(LengthRecv_ApplicationSafeModeCause);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Duration; the reply has no fields.
        /// </summary>
        public virtual bool ApplicationBusyLoop(UInt32 Duration)
        {
            byte[] Command = Opcodes_ApplicationBusyLoop;
            int ResponseLength = LengthRecv_ApplicationBusyLoop;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Duration);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Reads a single UInt32 with GetUInt.
        /// </summary>
        public virtual bool ApplicationWatchdogTimeout(out UInt32 Timeout)
        {
            Timeout = 0;
            byte[] Command = Opcodes_ApplicationWatchdogTimeout;
            int ResponseLength = LengthRecv_ApplicationWatchdogTimeout;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Timeout = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads 20 bytes of reset-type text, the same width as the Type part of
        /// ServiceLastResetType.
        /// </summary>
        public virtual bool ApplicationLastResetType(out char[] Type)
        {
            Type = null;
            byte[] Command = Opcodes_ApplicationLastResetType;
            int ResponseLength = LengthRecv_ApplicationLastResetType;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Type = Receive.GetChar(LengthRecv_ApplicationLastResetType);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Enable then Reboot, one byte each; nothing is read back.
        /// </summary>
        public virtual bool ApplicationCsrTestMode(byte Enable, byte Reboot)
        {
            byte[] Command = Opcodes_ApplicationCsrTestMode;
            int ResponseLength = LengthRecv_ApplicationCsrTestMode;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Enable);
            Send.Put(Reboot);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Reads 11 bytes of uptime text.
        /// </summary>
        public virtual bool ApplicationUptime(out char[] Uptime)
        {
            Uptime = null;
            byte[] Command = Opcodes_ApplicationUptime;
            int ResponseLength = LengthRecv_ApplicationUptime;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Uptime = Receive.GetChar(LengthRecv_ApplicationUptime);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads three bytes in the order BatteryState, BatteryLevel, Status.
        /// </summary>
        public virtual bool ApplicationReadBatteryStatus(out byte BatteryState, out byte BatteryLevel, out byte Status)
        {
            BatteryState = 0;
            BatteryLevel = 0;
            Status = 0;
            byte[] Command = Opcodes_ApplicationReadBatteryStatus;
            int ResponseLength = LengthRecv_ApplicationReadBatteryStatus;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The first two reads match the two bytes the battery-status event carries, which
                // OnNautilusEvent reads in the same order.
                BatteryState = Receive.GetByte();
                BatteryLevel = Receive.GetByte();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Queries a single byte. ApplicationIsOff is a separate command (0x0D), and this method
        /// does not compute its result from that one.
        /// </summary>
        public virtual bool ApplicationIsOn(out byte On)
        {
            On = 0;
            byte[] Command = Opcodes_ApplicationIsOn;
            int ResponseLength = LengthRecv_ApplicationIsOn;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                On = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Command 0x0D; its byte is not derived from ApplicationIsOn.
        /// </summary>
        public virtual bool ApplicationIsOff(out byte Off)
        {
            Off = 0;
            byte[] Command = Opcodes_ApplicationIsOff;
            int ResponseLength = LengthRecv_ApplicationIsOff;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Off = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Enable then BatteryLevel; the reply is empty.
        /// </summary>
        public virtual bool ApplicationBatteryLevelOverride(byte Enable, byte BatteryLevel)
        {
            byte[] Command = Opcodes_ApplicationBatteryLevelOverride;
            int ResponseLength = LengthRecv_ApplicationBatteryLevelOverride;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Enable);
            Send.Put(BatteryLevel);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Two 5-byte addresses come back, left first.
        /// </summary>
        public virtual bool ApplicationGetConnectedHIAddresses(out byte[] LeftAddress, out byte[] RightAddress)
        {
            LeftAddress = null;
            RightAddress = null;
            byte[] Command = Opcodes_ApplicationGetConnectedHIAddresses;
            int ResponseLength = LengthRecv_ApplicationGetConnectedHIAddresses;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The 10-byte reply is split five and five; swapping these two lines would swap
                // left and right.
                LeftAddress = Receive.GetByte(5);
                RightAddress = Receive.GetByte(5);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends one Mode byte and reads one status byte. The next three Application methods follow
        /// the same one-byte status reply.
        /// </summary>
        public virtual bool ApplicationTestMode(byte Mode, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ApplicationTestMode;
            int ResponseLength = LengthRecv_ApplicationTestMode;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Mode);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a ConnectionType byte and reads a status byte.
        /// </summary>
        public virtual bool ApplicationConnect(byte ConnectionType, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ApplicationConnect;
            int ResponseLength = LengthRecv_ApplicationConnect;
            ByteStream Send = new ByteStream(Command);
            Send.Put(ConnectionType);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends no argument and reads a status byte.
        /// </summary>
        public virtual bool ApplicationDisconnect(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ApplicationDisconnect;
            int ResponseLength = LengthRecv_ApplicationDisconnect;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends no argument and reads a status byte.
        /// </summary>
        public virtual bool ApplicationConnectionKick(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ApplicationConnectionKick;
            int ResponseLength = LengthRecv_ApplicationConnectionKick;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt16 and reads nothing. BtControlDebugControl in group 0x83 takes the same
        /// argument type but also returns a status byte.
        /// </summary>
        public virtual bool ApplicationBTDebugControl(UInt16 DebugLevel)
        {
            byte[] Command = Opcodes_ApplicationBTDebugControl;
            int ResponseLength = LengthRecv_ApplicationBTDebugControl;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DebugLevel);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Sends a UInt16 TestVector with an empty reply, unlike BtControlTestVector, which returns
        /// a status byte.
        /// </summary>
        public virtual bool ApplicationBTTestVector(UInt16 TestVector)
        {
            byte[] Command = Opcodes_ApplicationBTTestVector;
            int ResponseLength = LengthRecv_ApplicationBTTestVector;
            ByteStream Send = new ByteStream(Command);
            Send.Put(TestVector);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Returns the count as a UInt32.
        /// </summary>
        public virtual bool ButtonCount(out UInt32 Count)
        {
            Count = 0;
            byte[] Command = Opcodes_ButtonCount;
            int ResponseLength = LengthRecv_ButtonCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Count = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the UInt32 Id and reads 41 bytes: Input and Stimuli as Int32, a Mode byte, and two
        /// 16-byte texts.
        /// </summary>
        public virtual bool ButtonGet(UInt32 Id, out Int32 Input, out Int32 Stimuli, out byte Mode, out char[] Type, out char[] Descriptor)
        {
            Input = 0;
            Stimuli = 0;
            Mode = 0;
            Type = null;
            Descriptor = null;
            byte[] Command = Opcodes_ButtonGet;
            int ResponseLength = LengthRecv_ButtonGet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Input and Stimuli are signed and read with GetInt, unlike the unsigned Id that
                // was sent.
                Input = Receive.GetInt();
                Stimuli = Receive.GetInt();
                Mode = Receive.GetByte();
                Type = Receive.GetChar(16);
                Descriptor = Receive.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The request is Id, Stimuli, Mode in that order, the same relative order in which
        /// ButtonGet reads Stimuli and Mode. One status byte comes back.
        /// </summary>
        public virtual bool ButtonSet(UInt32 Id, Int32 Stimuli, byte Mode, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_ButtonSet;
            int ResponseLength = LengthRecv_ButtonSet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Stimuli);
            Send.Put(Mode);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a Count byte and then three four-element arrays; four status bytes come back.
        /// </summary>
        public virtual bool ButtonSetMultiple(byte Count, UInt32[] Id, Int32[] Stimuli, byte[] Mode, out byte[] Status)
        {
            Status = null;
            byte[] Command = Opcodes_ButtonSetMultiple;
            int ResponseLength = LengthRecv_ButtonSetMultiple;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Count);
            // The arrays go out one whole array after another: all four Ids, then all four
            // Stimuli, then all four Modes. They are not grouped per button.
            Send.Put(Id, 4);
            Send.Put(Stimuli, 4);
            Send.Put(Mode, 4);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Status is read as four bytes, one per array slot, whatever Count was.
                Status = Receive.GetByte(4);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends one Length byte and gets an empty reply. This is command 0x03 of group 0x0F,
        /// distinct from NearlinkSetPreambleLength in group 0x1A.
        /// </summary>
        public virtual bool NearlinkServiceSetPreambleLength(byte Length)
        {
            byte[] Command = Opcodes_NearlinkServiceSetPreambleLength;
            int ResponseLength = LengthRecv_NearlinkServiceSetPreambleLength;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Request: Crc, Protocol, RequestAck, a 5-byte source address, a 5-byte destination
        /// address, the SendDataLength byte, and a fixed 256-wide SendData field. One status byte
        /// comes back.
        /// </summary>
        public virtual bool NearlinkServiceSend(byte Crc, byte Protocol, byte RequestAck, byte[] SrcAddress, byte[] DestAddress, byte SendDataLength, byte[] SendData, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceSend;
            int ResponseLength = LengthRecv_NearlinkServiceSend;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Crc);
            Send.Put(Protocol);
            Send.Put(RequestAck);
            // Address arrays are put with width 5, the width used for every address field in both
            // Nearlink groups and in the Lego2 commands.
            Send.Put(SrcAddress, 5);
            Send.Put(DestAddress, 5);
            Send.Put(SendDataLength);
            // SendData fills a 256-wide field; the SendDataLength byte put just before it is a
            // separate value and does not change this width.
            Send.Put(SendData, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request as NearlinkServiceSend plus a trailing UInt16 Timeout. The 266-byte reply
        /// carries the received data, two UInt32 levels and a status byte.
        /// </summary>
        public virtual bool NearlinkServiceSendReceive(byte Crc, byte Protocol, byte RequestAck, byte[] SrcAddress, byte[] DestAddress, byte SendDataLength, byte[] SendData, UInt16 Timeout, out byte ReceiveDataLength, out byte[] ReceiveData, out UInt32 CarrierLevel, out UInt32 NoiseLevel, out byte Status)
        {
            ReceiveDataLength = 0;
            ReceiveData = null;
            CarrierLevel = 0;
            NoiseLevel = 0;
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceSendReceive;
            int ResponseLength = LengthRecv_NearlinkServiceSendReceive;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Crc);
            Send.Put(Protocol);
            Send.Put(RequestAck);
            Send.Put(SrcAddress, 5);
            Send.Put(DestAddress, 5);
            Send.Put(SendDataLength);
            Send.Put(SendData, 256);
            // Timeout comes after the 256-wide data field, at the very end of the request.
            Send.Put(Timeout);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The length byte is read before the data. The caller gets the fixed 256-byte
                // array and the length as two separate values.
                ReceiveDataLength = Receive.GetByte();
                ReceiveData = Receive.GetByte(256);
                CarrierLevel = Receive.GetUInt();
                NoiseLevel = Receive.GetUInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends only a length byte and a 256-wide data field, with no addresses or header bytes;
        /// one status byte comes back.
        /// </summary>
        public virtual bool NearlinkServiceSendRaw(byte SendDataLength, byte[] SendData, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceSendRaw;
            int ResponseLength = LengthRecv_NearlinkServiceSendRaw;
            ByteStream Send = new ByteStream(Command);
            Send.Put(SendDataLength);
            Send.Put(SendData, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes no arguments and returns a status byte. NearlinkServiceReceiveStop is the matching
        /// command 0x08.
        /// </summary>
        public virtual bool NearlinkServiceReceiveStart(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceReceiveStart;
            int ResponseLength = LengthRecv_NearlinkServiceReceiveStart;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Command 0x08; returns a status byte only.
        /// </summary>
        public virtual bool NearlinkServiceReceiveStop(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceReceiveStop;
            int ResponseLength = LengthRecv_NearlinkServiceReceiveStop;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a 5-byte Address and a UInt16 Timeout. The reply has the same 279-byte layout as
        /// NearlinkSendReceiveComplete and is read field by field into ten outs.
        /// </summary>
        public virtual bool NearlinkServiceReceive(byte[] Address, UInt16 Timeout, out byte Crc, out byte Protocol, out byte RequestAck, out byte[] SrcAddress, out byte[] DestAddress, out byte ReceiveDataLength, out byte[] ReceiveData, out UInt32 CarrierLevel, out UInt32 NoiseLevel, out byte Status)
        {
            // All ten outs start at zero or null. A throw part way through the reads leaves the
            // later outs at these values while the earlier ones hold what was read.
            Crc = 0;
            Protocol = 0;
            RequestAck = 0;
            SrcAddress = null;
            DestAddress = null;
            ReceiveDataLength = 0;
            ReceiveData = null;
            CarrierLevel = 0;
            NoiseLevel = 0;
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceReceive;
            int ResponseLength = LengthRecv_NearlinkServiceReceive;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Address, 5);
            Send.Put(Timeout);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Fields are read in the fixed 279-byte order. The first three single bytes mirror
                // the Crc, Protocol and RequestAck header bytes that the send commands put.
                Crc = Receive.GetByte();
                Protocol = Receive.GetByte();
                RequestAck = Receive.GetByte();
                SrcAddress = Receive.GetByte(5);
                DestAddress = Receive.GetByte(5);
                ReceiveDataLength = Receive.GetByte();
                ReceiveData = Receive.GetByte(256);
                CarrierLevel = Receive.GetUInt();
                NoiseLevel = Receive.GetUInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends four bytes (OSFactor, FilterLength, Hysteresis, Threshold) and then the UInt32
        /// MinimumRequiredSNRThreshold. One status byte comes back.
        /// </summary>
        public virtual bool NearlinkServiceSetReceiver(byte OSFactor, byte FilterLength, byte Hysteresis, byte Threshold, UInt32 MinimumRequiredSNRThreshold, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceSetReceiver;
            int ResponseLength = LengthRecv_NearlinkServiceSetReceiver;
            ByteStream Send = new ByteStream(Command);
            Send.Put(OSFactor);
            Send.Put(FilterLength);
            Send.Put(Hysteresis);
            Send.Put(Threshold);
            Send.Put(MinimumRequiredSNRThreshold);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Status, then two UInt32 values: 9 bytes.
        /// </summary>
        public virtual bool NearlinkServiceGetLastError(out byte Status, out UInt32 ErrorPosition, out UInt32 LastCodeWord)
        {
            Status = 0;
            ErrorPosition = 0;
            LastCodeWord = 0;
            byte[] Command = Opcodes_NearlinkServiceGetLastError;
            int ResponseLength = LengthRecv_NearlinkServiceGetLastError;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                ErrorPosition = Receive.GetUInt();
                LastCodeWord = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Length followed by Direction, A and Th as single bytes, and returns one
        /// status byte.
        /// </summary>
        public virtual bool NearlinkServiceTestStart(UInt32 Length, byte Direction, byte A, byte Th, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkServiceTestStart;
            int ResponseLength = LengthRecv_NearlinkServiceTestStart;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Length);
            Send.Put(Direction);
            Send.Put(A);
            Send.Put(Th);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes no arguments and gets an empty reply.
        /// </summary>
        public virtual bool NearlinkServiceTestStop()
        {
            byte[] Command = Opcodes_NearlinkServiceTestStop;
            int ResponseLength = LengthRecv_NearlinkServiceTestStop;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Reads two UInt32 counters, successes first, then errors.
        /// </summary>
        public virtual bool NearlinkServiceGetTestResult(out UInt32 NumberOfSuccesses, out UInt32 NumberOfErrors)
        {
            NumberOfSuccesses = 0;
            NumberOfErrors = 0;
            byte[] Command = Opcodes_NearlinkServiceGetTestResult;
            int ResponseLength = LengthRecv_NearlinkServiceGetTestResult;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                NumberOfSuccesses = Receive.GetUInt();
                NumberOfErrors = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a single Connected byte.
        /// </summary>
        public virtual bool NearlinkIsNeckloopConnected(out byte Connected)
        {
            Connected = 0;
            byte[] Command = Opcodes_NearlinkIsNeckloopConnected;
            int ResponseLength = LengthRecv_NearlinkIsNeckloopConnected;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Connected = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a Side byte and a 5-byte Address, and reads a status byte. NearlinkDisconnectHI
        /// needs only the Side.
        /// </summary>
        public virtual bool NearlinkConnectHI(byte Side, byte[] Address, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkConnectHI;
            int ResponseLength = LengthRecv_NearlinkConnectHI;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Side);
            Send.Put(Address, 5);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the Side byte only and reads a status byte.
        /// </summary>
        public virtual bool NearlinkDisconnectHI(byte Side, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkDisconnectHI;
            int ResponseLength = LengthRecv_NearlinkDisconnectHI;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Side);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id, Crc, Protocol, RequestAck, a UInt16 Holdoff, two 5-byte addresses,
        /// SendDataLength, a 256-wide SendData field, UInt16 Timeout and Retries, and a
        /// NumResponses byte. The reply is only a status byte. The received frame fields are in the
        /// reply to NearlinkSendReceiveComplete, which also sends an Id byte.
        /// </summary>
        public virtual bool NearlinkSendReceiveAsync(byte Id, byte Crc, byte Protocol, byte RequestAck, UInt16 Holdoff, byte[] SrcAddress, byte[] DestAddress, byte SendDataLength, byte[] SendData, UInt16 Timeout, UInt16 Retries, byte NumResponses, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NearlinkSendReceiveAsync;
            int ResponseLength = LengthRecv_NearlinkSendReceiveAsync;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Crc);
            Send.Put(Protocol);
            Send.Put(RequestAck);
            // Holdoff sits between RequestAck and the addresses; this is where the layout differs
            // from the NearlinkService send commands.
            Send.Put(Holdoff);
            Send.Put(SrcAddress, 5);
            Send.Put(DestAddress, 5);
            Send.Put(SendDataLength);
            Send.Put(SendData, 256);
            Send.Put(Timeout);
            Send.Put(Retries);
            Send.Put(NumResponses);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the Id byte and reads the 279-byte frame: three header bytes, two 5-byte
        /// addresses, the length byte, 256 data bytes, two UInt32 levels and a status byte.
        /// </summary>
        public virtual bool NearlinkSendReceiveComplete(byte Id, out byte Crc, out byte Protocol, out byte RequestAck, out byte[] SrcAddress, out byte[] DestAddress, out byte ReceiveDataLength, out byte[] ReceiveData, out UInt32 CarrierLevel, out UInt32 NoiseLevel, out byte Status)
        {
            Crc = 0;
            Protocol = 0;
            RequestAck = 0;
            SrcAddress = null;
            DestAddress = null;
            ReceiveDataLength = 0;
            ReceiveData = null;
            CarrierLevel = 0;
            NoiseLevel = 0;
            Status = 0;
            byte[] Command = Opcodes_NearlinkSendReceiveComplete;
            int ResponseLength = LengthRecv_NearlinkSendReceiveComplete;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Crc = Receive.GetByte();
                Protocol = Receive.GetByte();
                RequestAck = Receive.GetByte();
                SrcAddress = Receive.GetByte(5);
                DestAddress = Receive.GetByte(5);
                ReceiveDataLength = Receive.GetByte();
                ReceiveData = Receive.GetByte(256);
                CarrierLevel = Receive.GetUInt();
                NoiseLevel = Receive.GetUInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a Side byte and reads Connected and Quality, the same two values the link-status
        /// event carries after its own Side byte.
        /// </summary>
        public virtual bool NearlinkGetLinkStatus(byte Side, out byte Connected, out byte Quality)
        {
            Connected = 0;
            Quality = 0;
            byte[] Command = Opcodes_NearlinkGetLinkStatus;
            int ResponseLength = LengthRecv_NearlinkGetLinkStatus;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Side);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Connected = Receive.GetByte();
                Quality = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a single Size byte.
        /// </summary>
        public virtual bool NearlinkGetQueueSize(out byte Size)
        {
            Size = 0;
            byte[] Command = Opcodes_NearlinkGetQueueSize;
            int ResponseLength = LengthRecv_NearlinkGetQueueSize;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Size = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Command 0x0B of group 0x1A. It takes the same single Length byte as the NearlinkService
        /// variant and reads nothing back.
        /// </summary>
        public virtual bool NearlinkSetPreambleLength(byte Length)
        {
            byte[] Command = Opcodes_NearlinkSetPreambleLength;
            int ResponseLength = LengthRecv_NearlinkSetPreambleLength;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Sends Side, Override and LinkQuality; the reply is empty.
        /// </summary>
        public virtual bool NearlinkLinkQualityOverride(byte Side, byte Override, byte LinkQuality)
        {
            byte[] Command = Opcodes_NearlinkLinkQualityOverride;
            int ResponseLength = LengthRecv_NearlinkLinkQualityOverride;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Side);
            Send.Put(Override);
            Send.Put(LinkQuality);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Sends a Side byte and reads back 256 bytes of text.
        /// </summary>
        public virtual bool NearlinkGetLQMState(byte Side, out char[] Text)
        {
            Text = null;
            byte[] Command = Opcodes_NearlinkGetLQMState;
            int ResponseLength = LengthRecv_NearlinkGetLQMState;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Side);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Text = Receive.GetChar(LengthRecv_NearlinkGetLQMState);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The parameter order follows the order in which OnNautilusResponse reads the reply
        /// fields, with the handle supplied by the base class appended last.
        /// </summary>
        public delegate void NearlinkSendReceiveResponse(byte RxCrc,
                                                             byte RxProtocol,
                                                             byte RxRequestAck,
                                                             byte[] RxSrcAddress,
                                                             byte[] RxDestAddress,
                                                             byte ReceiveDataLength,
                                                             byte[] ReceiveData,
                                                             uint CarrierLevel,
                                                             uint NoiseLevel,
                                                             byte Status,
                                                             object handle);

        /// <summary>
        /// Raised from OnNautilusResponse once an asynchronous reply has been parsed. With no
        /// subscribers, the parsed reply is dropped.
        /// </summary>
        public event NearlinkSendReceiveResponse NearlinkSendReceiveRsp;

        /// <summary>
        /// Sends the request through base.Send instead of SendAndReceive and does not wait for a
        /// reply. The return value says only whether sending worked; the reply's fields reach
        /// subscribers later through NearlinkSendReceiveRsp.
        /// </summary>
        public virtual bool NearlinkSendReceive(byte TxCrc,
                                                byte TxProtocol,
                                                byte TxRequestAck,
                                                UInt16 Holdoff,
                                                byte[] TxSrcAddress,
                                                byte[] TxDestAddress,
                                                byte SendDataLength,
                                                byte[] SendData,
                                                UInt16 Timeout,
                                                UInt16 Retries,
                                                byte ExpectResponse,
                                                out object handle) {
            // The prefix is {0x1A, 0x0E}. No LengthRecv constant is involved, because nothing is
            // read here.
            var Send = new ByteStream(Opcodes_NearlinkSendReceive);
            Send.Put(TxCrc);
            Send.Put(TxProtocol);
            Send.Put(TxRequestAck);
            // The field order matches NearlinkSendReceiveAsync without its leading Id, with
            // ExpectResponse in the last position where that method puts NumResponses.
            Send.Put(Holdoff);
            Send.Put(TxSrcAddress, 5);
            Send.Put(TxDestAddress, 5);
            Send.Put(SendDataLength);
            Send.Put(SendData, 256);
            Send.Put(Timeout);
            Send.Put(Retries);
            Send.Put(ExpectResponse);
            // handle is an out argument of base.Send as well, so C# guarantees it is assigned
            // whenever base.Send returns normally, including when it returns false.
            if (!base.Send(Send, out handle)) return false;

            return true;
        }
        /// <summary>
        /// Same request layout as NearlinkSendReceiveAsync without the Id. The 265-byte reply is
        /// Status, an 8-byte ReceiveDataLength array, and 256 data bytes.
        /// </summary>
        public virtual bool NearlinkSendReceiveMultiple(byte Crc, byte Protocol, byte RequestAck, UInt16 Holdoff, byte[] SrcAddress, byte[] DestAddress, byte SendDataLength, byte[] SendData, UInt16 Timeout, UInt16 Retries, byte NumResponses, out byte Status, out byte[] ReceiveDataLength, out byte[] ReceiveData)
        {
            Status = 0;
            ReceiveDataLength = null;
            ReceiveData = null;
            byte[] Command = Opcodes_NearlinkSendReceiveMultiple;
            int ResponseLength = LengthRecv_NearlinkSendReceiveMultiple;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Crc);
            Send.Put(Protocol);
            Send.Put(RequestAck);
            Send.Put(Holdoff);
            Send.Put(SrcAddress, 5);
            Send.Put(DestAddress, 5);
            Send.Put(SendDataLength);
            Send.Put(SendData, 256);
            Send.Put(Timeout);
            Send.Put(Retries);
            Send.Put(NumResponses);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                // ReceiveDataLength is an array of eight bytes here, not the single length byte of
                // the other receive replies.
                ReceiveDataLength = Receive.GetByte(8);
                ReceiveData = Receive.GetByte(256);
            }
            catch
            {
                return false;
            }

            return true;
        }
		/// <summary>
		/// Sends a 5-byte SrcAddress; the reply is empty.
		/// </summary>
		public virtual bool Lego2SetSrcAddress(byte[] SrcAddress)
        {
            byte[] Command = Opcodes_Lego2SetSrcAddress;
            int ResponseLength = LengthRecv_Lego2SetSrcAddress;
            ByteStream Send = new ByteStream(Command);
            Send.Put(SrcAddress, 5);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;
            return true;
        }
        /// <summary>
        /// Sends a 5-byte DestAddress, a UInt32 Address and a Length byte. Reads back a length
        /// byte, 256 response bytes and a status byte.
        /// </summary>
        public virtual bool Lego2ReadRaw(byte[] DestAddress, UInt32 Address, byte Length, out byte ResponseLength, out byte[] Response, out byte Status)
        {
            ResponseLength = 0;
            Response = null;
            Status = 0;
            byte[] Command = Opcodes_Lego2ReadRaw;
            // Named ExpectedResponseLength because ResponseLength is already the out parameter
            // that receives the reply's first byte.
            int ExpectedResponseLength = LengthRecv_Lego2ReadRaw;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Address);
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ExpectedResponseLength)) return false;

            try
            {
                ResponseLength = Receive.GetByte();
                // Response is the full 256-wide field. The ResponseLength read just before it is a
                // separate value from the device and does not shorten this read.
                Response = Receive.GetByte(256);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Request: DestAddress (5 bytes), a UInt32 Address, a Length byte, then Data as a fixed
        /// 256-wide field. One status byte comes back.
        /// </summary>
        public virtual bool Lego2WriteRaw(byte[] DestAddress, UInt32 Address, byte Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2WriteRaw;
            int ResponseLength = LengthRecv_Lego2WriteRaw;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Address);
            Send.Put(Length);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Like Lego2ReadRaw, with a Segment byte inserted between DestAddress and Address. The
        /// reply layout is the same 258 bytes.
        /// </summary>
        public virtual bool Lego2ReadEEProm(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, out byte ResponseLength, out byte[] Response, out byte Status)
        {
            ResponseLength = 0;
            Response = null;
            Status = 0;
            byte[] Command = Opcodes_Lego2ReadEEProm;
            int ExpectedResponseLength = LengthRecv_Lego2ReadEEProm;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            Send.Put(Address);
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ExpectedResponseLength)) return false;

            try
            {
                ResponseLength = Receive.GetByte();
                Response = Receive.GetByte(256);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Lego2WriteRaw's layout with a Segment byte after DestAddress.
        /// </summary>
        public virtual bool Lego2WriteEEProm(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2WriteEEProm;
            int ResponseLength = LengthRecv_Lego2WriteEEProm;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            Send.Put(Address);
            Send.Put(Length);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request and reply as Lego2ReadEEProm apart from the type of the Length field.
        /// </summary>
        public virtual bool Lego2ReadRam(byte[] DestAddress, byte Segment, UInt32 Address, UInt32 Length, out byte ResponseLength, out byte[] Response, out byte Status)
        {
            ResponseLength = 0;
            Response = null;
            Status = 0;
            byte[] Command = Opcodes_Lego2ReadRam;
            int ExpectedResponseLength = LengthRecv_Lego2ReadRam;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            Send.Put(Address);
            // Length is a UInt32 here and is put in that form, not as the single byte the other
            // Lego2 reads send.
            Send.Put(Length);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ExpectedResponseLength)) return false;

            try
            {
                ResponseLength = Receive.GetByte();
                Response = Receive.GetByte(256);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request fields as Lego2WriteEEProm, sent as command 0x16.
        /// </summary>
        public virtual bool Lego2WriteRam(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2WriteRam;
            int ResponseLength = LengthRecv_Lego2WriteRam;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            Send.Put(Address);
            Send.Put(Length);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request layout as Lego2WriteRam and Lego2WriteEEProm, sent as command 0x17.
        /// </summary>
        public virtual bool Lego2WriteBoth(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2WriteBoth;
            int ResponseLength = LengthRecv_Lego2WriteBoth;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            Send.Put(Address);
            Send.Put(Length);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends DestAddress and Segment and reads one status byte. Lego2Unprotect takes the same
        /// two fields.
        /// </summary>
        public virtual bool Lego2Protect(byte[] DestAddress, byte Segment, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2Protect;
            int ResponseLength = LengthRecv_Lego2Protect;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Counterpart of Lego2Protect, using command 0x19.
        /// </summary>
        public virtual bool Lego2Unprotect(byte[] DestAddress, byte Segment, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2Unprotect;
            int ResponseLength = LengthRecv_Lego2Unprotect;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(Segment);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends DestAddress and a ResetByte and reads a status byte.
        /// </summary>
        public virtual bool Lego2Reset(byte[] DestAddress, byte ResetByte, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2Reset;
            int ResponseLength = LengthRecv_Lego2Reset;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            Send.Put(ResetByte);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends only the 5-byte DestAddress and reads a status byte.
        /// </summary>
        public virtual bool Lego2OpenBackdoor(byte[] DestAddress, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_Lego2OpenBackdoor;
            int ResponseLength = LengthRecv_Lego2OpenBackdoor;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends DestAddress; the reply has the 258-byte shape of the Lego2 reads.
        /// </summary>
        public virtual bool Lego2ReadStatus(byte[] DestAddress, out byte ResponseLength, out byte[] Response, out byte Status)
        {
            ResponseLength = 0;
            Response = null;
            Status = 0;
            byte[] Command = Opcodes_Lego2ReadStatus;
            int ExpectedResponseLength = LengthRecv_Lego2ReadStatus;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DestAddress, 5);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ExpectedResponseLength)) return false;

            try
            {
                ResponseLength = Receive.GetByte();
                Response = Receive.GetByte(256);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Mode is unsigned, while WriteFree and ReadAvailable are signed Int32 values; 12 bytes in
        /// all.
        /// </summary>
        public virtual bool CsrDfuGetStatus(out UInt32 Mode, out Int32 WriteFree, out Int32 ReadAvailable)
        {
            Mode = 0;
            WriteFree = 0;
            ReadAvailable = 0;
            byte[] Command = Opcodes_CsrDfuGetStatus;
            int ResponseLength = LengthRecv_CsrDfuGetStatus;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Mode = Receive.GetUInt();
                WriteFree = Receive.GetInt();
                ReadAvailable = Receive.GetInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes no arguments and returns a status byte.
        /// </summary>
        public virtual bool CsrDfuOpen(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_CsrDfuOpen;
            int ResponseLength = LengthRecv_CsrDfuOpen;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes no arguments. The 16-byte reply is Error as a UInt32 followed by six UInt16
        /// fields.
        /// </summary>
        public virtual bool CsrDfuUpload(out UInt32 Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device)
        {
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;
            byte[] Command = Opcodes_CsrDfuUpload;
            int ResponseLength = LengthRecv_CsrDfuUpload;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Error = Receive.GetUInt();
                DeviceClass = Receive.GetUShort();
                DeviceSubClass = Receive.GetUShort();
                DeviceProtocol = Receive.GetUShort();
                Vendor = Receive.GetUShort();
                Product = Receive.GetUShort();
                Device = Receive.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 DfuSize. The reply repeats the Upload fields and appends TransferSize, 18
        /// bytes in all.
        /// </summary>
        public virtual bool CsrDfuDownload(UInt32 DfuSize, out UInt32 Error, out UInt16 DeviceClass, out UInt16 DeviceSubClass, out UInt16 DeviceProtocol, out UInt16 Vendor, out UInt16 Product, out UInt16 Device, out UInt16 TransferSize)
        {
            Error = 0;
            DeviceClass = 0;
            DeviceSubClass = 0;
            DeviceProtocol = 0;
            Vendor = 0;
            Product = 0;
            Device = 0;
            TransferSize = 0;
            byte[] Command = Opcodes_CsrDfuDownload;
            int ResponseLength = LengthRecv_CsrDfuDownload;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DfuSize);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Error = Receive.GetUInt();
                DeviceClass = Receive.GetUShort();
                DeviceSubClass = Receive.GetUShort();
                DeviceProtocol = Receive.GetUShort();
                Vendor = Receive.GetUShort();
                Product = Receive.GetUShort();
                Device = Receive.GetUShort();
                // TransferSize is the last field, and the one that makes this reply two bytes
                // longer than Upload's.
                TransferSize = Receive.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Count and a fixed 256-wide Data field; a UInt32 Written comes back.
        /// </summary>
        public virtual bool CsrDfuWrite(UInt32 Count, byte[] Data, out UInt32 Written)
        {
            Written = 0;
            byte[] Command = Opcodes_CsrDfuWrite;
            int ResponseLength = LengthRecv_CsrDfuWrite;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Count);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Written = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Count. The reply puts the 256 data bytes first and the UInt32 Read count
        /// after them, the reverse of the order in which CsrDfuWrite sends Count and Data.
        /// </summary>
        public virtual bool CsrDfuRead(UInt32 Count, out byte[] Data, out UInt32 Read)
        {
            Data = null;
            Read = 0;
            byte[] Command = Opcodes_CsrDfuRead;
            int ResponseLength = LengthRecv_CsrDfuRead;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Count);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Data = Receive.GetByte(256);
                Read = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool CsrDfuClose(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_CsrDfuClose;
            int ResponseLength = LengthRecv_CsrDfuClose;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Completed, then Total, both UInt32.
        /// </summary>
        public virtual bool CsrDfuProgress(out UInt32 Completed, out UInt32 Total)
        {
            Completed = 0;
            Total = 0;
            byte[] Command = Opcodes_CsrDfuProgress;
            int ResponseLength = LengthRecv_CsrDfuProgress;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Completed = Receive.GetUInt();
                Total = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads 16 bytes of version text.
        /// </summary>
        public virtual bool CsrDfuGetCsrVersion(out char[] CsrVersion)
        {
            CsrVersion = null;
            byte[] Command = Opcodes_CsrDfuGetCsrVersion;
            int ResponseLength = LengthRecv_CsrDfuGetCsrVersion;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                CsrVersion = Receive.GetChar(LengthRecv_CsrDfuGetCsrVersion);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one Mode byte.
        /// </summary>
        public virtual bool CsrPsGetStatus(out byte Mode)
        {
            Mode = 0;
            byte[] Command = Opcodes_CsrPsGetStatus;
            int ResponseLength = LengthRecv_CsrPsGetStatus;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Mode = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only. CsrPsClose has the same shape under command 0x03.
        /// </summary>
        public virtual bool CsrPsOpen(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_CsrPsOpen;
            int ResponseLength = LengthRecv_CsrPsOpen;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool CsrPsClose(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_CsrPsClose;
            int ResponseLength = LengthRecv_CsrPsClose;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Pskey, a UInt16 Length and a fixed 128-element UInt16 Data field. Reads a status
        /// byte and a UInt16 BccmdStatus.
        /// </summary>
        public virtual bool CsrPsSet(UInt16 Pskey, UInt16 Length, UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Status = 0;
            BccmdStatus = 0;
            byte[] Command = Opcodes_CsrPsSet;
            int ResponseLength = LengthRecv_CsrPsSet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Pskey);
            Send.Put(Length);
            // 128 UInt16 elements, the same count CsrPsGet reads back; the reply size counts them
            // as 256 bytes.
            Send.Put(Data, 128);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                BccmdStatus = Receive.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends only Pskey, and reads Length, 128 UInt16 values, Status and BccmdStatus: 261
        /// bytes.
        /// </summary>
        public virtual bool CsrPsGet(UInt16 Pskey, out UInt16 Length, out UInt16[] Data, out byte Status, out UInt16 BccmdStatus)
        {
            Length = 0;
            Data = null;
            Status = 0;
            BccmdStatus = 0;
            byte[] Command = Opcodes_CsrPsGet;
            int ResponseLength = LengthRecv_CsrPsGet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Pskey);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Length = Receive.GetUShort();
                // The array is read as 128 UInt16 values, not 256 single bytes.
                Data = Receive.GetUShort(128);
                Status = Receive.GetByte();
                BccmdStatus = Receive.GetUShort();
            }
            catch
            {
                return false;
            }

            return true;
        }
		/// <summary>
		/// Reads one status byte.
		/// </summary>
		public virtual bool BtControlGetDeviceStatus(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlGetDeviceStatus;
            int ResponseLength = LengthRecv_BtControlGetDeviceStatus;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Connected, then LinkQuality.
        /// </summary>
        public virtual bool BtControlGetLinkStatus(out byte Connected, out byte LinkQuality)
        {
            Connected = 0;
            LinkQuality = 0;
            byte[] Command = Opcodes_BtControlGetLinkStatus;
            int ResponseLength = LengthRecv_BtControlGetLinkStatus;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Connected = Receive.GetByte();
                LinkQuality = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads six bytes, as wide as LengthRecv_BtControlGetBdAddr.
        /// </summary>
        public virtual bool BtControlGetBdAddr(out byte[] BdAddr)
        {
            BdAddr = null;
            byte[] Command = Opcodes_BtControlGetBdAddr;
            int ResponseLength = LengthRecv_BtControlGetBdAddr;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                BdAddr = Receive.GetByte(LengthRecv_BtControlGetBdAddr);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a Type byte and a BdAddr field whose width comes from
        /// LengthRecv_BtControlGetBdAddr (6).
        /// </summary>
        public virtual bool BtControlStartPairing(byte Type, byte[] BdAddr, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlStartPairing;
            int ResponseLength = LengthRecv_BtControlStartPairing;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Type);
            Send.Put(BdAddr, LengthRecv_BtControlGetBdAddr);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool BtControlCancelPairing(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlCancelPairing;
            int ResponseLength = LengthRecv_BtControlCancelPairing;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool BtControlClearPairings(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlClearPairings;
            int ResponseLength = LengthRecv_BtControlClearPairings;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Status, a UInt32 Serial and a 6-byte BdAddr: the same three fields, in the same
        /// order, that the pairing-end event carries.
        /// </summary>
        public virtual bool BtControlIsPaired(out byte Status, out UInt32 Serial, out byte[] BdAddr)
        {
            Status = 0;
            Serial = 0;
            BdAddr = null;
            byte[] Command = Opcodes_BtControlIsPaired;
            int ResponseLength = LengthRecv_BtControlIsPaired;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                Serial = Receive.GetUInt();
                BdAddr = Receive.GetByte(LengthRecv_BtControlGetBdAddr);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool BtControlConnect(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlConnect;
            int ResponseLength = LengthRecv_BtControlConnect;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The reply is empty, so the result reflects only whether the exchange succeeded.
        /// </summary>
        public virtual bool BtControlDisconnect()
        {
            byte[] Command = Opcodes_BtControlDisconnect;
            int ResponseLength = LengthRecv_BtControlDisconnect;
            var Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool BtControlDfu(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlDfu;
            int ResponseLength = LengthRecv_BtControlDfu;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// No fields come back. OnNautilusEvent separately raises BtControlLocalOOBDataReady with a
        /// status byte and two 16-byte arrays.
        /// </summary>
        public virtual bool BtControlReadLocalOOBData()
        {
            byte[] Command = Opcodes_BtControlReadLocalOOBData;
            int ResponseLength = LengthRecv_BtControlReadLocalOOBData;
            var Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            return true;
        }
        /// <summary>
        /// HashC and RandomizerR go out as two 16-byte fields, the widths the local-data event
        /// delivers; nothing is read back.
        /// </summary>
        public virtual bool BtControlWriteRemoteOOBData(byte[] HashC, byte[] RandomizerR)
        {
            byte[] Command = Opcodes_BtControlWriteRemoteOOBData;
            int ResponseLength = LengthRecv_BtControlWriteRemoteOOBData;
            var Send = new ByteStream(Command);
            Send.Put(HashC, 16);
            Send.Put(RandomizerR, 16);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            return true;
        }
        /// <summary>
        /// Takes no arguments and reads no reply fields.
        /// </summary>
        public virtual bool BtControlDut()
        {
            byte[] Command = Opcodes_BtControlDut;
            int ResponseLength = LengthRecv_BtControlDut;
            var Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            return true;
        }
        /// <summary>
        /// Sends a uint SerialNumber; the reply is empty.
        /// </summary>
        public virtual bool BtControlWriteRemoteSerialNumber(uint SerialNumber)
        {
            byte[] Command = Opcodes_BtControlWriteRemoteSerialNumber;
            int ResponseLength = LengthRecv_BtControlWriteRemoteSerialNumber;
            var Send = new ByteStream(Command);
            Send.Put(SerialNumber);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            return true;
        }
        /// <summary>
        /// Sends a Silence byte and reads a status byte.
        /// </summary>
        public virtual bool BtControlSilent(byte Silence, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlSilent;
            int ResponseLength = LengthRecv_BtControlSilent;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Silence);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt16 DebugLevel and reads a status byte.
        /// </summary>
        public virtual bool BtControlDebugControl(UInt16 DebugLevel, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlDebugControl;
            int ResponseLength = LengthRecv_BtControlDebugControl;
            ByteStream Send = new ByteStream(Command);
            Send.Put(DebugLevel);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt16 TestVector and reads a status byte.
        /// </summary>
        public virtual bool BtControlTestVector(UInt16 TestVector, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BtControlTestVector;
            int ResponseLength = LengthRecv_BtControlTestVector;
            ByteStream Send = new ByteStream(Command);
            Send.Put(TestVector);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns a status byte only.
        /// </summary>
        public virtual bool BootReset(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootReset;
            int ResponseLength = LengthRecv_BootReset;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a Mode byte and reads a status byte. BootVerifyImage has the same shape.
        /// </summary>
        public virtual bool BootRunImage(byte Mode, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootRunImage;
            int ResponseLength = LengthRecv_BootRunImage;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Mode);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same shape as BootRunImage, using command 0x02.
        /// </summary>
        public virtual bool BootVerifyImage(byte Mode, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootVerifyImage;
            int ResponseLength = LengthRecv_BootVerifyImage;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Mode);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Address and reads a status byte. BootVerifyAddress mirrors it.
        /// </summary>
        public virtual bool BootRunAddress(UInt32 Address, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootRunAddress;
            int ResponseLength = LengthRecv_BootRunAddress;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Address);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same shape as BootRunAddress, using command 0x04.
        /// </summary>
        public virtual bool BootVerifyAddress(UInt32 Address, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootVerifyAddress;
            int ResponseLength = LengthRecv_BootVerifyAddress;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Address);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads BootIndex, twelve UInt32 Executables, BackdoorEnabled and Status: 54 bytes.
        /// </summary>
        public virtual bool BootReadBootFlags(out UInt32 BootIndex, out UInt32[] Executables, out byte BackdoorEnabled, out byte Status)
        {
            BootIndex = 0;
            Executables = null;
            BackdoorEnabled = 0;
            Status = 0;
            byte[] Command = Opcodes_BootReadBootFlags;
            int ResponseLength = LengthRecv_BootReadBootFlags;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                BootIndex = Receive.GetUInt();
                // The twelve values are read as one UInt32 array; BootWriteBootFlags sends an
                // array of the same width.
                Executables = Receive.GetUInt(12);
                BackdoorEnabled = Receive.GetByte();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the layout BootReadBootFlags returns, minus its trailing Status: BootIndex, twelve
        /// Executables, BackdoorEnabled.
        /// </summary>
        public virtual bool BootWriteBootFlags(UInt32 BootIndex, UInt32[] Executables, byte BackdoorEnabled, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootWriteBootFlags;
            int ResponseLength = LengthRecv_BootWriteBootFlags;
            ByteStream Send = new ByteStream(Command);
            Send.Put(BootIndex);
            Send.Put(Executables, 12);
            Send.Put(BackdoorEnabled);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Mode and a 230-wide Args character field, and reads a status byte.
        /// </summary>
        public virtual bool BootRunImageArgs(byte Mode, char[] Args, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_BootRunImageArgs;
            int ResponseLength = LengthRecv_BootRunImageArgs;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Mode);
            Send.Put(Args, 230);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Password goes out as a 12-wide character field; one status byte comes back.
        /// </summary>
        public virtual bool FlashOpen(char[] Password, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_FlashOpen;
            int ResponseLength = LengthRecv_FlashOpen;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Password, 12);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a UInt32 page count.
        /// </summary>
        public virtual bool FlashPageCount(out UInt32 Pages)
        {
            Pages = 0;
            byte[] Command = Opcodes_FlashPageCount;
            int ResponseLength = LengthRecv_FlashPageCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Pages = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Page and reads PageSize, SegmentCount and SegmentSize.
        /// </summary>
        public virtual bool FlashPageInfo(UInt32 Page, out UInt32 PageSize, out UInt32 SegmentCount, out UInt32 SegmentSize)
        {
            PageSize = 0;
            SegmentCount = 0;
            SegmentSize = 0;
            byte[] Command = Opcodes_FlashPageInfo;
            int ResponseLength = LengthRecv_FlashPageInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Page);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                PageSize = Receive.GetUInt();
                SegmentCount = Receive.GetUInt();
                SegmentSize = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Page and Segment as UInt32 values and Data as a fixed 256-wide field.
        /// </summary>
        public virtual bool FlashWrite(UInt32 Page, UInt32 Segment, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_FlashWrite;
            int ResponseLength = LengthRecv_FlashWrite;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Page);
            Send.Put(Segment);
            Send.Put(Data, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Page and Segment. The reply puts Status before the 256 data bytes, unlike most
        /// replies in this class, where status comes last.
        /// </summary>
        public virtual bool FlashRead(UInt32 Page, UInt32 Segment, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] Command = Opcodes_FlashRead;
            int ResponseLength = LengthRecv_FlashRead;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Page);
            Send.Put(Segment);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // Status precedes Data in this reply, so these two reads cannot be swapped.
                Status = Receive.GetByte();
                Data = Receive.GetByte(256);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Page and reads a status byte.
        /// </summary>
        public virtual bool FlashErasePage(UInt32 Page, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_FlashErasePage;
            int ResponseLength = LengthRecv_FlashErasePage;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Page);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Address. Reads Page, Segment and Offset as UInt32, then Status: 13 bytes.
        /// </summary>
        public virtual bool FlashAddressInfo(UInt32 Address, out UInt32 Page, out UInt32 Segment, out UInt32 Offset, out byte Status)
        {
            Page = 0;
            Segment = 0;
            Offset = 0;
            Status = 0;
            byte[] Command = Opcodes_FlashAddressInfo;
            int ResponseLength = LengthRecv_FlashAddressInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Address);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Page = Receive.GetUInt();
                Segment = Receive.GetUInt();
                Offset = Receive.GetUInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one Ports byte.
        /// </summary>
        public virtual bool NautilusGPIOGetPorts(out byte Ports)
        {
            Ports = 0;
            byte[] Command = Opcodes_NautilusGPIOGetPorts;
            int ResponseLength = LengthRecv_NautilusGPIOGetPorts;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Ports = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Port and reads back a Pins byte.
        /// </summary>
        public virtual bool NautilusGPIOGetPins(byte Port, out byte Pins)
        {
            Pins = 0;
            byte[] Command = Opcodes_NautilusGPIOGetPins;
            int ResponseLength = LengthRecv_NautilusGPIOGetPins;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Pins = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Port and Pin and reads a status byte. The set, configure and read-pin commands
        /// start with the same two bytes.
        /// </summary>
        public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NautilusGPIOClearOutputPin;
            int ResponseLength = LengthRecv_NautilusGPIOClearOutputPin;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request as the clear command, using command 0x04.
        /// </summary>
        public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NautilusGPIOSetOutputPin;
            int ResponseLength = LengthRecv_NautilusGPIOSetOutputPin;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Status first, then the pin Value.
        /// </summary>
        public virtual bool NautilusGPIOReadPin(byte Port, byte Pin, out byte Status, out byte Value)
        {
            Status = 0;
            Value = 0;
            byte[] Command = Opcodes_NautilusGPIOReadPin;
            int ResponseLength = LengthRecv_NautilusGPIOReadPin;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                Value = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Port, and reads 32 status bytes followed by 32 value bytes, one array after the
        /// other.
        /// </summary>
        public virtual bool NautilusGPIOReadPort(byte Port, out byte[] Status, out byte[] Value)
        {
            Status = null;
            Value = null;
            byte[] Command = Opcodes_NautilusGPIOReadPort;
            int ResponseLength = LengthRecv_NautilusGPIOReadPort;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // The first 32 bytes all belong to Status; Value starts at the 33rd byte.
                Status = Receive.GetByte(32);
                Value = Receive.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Port, Pin and Config, and reads a status byte.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePin(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NautilusGPIOConfigurePin;
            int ResponseLength = LengthRecv_NautilusGPIOConfigurePin;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            Send.Put(Config);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Status, then Config, for one pin.
        /// </summary>
        public virtual bool NautilusGPIOReadPinConfig(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = 0;
            Config = 0;
            byte[] Command = Opcodes_NautilusGPIOReadPinConfig;
            int ResponseLength = LengthRecv_NautilusGPIOReadPinConfig;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                Config = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads two 32-byte arrays, statuses first, then configs.
        /// </summary>
        public virtual bool NautilusGPIOReadPortConfig(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;
            byte[] Command = Opcodes_NautilusGPIOReadPortConfig;
            int ResponseLength = LengthRecv_NautilusGPIOReadPortConfig;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte(32);
                Config = Receive.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same request shape as NautilusGPIOConfigurePin, using command 0x0A.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePinPeriph(byte Port, byte Pin, byte Config, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_NautilusGPIOConfigurePinPeriph;
            int ResponseLength = LengthRecv_NautilusGPIOConfigurePinPeriph;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            Send.Put(Config);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads Status, then Config, for one pin, using command 0x0B.
        /// </summary>
        public virtual bool NautilusGPIOReadPinPeriph(byte Port, byte Pin, out byte Status, out byte Config)
        {
            Status = 0;
            Config = 0;
            byte[] Command = Opcodes_NautilusGPIOReadPinPeriph;
            int ResponseLength = LengthRecv_NautilusGPIOReadPinPeriph;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            Send.Put(Pin);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
                Config = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads two 32-byte arrays, statuses then configs, using command 0x0C.
        /// </summary>
        public virtual bool NautilusGPIOReadPortPeriph(byte Port, out byte[] Status, out byte[] Config)
        {
            Status = null;
            Config = null;
            byte[] Command = Opcodes_NautilusGPIOReadPortPeriph;
            int ResponseLength = LengthRecv_NautilusGPIOReadPortPeriph;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Port);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte(32);
                Config = Receive.GetByte(32);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one Count byte.
        /// </summary>
        public virtual bool TextStreamCount(out byte Count)
        {
            Count = 0;
            byte[] Command = Opcodes_TextStreamCount;
            int ResponseLength = LengthRecv_TextStreamCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Count = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and reads a State byte and a 16-byte Descriptor.
        /// </summary>
        public virtual bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor)
        {
            State = 0;
            Descriptor = null;
            byte[] Command = Opcodes_TextStreamInfo;
            int ResponseLength = LengthRecv_TextStreamInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                State = Receive.GetByte();
                Descriptor = Receive.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and Enable, and reads a status byte.
        /// </summary>
        public virtual bool TextStreamEnable(byte Id, byte Enable, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_TextStreamEnable;
            int ResponseLength = LengthRecv_TextStreamEnable;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Enable);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id, then Data as a fixed 48-wide field, then a UInt16 Size. Reads Written and
        /// Status.
        /// </summary>
        public virtual bool TextStreamWrite(byte Id, byte[] Data, UInt16 Size, out UInt16 Written, out byte Status)
        {
            Written = 0;
            Status = 0;
            byte[] Command = Opcodes_TextStreamWrite;
            int ResponseLength = LengthRecv_TextStreamWrite;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Data, 48);
            // Size goes after the data field, not before it as the length bytes of the Nearlink
            // commands do.
            Send.Put(Size);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Written = Receive.GetUShort();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and a UInt16 Size. Reads 48 data bytes, a UInt16 Read count and a status byte.
        /// </summary>
        public virtual bool TextStreamRead(byte Id, UInt16 Size, out byte[] Data, out UInt16 Read, out byte Status)
        {
            Data = null;
            Read = 0;
            Status = 0;
            byte[] Command = Opcodes_TextStreamRead;
            int ResponseLength = LengthRecv_TextStreamRead;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Size);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Data = Receive.GetByte(48);
                Read = Receive.GetUShort();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a UInt32 output count.
        /// </summary>
        public virtual bool InputOutputAnalogOutputCount(out UInt32 Count)
        {
            Count = 0;
            byte[] Command = Opcodes_InputOutputAnalogOutputCount;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Count = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends a UInt32 Id. Reads Value, Min and Max as Int32, then Type, State and a 16-byte
        /// Descriptor: 30 bytes.
        /// </summary>
        public virtual bool InputOutputAnalogOutputGet(UInt32 Id, out Int32 Value, out Int32 Min, out Int32 Max, out byte Type, out byte State, out char[] Descriptor)
        {
            Value = 0;
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            Descriptor = null;
            byte[] Command = Opcodes_InputOutputAnalogOutputGet;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputGet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Value = Receive.GetInt();
                Min = Receive.GetInt();
                Max = Receive.GetInt();
                Type = Receive.GetByte();
                State = Receive.GetByte();
                Descriptor = Receive.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and an Int32 Value, and reads a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogOutputSet(UInt32 Id, Int32 Value, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogOutputSet;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputSet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Value);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and an Enable byte, and reads a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogOutputEnable(UInt32 Id, byte Enable, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogOutputEnable;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputEnable;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Enable);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads a UInt32 input count.
        /// </summary>
        public virtual bool InputOutputAnalogInputCount(out UInt32 Count)
        {
            Count = 0;
            byte[] Command = Opcodes_InputOutputAnalogInputCount;
            int ResponseLength = LengthRecv_InputOutputAnalogInputCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Count = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the same fields as InputOutputAnalogOutputGet without the leading Value: 26 bytes.
        /// </summary>
        public virtual bool InputOutputAnalogInputInfo(UInt32 Id, out Int32 Min, out Int32 Max, out byte Type, out byte State, out char[] Descriptor)
        {
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            Descriptor = null;
            byte[] Command = Opcodes_InputOutputAnalogInputInfo;
            int ResponseLength = LengthRecv_InputOutputAnalogInputInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Min = Receive.GetInt();
                Max = Receive.GetInt();
                Type = Receive.GetByte();
                State = Receive.GetByte();
                Descriptor = Receive.GetChar(16);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id, and reads an Int32 Value followed by a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogInputGet(UInt32 Id, out Int32 Value, out byte Status)
        {
            Value = 0;
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogInputGet;
            int ResponseLength = LengthRecv_InputOutputAnalogInputGet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Value = Receive.GetInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and Enable, and reads a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogInputEnable(UInt32 Id, byte Enable, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogInputEnable;
            int ResponseLength = LengthRecv_InputOutputAnalogInputEnable;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Enable);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id, and reads a UInt16 Scaling followed by a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingGet(UInt32 Id, out UInt16 Scaling, out byte Status)
        {
            Scaling = 0;
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogOutputScalingGet;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputScalingGet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Scaling = Receive.GetUShort();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and a UInt16 Scaling, and reads a status byte.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingSet(UInt32 Id, UInt16 Scaling, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_InputOutputAnalogOutputScalingSet;
            int ResponseLength = LengthRecv_InputOutputAnalogOutputScalingSet;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(Scaling);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target, Collection, a UInt16 Key and an Int32 Value, and reads a status byte. The
        /// other keyed SettingsInterface commands start with the same Target, Collection and Key
        /// fields.
        /// </summary>
        public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, UInt16 Key, Int32 Value, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceWrite;
            int ResponseLength = LengthRecv_SettingsInterfaceWrite;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            Send.Put(Value);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Adds a UInt16 Offset and Count after the Key, then a 64-element Int32 Value field whose
        /// width does not follow Count.
        /// </summary>
        public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, UInt16 Key, UInt16 Offset, UInt16 Count, Int32[] Value, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceWriteArray;
            int ResponseLength = LengthRecv_SettingsInterfaceWriteArray;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            Send.Put(Offset);
            Send.Put(Count);
            Send.Put(Value, 64);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same header as the Int32 array write; Value is a fixed 256-wide byte field.
        /// </summary>
        public virtual bool SettingsInterfaceWriteByteArray(byte Target, byte Collection, UInt16 Key, UInt16 Offset, UInt16 Count, byte[] Value, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceWriteByteArray;
            int ResponseLength = LengthRecv_SettingsInterfaceWriteByteArray;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            Send.Put(Offset);
            Send.Put(Count);
            Send.Put(Value, 256);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target, Collection and Key, and reads an Int32 Value followed by a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceRead(byte Target, byte Collection, UInt16 Key, out Int32 Value, out byte Status)
        {
            Value = 0;
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceRead;
            int ResponseLength = LengthRecv_SettingsInterfaceRead;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Value = Receive.GetInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the same five header fields as the array write. Reads 64 Int32 values and a status
        /// byte: 257 bytes.
        /// </summary>
        public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, UInt16 Key, UInt16 Offset, UInt16 Count, out Int32[] Value, out byte Status)
        {
            Value = null;
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceReadArray;
            int ResponseLength = LengthRecv_SettingsInterfaceReadArray;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            Send.Put(Offset);
            Send.Put(Count);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                // All 64 values are read whatever Count was sent.
                Value = Receive.GetInt(64);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the same five header fields, and reads a 256-byte Value and a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceReadByteArray(byte Target, byte Collection, UInt16 Key, UInt16 Offset, UInt16 Count, out byte[] Value, out byte Status)
        {
            Value = null;
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceReadByteArray;
            int ResponseLength = LengthRecv_SettingsInterfaceReadByteArray;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            Send.Put(Key);
            Send.Put(Offset);
            Send.Put(Count);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Value = Receive.GetByte(256);
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Takes no arguments and reads one status byte.
        /// </summary>
        public virtual bool SettingsInterfaceRestoreFactory(out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceRestoreFactory;
            int ResponseLength = LengthRecv_SettingsInterfaceRestoreFactory;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target and Collection, and reads a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceValidate;
            int ResponseLength = LengthRecv_SettingsInterfaceValidate;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target and reads a status byte. SettingsInterfaceClose has the same shape.
        /// </summary>
        public virtual bool SettingsInterfaceOpen(byte Target, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceOpen;
            int ResponseLength = LengthRecv_SettingsInterfaceOpen;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target and reads a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceClose(byte Target, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceClose;
            int ResponseLength = LengthRecv_SettingsInterfaceClose;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Target and Collection, and reads a UInt32 Size followed by a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out UInt32 Size, out byte Status)
        {
            Size = 0;
            Status = 0;
            byte[] Command = Opcodes_SettingsInterfaceReadCollectionSize;
            int ResponseLength = LengthRecv_SettingsInterfaceReadCollectionSize;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Target);
            Send.Put(Collection);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Size = Receive.GetUInt();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one Count byte.
        /// </summary>
        public virtual bool DebugLoggerCount(out byte Count)
        {
            Count = 0;
            byte[] Command = Opcodes_DebugLoggerCount;
            int ResponseLength = LengthRecv_DebugLoggerCount;
            ByteStream Send = new ByteStream(Command);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Count = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and reads 32 bytes of descriptor text.
        /// </summary>
        public virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor)
        {
            Descriptor = null;
            byte[] Command = Opcodes_DebugLoggerInfo;
            int ResponseLength = LengthRecv_DebugLoggerInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Descriptor = Receive.GetChar(LengthRecv_DebugLoggerInfo);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and reads a SourceCount byte.
        /// </summary>
        public virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount)
        {
            SourceCount = 0;
            byte[] Command = Opcodes_DebugLoggerSourceCount;
            int ResponseLength = LengthRecv_DebugLoggerSourceCount;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                SourceCount = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and SourceId, and reads a 32-byte descriptor.
        /// </summary>
        public virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor)
        {
            Descriptor = null;
            byte[] Command = Opcodes_DebugLoggerSourceInfo;
            int ResponseLength = LengthRecv_DebugLoggerSourceInfo;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            Send.Put(SourceId);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Descriptor = Receive.GetChar(LengthRecv_DebugLoggerSourceInfo);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and reads a UInt32 TicksPerSecond.
        /// </summary>
        public virtual bool DebugLoggerTimeResolution(byte Id, out UInt32 TicksPerSecond)
        {
            TicksPerSecond = 0;
            byte[] Command = Opcodes_DebugLoggerTimeResolution;
            int ResponseLength = LengthRecv_DebugLoggerTimeResolution;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                TicksPerSecond = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id, and reads 256 data bytes, an Entries byte and a status byte: 258 bytes.
        /// </summary>
        public virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte Status)
        {
            Data = null;
            Entries = 0;
            Status = 0;
            byte[] Command = Opcodes_DebugLoggerReadEntries;
            int ResponseLength = LengthRecv_DebugLoggerReadEntries;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Data = Receive.GetByte(256);
                Entries = Receive.GetByte();
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends only Id and reads a status byte.
        /// </summary>
        public virtual bool DebugLoggerDeleteEntry(byte Id, out byte Status)
        {
            Status = 0;
            byte[] Command = Opcodes_DebugLoggerDeleteEntry;
            int ResponseLength = LengthRecv_DebugLoggerDeleteEntry;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Status = Receive.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends Id and reads a UInt32 Time.
        /// </summary>
        public virtual bool DebugLoggerTime(byte Id, out UInt32 Time)
        {
            Time = 0;
            byte[] Command = Opcodes_DebugLoggerTime;
            int ResponseLength = LengthRecv_DebugLoggerTime;
            ByteStream Send = new ByteStream(Command);
            Send.Put(Id);
            ByteStream Receive;
            if (!SendAndReceive(Send, out Receive, Command, ResponseLength)) return false;

            try
            {
                Time = Receive.GetUInt();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the group and command bytes from the front of each asynchronous reply and handles
        /// a single pair. For any other pair, nothing more is read and no event is raised.
        /// </summary>
        protected override void OnNautilusResponse(ByteStream message, object handle)
        {
            byte Group = message.GetByte();
            byte Opcode = message.GetByte();
            switch (Group) {
                 // The label's value is 4 + 4 + 1 + 1 + 16 = 26, which is 0x1A, the same byte as
                 // Opcode_Nearlink, so this branch takes replies whose group byte is 0x1A.
                 case LengthRecv_InputOutputAnalogInputInfo:
                    switch (Opcode) {
                        // 0x0E, the command NearlinkSendReceive sends.
                        case Opcode_NearlinkSendReceive:
                            byte RxCrc;
                            byte RxProtocol;
                            byte RxRequestAck;
                            byte[] RxSrcAddress;
                            byte[] RxDestAddress;
                            byte ReceiveDataLength;
                            byte[] ReceiveData;
                            UInt32 CarrierLevel;
                            UInt32 NoiseLevel;
                            byte Status;
                            // The ten fields come off in the same 279-byte order
                            // NearlinkSendReceiveComplete reads them, here through the Get(out
                            // ...) form of ByteStream.
                            message.Get(out RxCrc);
                            message.Get(out RxProtocol);
                            message.Get(out RxRequestAck);
                            message.Get(out RxSrcAddress, 5);
                            message.Get(out RxDestAddress, 5);
                            message.Get(out ReceiveDataLength);
                            message.Get(out ReceiveData, 256);
                            message.Get(out CarrierLevel);
                            message.Get(out NoiseLevel);
                            message.Get(out Status);
                            // The handle from the base class goes to subscribers unchanged. If
                            // nobody has subscribed, the parsed fields are dropped.
                            if (NearlinkSendReceiveRsp != null) NearlinkSendReceiveRsp(RxCrc,
                                                                                             RxProtocol,
                                                                                             RxRequestAck,
                                                                                             RxSrcAddress,
                                                                                             RxDestAddress,
                                                                                             ReceiveDataLength,
                                                                                             ReceiveData,
                                                                                             CarrierLevel,
                                                                                             NoiseLevel,
                                                                                             Status,
                                                                                             handle);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each delegate and event pair below is raised only from OnNautilusEvent, and each
        /// delegate's parameters follow the order in which that frame's fields are read.
        /// </summary>
        public delegate void ApplicationOnOffChangedEvent(byte On, byte Off);

        public event ApplicationOnOffChangedEvent ApplicationOnOffChanged;

        public delegate void ApplicationBatteryStatusChangedEvent(byte BatteryState, byte BatteryLevel);

        public event ApplicationBatteryStatusChangedEvent ApplicationBatteryStatusChanged;

        public delegate void NearlinkLinkStatusChangedEvent(byte Side, byte Connected, byte Quality);

        public event NearlinkLinkStatusChangedEvent NearlinkLinkStatusChanged;

        public delegate void NearlinkNeckloopChangedEvent(byte Connected);

        public event NearlinkNeckloopChangedEvent NearlinkNeckloopChanged;

        public delegate void BtControlPairingEndEvent(byte Status, uint Serial, byte[] BdAddr);

        public event BtControlPairingEndEvent BtControlPairingEnd;

        public delegate void BtControlLinkStatusChangedEvent(byte Connected);

        public event BtControlLinkStatusChangedEvent BtControlLinkStatusChanged;

        public delegate void BtControlLocalOOBDataReadyEvent(byte Status, byte[] HashC, byte[] RandomizerR);

        public event BtControlLocalOOBDataReadyEvent BtControlLocalOOBDataReady;

        /// <summary>
        /// Serial is an out parameter: the handler writes it, and OnNautilusEvent appends it to its
        /// returned stream. With no subscriber it stays 0; with several subscribers, the value
        /// written by the last one invoked is used.
        /// </summary>
        public delegate void BtControlReadyEvent(byte Major, byte Minor, byte Build, out uint Serial);

        public event BtControlReadyEvent BtControlReady;

        public delegate void BtControlPanicEvent(char[] Error);

        public event BtControlPanicEvent BtControlPanic;

        public delegate void BtControlFailEvent(char[] Error);

        public event BtControlFailEvent BtControlFail;

        public delegate void BtControlRebootRequestEvent();

        public event BtControlRebootRequestEvent BtControlRebootRequest;

        public delegate void BtControlDebugPrintEvent(char[] DebugString);

        public event BtControlDebugPrintEvent BtControlDebugPrint;

        /// <summary>
        /// Builds the returned stream first, echoing the frame's group and command bytes, then
        /// dispatches on group and command to read the payload and raise the matching event.
        /// Unknown groups or commands raise nothing, and the returned stream then holds just those
        /// two bytes.
        /// </summary>
        protected override ByteStream OnNautilusEvent(ByteStream message)
        {
            ByteStream Responsible = new ByteStream();
            byte Group = message.GetByte();
            byte Opcode = message.GetByte();
            // The echo is written before the switch, so every return value starts with the same
            // two bytes as the incoming frame.
            Responsible.Put(Group);
            Responsible.Put(Opcode);
            switch (Group)
            {
                case Opcode_Application:
                    switch (Opcode)
                    {
                        // Reads On, then Off, one byte each.
                        case Opcode_ApplicationOnOffChanged:
                            byte On = 0;
                            message.Get(out On);
                            byte Off = 0;
                            message.Get(out Off);
                            if (ApplicationOnOffChanged != null) ApplicationOnOffChanged(On, Off);
                            break;
                        // Only BatteryState and BatteryLevel are read here, in that order; the
                        // status byte ApplicationReadBatteryStatus also returns is not read from
                        // this frame.
                        case Opcode_ApplicationBatteryStatusChanged:
                            byte BatteryState = 0;
                            message.Get(out BatteryState);
                            byte BatteryLevel = 0;
                            message.Get(out BatteryLevel);
                            if (ApplicationBatteryStatusChanged != null) ApplicationBatteryStatusChanged(BatteryState, BatteryLevel);
                            break;
                    }
                    break;
                case Opcode_Nearlink:
                    switch (Opcode)
                    {
                        // Reads Side, Connected and Quality, one byte each.
                        case Opcode_NearlinkLinkStatusChanged:
                            byte Side = 0;
                            message.Get(out Side);
                            byte Connected = 0;
                            message.Get(out Connected);
                            byte Quality = 0;
                            message.Get(out Quality);
                            if (NearlinkLinkStatusChanged != null) NearlinkLinkStatusChanged(Side, Connected, Quality);
                            break;
                        case Opcode_NearlinkNeckloopChanged:
                            // Named Connected2 because locals declared directly in switch sections
                            // share the enclosing switch block's scope, and Connected is already
                            // declared in the case above.
                            byte Connected2 = 0;
                            message.Get(out Connected2);
                            if (NearlinkNeckloopChanged != null) NearlinkNeckloopChanged(Connected2);
                            break;
                    }
                    break;
                case Opcode_BtControl:
                    switch (Opcode)
                    {
                        // The braces give each BtControl case its own scope, which lets the Panic
                        // and Fail cases both declare a local named Error.
                        case Opcode_BtControlPairingEnd:
                            {
                                byte PairingStatus = 0;
                                message.Get(out PairingStatus);
                                uint Serial = 0;
                                message.Get(out Serial);
                                byte[] BdAddr = null;
                                // The BdAddr width comes from LengthRecv_BtControlGetBdAddr, 6,
                                // the same width BtControlIsPaired reads.
                                message.Get(out BdAddr, LengthRecv_BtControlGetBdAddr);
                                if (BtControlPairingEnd != null) BtControlPairingEnd(PairingStatus, Serial, BdAddr);
                            }
                            break;
                        case Opcode_BtControlLinkStatusChanged:
                            {
                                byte Connected3 = 0;
                                message.Get(out Connected3);
                                if (BtControlLinkStatusChanged != null) BtControlLinkStatusChanged(Connected3);
                            }
                            break;
                        // Reads a status byte, then two 16-byte arrays, the widths
                        // BtControlWriteRemoteOOBData sends.
                        case Opcode_BtControlLocalOOBDataReady:
                            {
                                byte StatusDone = 0;
                                message.Get(out StatusDone);
                                byte[] HashC = null;
                                message.Get(out HashC, 16);
                                byte[] RandomizerR = null;
                                message.Get(out RandomizerR, 16);
                                if (BtControlLocalOOBDataReady != null) BtControlLocalOOBDataReady(StatusDone, HashC, RandomizerR);
                            }
                            break;
                        // Three version bytes are read. The handler's Serial is the only value any
                        // case adds to the returned stream.
                        case Opcode_BtControlReady:
                            byte Major = 0;
                            message.Get(out Major);
                            byte Minor = 0;
                            message.Get(out Minor);
                            byte Build = 0;
                            message.Get(out Build);
                            uint Serial4 = 0;
                            if (BtControlReady != null) BtControlReady(Major, Minor, Build, out Serial4);
                            // Appended after the echoed group and command bytes, so for this event
                            // the returned stream is those two bytes plus Serial4.
                            Responsible.Put(Serial4);
                            break;
                        // Reads 64 characters of error text.
                        case Opcode_BtControlPanic:
                            {
                                char[] Error = null;
                                message.Get(out Error, 64);
                                if (BtControlPanic != null) BtControlPanic(Error);

                            }
                            break;
                        // Same 64-character layout as the panic frame.
                        case Opcode_BtControlFail:
                            {
                                char[] Error = null;
                                message.Get(out Error, 64);
                                if (BtControlFail != null) BtControlFail(Error);

                            }
                            break;
                        // No payload is read for this event.
                        case Opcode_BtControlRebootRequest:
                            {
                                if (BtControlRebootRequest != null) BtControlRebootRequest();
                            }
                            break;
                        
                        // Reads 128 characters of text, twice the width of the panic and fail
                        // texts.
                        case Opcode_BtControlDebugPrint:
                            {
                                char[] DebugString = null;
                                message.Get(out DebugString, 128);
                                if (BtControlDebugPrint != null) BtControlDebugPrint(DebugString);
                            }
                            break;
                    }
                    break;
            }
            // Returned for every frame, whether or not an event was raised or a handler was
            // subscribed.
            return Responsible;
        }
    }
}
