/*
 * Declares the BLE connection control surface. Request methods return a bool, and some also return
 * results through out parameters. Outcomes reported later, and indications raised by the peer,
 * arrive through the events declared after the methods. Several requests have a like-named Cfm
 * event. IoCapabilityReq and ConnectionParametersUpdateInd are answered through the
 * IoCapabilityRsp and ConnectionParametersUpdateRsp methods.
 */
namespace Galmeria.Cosmos.Nautilus

{
	public interface ICsrBleConnection
	{
		bool CsrBleConnectionScanEnable(byte Enable);
		bool CsrBleConnectionSetScanParametersReq(byte ActiveEnabled, byte RandomOwnAddress, byte WhiteListOnly, ushort ScanInterval, ushort ScanWindow);
		/// <summary>
		/// Gives its status at once through the out parameter; no Cfm event is declared for it, and
		/// the same holds for DeleteBonding.
		/// </summary>
		bool CsrBleConnectionAddAdvertisingReportFilter(byte AdType, ushort Interval, byte[] Pattern, out byte Status);
		bool CsrBleConnectionClearAdvertisingReportFilter();
		bool CsrBleConnectionSetConnectionParametersReq(ushort ScanInterval, ushort ScanWindow, ushort ConnIntervalMin, ushort ConnIntervalMax, ushort ConnLatency, ushort SupervisionTimeout, ushort ConnAttemptTimeout, ushort ConnLatencyMax, ushort SupervisionTimeoutMin, ushort SupervisionTimeoutMax, byte OwnAddressType);
		bool CsrBleConnectionBleSecurityReq(byte BdAddrType, byte[] BdAddr, byte Security, byte ConnType);
		bool CsrBleConnectionConnectionParametersUpdateRsp(byte AcceptUpdate, byte BdAddrType, byte[] BdAddr, ushort Id, ushort ConnIntervalMin, ushort ConnIntervalMax, ushort ConnLatency, ushort SupervisionTimeout);
		/// <summary>
		/// Takes the same address type and address that CsrBleConnectionIoCapabilityReq delivers,
		/// plus the local pairing answers and optional out-of-band hash and random values.
		/// </summary>
		bool CsrBleConnectionIoCapabilityRsp(byte BdAddrType, byte[] BdAddr, byte IoCapability, byte Mitm, byte Bonding, ushort KeyDistribution, byte OobData, byte[] OobHashC, byte[] OobRandR);
		bool CsrBleConnectionConfigureLocalAddrReq(byte AddrType, byte BdAddrType, byte[] BdAddr);
		bool CsrBleConnectionDeleteBonding(byte BdAddrType, byte[] BdAddr, out byte Status);
		bool CsrBleConnectionConnectionParametersUpdateReq(byte BdAddrType, byte[] BdAddr, ushort ConnIntervalMin, ushort ConnIntervalMax, ushort ConnLatency, ushort SupervisionTimeout, ushort ConnEventMin, ushort ConnEventMax);
		bool CsrBleConnectionConnectionReadRssi(byte BdAddrType, byte[] BdAddr);
		bool CsrBleConnectionGetBdAddr(out byte[] BdAddr);
		/// <summary>
		/// Maps a connection id, the same Cid type that ICsrGattClient uses, to the peer's address.
		/// Result is reported separately from the bool return.
		/// </summary>
		bool CsrBleConnectionGetBdAddrFromCid(ushort Cid, out byte Result, out byte BdAddrType, out byte[] BdAddr);
		/// <summary>
		/// Takes a random address and returns the matching public address in PublicBdAddr, with
		/// Result as the outcome.
		/// </summary>
		bool CsrBleConnectionGetPublicAddress(byte[] RandomBdAddr, out byte Result, out byte[] PublicBdAddr);

		event CsrBleConnectionSetScanParametersCfmEvent CsrBleConnectionSetScanParametersCfm;
		event CsrBleConnectionAdvertiseReportEvent CsrBleConnectionAdvertiseReport;
		event CsrBleConnectionSetConnectionParametersCfmEvent CsrBleConnectionSetConnectionParametersCfm;
		event CsrBleConnectionBleSecurityCfmEvent CsrBleConnectionBleSecurityCfm;
		event CsrBleConnectionConnectionParametersUpdateIndEvent CsrBleConnectionConnectionParametersUpdateInd;
		event CsrBleConnectionSimplePairingCompleteEvent CsrBleConnectionSimplePairingComplete;
		event CsrBleConnectionIoCapabilityReqEvent CsrBleConnectionIoCapabilityReq;
		event CsrBleConnectionIoCapabilityIndEvent CsrBleConnectionIoCapabilityInd;
		event CsrBleConnectionConfigureLocalAddrCfmEvent CsrBleConnectionConfigureLocalAddrCfm;
		event CsrBleConnectionConnectionParametersUpdateCfmEvent CsrBleConnectionConnectionParametersUpdateCfm;
		event CsrBleConnectionConnectionReadRssiCfmEvent CsrBleConnectionConnectionReadRssiCfm;
		/// <summary>
		/// No request method here produces these two events; they report links that open or close.
		/// </summary>
		event CsrBleConnectionAclOpenedIndEvent CsrBleConnectionAclOpenedInd;
		event CsrBleConnectionAclClosedIndEvent CsrBleConnectionAclClosedInd;
		event CsrBleConnectionScanEnableCfmEvent CsrBleConnectionScanEnableCfm;
	}

}
