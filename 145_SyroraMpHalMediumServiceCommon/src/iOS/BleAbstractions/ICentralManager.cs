/*
 * The central BLE role: it reports its power state, scans for peripherals that advertise given
 * services, retrieves known or connected peripherals, and connects or cancels connections. State
 * changes, discoveries, connections, failed connections and disconnects arrive through events, and
 * the scan and connection methods return nothing.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;
public interface ICentralManager : IDisposable
{
    Task<CentralManagerState> GetStateAsync();

    event EventHandler<PeripheralErrorEventArgs> DisconnectedPeripheral;
    event EventHandler<UpdatedStateEventArgs> UpdatedState;
    event EventHandler<PeripheralEventArgs> ConnectedPeripheral;
    event EventHandler<DiscoveredPeripheralEventArgs> DiscoveredPeripheral;
    event EventHandler<PeripheralErrorEventArgs> FailedToConnectPeripheral;
    event EventHandler<ConnectionEventArgs> ConnectionEventDidOccur;

    void ScanForPeripherals(IEnumerable<string> primaryServices);

    IEnumerable<IPeripheral> RetrieveConnectedPeripherals(string serviceName);
    IEnumerable<IPeripheral> RetrievePeripheralsWithIdentifiers(string[] identifiers);
    IEnumerable<string> GetMediumBondedPortsAsync();

    void StopScan();
    void CancelPeripheralConnection(IPeripheral currentPeripheral);
    /// <summary>
    /// Returns nothing, so the outcome shows up as a ConnectedPeripheral or
    /// FailedToConnectPeripheral event.
    /// </summary>
    void ConnectPeripheral(IPeripheral currentPeripheral);
}
