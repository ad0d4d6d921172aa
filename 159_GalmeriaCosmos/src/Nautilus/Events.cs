/*
 * Declares the callback signatures for BLE connection events. Each address is passed as an
 * address-type byte plus a byte array, and each delegate whose name ends in Cfm carries a status
 * byte.
 */
namespace Galmeria.Cosmos.Nautilus

{
	public delegate void CsrBleConnectionAclClosedIndEvent(byte Status, byte BdAddrType, byte[] BdAddr);
	public delegate void CsrBleConnectionAclOpenedIndEvent(byte Status, byte Incoming, byte DevClass, byte Flags, byte BdAddrType, byte[] BdAddr);
	/// <summary>
	/// Rssi is an sbyte, so signal strengths below zero arrive as negative numbers. The report
	/// carries both a current and a permanent address, each with its own type byte.
	/// </summary>
	public delegate void CsrBleConnectionAdvertiseReportEvent(byte NumReports, byte EventType, byte CurrentAddressType, byte[] CurrentAddress, byte PermanentAddressType, byte[] PermanentAddress, sbyte Rssi, byte[] Data);
	public delegate void CsrBleConnectionBleSecurityCfmEvent(byte BdAddrType, byte[] BdAddr, byte Status);
	public delegate void CsrBleConnectionConfigureLocalAddrCfmEvent(byte Status, byte AddrType, byte BdAddrType, byte[] BdAddr);
	public delegate void CsrBleConnectionConnectionParametersUpdateCfmEvent(byte BdAddrType, byte[] BdAddr, byte Status);
	/// <summary>
	/// The same Id and the same interval, latency and timeout fields are parameters of
	/// CsrBleConnectionConnectionParametersUpdateRsp, so a handler can pass them straight through
	/// when it answers.
	/// </summary>
	public delegate void CsrBleConnectionConnectionParametersUpdateIndEvent(byte BdAddrType, byte[] BdAddr, ushort Id, ushort ConnIntervalMin, ushort ConnIntervalMax, ushort ConnLatency, ushort SupervisionTimeout);
	public delegate void CsrBleConnectionConnectionReadRssiCfmEvent(byte Status, sbyte Rssi, byte BdAddrType, byte[] BdAddr);
	public delegate void CsrBleConnectionIoCapabilityIndEvent(byte AuthRequirements, byte IoCapability, byte OobPresent, byte BdAddrType, byte[] BdAddr);
	public delegate void CsrBleConnectionIoCapabilityReqEvent(byte BdAddrType, byte[] BdAddr);
	public delegate void CsrBleConnectionScanEnableCfmEvent(byte Status);
	public delegate void CsrBleConnectionSetConnectionParametersCfmEvent(byte Status);
	public delegate void CsrBleConnectionSetScanParametersCfmEvent(byte Status);
	public delegate void CsrBleConnectionSimplePairingCompleteEvent(byte Status, byte BdAddrType, byte[] BdAddr, ushort Flags, byte PermanentBdAddrType, byte[] PermanentBdAddr);

}
