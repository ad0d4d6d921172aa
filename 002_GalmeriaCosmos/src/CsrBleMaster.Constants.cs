using System;

namespace Galmeria.Cosmos
{
	partial class CsrBleMaster
	{
		// Connection parameter limits of the Bluetooth Core specification (LE connection update):
		// interval in 1.25 ms units, latency in connection events, supervision timeout in 10 ms units.
		internal const ushort BLE_CONNECTION_INTERVAL_MIN = 0x0006;
		internal const ushort BLE_CONNECTION_INTERVAL_MAX = 0x0C80;
		internal const ushort BLE_CONNECTION_LATENCY_MIN = 0x0000;
		internal const ushort BLE_CONNECTION_LATENCY_MAX = 0x01F3;
		internal const ushort BLE_SUPERVISION_TIMEOUT_MIN = 0x000A;
		internal const ushort BLE_SUPERVISION_TIMEOUT_MAX = 0x0C80;
	}

	internal partial class CsrGattClient
	{
		/// <summary>
		/// Codes reported with a failed link when the cause is on the host side.
		/// </summary>
		internal enum ErrorCode : ushort
		{
			ADV_REPORT = 1,
		}
	}

	/// <summary>
	/// Result of a connection-manager request of the CSR stack.
	/// </summary>
	internal enum CsrStatus : byte
	{
		success = 0,
		inprogress = 1,
	}

	/// <summary>
	/// Bonding requested with a security request.
	/// </summary>
	internal enum BondingData : byte
	{
		NO_BONDING_REQ = 0,
		NEW_BONDING_REQ = 1,
	}
}
