/*
 * Gathers the transition, publish-subscribe, discovery, connection, command, settings-recovery,
 * bonding and BLE reconnection contracts into one session. It adds the session id and data,
 * per-port instrument records, error filters and a GATT error event.
 */
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

internal interface IMediumSession : IMediumSessionTransition, IMediumSessionPublisherSubscriber, IInstrumentDiscovery,
    IInstrumentTransitions, IInstrumentOperations, IInstrumentSettingsRecovery, IBondedDevices,
    IBleReconnectionStrategy
{
    SessionData SessionData { get; }
    string SessionId { get; }

    void AddOrUpdateInstrument(string port, InstrumentDetails instrument);
    void RemoveInstrument(string port);
    IDisposable ApplyCommunicationErrorFilter(string port, CommunicationErrorFilters filter);
    event EventHandler<GattConnectionErrorEventArgs> GattConnectionError;
}
