using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;

/// <summary>
/// The instruments' connection events (connected, disconnected, BLE, bonding, errors) as one stream.
/// </summary>
public interface IConnectionMonitor : IObservable<HiConnectionEventBase>
{
}
