/*
 * Per-link BLE interface, obtained from IBLEMaster.GetConnection or GetConnections. It offers
 * asynchronous connect, disconnect, security, parameter update and RSSI reads, plus events for
 * pairing, link changes, parameter update requests and the IO capability exchange. Gatt gives the
 * GATT client for the link.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IBLEConnection
    {
        int SupervisionTimeout { get; }

        event EventHandler<PairingCompleteEventArgs> PairingComplete;

        event EventHandler<LinkChangedEventArgs> LinkChanged;

        event EventHandler<ConnectionParamsUpdateEventArgs> ConnectionParamsUpdate;

        event EventHandler<IoCapabilityResponseEventArgs> IoCapabilityReq;

        event EventHandler<IoCapabilityIndEventArgs> IoCapabilityInd;

        BdAddr SlaveAddress { get; }

        BdAddr SlavePermanentAddress { get; }

        IGattClient Gatt { get; }

        System.Threading.Tasks.Task ConnectAsync(ConnectionParams connectionParams, bool wait = true);

        System.Threading.Tasks.Task DisconnectAsync();

        System.Threading.Tasks.Task SecureAsync(SecurityType security);

        System.Threading.Tasks.Task ConnectionParametersUpdateAsync(ConnectionParamsUpdate connectionParams);

        void DeleteBonding();

        System.Threading.Tasks.Task<int> ReadRssiAsync();

        bool IsConnected { get; }
    }
}
