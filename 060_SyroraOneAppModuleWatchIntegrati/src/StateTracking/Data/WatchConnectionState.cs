/*
 * Enumerates watch connection, charging, update and Bluetooth conditions, implicitly numbered 0 to
 * 6 in order.
 */
namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public enum WatchConnectionState
{
	Disconnected,
    Connecting,
    Connected,
    Charging,
    FullyCharged,
    FwUpdateUnfinished,
    BluetoothOff
}
