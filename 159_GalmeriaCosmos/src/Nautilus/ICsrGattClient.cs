/*
 * Declares the GATT client control surface. Most requests take the connection id (Cid) that the
 * Connected event reports, often with a handle range or a UUID, and return a bool. Their outcomes
 * arrive through the events declared after the methods. A few queries return their answers
 * directly through out parameters.
 */
using System;
namespace Galmeria.Cosmos.Nautilus

{
	public interface ICsrGattClient
	{
		/// <summary>
		/// Returns no Cid; the connection id for this peer comes with CsrGattClientConnected.
		/// </summary>
		bool CsrGattClientConnect(byte BdAddrType, byte[] BdAddr, byte Type, byte Timeout);
		bool CsrGattClientDisconnect(UInt16 Cid);
		bool CsrGattClientExchangeMtuReq(UInt16 Cid, UInt16 Mtu);
		bool CsrGattClientDiscoverAllPrimaryServices(UInt16 Cid);
		bool CsrGattClientDiscoverPrimaryServicesByUuid(UInt16 Cid, byte[] Uuid);
		bool CsrGattClientFindIncludedServices(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle);
		bool CsrGattClientDiscoverAllCharacteristics(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle);
		bool CsrGattClientDiscoverCharacteristicsByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid);
		bool CsrGattClientDiscoverAllCharacteristicDescriptors(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle);
		bool CsrGattClientReadCharacteristic(UInt16 Cid, UInt16 Handle);
		bool CsrGattClientReadCharacteristicByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid);
		/// <summary>
		/// Results of this call and of ReadLongCharacteristicOffset arrive through
		/// CharacteristicValueReadLong, whose Offset and More fields mark each part of the value.
		/// </summary>
		bool CsrGattClientReadLongCharacteristic(UInt16 Cid, UInt16 Handle);
		bool CsrGattClientReadMultipleCharacteristic(UInt16 Cid, UInt16[] Handles);
		bool CsrGattClientWriteCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value);
		bool CsrGattClientWriteLongCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value);
		bool CsrGattClientWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value);
		bool CsrGattClientSignedWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value);
		/// <summary>
		/// Prepare stages a value at an Offset, and Execute then applies or discards the staged
		/// writes according to its Execute byte, following GATT reliable writes.
		/// </summary>
		bool CsrGattClientReliableWritePrepare(UInt16 Cid, UInt16 Handle, UInt16 Offset, byte[] Value);
		bool CsrGattClientReliableWriteExecute(UInt16 Cid, byte Execute);
		bool CsrGattClientGetConnections(out byte[] Connections);
		bool CsrGattClientGetCapabilities(out byte MaxConnectionCount, out byte MaxGattRequestCount);
		bool CsrGattClientReadLongCharacteristicOffset(UInt16 Cid, UInt16 Handle, UInt16 Offset);
		/// <summary>
		/// Reports the status directly; CsrGattClientReady carries a status as an event instead.
		/// </summary>
		bool CsrGattClientIsReady(out UInt16 Status);

		event CsrGattClientConnectedEvent CsrGattClientConnected;
		event CsrGattClientDisconnectedEvent CsrGattClientDisconnected;
		event CsrGattClientExchangeMtuRspEvent CsrGattClientExchangeMtuRsp;
		event CsrGattClientServiceDiscoveredEvent CsrGattClientServiceDiscovered;
		event CsrGattClientCharacteristicDiscoveredEvent CsrGattClientCharacteristicDiscovered;
		event CsrGattClientDescriptorDiscoveredEvent CsrGattClientDescriptorDiscovered;
		event CsrGattClientCharacteristicValueReadEvent CsrGattClientCharacteristicValueRead;
		event CsrGattClientCharacteristicValueReadLongEvent CsrGattClientCharacteristicValueReadLong;
		event CsrGattClientMultipleCharacteristicValueReadEvent CsrGattClientMultipleCharacteristicValueRead;
		event CsrGattClientCharacteristicWrittenEvent CsrGattClientCharacteristicWritten;
		event CsrGattClientNotificationEvent CsrGattClientNotification;
		event CsrGattClientIndicationEvent CsrGattClientIndication;
		event CsrGattClientReadyEvent CsrGattClientReady;
	}

}
