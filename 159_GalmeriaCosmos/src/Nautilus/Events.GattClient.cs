/*
 * Declares the callback signatures for GATT client events. Most of them carry a connection id
 * (Cid) and a status word. The discovery events and the single and long read events also carry a
 * More byte. Values, addresses and UUIDs arrive as byte arrays.
 */
using System;
namespace Galmeria.Cosmos.Nautilus

{
	public delegate void CsrGattClientConnectedEvent(UInt16 Cid, UInt16 Status, byte BdAddrType, byte[] BdAddr, UInt16 Flags, UInt16 Mtu);
	public delegate void CsrGattClientDisconnectedEvent(UInt16 Cid, UInt16 Status);
	public delegate void CsrGattClientExchangeMtuRspEvent(UInt16 Cid, UInt16 Status, UInt16 Mtu);
	public delegate void CsrGattClientServiceDiscoveredEvent(UInt16 Cid, UInt16 Status, UInt16 Handle, UInt16 EndHandle, byte[] Uuid, byte More);
	public delegate void CsrGattClientCharacteristicDiscoveredEvent(UInt16 Cid, UInt16 Status, UInt16 Handle, UInt16 ValueHandle, byte Properties, byte[] Uuid, byte More);
	public delegate void CsrGattClientDescriptorDiscoveredEvent(UInt16 Cid, UInt16 Status, UInt16 Handle, byte[] Uuid, byte More);
	public delegate void CsrGattClientCharacteristicValueReadEvent(UInt16 Cid, UInt16 Status, UInt16 Handle, byte[] Value, byte More);
	public delegate void CsrGattClientCharacteristicValueReadLongEvent(UInt16 Cid, UInt16 Status, UInt16 Handle, UInt16 Offset, byte[] Value, byte More);
	public delegate void CsrGattClientMultipleCharacteristicValueReadEvent(UInt16 Cid, UInt16 Status, byte[] Value);
	public delegate void CsrGattClientCharacteristicWrittenEvent(UInt16 Cid, UInt16 Status, UInt16 Handle);
	public delegate void CsrGattClientNotificationEvent(UInt16 Cid, UInt16 Handle, byte[] Value);
	/// <summary>
	/// Only this delegate has an out parameter, so each handler must assign CidOut. When several
	/// handlers are attached, the invoking code sees the value set by the last handler to run.
	/// </summary>
	public delegate void CsrGattClientIndicationEvent(UInt16 Cid, UInt16 Handle, byte[] Value, out UInt16 CidOut);
	public delegate void CsrGattClientReadyEvent(UInt16 Status);

}
