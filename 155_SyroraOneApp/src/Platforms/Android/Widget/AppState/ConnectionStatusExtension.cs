/*
 * Maps a session connection status onto the widget's WatchConnectionState, keeping a null status
 * as null.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Platforms.Android.Widget.AppState;

public static class ConnectionStatusExtension
{
    /// <summary>
    /// Arms are tried in order, so the ChargingDone case must stay above the plain InChargerStatus
    /// arm. Only ActivatedStatus yields Connected, ConnectedStatus yields Connecting, and any
    /// unlisted status falls to Incompatible.
    /// </summary>
    public static WatchConnectionState? ToWatchConnectionStatus(this ConnectionStatus? connectionStatus) => connectionStatus switch
    {
        null => null,
        InChargerStatus { ChargingDone: true } => WatchConnectionState.InChargerCharged,
        InChargerStatus => WatchConnectionState.InChargerCharging,
        ActivatedStatus => WatchConnectionState.Connected,
        IncompatibleStatus => WatchConnectionState.Incompatible,
        IncompleteFitting => WatchConnectionState.Incompatible,
        ConnectedStatus => WatchConnectionState.Connecting,
        ConnectingStatus => WatchConnectionState.Connecting,
        FwUpdateUnfinished => WatchConnectionState.FwUpdateUnfinished,
        _ => WatchConnectionState.Incompatible
    };
}
