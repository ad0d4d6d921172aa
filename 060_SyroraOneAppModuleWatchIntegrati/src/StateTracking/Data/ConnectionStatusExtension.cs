/*
 * Maps a hearing-instrument connection status onto the smaller WatchConnectionState set with one
 * extension method that switches on the status's runtime type and, for charger states, its
 * ChargingDone flag. A null status yields null, and any status not matched falls through to
 * Disconnected.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public static class ConnectionStatusExtension
{
    public static WatchConnectionState? ToWatchConnectionStatus(this ConnectionStatus connectionStatus)
    {
        switch (connectionStatus)
        {
            // Returning null instead of Disconnected keeps an absent status distinct from a known
            // disconnected one.
            case null:
                return null;
            case InChargerStatus {ChargingDone: false}:
                return WatchConnectionState.Charging;
            case InChargerStatus {ChargingDone: true}:
                return WatchConnectionState.FullyCharged;
            case ActivatedStatus:
                return WatchConnectionState.Connected;
            case IncompatibleStatus:
                return WatchConnectionState.Disconnected;
            case IncompleteFitting:
                return WatchConnectionState.Disconnected;
            // ConnectedStatus maps to Connecting, not Connected; only ActivatedStatus yields
            // Connected.
            case ConnectedStatus:
                return WatchConnectionState.Connecting;
            case ConnectingStatus:
                return WatchConnectionState.Connecting;
            default:
                return WatchConnectionState.Disconnected;
        }
    }
}
