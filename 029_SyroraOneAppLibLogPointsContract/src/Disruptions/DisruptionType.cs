/*
 * Kinds of disruption that a DisruptionData entry can report.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;

public enum DisruptionType
{
    BluetoothOff,
    AppInBackground,
    NetworkDisconnected,
    BluetoothPermissionOff,
    HCPNetworkDisconnected,
}
