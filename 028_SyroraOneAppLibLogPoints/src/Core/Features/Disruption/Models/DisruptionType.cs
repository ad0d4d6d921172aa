/*
 * Enums that describe a disruption logpoint: its kind, whether it began or ended, and what
 * prompted logging.
 */
namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;

public enum DisruptionState
{
    Appear,
    Disappear,
}

public enum DisruptionType
{
    BluetoothOff,
    AppInBackground,
    NetworkDisconnected,
    BluetoothPermissionOff,
    HCPNetworkDisconnected,
}

public enum EventTriggeredBy
{
    AppStart,
    StateChanged,
}
