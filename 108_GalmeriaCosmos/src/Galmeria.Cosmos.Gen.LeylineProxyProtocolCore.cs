/*
 * Implements a request/response and event protocol over a ProtocolEndpoint. Each public command
 * method builds a ByteStream that starts with a two-byte header (group byte, then sub-opcode),
 * appends its arguments in wire order, and then either sends it alone or sends it and waits for a
 * reply. The wait goes through SendAndReceive, which is given the header and the expected reply
 * length; the reply is then unpacked into out parameters. Failures of the transport or of reply
 * parsing come back as a false return, not an exception. Messages the device starts itself enter
 * through OnNautilusEvent, which switches on the same header bytes, decodes fields in order and
 * raises the matching C# event. The constants give named values for the status, mode and flag
 * bytes on both paths.
 */
using System;
using System.ComponentModel.Composition;
using Galmeria.Cosmos.Nautilus;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
  /// <summary>
  /// All state here is constant tables and event fields; there are no per-request fields. The base
  /// class NautilusProtocol supplies Send and SendAndReceive, and this class overrides its two
  /// inbound hooks, OnNautilusResponse and OnNautilusEvent.
  /// </summary>
  public class LeylineProxyProtocolCore : Galmeria.Cosmos.NautilusProtocol, Galmeria.Cosmos.Nautilus.ICsrBleConnection, Galmeria.Cosmos.Nautilus.ICsrGattClient, Galmeria.Cosmos.Nautilus.ICsrLed
  {
    /// <summary>
    /// Each Opcodes_ array is the two-byte request header, group byte first and sub-opcode second;
    /// here the group is 0x00 for the Info commands. The arrays are static readonly, which fixes
    /// the reference but not the contents. Writing into one would change the header of every later
    /// request of that kind across the whole process.
    /// </summary>
    static readonly byte[] Opcodes_InfoPing = new byte[]
    {
      0x00,
      0x00,
    };
    static readonly byte[] Opcodes_InfoVendor = new byte[]
    {
      0x00,
      0x01,
    };
    static readonly byte[] Opcodes_InfoProduct = new byte[]
    {
      0x00,
      0x02,
    };
    static readonly byte[] Opcodes_InfoVersion = new byte[]
    {
      0x00,
      0x03,
    };
    static readonly byte[] Opcodes_InfoBoard = new byte[]
    {
      0x00,
      0x04,
    };
    static readonly byte[] Opcodes_InfoReadUniqueId = new byte[]
    {
      0x00,
      0x05,
    };
    static readonly byte[] Opcodes_InfoWriteUniqueId = new byte[]
    {
      0x00,
      0x06,
    };
    static readonly byte[] Opcodes_InfoName = new byte[]
    {
      0x00,
      0x07,
    };
    static readonly byte[] Opcodes_InfoProtocolVersion = new byte[]
    {
      0x00,
      0x08,
    };
    /// <summary>
    /// The BtControl request headers use group 0x83. The sub-opcode sequence has gaps. Some of them
    /// (0x07, 0x0b, 0x0e, 0x10 to 0x13, 0x18) belong to device-to-host messages listed among the
    /// Opcode_ constants, and those messages have no request header here.
    /// </summary>
    static readonly byte[] Opcodes_BtControlGetDeviceStatus = new byte[]
    {
      0x83,
      0x00,
    };
    static readonly byte[] Opcodes_BtControlGetLinkStatus = new byte[]
    {
      0x83,
      0x01,
    };
    static readonly byte[] Opcodes_BtControlGetBdAddr = new byte[]
    {
      0x83,
      0x02,
    };
    static readonly byte[] Opcodes_BtControlStartPairing = new byte[]
    {
      0x83,
      0x03,
    };
    static readonly byte[] Opcodes_BtControlCancelPairing = new byte[]
    {
      0x83,
      0x04,
    };
    static readonly byte[] Opcodes_BtControlClearPairings = new byte[]
    {
      0x83,
      0x05,
    };
    static readonly byte[] Opcodes_BtControlIsPaired = new byte[]
    {
      0x83,
      0x08,
    };
    static readonly byte[] Opcodes_BtControlConnect = new byte[]
    {
      0x83,
      0x09,
    };
    static readonly byte[] Opcodes_BtControlDisconnect = new byte[]
    {
      0x83,
      0x0a,
    };
    static readonly byte[] Opcodes_BtControlDfu = new byte[]
    {
      0x83,
      0x0c,
    };
    static readonly byte[] Opcodes_BtControlReadLocalOOBData = new byte[]
    {
      0x83,
      0x0d,
    };
    static readonly byte[] Opcodes_BtControlWriteRemoteOOBData = new byte[]
    {
      0x83,
      0x0f,
    };
    static readonly byte[] Opcodes_BtControlDut = new byte[]
    {
      0x83,
      0x14,
    };
    static readonly byte[] Opcodes_BtControlWriteRemoteSerialNumber = new byte[]
    {
      0x83,
      0x15,
    };
    static readonly byte[] Opcodes_BtControlSilent = new byte[]
    {
      0x83,
      0x16,
    };
    static readonly byte[] Opcodes_BtControlDebugControl = new byte[]
    {
      0x83,
      0x17,
    };
    static readonly byte[] Opcodes_BtControlTestVector = new byte[]
    {
      0x83,
      0x19,
    };
    /// <summary>
    /// Application requests use group 0x81 with sub-opcodes 0x00 to 0x04.
    /// </summary>
    static readonly byte[] Opcodes_ApplicationButtonEventFilter = new byte[]
    {
      0x81,
      0x00,
    };
    static readonly byte[] Opcodes_ApplicationCryptoGenerate = new byte[]
    {
      0x81,
      0x01,
    };
    static readonly byte[] Opcodes_ApplicationCryptoCompare = new byte[]
    {
      0x81,
      0x02,
    };
    static readonly byte[] Opcodes_ApplicationPsFreeCount = new byte[]
    {
      0x81,
      0x03,
    };
    static readonly byte[] Opcodes_ApplicationPsFlood = new byte[]
    {
      0x81,
      0x04,
    };
    /// <summary>
    /// DebugLogger requests use group 0x0c. Every method in this group except DebugLoggerCount
    /// sends a logger Id byte after this header.
    /// </summary>
    static readonly byte[] Opcodes_DebugLoggerCount = new byte[]
    {
      0x0c,
      0x00,
    };
    static readonly byte[] Opcodes_DebugLoggerInfo = new byte[]
    {
      0x0c,
      0x01,
    };
    static readonly byte[] Opcodes_DebugLoggerSourceCount = new byte[]
    {
      0x0c,
      0x02,
    };
    static readonly byte[] Opcodes_DebugLoggerSourceInfo = new byte[]
    {
      0x0c,
      0x03,
    };
    static readonly byte[] Opcodes_DebugLoggerTimeResolution = new byte[]
    {
      0x0c,
      0x04,
    };
    static readonly byte[] Opcodes_DebugLoggerReadEntries = new byte[]
    {
      0x0c,
      0x05,
    };
    static readonly byte[] Opcodes_DebugLoggerDeleteEntry = new byte[]
    {
      0x0c,
      0x06,
    };
    static readonly byte[] Opcodes_DebugLoggerTime = new byte[]
    {
      0x0c,
      0x07,
    };
    /// <summary>
    /// CsrBleConnection requests use group 0x2a. Their sub-opcodes interleave with those of the
    /// confirm and indication messages decoded in OnNautilusEvent: 0x02 is a request here, while
    /// 0x03 appears only as Opcode_CsrBleConnectionSetScanParametersCfm.
    /// </summary>
    static readonly byte[] Opcodes_CsrBleConnectionScanEnable = new byte[]
    {
      0x2a,
      0x01,
    };
    static readonly byte[] Opcodes_CsrBleConnectionSetScanParametersReq = new byte[]
    {
      0x2a,
      0x02,
    };
    static readonly byte[] Opcodes_CsrBleConnectionAddAdvertisingReportFilter = new byte[]
    {
      0x2a,
      0x04,
    };
    static readonly byte[] Opcodes_CsrBleConnectionClearAdvertisingReportFilter = new byte[]
    {
      0x2a,
      0x05,
    };
    static readonly byte[] Opcodes_CsrBleConnectionSetConnectionParametersReq = new byte[]
    {
      0x2a,
      0x07,
    };
    static readonly byte[] Opcodes_CsrBleConnectionBleSecurityReq = new byte[]
    {
      0x2a,
      0x09,
    };
    static readonly byte[] Opcodes_CsrBleConnectionConnectionParametersUpdateRsp = new byte[]
    {
      0x2a,
      0x0c,
    };
    static readonly byte[] Opcodes_CsrBleConnectionIoCapabilityRsp = new byte[]
    {
      0x2a,
      0x0f,
    };
    static readonly byte[] Opcodes_CsrBleConnectionConfigureLocalAddrReq = new byte[]
    {
      0x2a,
      0x11,
    };
    static readonly byte[] Opcodes_CsrBleConnectionDeleteBonding = new byte[]
    {
      0x2a,
      0x13,
    };
    static readonly byte[] Opcodes_CsrBleConnectionConnectionParametersUpdateReq = new byte[]
    {
      0x2a,
      0x14,
    };
    static readonly byte[] Opcodes_CsrBleConnectionConnectionReadRssi = new byte[]
    {
      0x2a,
      0x16,
    };
    static readonly byte[] Opcodes_CsrBleConnectionGetBdAddr = new byte[]
    {
      0x2a,
      0x18,
    };
    static readonly byte[] Opcodes_CsrBleConnectionGetBdAddrFromCid = new byte[]
    {
      0x2a,
      0x19,
    };
    static readonly byte[] Opcodes_CsrBleConnectionGetPublicAddress = new byte[]
    {
      0x2a,
      0x1a,
    };
    /// <summary>
    /// CsrGattClient requests use group 0x2b. As in the BLE group, the odd gaps (0x02, 0x04, 0x06
    /// and so on) are sub-opcodes of inbound messages handled in OnNautilusEvent.
    /// </summary>
    static readonly byte[] Opcodes_CsrGattClientConnect = new byte[]
    {
      0x2b,
      0x01,
    };
    static readonly byte[] Opcodes_CsrGattClientDisconnect = new byte[]
    {
      0x2b,
      0x03,
    };
    static readonly byte[] Opcodes_CsrGattClientExchangeMtuReq = new byte[]
    {
      0x2b,
      0x05,
    };
    static readonly byte[] Opcodes_CsrGattClientDiscoverAllPrimaryServices = new byte[]
    {
      0x2b,
      0x07,
    };
    static readonly byte[] Opcodes_CsrGattClientDiscoverPrimaryServicesByUuid = new byte[]
    {
      0x2b,
      0x09,
    };
    static readonly byte[] Opcodes_CsrGattClientFindIncludedServices = new byte[]
    {
      0x2b,
      0x0a,
    };
    static readonly byte[] Opcodes_CsrGattClientDiscoverAllCharacteristics = new byte[]
    {
      0x2b,
      0x0b,
    };
    static readonly byte[] Opcodes_CsrGattClientDiscoverCharacteristicsByUuid = new byte[]
    {
      0x2b,
      0x0c,
    };
    static readonly byte[] Opcodes_CsrGattClientDiscoverAllCharacteristicDescriptors = new byte[]
    {
      0x2b,
      0x0e,
    };
    static readonly byte[] Opcodes_CsrGattClientReadCharacteristic = new byte[]
    {
      0x2b,
      0x10,
    };
    static readonly byte[] Opcodes_CsrGattClientReadCharacteristicByUuid = new byte[]
    {
      0x2b,
      0x11,
    };
    static readonly byte[] Opcodes_CsrGattClientReadLongCharacteristic = new byte[]
    {
      0x2b,
      0x13,
    };
    static readonly byte[] Opcodes_CsrGattClientReadMultipleCharacteristic = new byte[]
    {
      0x2b,
      0x15,
    };
    static readonly byte[] Opcodes_CsrGattClientWriteCharacteristic = new byte[]
    {
      0x2b,
      0x17,
    };
    static readonly byte[] Opcodes_CsrGattClientWriteLongCharacteristic = new byte[]
    {
      0x2b,
      0x19,
    };
    static readonly byte[] Opcodes_CsrGattClientWriteWithoutResponse = new byte[]
    {
      0x2b,
      0x1a,
    };
    static readonly byte[] Opcodes_CsrGattClientSignedWriteWithoutResponse = new byte[]
    {
      0x2b,
      0x1b,
    };
    static readonly byte[] Opcodes_CsrGattClientReliableWritePrepare = new byte[]
    {
      0x2b,
      0x1c,
    };
    static readonly byte[] Opcodes_CsrGattClientReliableWriteExecute = new byte[]
    {
      0x2b,
      0x1d,
    };
    static readonly byte[] Opcodes_CsrGattClientGetConnections = new byte[]
    {
      0x2b,
      0x20,
    };
    static readonly byte[] Opcodes_CsrGattClientGetCapabilities = new byte[]
    {
      0x2b,
      0x21,
    };
    static readonly byte[] Opcodes_CsrGattClientReadLongCharacteristicOffset = new byte[]
    {
      0x2b,
      0x22,
    };
    static readonly byte[] Opcodes_CsrGattClientIsReady = new byte[]
    {
      0x2b,
      0x24,
    };
    /// <summary>
    /// The LED group 0x2c has a single request, sub-opcode 0x02, used by CsrLedLedConfigure.
    /// </summary>
    static readonly byte[] Opcodes_CsrLedLedConfigure = new byte[]
    {
      0x2c,
      0x02,
    };
    /// <summary>
    /// These are the possible values of the Mode byte that InfoVersion returns.
    /// </summary>
    public const byte Info_Version_Mode_Loader = 0x00;
    public const byte Info_Version_Mode_Application = 0x01;
    public const byte Info_Version_Mode_Service = 0x02;
    /// <summary>
    /// For InfoWriteUniqueId, 0x01 means success. Many BtControl statuses below use the opposite
    /// convention (0x00 = success), so callers should compare against these named values rather
    /// than treat the byte as a boolean.
    /// </summary>
    public const byte Info_WriteUniqueId_Status_Failed = 0x00;
    public const byte Info_WriteUniqueId_Status_Success = 0x01;
    /// <summary>
    /// Across BtControl, 0x00 is the good outcome for every status pair. For IsPaired, 0x00 is
    /// Paired and 0x01 is NotPaired.
    /// </summary>
    public const byte BtControl_GetDeviceStatus_Status_Success = 0x00;
    public const byte BtControl_GetDeviceStatus_Status_Failed = 0x01;
    public const byte BtControl_GetLinkStatus_Connected_NotConnected = 0x00;
    public const byte BtControl_GetLinkStatus_Connected_Connected = 0x01;
    public const byte BtControl_StartPairing_Type_Normal = 0x00;
    public const byte BtControl_StartPairing_Type_Oob = 0x01;
    public const byte BtControl_StartPairing_Status_Success = 0x00;
    public const byte BtControl_StartPairing_Status_Failed = 0x01;
    public const byte BtControl_CancelPairing_Status_Success = 0x00;
    public const byte BtControl_CancelPairing_Status_Failed = 0x01;
    public const byte BtControl_ClearPairings_Status_Success = 0x00;
    public const byte BtControl_ClearPairings_Status_Failed = 0x01;
    public const byte BtControl_IsPaired_Status_Paired = 0x00;
    public const byte BtControl_IsPaired_Status_NotPaired = 0x01;
    /// <summary>
    /// These are the four Status values BtControlConnect can report. The 0x00 value is named
    /// Connecting, not Success.
    /// </summary>
    public const byte BtControl_Connect_Status_Connecting = 0x00;
    public const byte BtControl_Connect_Status_NoPairedDevice = 0x01;
    public const byte BtControl_Connect_Status_Busy = 0x02;
    public const byte BtControl_Connect_Status_Error = 0x03;
    public const byte BtControl_Dfu_Status_Success = 0x00;
    public const byte BtControl_Dfu_Status_Failed = 0x01;
    /// <summary>
    /// Silence is the input byte of BtControlSilent. Its Status output follows the 0x00 = Success
    /// rule.
    /// </summary>
    public const byte BtControl_Silent_Silence_False = 0x00;
    public const byte BtControl_Silent_Silence_True = 0x01;
    public const byte BtControl_Silent_Status_Success = 0x00;
    public const byte BtControl_Silent_Status_Failure = 0x01;
    /// <summary>
    /// Each debug level above Off is a distinct single bit, from 0x0001 for Fatal up to 0x4000 for
    /// All. ORing several levels gives a UInt16 with each chosen bit set; for example, Error |
    /// Warning = 0x0006. BtControlDebugControl sends that value unchanged.
    /// </summary>
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelOff = 0x0000;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelFatal = 0x0001;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelError = 0x0002;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelWarning = 0x0004;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelInfo = 0x0008;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace1 = 0x0010;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace2 = 0x0020;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace3 = 0x0040;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace4 = 0x0080;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace5 = 0x0100;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace6 = 0x0200;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace7 = 0x0400;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace8 = 0x0800;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace9 = 0x1000;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelTrace10 = 0x2000;
    public const UInt16 BtControl_DebugControl_DebugLevel_DebugLevelAll = 0x4000;
    public const byte BtControl_DebugControl_Status_Success = 0x00;
    public const byte BtControl_DebugControl_Status_Failure = 0x01;
    public const byte BtControl_TestVector_Status_Success = 0x00;
    public const byte BtControl_TestVector_Status_Failure = 0x01;
    /// <summary>
    /// Mode is the input of ApplicationButtonEventFilter. Its Status uses 0x01 for success, unlike
    /// the BtControl statuses above.
    /// </summary>
    public const byte Application_ButtonEventFilter_Mode_Normal = 0x00;
    public const byte Application_ButtonEventFilter_Mode_Ignore = 0x01;
    public const byte Application_ButtonEventFilter_Status_Failed = 0x00;
    public const byte Application_ButtonEventFilter_Status_Success = 0x01;
    /// <summary>
    /// This is the Matches byte returned by ApplicationCryptoCompare; 0x01 means the response
    /// matched.
    /// </summary>
    public const byte Application_CryptoCompare_Matches_Failed = 0x00;
    public const byte Application_CryptoCompare_Matches_Success = 0x01;
    /// <summary>
    /// These values describe the last byte of the DebugLoggerReadEntries reply. They say whether
    /// the 256-byte Data block holds entries, lost data, or nothing because the Id was bad.
    /// </summary>
    public const byte DebugLogger_ReadEntries_Status_Empty = 0x00;
    public const byte DebugLogger_ReadEntries_Status_Ok = 0x01;
    public const byte DebugLogger_ReadEntries_Status_Datalost = 0x02;
    public const byte DebugLogger_ReadEntries_Status_Badid = 0x03;
    public const byte DebugLogger_DeleteEntry_Status_Empty = 0x00;
    public const byte DebugLogger_DeleteEntry_Status_Success = 0x01;
    /// <summary>
    /// These are the argument bytes for CsrBleConnectionScanEnable and the three flag bytes of
    /// CsrBleConnectionSetScanParametersReq.
    /// </summary>
    public const byte CsrBleConnection_ScanEnable_Enable_False = 0x00;
    public const byte CsrBleConnection_ScanEnable_Enable_True = 0x01;
    public const byte CsrBleConnection_SetScanParametersReq_ActiveEnabled_False = 0x00;
    public const byte CsrBleConnection_SetScanParametersReq_ActiveEnabled_True = 0x01;
    public const byte CsrBleConnection_SetScanParametersReq_RandomOwnAddress_False = 0x00;
    public const byte CsrBleConnection_SetScanParametersReq_RandomOwnAddress_True = 0x01;
    public const byte CsrBleConnection_SetScanParametersReq_WhiteListOnly_False = 0x00;
    public const byte CsrBleConnection_SetScanParametersReq_WhiteListOnly_True = 0x01;
    public const byte CsrBleConnection_AddAdvertisingReportFilter_Status_Success = 0x00;
    public const byte CsrBleConnection_AddAdvertisingReportFilter_Status_Failure = 0x01;
    /// <summary>
    /// OwnAddressType is the last field of CsrBleConnectionSetConnectionParametersReq. Throughout
    /// the BLE and GATT calls, the BdAddrType values are 0x00 for Public and 0x01 for Random.
    /// </summary>
    public const byte CsrBleConnection_SetConnectionParametersReq_OwnAddressType_Public = 0x00;
    public const byte CsrBleConnection_SetConnectionParametersReq_OwnAddressType_Random = 0x01;
    public const byte CsrBleConnection_BleSecurityReq_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_BleSecurityReq_BdAddrType_Random = 0x01;
    /// <summary>
    /// The Security values 0x00 to 0x03 go in the Security byte of CsrBleConnectionBleSecurityReq.
    /// ConnType starts at 0x01, the same numbering as CsrGattClient_Connect_Type.
    /// </summary>
    public const byte CsrBleConnection_BleSecurityReq_Security_Encrypted = 0x00;
    public const byte CsrBleConnection_BleSecurityReq_Security_EncryptedBonded = 0x01;
    public const byte CsrBleConnection_BleSecurityReq_Security_Authenticated = 0x02;
    public const byte CsrBleConnection_BleSecurityReq_Security_AuthenticatedBonded = 0x03;
    public const byte CsrBleConnection_BleSecurityReq_ConnType_BleMasterDirected = 0x01;
    public const byte CsrBleConnection_BleSecurityReq_ConnType_BleMasterWhitelist = 0x02;
    public const byte CsrBleConnection_ConnectionParametersUpdateRsp_AcceptUpdate_False = 0x00;
    public const byte CsrBleConnection_ConnectionParametersUpdateRsp_AcceptUpdate_True = 0x01;
    public const byte CsrBleConnection_ConnectionParametersUpdateRsp_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_ConnectionParametersUpdateRsp_BdAddrType_Random = 0x01;
    public const byte CsrBleConnection_IoCapabilityRsp_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_IoCapabilityRsp_BdAddrType_Random = 0x01;
    /// <summary>
    /// These are the argument bytes of CsrBleConnectionIoCapabilityRsp. RejectRequest, value 0x05,
    /// is an IoCapability value and not a separate flag.
    /// </summary>
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_DisplayOnly = 0x00;
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_DisplayYesNo = 0x01;
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_KeyboardOnly = 0x02;
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_NoIo = 0x03;
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_KeyboardDisplay = 0x04;
    public const byte CsrBleConnection_IoCapabilityRsp_IoCapability_RejectRequest = 0x05;
    public const byte CsrBleConnection_IoCapabilityRsp_Mitm_MitmNotRequired = 0x00;
    public const byte CsrBleConnection_IoCapabilityRsp_Mitm_MitmRequired = 0x01;
    public const byte CsrBleConnection_IoCapabilityRsp_Mitm_MitmFlexible = 0x02;
    public const byte CsrBleConnection_IoCapabilityRsp_Bonding_False = 0x00;
    public const byte CsrBleConnection_IoCapabilityRsp_Bonding_True = 0x01;
    /// <summary>
    /// The KeyDistribution flags put initiator bits in the low byte and the responder bits in the
    /// same positions of the high byte. For example, InitiatorEncCentral | ResponderEncCentral =
    /// 0x0101, and adding both Id flags gives 0x0303.
    /// </summary>
    public const UInt16 CsrBleConnection_IoCapabilityRsp_KeyDistribution_KeyDistNone = 0x0000;
    public const UInt16 CsrBleConnection_IoCapabilityRsp_KeyDistribution_KeyDistResponderEncCentral = 0x0100;
    public const UInt16 CsrBleConnection_IoCapabilityRsp_KeyDistribution_KeyDistInitiatorEncCentral = 0x0001;
    public const UInt16 CsrBleConnection_IoCapabilityRsp_KeyDistribution_KeyDistResponderId = 0x0200;
    public const UInt16 CsrBleConnection_IoCapabilityRsp_KeyDistribution_KeyDistInitiatorId = 0x0002;
    /// <summary>
    /// OobData picks which OOB variant is announced in CsrBleConnectionIoCapabilityRsp. The hash
    /// and randomizer arrays themselves travel in that call's two length-prefixed fields.
    /// </summary>
    public const byte CsrBleConnection_IoCapabilityRsp_OobData_OobDataNone = 0x00;
    public const byte CsrBleConnection_IoCapabilityRsp_OobData_OobDataP192 = 0x01;
    public const byte CsrBleConnection_IoCapabilityRsp_OobData_OobDataP256 = 0x02;
    /// <summary>
    /// AddrType values for CsrBleConnectionConfigureLocalAddrReq. The named values are 0x00, 0x01,
    /// 0x03 and 0x04; no constant is defined for 0x02.
    /// </summary>
    public const byte CsrBleConnection_ConfigureLocalAddrReq_AddrType_WriteStatic = 0x00;
    public const byte CsrBleConnection_ConfigureLocalAddrReq_AddrType_GenerateStatic = 0x01;
    public const byte CsrBleConnection_ConfigureLocalAddrReq_AddrType_GenerateNonresolvable = 0x03;
    public const byte CsrBleConnection_ConfigureLocalAddrReq_AddrType_GenerateResolvable = 0x04;
    public const byte CsrBleConnection_ConfigureLocalAddrReq_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_ConfigureLocalAddrReq_BdAddrType_Random = 0x01;
    /// <summary>
    /// DeleteBonding is a SendAndReceive call, so its Status (0x00 = Success) comes back directly
    /// in the reply, not through an event.
    /// </summary>
    public const byte CsrBleConnection_DeleteBonding_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_DeleteBonding_BdAddrType_Random = 0x01;
    public const byte CsrBleConnection_DeleteBonding_Status_Success = 0x00;
    public const byte CsrBleConnection_DeleteBonding_Status_Failure = 0x01;
    public const byte CsrBleConnection_ConnectionParametersUpdateReq_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_ConnectionParametersUpdateReq_BdAddrType_Random = 0x01;
    public const byte CsrBleConnection_ConnectionReadRssi_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_ConnectionReadRssi_BdAddrType_Random = 0x01;
    /// <summary>
    /// These are the Result bytes of GetBdAddrFromCid and GetPublicAddress. 0x00 (False) means the
    /// address outputs that follow were not filled with a match.
    /// </summary>
    public const byte CsrBleConnection_GetBdAddrFromCid_Result_False = 0x00;
    public const byte CsrBleConnection_GetBdAddrFromCid_Result_True = 0x01;
    public const byte CsrBleConnection_GetBdAddrFromCid_BdAddrType_Public = 0x00;
    public const byte CsrBleConnection_GetBdAddrFromCid_BdAddrType_Random = 0x01;
    public const byte CsrBleConnection_GetPublicAddress_Result_False = 0x00;
    public const byte CsrBleConnection_GetPublicAddress_Result_True = 0x01;
    public const byte CsrGattClient_Connect_BdAddrType_Public = 0x00;
    public const byte CsrGattClient_Connect_BdAddrType_Random = 0x01;
    public const byte CsrGattClient_Connect_Type_BleMasterDirected = 0x01;
    public const byte CsrGattClient_Connect_Type_BleMasterWhitelist = 0x02;
    /// <summary>
    /// This is the Execute byte of CsrGattClientReliableWriteExecute: 0x00 is Store and 0x01 is
    /// Cancel.
    /// </summary>
    public const byte CsrGattClient_ReliableWriteExecute_Execute_Store = 0x00;
    public const byte CsrGattClient_ReliableWriteExecute_Execute_Cancel = 0x01;
    /// <summary>
    /// This value is a UInt16 because CsrGattClientIsReady reads a two-byte status. Compare against
    /// it as a 16-bit value.
    /// </summary>
    public const UInt16 CsrGattClient_IsReady_Status_Success = 0x0000;
    /// <summary>
    /// These are the Key bytes for CsrLedLedConfigure, 0x00 to 0x09; the Value byte sent with a key
    /// is interpreted per key. The reply Status is 0x01 (True) when the setting was accepted.
    /// </summary>
    public const byte CsrLed_LedConfigure_Key_LedEnable = 0x00;
    public const byte CsrLed_LedConfigure_Key_LedDutyCycle = 0x01;
    public const byte CsrLed_LedConfigure_Key_LedPeriod = 0x02;
    public const byte CsrLed_LedConfigure_Key_LedFlashEnable = 0x03;
    public const byte CsrLed_LedConfigure_Key_LedFlashRate = 0x04;
    public const byte CsrLed_LedConfigure_Key_LedFlashMaxHold = 0x05;
    public const byte CsrLed_LedConfigure_Key_LedFlashMinHold = 0x06;
    public const byte CsrLed_LedConfigure_Key_LedFlashSelInvert = 0x07;
    public const byte CsrLed_LedConfigure_Key_LedFlashSelDrive = 0x08;
    public const byte CsrLed_LedConfigure_Key_LedFlashSelTristate = 0x09;
    public const byte CsrLed_LedConfigure_Status_False = 0x00;
    public const byte CsrLed_LedConfigure_Status_True = 0x01;
    /// <summary>
    /// The single-byte Opcode_ constants restate the header values one byte at a time.
    /// OnNautilusEvent needs them because C# case labels must be compile-time constants, and the
    /// Opcodes_ arrays cannot be.
    /// </summary>
    const byte Opcode_protocol = 0x00;
    const byte Opcode_Info = 0x00;
    const byte Opcode_InfoPing = 0x00;
    const byte Opcode_InfoVendor = 0x01;
    const byte Opcode_InfoProduct = 0x02;
    const byte Opcode_InfoVersion = 0x03;
    const byte Opcode_InfoBoard = 0x04;
    const byte Opcode_InfoReadUniqueId = 0x05;
    const byte Opcode_InfoWriteUniqueId = 0x06;
    const byte Opcode_InfoName = 0x07;
    const byte Opcode_InfoProtocolVersion = 0x08;
    /// <summary>
    /// The group byte 0x83 is the first byte of every Opcodes_BtControl* array, and the outer
    /// switch in OnNautilusEvent uses it to route BtControl events.
    /// </summary>
    const byte Opcode_BtControl = 0x83;
    const byte Opcode_BtControlGetDeviceStatus = 0x00;
    const byte Opcode_BtControlGetLinkStatus = 0x01;
    const byte Opcode_BtControlGetBdAddr = 0x02;
    const byte Opcode_BtControlStartPairing = 0x03;
    const byte Opcode_BtControlCancelPairing = 0x04;
    const byte Opcode_BtControlClearPairings = 0x05;
    const byte Opcode_BtControlIsPaired = 0x08;
    const byte Opcode_BtControlConnect = 0x09;
    const byte Opcode_BtControlDisconnect = 0x0a;
    const byte Opcode_BtControlDfu = 0x0c;
    const byte Opcode_BtControlReadLocalOOBData = 0x0d;
    const byte Opcode_BtControlWriteRemoteOOBData = 0x0f;
    const byte Opcode_BtControlDut = 0x14;
    const byte Opcode_BtControlWriteRemoteSerialNumber = 0x15;
    const byte Opcode_BtControlSilent = 0x16;
    const byte Opcode_BtControlDebugControl = 0x17;
    const byte Opcode_BtControlTestVector = 0x19;
    /// <summary>
    /// These sub-opcodes are only ever received, in the BtControl branch of OnNautilusEvent. No
    /// method here sends them.
    /// </summary>
    const byte Opcode_BtControlPairingEnd = 0x07;
    const byte Opcode_BtControlLinkStatusChanged = 0x0b;
    const byte Opcode_BtControlLocalOOBDataReady = 0x0e;
    const byte Opcode_BtControlReady = 0x10;
    const byte Opcode_BtControlPanic = 0x11;
    const byte Opcode_BtControlFail = 0x12;
    const byte Opcode_BtControlRebootRequest = 0x13;
    const byte Opcode_BtControlDebugPrint = 0x18;
    const byte Opcode_Application = 0x81;
    const byte Opcode_ApplicationButtonEventFilter = 0x00;
    const byte Opcode_ApplicationCryptoGenerate = 0x01;
    const byte Opcode_ApplicationCryptoCompare = 0x02;
    const byte Opcode_ApplicationPsFreeCount = 0x03;
    const byte Opcode_ApplicationPsFlood = 0x04;
    const byte Opcode_DebugLogger = 0x0c;
    const byte Opcode_DebugLoggerCount = 0x00;
    const byte Opcode_DebugLoggerInfo = 0x01;
    const byte Opcode_DebugLoggerSourceCount = 0x02;
    const byte Opcode_DebugLoggerSourceInfo = 0x03;
    const byte Opcode_DebugLoggerTimeResolution = 0x04;
    const byte Opcode_DebugLoggerReadEntries = 0x05;
    const byte Opcode_DebugLoggerDeleteEntry = 0x06;
    const byte Opcode_DebugLoggerTime = 0x07;
    const byte Opcode_CsrBleConnection = 0x2a;
    const byte Opcode_CsrBleConnectionScanEnable = 0x01;
    const byte Opcode_CsrBleConnectionSetScanParametersReq = 0x02;
    const byte Opcode_CsrBleConnectionAddAdvertisingReportFilter = 0x04;
    const byte Opcode_CsrBleConnectionClearAdvertisingReportFilter = 0x05;
    const byte Opcode_CsrBleConnectionSetConnectionParametersReq = 0x07;
    const byte Opcode_CsrBleConnectionBleSecurityReq = 0x09;
    const byte Opcode_CsrBleConnectionConnectionParametersUpdateRsp = 0x0c;
    const byte Opcode_CsrBleConnectionIoCapabilityRsp = 0x0f;
    const byte Opcode_CsrBleConnectionConfigureLocalAddrReq = 0x11;
    const byte Opcode_CsrBleConnectionDeleteBonding = 0x13;
    const byte Opcode_CsrBleConnectionConnectionParametersUpdateReq = 0x14;
    const byte Opcode_CsrBleConnectionConnectionReadRssi = 0x16;
    const byte Opcode_CsrBleConnectionGetBdAddr = 0x18;
    const byte Opcode_CsrBleConnectionGetBdAddrFromCid = 0x19;
    const byte Opcode_CsrBleConnectionGetPublicAddress = 0x1a;
    /// <summary>
    /// These are the inbound BLE sub-opcodes matched in the CsrBleConnection branch of
    /// OnNautilusEvent; each one raises the event of the same name.
    /// </summary>
    const byte Opcode_CsrBleConnectionSetScanParametersCfm = 0x03;
    const byte Opcode_CsrBleConnectionAdvertiseReport = 0x06;
    const byte Opcode_CsrBleConnectionSetConnectionParametersCfm = 0x08;
    const byte Opcode_CsrBleConnectionBleSecurityCfm = 0x0a;
    const byte Opcode_CsrBleConnectionConnectionParametersUpdateInd = 0x0b;
    const byte Opcode_CsrBleConnectionSimplePairingComplete = 0x0d;
    const byte Opcode_CsrBleConnectionIoCapabilityReq = 0x0e;
    const byte Opcode_CsrBleConnectionIoCapabilityInd = 0x10;
    const byte Opcode_CsrBleConnectionConfigureLocalAddrCfm = 0x12;
    const byte Opcode_CsrBleConnectionConnectionParametersUpdateCfm = 0x15;
    const byte Opcode_CsrBleConnectionConnectionReadRssiCfm = 0x17;
    const byte Opcode_CsrBleConnectionAclOpenedInd = 0x1b;
    const byte Opcode_CsrBleConnectionAclClosedInd = 0x1c;
    const byte Opcode_CsrBleConnectionScanEnableCfm = 0x1d;
    const byte Opcode_CsrGattClient = 0x2b;
    const byte Opcode_CsrGattClientConnect = 0x01;
    const byte Opcode_CsrGattClientDisconnect = 0x03;
    const byte Opcode_CsrGattClientExchangeMtuReq = 0x05;
    const byte Opcode_CsrGattClientDiscoverAllPrimaryServices = 0x07;
    const byte Opcode_CsrGattClientDiscoverPrimaryServicesByUuid = 0x09;
    const byte Opcode_CsrGattClientFindIncludedServices = 0x0a;
    const byte Opcode_CsrGattClientDiscoverAllCharacteristics = 0x0b;
    const byte Opcode_CsrGattClientDiscoverCharacteristicsByUuid = 0x0c;
    const byte Opcode_CsrGattClientDiscoverAllCharacteristicDescriptors = 0x0e;
    const byte Opcode_CsrGattClientReadCharacteristic = 0x10;
    const byte Opcode_CsrGattClientReadCharacteristicByUuid = 0x11;
    const byte Opcode_CsrGattClientReadLongCharacteristic = 0x13;
    const byte Opcode_CsrGattClientReadMultipleCharacteristic = 0x15;
    const byte Opcode_CsrGattClientWriteCharacteristic = 0x17;
    const byte Opcode_CsrGattClientWriteLongCharacteristic = 0x19;
    const byte Opcode_CsrGattClientWriteWithoutResponse = 0x1a;
    const byte Opcode_CsrGattClientSignedWriteWithoutResponse = 0x1b;
    const byte Opcode_CsrGattClientReliableWritePrepare = 0x1c;
    const byte Opcode_CsrGattClientReliableWriteExecute = 0x1d;
    const byte Opcode_CsrGattClientGetConnections = 0x20;
    const byte Opcode_CsrGattClientGetCapabilities = 0x21;
    const byte Opcode_CsrGattClientReadLongCharacteristicOffset = 0x22;
    const byte Opcode_CsrGattClientIsReady = 0x24;
    /// <summary>
    /// These are the inbound GATT sub-opcodes matched in the CsrGattClient branch of
    /// OnNautilusEvent; each one raises the event of the same name.
    /// </summary>
    const byte Opcode_CsrGattClientConnected = 0x02;
    const byte Opcode_CsrGattClientDisconnected = 0x04;
    const byte Opcode_CsrGattClientExchangeMtuRsp = 0x06;
    const byte Opcode_CsrGattClientServiceDiscovered = 0x08;
    const byte Opcode_CsrGattClientCharacteristicDiscovered = 0x0d;
    const byte Opcode_CsrGattClientDescriptorDiscovered = 0x0f;
    const byte Opcode_CsrGattClientCharacteristicValueRead = 0x12;
    const byte Opcode_CsrGattClientCharacteristicValueReadLong = 0x14;
    const byte Opcode_CsrGattClientMultipleCharacteristicValueRead = 0x16;
    const byte Opcode_CsrGattClientCharacteristicWritten = 0x18;
    const byte Opcode_CsrGattClientNotification = 0x1e;
    const byte Opcode_CsrGattClientIndication = 0x1f;
    const byte Opcode_CsrGattClientReady = 0x23;
    const byte Opcode_CsrLed = 0x2c;
    const byte Opcode_CsrLedLedConfigure = 0x02;
    /// <summary>
    /// Each LengthRecv_ value equals the bytes its method parses from the reply, for example
    /// InfoVersion reads four single bytes, hence 4. A value of 0 means the reply carries no
    /// payload and nothing is parsed.
    /// </summary>
    const int LengthRecv_InfoPing = 0;
    const int LengthRecv_InfoVendor = 16;
    const int LengthRecv_InfoProduct = 16;
    const int LengthRecv_InfoVersion = 4;
    const int LengthRecv_InfoBoard = 32;
    const int LengthRecv_InfoReadUniqueId = 16;
    const int LengthRecv_InfoWriteUniqueId = 1;
    const int LengthRecv_InfoName = 32;
    const int LengthRecv_InfoProtocolVersion = 3;
    const int LengthRecv_BtControlGetDeviceStatus = 1;
    const int LengthRecv_BtControlGetLinkStatus = 2;
    const int LengthRecv_BtControlGetBdAddr = 6;
    const int LengthRecv_BtControlStartPairing = 1;
    const int LengthRecv_BtControlCancelPairing = 1;
    const int LengthRecv_BtControlClearPairings = 1;
    /// <summary>
    /// This value is 11 because BtControlIsPaired reads a 1-byte Status, a 4-byte UInt32 Serial and
    /// a 6-byte BdAddr: 1 + 4 + 6 = 11.
    /// </summary>
    const int LengthRecv_BtControlIsPaired = 11;
    const int LengthRecv_BtControlConnect = 1;
    const int LengthRecv_BtControlDisconnect = 0;
    const int LengthRecv_BtControlDfu = 1;
    const int LengthRecv_BtControlReadLocalOOBData = 0;
    const int LengthRecv_BtControlWriteRemoteOOBData = 0;
    const int LengthRecv_BtControlDut = 0;
    const int LengthRecv_BtControlWriteRemoteSerialNumber = 0;
    const int LengthRecv_BtControlSilent = 1;
    const int LengthRecv_BtControlDebugControl = 1;
    const int LengthRecv_BtControlTestVector = 1;
    const int LengthRecv_ApplicationButtonEventFilter = 1;
    const int LengthRecv_ApplicationCryptoGenerate = 16;
    const int LengthRecv_ApplicationCryptoCompare = 1;
    const int LengthRecv_ApplicationPsFreeCount = 2;
    const int LengthRecv_ApplicationPsFlood = 0;
    const int LengthRecv_DebugLoggerCount = 1;
    const int LengthRecv_DebugLoggerInfo = 32;
    const int LengthRecv_DebugLoggerSourceCount = 1;
    const int LengthRecv_DebugLoggerSourceInfo = 32;
    const int LengthRecv_DebugLoggerTimeResolution = 4;
    /// <summary>
    /// This value is 258 because DebugLoggerReadEntries reads a fixed 256-byte Data block, then one
    /// Entries byte, then one Status byte.
    /// </summary>
    const int LengthRecv_DebugLoggerReadEntries = 258;
    const int LengthRecv_DebugLoggerDeleteEntry = 1;
    const int LengthRecv_DebugLoggerTime = 4;
    const int LengthRecv_CsrBleConnectionScanEnable = 0;
    const int LengthRecv_CsrBleConnectionSetScanParametersReq = 0;
    const int LengthRecv_CsrBleConnectionAddAdvertisingReportFilter = 1;
    const int LengthRecv_CsrBleConnectionClearAdvertisingReportFilter = 0;
    const int LengthRecv_CsrBleConnectionSetConnectionParametersReq = 0;
    const int LengthRecv_CsrBleConnectionBleSecurityReq = 0;
    const int LengthRecv_CsrBleConnectionConnectionParametersUpdateRsp = 0;
    const int LengthRecv_CsrBleConnectionIoCapabilityRsp = 0;
    const int LengthRecv_CsrBleConnectionConfigureLocalAddrReq = 0;
    const int LengthRecv_CsrBleConnectionDeleteBonding = 1;
    const int LengthRecv_CsrBleConnectionConnectionParametersUpdateReq = 0;
    const int LengthRecv_CsrBleConnectionConnectionReadRssi = 0;
    const int LengthRecv_CsrBleConnectionGetBdAddr = 6;
    /// <summary>
    /// GetBdAddrFromCid reads Result (1) + BdAddrType (1) + BdAddr (6) = 8. GetPublicAddress below
    /// reads Result (1) + PublicBdAddr (6) = 7.
    /// </summary>
    const int LengthRecv_CsrBleConnectionGetBdAddrFromCid = 8;
    const int LengthRecv_CsrBleConnectionGetPublicAddress = 7;
    const int LengthRecv_CsrGattClientConnect = 0;
    const int LengthRecv_CsrGattClientDisconnect = 0;
    const int LengthRecv_CsrGattClientExchangeMtuReq = 0;
    const int LengthRecv_CsrGattClientDiscoverAllPrimaryServices = 0;
    const int LengthRecv_CsrGattClientDiscoverPrimaryServicesByUuid = 0;
    const int LengthRecv_CsrGattClientFindIncludedServices = 0;
    const int LengthRecv_CsrGattClientDiscoverAllCharacteristics = 0;
    const int LengthRecv_CsrGattClientDiscoverCharacteristicsByUuid = 0;
    const int LengthRecv_CsrGattClientDiscoverAllCharacteristicDescriptors = 0;
    const int LengthRecv_CsrGattClientReadCharacteristic = 0;
    const int LengthRecv_CsrGattClientReadCharacteristicByUuid = 0;
    const int LengthRecv_CsrGattClientReadLongCharacteristic = 0;
    const int LengthRecv_CsrGattClientReadMultipleCharacteristic = 0;
    const int LengthRecv_CsrGattClientWriteCharacteristic = 0;
    const int LengthRecv_CsrGattClientWriteLongCharacteristic = 0;
    const int LengthRecv_CsrGattClientWriteWithoutResponse = 0;
    const int LengthRecv_CsrGattClientSignedWriteWithoutResponse = 0;
    const int LengthRecv_CsrGattClientReliableWritePrepare = 0;
    const int LengthRecv_CsrGattClientReliableWriteExecute = 0;
    const int LengthRecv_CsrGattClientGetConnections = 91;
    const int LengthRecv_CsrGattClientGetCapabilities = 2;
    const int LengthRecv_CsrGattClientReadLongCharacteristicOffset = 0;
    const int LengthRecv_CsrGattClientIsReady = 2;
    const int LengthRecv_CsrLedLedConfigure = 1;
    /// <summary>
    /// The endpoint is handed straight to the base class, which performs all sending and receiving.
    /// The constructor itself sets no state.
    /// </summary>
    public LeylineProxyProtocolCore(ProtocolEndpoint e) : base(e)
    {
    }
    /// <summary>
    /// These three methods return the protocol version compiled into this class. They follow the
    /// same order (Nautilus, Major, Minor) as the three bytes InfoProtocolVersion reads from the
    /// device: 0x01, 0x02 and 0x10.
    /// </summary>
    public byte PROTOCOL_VERSION_NAUTILUS()
    {
      return 0x01;
    }
    public byte PROTOCOL_VERSION_MAJOR()
    {
      return 0x02;
    }
    public byte PROTOCOL_VERSION_MINOR()
    {
      return 0x10;
    }
    /// <summary>
    /// This command sends only the two header bytes and expects an empty reply, so true just means
    /// SendAndReceive reported success.
    /// </summary>
    public virtual bool InfoPing()
    {
      // Each SendAndReceive method follows the same pattern. It takes its header array and
      // expected reply length from the static tables, so changing a command's reply layout means
      // changing both the parser below and its LengthRecv_ constant.
      var Opcode = Opcodes_InfoPing;
      var r_len = LengthRecv_InfoPing;

      // Building the ByteStream from the header array makes those two bytes the start of the
      // message. Any arguments are then appended by Put in the order the device expects.
      var m = new ByteStream(Opcode);

      ByteStream r;
      // SendAndReceive is given the header and the expected length along with the message. If it
      // returns false, no reply is parsed and the out values keep their defaults.
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This method reads a 16-character vendor name, matching LengthRecv_InfoVendor.
    /// </summary>
    public virtual bool InfoVendor(out char[] VendorName)
    {
      // C# requires every out parameter to be assigned before any return. Setting null here first
      // means that every false return hands the caller null.
      VendorName = null;
      var Opcode = Opcodes_InfoVendor;
      var r_len = LengthRecv_InfoVendor;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        // Any exception thrown while reading the reply is caught and turned into a false return.
        // Values already assigned before the exception stay in the out parameters.
        try
        {
          VendorName = r.GetChar(16);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads the product name in the same 16-character layout as InfoVendor.
    /// </summary>
    public virtual bool InfoProduct(out char[] ProductName)
    {
      ProductName = null;
      var Opcode = Opcodes_InfoProduct;
      var r_len = LengthRecv_InfoProduct;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          ProductName = r.GetChar(16);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The four bytes are read in the order Mode, Major, Minor, Build. If reading stops partway,
    /// the earlier outputs keep their values even though the method returns false, so callers
    /// should ignore all outputs on false.
    /// </summary>
    public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build)
    {
      Mode = 0;
      Major = 0;
      Minor = 0;
      Build = 0;
      var Opcode = Opcodes_InfoVersion;
      var r_len = LengthRecv_InfoVersion;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          // Mode can be matched against the Info_Version_Mode_* constants (Loader, Application,
          // Service).
          Mode = r.GetByte();
          Major = r.GetByte();
          Minor = r.GetByte();
          Build = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads a 32-character board name, matching LengthRecv_InfoBoard.
    /// </summary>
    public virtual bool InfoBoard(out char[] BoardName)
    {
      BoardName = null;
      var Opcode = Opcodes_InfoBoard;
      var r_len = LengthRecv_InfoBoard;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          BoardName = r.GetChar(32);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads the Id as 16 raw bytes, the same width InfoWriteUniqueId sends.
    /// </summary>
    public virtual bool InfoReadUniqueId(out byte[] Id)
    {
      Id = null;
      var Opcode = Opcodes_InfoReadUniqueId;
      var r_len = LengthRecv_InfoReadUniqueId;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Id = r.GetByte(16);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The Id is written as exactly 16 bytes with no length prefix, the same width InfoReadUniqueId
    /// returns. The one-byte reply uses 0x01 for success (Info_WriteUniqueId_Status_Success).
    /// </summary>
    public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_InfoWriteUniqueId;
      var r_len = LengthRecv_InfoWriteUniqueId;

      var m = new ByteStream(Opcode);
      m.Put(Id, 16);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads a 32-character name with the same shape as InfoBoard, but uses sub-opcode
    /// 0x07.
    /// </summary>
    public virtual bool InfoName(out char[] Name)
    {
      Name = null;
      var Opcode = Opcodes_InfoName;
      var r_len = LengthRecv_InfoName;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Name = r.GetChar(32);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The three reply bytes line up with PROTOCOL_VERSION_NAUTILUS, _MAJOR and _MINOR, so this
    /// class's version can be compared with the device's field by field.
    /// </summary>
    public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor)
    {
      Nautilus = 0;
      Major = 0;
      Minor = 0;
      var Opcode = Opcodes_InfoProtocolVersion;
      var r_len = LengthRecv_InfoProtocolVersion;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Nautilus = r.GetByte();
          Major = r.GetByte();
          Minor = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads one status byte; 0x00 means success
    /// (BtControl_GetDeviceStatus_Status_Success).
    /// </summary>
    public virtual bool BtControlGetDeviceStatus(out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlGetDeviceStatus;
      var r_len = LengthRecv_BtControlGetDeviceStatus;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The reply is two bytes: Connected (0x00 or 0x01, per BtControl_GetLinkStatus_Connected_*)
    /// followed by LinkQuality, which is passed on unscaled.
    /// </summary>
    public virtual bool BtControlGetLinkStatus(out byte Connected, out byte LinkQuality)
    {
      Connected = 0;
      LinkQuality = 0;
      var Opcode = Opcodes_BtControlGetLinkStatus;
      var r_len = LengthRecv_BtControlGetLinkStatus;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Connected = r.GetByte();
          LinkQuality = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method reads the 6-byte device address. The reply carries no address-type byte.
    /// </summary>
    public virtual bool BtControlGetBdAddr(out byte[] BdAddr)
    {
      BdAddr = null;
      var Opcode = Opcodes_BtControlGetBdAddr;
      var r_len = LengthRecv_BtControlGetBdAddr;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          BdAddr = r.GetByte(6);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The request payload is the Type byte (Normal 0x00 or Oob 0x01) followed by a fixed 6-byte
    /// BdAddr, for 7 bytes after the header. The reply Status uses 0x00 for success.
    /// </summary>
    public virtual bool BtControlStartPairing(byte Type, byte[] BdAddr, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlStartPairing;
      var r_len = LengthRecv_BtControlStartPairing;

      var m = new ByteStream(Opcode);
      m.Put(Type);
      m.Put(BdAddr, 6);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends the header alone and reads a one-byte Status, where 0x00 means success.
    /// </summary>
    public virtual bool BtControlCancelPairing(out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlCancelPairing;
      var r_len = LengthRecv_BtControlCancelPairing;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method has the same shape as BtControlCancelPairing, using sub-opcode 0x05 instead of
    /// 0x04.
    /// </summary>
    public virtual bool BtControlClearPairings(out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlClearPairings;
      var r_len = LengthRecv_BtControlClearPairings;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The fields are read in wire order: Status (1 byte), Serial (4-byte UInt32), then BdAddr (6
    /// bytes). Status 0x00 means Paired, so a zero here is the positive answer.
    /// </summary>
    public virtual bool BtControlIsPaired(out byte Status, out UInt32 Serial, out byte[] BdAddr)
    {
      Status = 0;
      Serial = 0;
      BdAddr = null;
      var Opcode = Opcodes_BtControlIsPaired;
      var r_len = LengthRecv_BtControlIsPaired;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
          Serial = r.GetUInt();
          BdAddr = r.GetByte(6);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The one-byte Status is one of four BtControl_Connect_Status_* values. The call only reports
    /// that status and returns at once.
    /// </summary>
    public virtual bool BtControlConnect(out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlConnect;
      var r_len = LengthRecv_BtControlConnect;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The reply length is 0, so true only means an empty acknowledgement arrived.
    /// </summary>
    public virtual bool BtControlDisconnect()
    {
      var Opcode = Opcodes_BtControlDisconnect;
      var r_len = LengthRecv_BtControlDisconnect;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This method sends the header alone and reads a one-byte Status, where 0x00 means success.
    /// </summary>
    public virtual bool BtControlDfu(out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlDfu;
      var r_len = LengthRecv_BtControlDfu;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This call gets back an empty reply. In this class, a HashC/RandomizerR pair from the device
    /// is decoded only in the BtControlLocalOOBDataReady event branch of OnNautilusEvent.
    /// </summary>
    public virtual bool BtControlReadLocalOOBData()
    {
      var Opcode = Opcodes_BtControlReadLocalOOBData;
      var r_len = LengthRecv_BtControlReadLocalOOBData;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This method sends two fixed 16-byte fields, HashC then RandomizerR, with no length prefixes,
    /// for 32 payload bytes. These are the same widths the LocalOOBDataReady event decodes.
    /// </summary>
    public virtual bool BtControlWriteRemoteOOBData(byte[] HashC, byte[] RandomizerR)
    {
      var Opcode = Opcodes_BtControlWriteRemoteOOBData;
      var r_len = LengthRecv_BtControlWriteRemoteOOBData;

      var m = new ByteStream(Opcode);
      m.Put(HashC, 16);
      m.Put(RandomizerR, 16);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    public virtual bool BtControlDut()
    {
      var Opcode = Opcodes_BtControlDut;
      var r_len = LengthRecv_BtControlDut;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// The serial number is appended through the UInt32 overload of Put, and the device replies
    /// with no payload.
    /// </summary>
    public virtual bool BtControlWriteRemoteSerialNumber(UInt32 SerialNumber)
    {
      var Opcode = Opcodes_BtControlWriteRemoteSerialNumber;
      var r_len = LengthRecv_BtControlWriteRemoteSerialNumber;

      var m = new ByteStream(Opcode);
      m.Put(SerialNumber);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// Silence is BtControl_Silent_Silence_True (0x01) or _False (0x00), and the Status reply uses
    /// 0x00 for success.
    /// </summary>
    public virtual bool BtControlSilent(byte Silence, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlSilent;
      var r_len = LengthRecv_BtControlSilent;

      var m = new ByteStream(Opcode);
      m.Put(Silence);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// DebugLevel goes out through the UInt16 overload of Put, so any OR of the
    /// BtControl_DebugControl_DebugLevel_* bits fits. The reply status uses 0x00 for success.
    /// </summary>
    public virtual bool BtControlDebugControl(UInt16 DebugLevel, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlDebugControl;
      var r_len = LengthRecv_BtControlDebugControl;

      var m = new ByteStream(Opcode);
      m.Put(DebugLevel);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// TestVector is sent as a UInt16, and the one-byte status uses 0x00 for Success.
    /// </summary>
    public virtual bool BtControlTestVector(UInt16 TestVector, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_BtControlTestVector;
      var r_len = LengthRecv_BtControlTestVector;

      var m = new ByteStream(Opcode);
      m.Put(TestVector);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Mode is Normal (0x00) or Ignore (0x01). In the Status reply, 0x01 means success.
    /// </summary>
    public virtual bool ApplicationButtonEventFilter(byte Mode, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_ApplicationButtonEventFilter;
      var r_len = LengthRecv_ApplicationButtonEventFilter;

      var m = new ByteStream(Opcode);
      m.Put(Mode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The payload is KeyIndex (1) + ClientChallenge (16) + ServerChallenge (16) = 33 bytes after
    /// the header. Both challenges are fixed-width with no length prefix. The reply is a 16-byte
    /// ClientResponse.
    /// </summary>
    public virtual bool ApplicationCryptoGenerate(byte KeyIndex, byte[] ClientChallenge, byte[] ServerChallenge, out byte[] ClientResponse)
    {
      ClientResponse = null;
      var Opcode = Opcodes_ApplicationCryptoGenerate;
      var r_len = LengthRecv_ApplicationCryptoGenerate;

      var m = new ByteStream(Opcode);
      m.Put(KeyIndex);
      m.Put(ClientChallenge, 16);
      m.Put(ServerChallenge, 16);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          ClientResponse = r.GetByte(16);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The payload adds a 16-byte ServerResponse to the ApplicationCryptoGenerate layout: 1 + 16 +
    /// 16 + 16 = 49 bytes. The single reply byte is 0x01 when they match.
    /// </summary>
    public virtual bool ApplicationCryptoCompare(byte KeyIndex, byte[] ClientChallenge, byte[] ServerChallenge, byte[] ServerResponse, out byte Matches)
    {
      Matches = 0;
      var Opcode = Opcodes_ApplicationCryptoCompare;
      var r_len = LengthRecv_ApplicationCryptoCompare;

      var m = new ByteStream(Opcode);
      m.Put(KeyIndex);
      m.Put(ClientChallenge, 16);
      m.Put(ServerChallenge, 16);
      m.Put(ServerResponse, 16);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Matches = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Size goes out as a UInt16, and the reply is one UInt16 read with GetUShort, which is why
    /// LengthRecv is 2.
    /// </summary>
    public virtual bool ApplicationPsFreeCount(UInt16 Size, out UInt16 FreeCount)
    {
      FreeCount = 0;
      var Opcode = Opcodes_ApplicationPsFreeCount;
      var r_len = LengthRecv_ApplicationPsFreeCount;

      var m = new ByteStream(Opcode);
      m.Put(Size);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          FreeCount = r.GetUShort();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends the header alone and expects an empty reply.
    /// </summary>
    public virtual bool ApplicationPsFlood()
    {
      var Opcode = Opcodes_ApplicationPsFlood;
      var r_len = LengthRecv_ApplicationPsFlood;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This method sends the header alone and reads one count byte back.
    /// </summary>
    public virtual bool DebugLoggerCount(out byte Count)
    {
      Count = 0;
      var Opcode = Opcodes_DebugLoggerCount;
      var r_len = LengthRecv_DebugLoggerCount;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Count = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The logger Id selects which logger to describe; the reply is a 32-character descriptor.
    /// </summary>
    public virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor)
    {
      Descriptor = null;
      var Opcode = Opcodes_DebugLoggerInfo;
      var r_len = LengthRecv_DebugLoggerInfo;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Descriptor = r.GetChar(32);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends the logger Id and reads back one byte, the number of sources for that
    /// logger.
    /// </summary>
    public virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount)
    {
      SourceCount = 0;
      var Opcode = Opcodes_DebugLoggerSourceCount;
      var r_len = LengthRecv_DebugLoggerSourceCount;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          SourceCount = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends two bytes, logger Id then SourceId, and gets back a 32-character
    /// descriptor of the same width as DebugLoggerInfo.
    /// </summary>
    public virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor)
    {
      Descriptor = null;
      var Opcode = Opcodes_DebugLoggerSourceInfo;
      var r_len = LengthRecv_DebugLoggerSourceInfo;

      var m = new ByteStream(Opcode);
      m.Put(Id);
      m.Put(SourceId);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Descriptor = r.GetChar(32);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The reply is a 4-byte UInt32 read with GetUInt, the number of ticks per second for the
    /// chosen logger.
    /// </summary>
    public virtual bool DebugLoggerTimeResolution(byte Id, out UInt32 TicksPerSecond)
    {
      TicksPerSecond = 0;
      var Opcode = Opcodes_DebugLoggerTimeResolution;
      var r_len = LengthRecv_DebugLoggerTimeResolution;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          TicksPerSecond = r.GetUInt();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Data is always read as a full 256-byte block, whatever the number of Entries. Entries and
    /// Status come after the block. Status (DebugLogger_ReadEntries_Status_*) tells whether the
    /// block is empty, valid, incomplete, or the Id was bad.
    /// </summary>
    public virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte Status)
    {
      Data = null;
      Entries = 0;
      Status = 0;
      var Opcode = Opcodes_DebugLoggerReadEntries;
      var r_len = LengthRecv_DebugLoggerReadEntries;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Data = r.GetByte(256);
          Entries = r.GetByte();
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends the logger Id and reads a one-byte status, where 0x01 means an entry was
    /// deleted and 0x00 means the log was empty.
    /// </summary>
    public virtual bool DebugLoggerDeleteEntry(byte Id, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_DebugLoggerDeleteEntry;
      var r_len = LengthRecv_DebugLoggerDeleteEntry;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The logger time comes back as a UInt32 in the units given by DebugLoggerTimeResolution.
    /// </summary>
    public virtual bool DebugLoggerTime(byte Id, out UInt32 Time)
    {
      Time = 0;
      var Opcode = Opcodes_DebugLoggerTime;
      var r_len = LengthRecv_DebugLoggerTime;

      var m = new ByteStream(Opcode);
      m.Put(Id);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Time = r.GetUInt();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Unlike most CsrBleConnection requests, this one goes through SendAndReceive and waits for a
    /// reply, which carries no payload.
    /// </summary>
    public virtual bool CsrBleConnectionScanEnable(byte Enable)
    {
      var Opcode = Opcodes_CsrBleConnectionScanEnable;
      var r_len = LengthRecv_CsrBleConnectionScanEnable;

      var m = new ByteStream(Opcode);
      m.Put(Enable);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This request uses Send only: it returns as soon as the message is handed off and never reads
    /// a reply. The payload is three flag bytes followed by two UInt16 values, ScanInterval then
    /// ScanWindow.
    /// </summary>
    public virtual bool CsrBleConnectionSetScanParametersReq(byte ActiveEnabled, byte RandomOwnAddress, byte WhiteListOnly, UInt16 ScanInterval, UInt16 ScanWindow)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionSetScanParametersReq);
      m.Put(ActiveEnabled);
      m.Put(RandomOwnAddress);
      m.Put(WhiteListOnly);
      m.Put(ScanInterval);
      m.Put(ScanWindow);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The pattern is sent as a count byte followed by that many bytes, capped at 31. For example,
    /// a 40-byte Pattern goes out as count 31 plus its first 31 bytes, and the method still returns
    /// true. A null Pattern throws at Pattern.Length before anything is sent, and that exception is
    /// not caught.
    /// </summary>
    public virtual bool CsrBleConnectionAddAdvertisingReportFilter(byte AdType, UInt16 Interval, byte[] Pattern, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_CsrBleConnectionAddAdvertisingReportFilter;
      var r_len = LengthRecv_CsrBleConnectionAddAdvertisingReportFilter;

      var m = new ByteStream(Opcode);
      m.Put(AdType);
      m.Put(Interval);
      // The same Min result is used for the count byte and for the slice length, so the prefix
      // always equals the number of pattern bytes that follow.
      m.Put((byte)System.Math.Min(Pattern.Length, 31));
      m.Put(Pattern, System.Math.Min(Pattern.Length, 31));

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    public virtual bool CsrBleConnectionClearAdvertisingReportFilter()
    {
      var Opcode = Opcodes_CsrBleConnectionClearAdvertisingReportFilter;
      var r_len = LengthRecv_CsrBleConnectionClearAdvertisingReportFilter;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request with eleven fields in fixed order: ten UInt16 values from
    /// ScanInterval to SupervisionTimeoutMax, then the OwnAddressType byte. The order of the
    /// arguments is the order on the wire.
    /// </summary>
    public virtual bool CsrBleConnectionSetConnectionParametersReq(UInt16 ScanInterval, UInt16 ScanWindow, UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency, UInt16 SupervisionTimeout, UInt16 ConnAttemptTimeout, UInt16 ConnLatencyMax, UInt16 SupervisionTimeoutMin, UInt16 SupervisionTimeoutMax, byte OwnAddressType)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionSetConnectionParametersReq);
      m.Put(ScanInterval);
      m.Put(ScanWindow);
      m.Put(ConnIntervalMin);
      m.Put(ConnIntervalMax);
      m.Put(ConnLatency);
      m.Put(SupervisionTimeout);
      m.Put(ConnAttemptTimeout);
      m.Put(ConnLatencyMax);
      m.Put(SupervisionTimeoutMin);
      m.Put(SupervisionTimeoutMax);
      m.Put(OwnAddressType);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request: BdAddrType, a fixed 6-byte BdAddr, the Security level (0x00 to
    /// 0x03), then ConnType. The bool reports only whether the send succeeded.
    /// </summary>
    public virtual bool CsrBleConnectionBleSecurityReq(byte BdAddrType, byte[] BdAddr, byte Security, byte ConnType)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionBleSecurityReq);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);
      m.Put(Security);
      m.Put(ConnType);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request. Its field order (BdAddrType, BdAddr, Id, the four connection
    /// values) matches the ConnectionParametersUpdateInd event decoded in OnNautilusEvent, with
    /// AcceptUpdate added in front.
    /// </summary>
    public virtual bool CsrBleConnectionConnectionParametersUpdateRsp(byte AcceptUpdate, byte BdAddrType, byte[] BdAddr, UInt16 Id, UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency, UInt16 SupervisionTimeout)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionConnectionParametersUpdateRsp);
      m.Put(AcceptUpdate);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);
      m.Put(Id);
      m.Put(ConnIntervalMin);
      m.Put(ConnIntervalMax);
      m.Put(ConnLatency);
      m.Put(SupervisionTimeout);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request. OobHashC and OobRandR are each sent as a count byte followed by
    /// up to 32 bytes. Empty arrays produce a count of 0 and no bytes, while a null array throws at
    /// .Length before sending.
    /// </summary>
    public virtual bool CsrBleConnectionIoCapabilityRsp(byte BdAddrType, byte[] BdAddr, byte IoCapability, byte Mitm, byte Bonding, UInt16 KeyDistribution, byte OobData, byte[] OobHashC, byte[] OobRandR)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionIoCapabilityRsp);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);
      m.Put(IoCapability);
      m.Put(Mitm);
      m.Put(Bonding);
      m.Put(KeyDistribution);
      m.Put(OobData);
      // The cap of 32 keeps the prefix within one byte and limits what is sent. For example, a
      // 40-byte OobHashC goes out as count 32 plus 32 bytes.
      m.Put((byte)System.Math.Min(OobHashC.Length, 32));
      m.Put(OobHashC, System.Math.Min(OobHashC.Length, 32));
      m.Put((byte)System.Math.Min(OobRandR.Length, 32));
      m.Put(OobRandR, System.Math.Min(OobRandR.Length, 32));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request. BdAddr is always 6 bytes, even for the AddrType values whose
    /// names say Generate.
    /// </summary>
    public virtual bool CsrBleConnectionConfigureLocalAddrReq(byte AddrType, byte BdAddrType, byte[] BdAddr)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionConfigureLocalAddrReq);
      m.Put(AddrType);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Unlike the other bonding and security calls, this one waits for a reply. It sends BdAddrType
    /// plus a 6-byte BdAddr and reads a one-byte Status, where 0x00 means Success.
    /// </summary>
    public virtual bool CsrBleConnectionDeleteBonding(byte BdAddrType, byte[] BdAddr, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_CsrBleConnectionDeleteBonding;
      var r_len = LengthRecv_CsrBleConnectionDeleteBonding;

      var m = new ByteStream(Opcode);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request: the address fields, then six UInt16 values from ConnIntervalMin
    /// to ConnEventMax, in argument order.
    /// </summary>
    public virtual bool CsrBleConnectionConnectionParametersUpdateReq(byte BdAddrType, byte[] BdAddr, UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency, UInt16 SupervisionTimeout, UInt16 ConnEventMin, UInt16 ConnEventMax)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionConnectionParametersUpdateReq);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);
      m.Put(ConnIntervalMin);
      m.Put(ConnIntervalMax);
      m.Put(ConnLatency);
      m.Put(SupervisionTimeout);
      m.Put(ConnEventMin);
      m.Put(ConnEventMax);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request, so no RSSI comes back from this method. In this class, RSSI
    /// values are decoded only in the ConnectionReadRssiCfm event branch, which reads them as
    /// signed bytes.
    /// </summary>
    public virtual bool CsrBleConnectionConnectionReadRssi(byte BdAddrType, byte[] BdAddr)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrBleConnectionConnectionReadRssi);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The reply has the same 6-byte shape as BtControlGetBdAddr but is requested under group 0x2a,
    /// sub-opcode 0x18.
    /// </summary>
    public virtual bool CsrBleConnectionGetBdAddr(out byte[] BdAddr)
    {
      BdAddr = null;
      var Opcode = Opcodes_CsrBleConnectionGetBdAddr;
      var r_len = LengthRecv_CsrBleConnectionGetBdAddr;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          BdAddr = r.GetByte(6);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Cid goes out as a UInt16, and the reply is read as Result, BdAddrType, then 6 address bytes,
    /// 8 in all. Result 0x00 (False) means the address outputs carry no match.
    /// </summary>
    public virtual bool CsrBleConnectionGetBdAddrFromCid(UInt16 Cid, out byte Result, out byte BdAddrType, out byte[] BdAddr)
    {
      Result = 0;
      BdAddrType = 0;
      BdAddr = null;
      var Opcode = Opcodes_CsrBleConnectionGetBdAddrFromCid;
      var r_len = LengthRecv_CsrBleConnectionGetBdAddrFromCid;

      var m = new ByteStream(Opcode);
      m.Put(Cid);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Result = r.GetByte();
          BdAddrType = r.GetByte();
          BdAddr = r.GetByte(6);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends a fixed 6-byte random address and reads back Result plus a 6-byte public
    /// address, 7 bytes in all.
    /// </summary>
    public virtual bool CsrBleConnectionGetPublicAddress(byte[] RandomBdAddr, out byte Result, out byte[] PublicBdAddr)
    {
      Result = 0;
      PublicBdAddr = null;
      var Opcode = Opcodes_CsrBleConnectionGetPublicAddress;
      var r_len = LengthRecv_CsrBleConnectionGetPublicAddress;

      var m = new ByteStream(Opcode);
      m.Put(RandomBdAddr, 6);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Result = r.GetByte();
          PublicBdAddr = r.GetByte(6);
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This is a Send-only request: BdAddrType, a 6-byte BdAddr, Type (BleMasterDirected 0x01 or
    /// BleMasterWhitelist 0x02) and a one-byte Timeout. The method returns once the send is done;
    /// the Cid used by later GATT calls is delivered in the CsrGattClientConnected event.
    /// </summary>
    public virtual bool CsrGattClientConnect(byte BdAddrType, byte[] BdAddr, byte Type, byte Timeout)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientConnect);
      m.Put(BdAddrType);
      m.Put(BdAddr, 6);
      m.Put(Type);
      m.Put(Timeout);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Every GATT request from here on except GetConnections, GetCapabilities and IsReady is
    /// Send-only. Each one puts the UInt16 Cid right after the header.
    /// </summary>
    public virtual bool CsrGattClientDisconnect(UInt16 Cid)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDisconnect);
      m.Put(Cid);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends Cid and the requested Mtu as two UInt16 values. The negotiated value is
    /// not returned here; the CsrGattClientExchangeMtuRsp event carries a RemoteMtu field.
    /// </summary>
    public virtual bool CsrGattClientExchangeMtuReq(UInt16 Cid, UInt16 Mtu)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientExchangeMtuReq);
      m.Put(Cid);
      m.Put(Mtu);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends only the Cid. Each discovered service is reported through the
    /// CsrGattClientServiceDiscovered event, which carries a Complete byte.
    /// </summary>
    public virtual bool CsrGattClientDiscoverAllPrimaryServices(UInt16 Cid)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDiscoverAllPrimaryServices);
      m.Put(Cid);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The Uuid is sent with a count byte capped at 16. For example, a 2-byte UUID goes out as
    /// count 2 plus 2 bytes, and a 20-byte array is cut to 16.
    /// </summary>
    public virtual bool CsrGattClientDiscoverPrimaryServicesByUuid(UInt16 Cid, byte[] Uuid)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDiscoverPrimaryServicesByUuid);
      m.Put(Cid);
      m.Put((byte)System.Math.Min(Uuid.Length, 16));
      m.Put(Uuid, System.Math.Min(Uuid.Length, 16));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends Cid, StartHandle and EndHandle as three UInt16 values, in that order.
    /// </summary>
    public virtual bool CsrGattClientFindIncludedServices(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientFindIncludedServices);
      m.Put(Cid);
      m.Put(StartHandle);
      m.Put(EndHandle);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The handle range limits the search. Results come through the
    /// CsrGattClientCharacteristicDiscovered event.
    /// </summary>
    public virtual bool CsrGattClientDiscoverAllCharacteristics(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDiscoverAllCharacteristics);
      m.Put(Cid);
      m.Put(StartHandle);
      m.Put(EndHandle);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This uses the same handle range as CsrGattClientDiscoverAllCharacteristics, followed by a
    /// Uuid with a count byte capped at 16 bytes.
    /// </summary>
    public virtual bool CsrGattClientDiscoverCharacteristicsByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDiscoverCharacteristicsByUuid);
      m.Put(Cid);
      m.Put(StartHandle);
      m.Put(EndHandle);
      m.Put((byte)System.Math.Min(Uuid.Length, 16));
      m.Put(Uuid, System.Math.Min(Uuid.Length, 16));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends the handle range only. Each descriptor found is reported through the
    /// CsrGattClientDescriptorDiscovered event.
    /// </summary>
    public virtual bool CsrGattClientDiscoverAllCharacteristicDescriptors(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientDiscoverAllCharacteristicDescriptors);
      m.Put(Cid);
      m.Put(StartHandle);
      m.Put(EndHandle);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends Cid and one Handle. The value read comes back in the
    /// CsrGattClientCharacteristicValueRead event, not in this call.
    /// </summary>
    public virtual bool CsrGattClientReadCharacteristic(UInt16 Cid, UInt16 Handle)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReadCharacteristic);
      m.Put(Cid);
      m.Put(Handle);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The wire layout is the same as CsrGattClientDiscoverCharacteristicsByUuid (Cid, range,
    /// counted Uuid up to 16 bytes), under sub-opcode 0x11.
    /// </summary>
    public virtual bool CsrGattClientReadCharacteristicByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReadCharacteristicByUuid);
      m.Put(Cid);
      m.Put(StartHandle);
      m.Put(EndHandle);
      m.Put((byte)System.Math.Min(Uuid.Length, 16));
      m.Put(Uuid, System.Math.Min(Uuid.Length, 16));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method sends Cid and Handle. The CsrGattClientCharacteristicValueReadLong event carries
    /// an Offset field with each Value it delivers.
    /// </summary>
    public virtual bool CsrGattClientReadLongCharacteristic(UInt16 Cid, UInt16 Handle)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReadLongCharacteristic);
      m.Put(Cid);
      m.Put(Handle);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The count byte gives the number of handles, not bytes, capped at 128. For example, 200
    /// handles are sent as count 128 followed by the first 128 UInt16 handles.
    /// </summary>
    public virtual bool CsrGattClientReadMultipleCharacteristic(UInt16 Cid, UInt16[] Handles)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReadMultipleCharacteristic);
      m.Put(Cid);
      m.Put((byte)System.Math.Min(Handles.Length, 128));
      m.Put(Handles, System.Math.Min(Handles.Length, 128));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The Value is sent with a count byte and at most 255 bytes, which is the largest count a byte
    /// can hold, so the cast never wraps. For example, 300 bytes go out as count 255 plus the first
    /// 255 bytes, and the method still returns true.
    /// </summary>
    public virtual bool CsrGattClientWriteCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientWriteCharacteristic);
      m.Put(Cid);
      m.Put(Handle);
      m.Put((byte)System.Math.Min(Value.Length, 255));
      m.Put(Value, System.Math.Min(Value.Length, 255));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method uses the same Cid, Handle and counted-Value layout as
    /// CsrGattClientWriteCharacteristic, including the silent cut at 255 bytes.
    /// </summary>
    public virtual bool CsrGattClientWriteLongCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientWriteLongCharacteristic);
      m.Put(Cid);
      m.Put(Handle);
      m.Put((byte)System.Math.Min(Value.Length, 255));
      m.Put(Value, System.Math.Min(Value.Length, 255));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method has the same layout and 255-byte cap as CsrGattClientWriteCharacteristic, under
    /// sub-opcode 0x1a.
    /// </summary>
    public virtual bool CsrGattClientWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientWriteWithoutResponse);
      m.Put(Cid);
      m.Put(Handle);
      m.Put((byte)System.Math.Min(Value.Length, 255));
      m.Put(Value, System.Math.Min(Value.Length, 255));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// This method has the same layout and 255-byte cap as CsrGattClientWriteCharacteristic, under
    /// sub-opcode 0x1b.
    /// </summary>
    public virtual bool CsrGattClientSignedWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientSignedWriteWithoutResponse);
      m.Put(Cid);
      m.Put(Handle);
      m.Put((byte)System.Math.Min(Value.Length, 255));
      m.Put(Value, System.Math.Min(Value.Length, 255));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Offset goes between Handle and the counted Value, which is capped at 255 bytes.
    /// CsrGattClientReliableWriteExecute, with Store or Cancel, is the separate call that ends a
    /// prepared write.
    /// </summary>
    public virtual bool CsrGattClientReliableWritePrepare(UInt16 Cid, UInt16 Handle, UInt16 Offset, byte[] Value)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReliableWritePrepare);
      m.Put(Cid);
      m.Put(Handle);
      m.Put(Offset);
      m.Put((byte)System.Math.Min(Value.Length, 255));
      m.Put(Value, System.Math.Min(Value.Length, 255));

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Execute is CsrGattClient_ReliableWriteExecute_Execute_Store (0x00) or _Cancel (0x01), sent
    /// after the Cid.
    /// </summary>
    public virtual bool CsrGattClientReliableWriteExecute(UInt16 Cid, byte Execute)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReliableWriteExecute);
      m.Put(Cid);
      m.Put(Execute);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The reply begins with a count byte, and only that many bytes, up to 90, are returned as
    /// Connections. For example, a count of 3 gives a 3-byte array, and a count of 200 is clamped
    /// to 90.
    /// </summary>
    public virtual bool CsrGattClientGetConnections(out byte[] Connections)
    {
      Connections = null;
      var Opcode = Opcodes_CsrGattClientGetConnections;
      var r_len = LengthRecv_CsrGattClientGetConnections;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          byte __Connections_Count = 0;
          r.Get(out __Connections_Count);
          // The device sends a count byte first, and at most 90 bytes are taken. With the count
          // byte, a full list is 91 bytes, equal to LengthRecv_CsrGattClientGetConnections.
          r.Get(out Connections, (int)System.Math.Min((byte)__Connections_Count, (byte)90));
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// The reply is two single bytes, read in the order MaxConnectionCount then
    /// MaxGattRequestCount.
    /// </summary>
    public virtual bool CsrGattClientGetCapabilities(out byte MaxConnectionCount, out byte MaxGattRequestCount)
    {
      MaxConnectionCount = 0;
      MaxGattRequestCount = 0;
      var Opcode = Opcodes_CsrGattClientGetCapabilities;
      var r_len = LengthRecv_CsrGattClientGetCapabilities;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          MaxConnectionCount = r.GetByte();
          MaxGattRequestCount = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends Cid, Handle and Offset as three UInt16 values. It is the offset-taking
    /// form of CsrGattClientReadLongCharacteristic.
    /// </summary>
    public virtual bool CsrGattClientReadLongCharacteristicOffset(UInt16 Cid, UInt16 Handle, UInt16 Offset)
    {
      var m = new Galmeria.Cosmos.ByteStream(Opcodes_CsrGattClientReadLongCharacteristicOffset);
      m.Put(Cid);
      m.Put(Handle);
      m.Put(Offset);

      if (!Send(m))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// The status is a two-byte value read with GetUShort. Only 0x0000 has a name
    /// (CsrGattClient_IsReady_Status_Success).
    /// </summary>
    public virtual bool CsrGattClientIsReady(out UInt16 Status)
    {
      Status = 0;
      var Opcode = Opcodes_CsrGattClientIsReady;
      var r_len = LengthRecv_CsrGattClientIsReady;

      var m = new ByteStream(Opcode);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetUShort();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This method sends three bytes, Led, Key (one of CsrLed_LedConfigure_Key_*) and Value, and
    /// reads back a one-byte Status that is 0x01 when accepted.
    /// </summary>
    public virtual bool CsrLedLedConfigure(byte Led, byte Key, byte Value, out byte Status)
    {
      Status = 0;
      var Opcode = Opcodes_CsrLedLedConfigure;
      var r_len = LengthRecv_CsrLedLedConfigure;

      var m = new ByteStream(Opcode);
      m.Put(Led);
      m.Put(Key);
      m.Put(Value);

      ByteStream r;
      if (!SendAndReceive(m, out r, Opcode, r_len))
      {
        return false;
      }
      else
      {
        try
        {
          Status = r.GetByte();
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This hook reads the two header bytes off the stream and takes no further action. Replies to
    /// requests reach callers only through the SendAndReceive result.
    /// </summary>
    protected override void OnNautilusResponse(ByteStream message, object handle)
    {
      byte opcode = message.GetByte();
      byte opcode_sub = message.GetByte();
    }

    /// <summary>
    /// The BtControl event delegates are declared in this class. The BLE and GATT events further
    /// down use delegate types from the Nautilus namespace.
    /// </summary>
    public delegate void BtControlPairingEndEvent(byte Status, UInt32 Serial, byte[] BdAddr);
    public event BtControlPairingEndEvent BtControlPairingEnd;

    public delegate void BtControlLinkStatusChangedEvent(byte Connected);
    public event BtControlLinkStatusChangedEvent BtControlLinkStatusChanged;

    public delegate void BtControlLocalOOBDataReadyEvent(byte Status, byte[] HashC, byte[] RandomizerR);
    public event BtControlLocalOOBDataReadyEvent BtControlLocalOOBDataReady;

    /// <summary>
    /// Serial is an out parameter, so the subscriber supplies the value sent back to the device.
    /// With several subscribers, C# keeps the out value of the last one called; with none,
    /// OnNautilusEvent sends 0.
    /// </summary>
    public delegate void BtControlReadyEvent(byte Major, byte Minor, byte Build, out UInt32 Serial);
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
    /// Each of these events is raised from OnNautilusEvent when its inbound sub-opcode arrives, on
    /// the thread that calls that hook.
    /// </summary>
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionSetScanParametersCfmEvent CsrBleConnectionSetScanParametersCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionAdvertiseReportEvent CsrBleConnectionAdvertiseReport;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionSetConnectionParametersCfmEvent CsrBleConnectionSetConnectionParametersCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionBleSecurityCfmEvent CsrBleConnectionBleSecurityCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionConnectionParametersUpdateIndEvent CsrBleConnectionConnectionParametersUpdateInd;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionSimplePairingCompleteEvent CsrBleConnectionSimplePairingComplete;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionIoCapabilityReqEvent CsrBleConnectionIoCapabilityReq;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionIoCapabilityIndEvent CsrBleConnectionIoCapabilityInd;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionConfigureLocalAddrCfmEvent CsrBleConnectionConfigureLocalAddrCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionConnectionParametersUpdateCfmEvent CsrBleConnectionConnectionParametersUpdateCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionConnectionReadRssiCfmEvent CsrBleConnectionConnectionReadRssiCfm;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionAclOpenedIndEvent CsrBleConnectionAclOpenedInd;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionAclClosedIndEvent CsrBleConnectionAclClosedInd;
    public event Galmeria.Cosmos.Nautilus.CsrBleConnectionScanEnableCfmEvent CsrBleConnectionScanEnableCfm;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientConnectedEvent CsrGattClientConnected;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientDisconnectedEvent CsrGattClientDisconnected;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientExchangeMtuRspEvent CsrGattClientExchangeMtuRsp;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientServiceDiscoveredEvent CsrGattClientServiceDiscovered;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientCharacteristicDiscoveredEvent CsrGattClientCharacteristicDiscovered;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientDescriptorDiscoveredEvent CsrGattClientDescriptorDiscovered;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientCharacteristicValueReadEvent CsrGattClientCharacteristicValueRead;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientCharacteristicValueReadLongEvent CsrGattClientCharacteristicValueReadLong;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientMultipleCharacteristicValueReadEvent CsrGattClientMultipleCharacteristicValueRead;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientCharacteristicWrittenEvent CsrGattClientCharacteristicWritten;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientNotificationEvent CsrGattClientNotification;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientIndicationEvent CsrGattClientIndication;
    public event Galmeria.Cosmos.Nautilus.CsrGattClientReadyEvent CsrGattClientReady;

    /// <summary>
    /// This hook decodes one inbound message and returns an optional reply to it. The reply starts
    /// as an echo of the two header bytes. Matched BLE and GATT messages, except Indication, set it
    /// to null, meaning no reply. Indication and BtControlReady append a value returned by the
    /// handler. The other BtControl messages, and any unknown group or sub-opcode, return the bare
    /// 2-byte echo.
    /// </summary>
    protected override ByteStream OnNautilusEvent(ByteStream message)
    {
      Galmeria.Cosmos.ByteStream r = new Galmeria.Cosmos.ByteStream();
      byte opcode = message.GetByte();
      byte opcode_sub = message.GetByte();
      // Echoing the group and sub-opcode first means a reply always carries the same header as the
      // message it answers.
      r.Put(opcode);
      r.Put(opcode_sub);
      // Groups with no case here, such as Info, Application and DebugLogger, fall out of the
      // switch unchanged, so their header-only echo is returned.
      switch(opcode)
      {

      case Opcode_CsrBleConnection:
      switch(opcode_sub)
      {
      case Opcode_CsrBleConnectionSetScanParametersCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          // Each branch reads the fields in exact wire order before it raises the event. A handler
          // therefore always gets fully decoded arguments, and an exception thrown by a handler
          // propagates out of this method.
          if(CsrBleConnectionSetScanParametersCfm != null) CsrBleConnectionSetScanParametersCfm(Status);
          // Setting r to null tells the caller that no reply is sent for this message.
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionAdvertiseReport:
        {
          byte ChannelMap = 0;
          message.Get(out ChannelMap);
          byte AdType = 0;
          message.Get(out AdType);
          byte AddrType = 0;
          message.Get(out AddrType);
          byte[] Addr = null;
          message.Get(out Addr, 6);
          // DataLength is read and passed on as its own field. It is not used as the size of Data,
          // whose length comes from the separate count byte read further on.
          byte DataLength = 0;
          message.Get(out DataLength);
          byte[] Addr_2 = null;
          message.Get(out Addr_2, 6);
          sbyte Rssi = 0;
          // Rssi is read as a signed byte, so values from 0x80 upward come out negative; for
          // example, 0xC4 becomes -60.
          message.Get(out Rssi);
          byte[] Data = null;
          byte __Data_Count = 0;
          message.Get(out __Data_Count);
          // The count byte can never exceed 255, so Min leaves it unchanged and exactly
          // __Data_Count bytes are read.
          message.Get(out Data, (int)System.Math.Min((byte)__Data_Count, (byte)255) );
          if(CsrBleConnectionAdvertiseReport != null) CsrBleConnectionAdvertiseReport(ChannelMap, AdType, AddrType, Addr, DataLength, Addr_2, Rssi, Data);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionSetConnectionParametersCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          if(CsrBleConnectionSetConnectionParametersCfm != null) CsrBleConnectionSetConnectionParametersCfm(Status);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionBleSecurityCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          byte Security = 0;
          message.Get(out Security);
          if(CsrBleConnectionBleSecurityCfm != null) CsrBleConnectionBleSecurityCfm(Status, BdAddr, Security);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionConnectionParametersUpdateInd:
        {
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          UInt16 Id = 0;
          message.Get(out Id);
          UInt16 ConnIntervalMin = 0;
          message.Get(out ConnIntervalMin);
          UInt16 ConnIntervalMax = 0;
          message.Get(out ConnIntervalMax);
          UInt16 ConnLatency = 0;
          message.Get(out ConnLatency);
          UInt16 SupervisionTimeout = 0;
          message.Get(out SupervisionTimeout);
          if(CsrBleConnectionConnectionParametersUpdateInd != null) CsrBleConnectionConnectionParametersUpdateInd(BdAddrType, BdAddr, Id, ConnIntervalMin, ConnIntervalMax, ConnLatency, SupervisionTimeout);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionSimplePairingComplete:
        {
          byte Status = 0;
          message.Get(out Status);
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          UInt16 AppHandle = 0;
          message.Get(out AppHandle);
          byte HandleId = 0;
          message.Get(out HandleId);
          byte[] Cod = null;
          // Cod is read as 6 bytes, and the event passes it on unchanged.
          message.Get(out Cod, 6);
          if(CsrBleConnectionSimplePairingComplete != null) CsrBleConnectionSimplePairingComplete(Status, BdAddrType, BdAddr, AppHandle, HandleId, Cod);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionIoCapabilityReq:
        {
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionIoCapabilityReq != null) CsrBleConnectionIoCapabilityReq(BdAddrType, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionIoCapabilityInd:
        {
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte IoCapability = 0;
          message.Get(out IoCapability);
          byte Mitm = 0;
          message.Get(out Mitm);
          byte Bonding = 0;
          message.Get(out Bonding);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionIoCapabilityInd != null) CsrBleConnectionIoCapabilityInd(BdAddrType, IoCapability, Mitm, Bonding, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionConfigureLocalAddrCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          byte AddrType = 0;
          message.Get(out AddrType);
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionConfigureLocalAddrCfm != null) CsrBleConnectionConfigureLocalAddrCfm(Status, AddrType, BdAddrType, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionConnectionParametersUpdateCfm:
        {
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          byte Status = 0;
          message.Get(out Status);
          if(CsrBleConnectionConnectionParametersUpdateCfm != null) CsrBleConnectionConnectionParametersUpdateCfm(BdAddrType, BdAddr, Status);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionConnectionReadRssiCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          sbyte Rssi = 0;
          // As in the advertise report, Rssi is decoded as an sbyte, so 0xD8 reaches the handler
          // as -40.
          message.Get(out Rssi);
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionConnectionReadRssiCfm != null) CsrBleConnectionConnectionReadRssiCfm(Status, Rssi, BdAddrType, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionAclOpenedInd:
        {
          byte Status = 0;
          message.Get(out Status);
          byte Role = 0;
          message.Get(out Role);
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte SlaveLatency = 0;
          message.Get(out SlaveLatency);
          byte SlaveClockAccuracy = 0;
          message.Get(out SlaveClockAccuracy);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionAclOpenedInd != null) CsrBleConnectionAclOpenedInd(Status, Role, BdAddrType, SlaveLatency, SlaveClockAccuracy, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionAclClosedInd:
        {
          byte Status = 0;
          message.Get(out Status);
          byte BdAddrType = 0;
          message.Get(out BdAddrType);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(CsrBleConnectionAclClosedInd != null) CsrBleConnectionAclClosedInd(Status, BdAddrType, BdAddr);
          r = null;
        }
      break;
      case Opcode_CsrBleConnectionScanEnableCfm:
        {
          byte Status = 0;
          message.Get(out Status);
          if(CsrBleConnectionScanEnableCfm != null) CsrBleConnectionScanEnableCfm(Status);
          r = null;
        }
      break;
      }
      break;
      case Opcode_CsrGattClient:
      switch(opcode_sub)
      {
      case Opcode_CsrGattClientConnected:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Handle = 0;
          message.Get(out Handle);
          byte AddrType = 0;
          message.Get(out AddrType);
          byte[] Addr = null;
          message.Get(out Addr, 6);
          UInt16 Status = 0;
          message.Get(out Status);
          // ConnInerval is the connection interval read after Status and passed to the handler as
          // the last argument.
          UInt16 ConnInerval = 0;
          message.Get(out ConnInerval);
          if(CsrGattClientConnected != null) CsrGattClientConnected(Cid, Handle, AddrType, Addr, Status, ConnInerval);
          r = null;
        }
      break;
      case Opcode_CsrGattClientDisconnected:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          if(CsrGattClientDisconnected != null) CsrGattClientDisconnected(Cid, Status);
          r = null;
        }
      break;
      case Opcode_CsrGattClientExchangeMtuRsp:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 RemoteMtu = 0;
          message.Get(out RemoteMtu);
          UInt16 Status = 0;
          message.Get(out Status);
          if(CsrGattClientExchangeMtuRsp != null) CsrGattClientExchangeMtuRsp(Cid, RemoteMtu, Status);
          r = null;
        }
      break;
      case Opcode_CsrGattClientServiceDiscovered:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 StartHandle = 0;
          message.Get(out StartHandle);
          UInt16 EndHandle = 0;
          message.Get(out EndHandle);
          byte[] ServiceUuid = null;
          byte __ServiceUuid_Count = 0;
          message.Get(out __ServiceUuid_Count);
          // The UUID count is clamped to 16. For example, a count of 2 reads a 2-byte UUID and a
          // count of 16 reads a 128-bit one.
          message.Get(out ServiceUuid, (int)System.Math.Min((byte)__ServiceUuid_Count, (byte)16) );
          byte Complete = 0;
          message.Get(out Complete);
          if(CsrGattClientServiceDiscovered != null) CsrGattClientServiceDiscovered(Cid, Status, StartHandle, EndHandle, ServiceUuid, Complete);
          r = null;
        }
      break;
      case Opcode_CsrGattClientCharacteristicDiscovered:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 Handle = 0;
          message.Get(out Handle);
          UInt16 ValueHandle = 0;
          message.Get(out ValueHandle);
          byte Properties = 0;
          message.Get(out Properties);
          byte[] Uuid = null;
          byte __Uuid_Count = 0;
          message.Get(out __Uuid_Count);
          message.Get(out Uuid, (int)System.Math.Min((byte)__Uuid_Count, (byte)16) );
          byte Complete = 0;
          message.Get(out Complete);
          if(CsrGattClientCharacteristicDiscovered != null) CsrGattClientCharacteristicDiscovered(Cid, Status, Handle, ValueHandle, Properties, Uuid, Complete);
          r = null;
        }
      break;
      case Opcode_CsrGattClientDescriptorDiscovered:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 Handle = 0;
          message.Get(out Handle);
          byte[] Uuid = null;
          byte __Uuid_Count = 0;
          message.Get(out __Uuid_Count);
          message.Get(out Uuid, (int)System.Math.Min((byte)__Uuid_Count, (byte)16) );
          byte Complete = 0;
          message.Get(out Complete);
          if(CsrGattClientDescriptorDiscovered != null) CsrGattClientDescriptorDiscovered(Cid, Status, Handle, Uuid, Complete);
          r = null;
        }
      break;
      case Opcode_CsrGattClientCharacteristicValueRead:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 Handle = 0;
          message.Get(out Handle);
          byte[] Value = null;
          byte __Value_Count = 0;
          message.Get(out __Value_Count);
          // Values up to 255 bytes are read exactly as counted, and Complete is read after them.
          message.Get(out Value, (int)System.Math.Min((byte)__Value_Count, (byte)255) );
          byte Complete = 0;
          message.Get(out Complete);
          if(CsrGattClientCharacteristicValueRead != null) CsrGattClientCharacteristicValueRead(Cid, Status, Handle, Value, Complete);
          r = null;
        }
      break;
      case Opcode_CsrGattClientCharacteristicValueReadLong:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 Handle = 0;
          message.Get(out Handle);
          UInt16 Offset = 0;
          message.Get(out Offset);
          byte[] Value = null;
          byte __Value_Count = 0;
          message.Get(out __Value_Count);
          message.Get(out Value, (int)System.Math.Min((byte)__Value_Count, (byte)255) );
          byte Complete = 0;
          message.Get(out Complete);
          if(CsrGattClientCharacteristicValueReadLong != null) CsrGattClientCharacteristicValueReadLong(Cid, Status, Handle, Offset, Value, Complete);
          r = null;
        }
      break;
      case Opcode_CsrGattClientMultipleCharacteristicValueRead:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          byte[] Values = null;
          byte __Values_Count = 0;
          message.Get(out __Values_Count);
          // Values arrive as one concatenated byte block with no per-handle boundaries. Splitting
          // it is left to the handler.
          message.Get(out Values, (int)System.Math.Min((byte)__Values_Count, (byte)255) );
          if(CsrGattClientMultipleCharacteristicValueRead != null) CsrGattClientMultipleCharacteristicValueRead(Cid, Status, Values);
          r = null;
        }
      break;
      case Opcode_CsrGattClientCharacteristicWritten:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Status = 0;
          message.Get(out Status);
          UInt16 Handle = 0;
          message.Get(out Handle);
          if(CsrGattClientCharacteristicWritten != null) CsrGattClientCharacteristicWritten(Cid, Status, Handle);
          r = null;
        }
      break;
      case Opcode_CsrGattClientNotification:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Handle = 0;
          message.Get(out Handle);
          byte[] Value = null;
          byte __Value_Count = 0;
          message.Get(out __Value_Count);
          message.Get(out Value, (int)System.Math.Min((byte)__Value_Count, (byte)255) );
          if(CsrGattClientNotification != null) CsrGattClientNotification(Cid, Handle, Value);
          r = null;
        }
      break;
      case Opcode_CsrGattClientIndication:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          UInt16 Handle = 0;
          message.Get(out Handle);
          byte[] Value = null;
          byte __Value_Count = 0;
          message.Get(out __Value_Count);
          message.Get(out Value, (int)System.Math.Min((byte)__Value_Count, (byte)255) );
          // Confirm starts at 0, and that value is sent back when no handler is attached. With
          // several handlers, C# keeps the out value from the last one called.
          UInt16 Confirm = 0;
          if(CsrGattClientIndication != null) CsrGattClientIndication(Cid, Handle, Value, out Confirm);
          // Unlike the other GATT events, the reply is kept here. It carries the echoed header
          // followed by the UInt16 Confirm, four bytes in all.
          r.Put(Confirm);
        }
      break;
      case Opcode_CsrGattClientReady:
        {
          UInt16 Cid = 0;
          message.Get(out Cid);
          if(CsrGattClientReady != null) CsrGattClientReady(Cid);
          r = null;
        }
      break;
      }
      break;
      case Opcode_BtControl:
      switch(opcode_sub)
      {
      // None of the BtControl branches sets r to null, so each of these messages is answered, at
      // least with the 2-byte header echo.
      case Opcode_BtControlPairingEnd:
        {
          byte Status = 0;
          message.Get(out Status);
          UInt32 Serial = 0;
          message.Get(out Serial);
          byte[] BdAddr = null;
          message.Get(out BdAddr, 6);
          if(BtControlPairingEnd != null) BtControlPairingEnd(Status, Serial, BdAddr);
        }
      break;
      case Opcode_BtControlLinkStatusChanged:
        {
          byte Connected = 0;
          message.Get(out Connected);
          if(BtControlLinkStatusChanged != null) BtControlLinkStatusChanged(Connected);
        }
      break;
      case Opcode_BtControlLocalOOBDataReady:
        {
          byte Status = 0;
          message.Get(out Status);
          byte[] HashC = null;
          message.Get(out HashC, 16);
          byte[] RandomizerR = null;
          message.Get(out RandomizerR, 16);
          if(BtControlLocalOOBDataReady != null) BtControlLocalOOBDataReady(Status, HashC, RandomizerR);
        }
      break;
      case Opcode_BtControlReady:
        {
          byte Major = 0;
          message.Get(out Major);
          byte Minor = 0;
          message.Get(out Minor);
          byte Build = 0;
          message.Get(out Build);
          UInt32 Serial = 0;
          // The handler supplies Serial through its out parameter, and this value is appended to
          // the echoed header as the reply.
          if(BtControlReady != null) BtControlReady(Major, Minor, Build, out Serial);
          r.Put(Serial);
        }
      break;
      case Opcode_BtControlPanic:
        {
          char[] Error = null;
          // Error text is always read as a fixed 64-character block, whatever the length of the
          // message it holds; BtControlFail uses the same width.
          message.Get(out Error, 64);
          if(BtControlPanic != null) BtControlPanic(Error);
        }
      break;
      case Opcode_BtControlFail:
        {
          char[] Error = null;
          message.Get(out Error, 64);
          if(BtControlFail != null) BtControlFail(Error);
        }
      break;
      case Opcode_BtControlRebootRequest:
        {
          // The reboot request carries no fields, so only the event is raised and the header echo
          // is returned.
          if(BtControlRebootRequest != null) BtControlRebootRequest();
        }
      break;
      case Opcode_BtControlDebugPrint:
        {
          char[] DebugString = null;
          // The debug string is read as a fixed 128-character block, twice the width used for
          // Panic and Fail errors.
          message.Get(out DebugString, 128);
          if(BtControlDebugPrint != null) BtControlDebugPrint(DebugString);
        }
      break;
      }
      break;

      }
      // The value returned is null (no reply), the header echo alone, or the echo plus a
      // handler-supplied value, depending on which branch ran.
      return r;
    }
  }
}
