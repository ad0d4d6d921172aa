/*
 * Maps a hearing-instrument connection status to the state shown on the watch, or returns null
 * when no status exists.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
		public static class ConnectionStatusExtension
		{
				public static WatchConnectionState? ToWatchConnectionStatus(this ConnectionStatus connectionStatus)
				{
						switch (connectionStatus)
						{
								case null:
										return null;
								// Cases are tried in order, so this guarded case must stay ahead
								// of the plain InChargerStatus case or it would be unreachable.
								// For example, a status with ChargingDone true yields Charged,
								// otherwise Charging.
								case InChargerStatus inChargerStatus when inChargerStatus.ChargingDone:
										return WatchConnectionState.Charged;
								case InChargerStatus:
										return WatchConnectionState.Charging;
								case ActivatedStatus:
										return WatchConnectionState.Actived;
								case IncompatibleStatus:
										return WatchConnectionState.Offline;
								case IncompleteFitting:
										return WatchConnectionState.Offline;
								case ConnectedStatus:
										return WatchConnectionState.Active;
								case ConnectingStatus:
										return WatchConnectionState.Active;
								// Any status type not listed here is reported as Offline.
								default:
										return WatchConnectionState.Offline;
						}
				}
		}
}
