/*
 * Bridges the hearing-instrument connection manager into the app's DI container and into a
 * reactive event stream. Register installs one HiConnectionMonitor singleton, twelve app-message
 * sources (each a singleton under the same service type) and seven commands registered without an
 * explicit reuse. HiConnectionMonitor attaches to five manager events when it is constructed. It
 * maps each incoming state or error to a HiConnectionEventBase, or to none, and pushes it through
 * one shared subject. Every observer that subscribes through IConnectionMonitor receives those
 * events.
 */
using System;
using DryIoc;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.MpHal.HIConnectionManager;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

internal static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        // Singleton reuse means one instance holds the manager event handlers and the single
        // subject that every consumer of IConnectionMonitor observes.
        registrator.Register<IConnectionMonitor, HiConnectionMonitor>(Reuse.Singleton);
        RegisterAppMessages(registrator);
        RegisterCommands(registrator);
    }

    private static void RegisterAppMessages(IRegistrator registrator)
    {
        // All twelve sources share one service type, so DryIoc keeps them as separate
        // registrations and they come back together when resolved as a collection of
        // IAppMessageSource<AppMessage>.
        registrator.Register<IAppMessageSource<AppMessage>, HIsUnpairedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsDisconnectedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsChargingMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsChargedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsConnectingMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsDetectingMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsDetectingLongRunningMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsConnectedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsActivatedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, HIsFittingRecoveryMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, FwUpdateUnfinishedMessageSource>(Reuse.Singleton);
        registrator.Register<IAppMessageSource<AppMessage>, IncompatibleUtlContractsMessageSource>(Reuse.Singleton);
    }

    private static void RegisterCommands(IRegistrator registrator)
    {
        // No reuse argument is given, so DryIoc's default transient reuse applies and each
        // resolution builds a new command instance.
        registrator.Register<IConnectCommand, ConnectCommand>();
        registrator.Register<IConnectingStateCommand, ConnectingStateCommand>();
        registrator.Register<ISetDisconnectStateCommand, SetDisconnectStateCommand>();
        registrator.Register<IDisconnectHearingInstrumentsCommand, DisconnectHearingInstrumentsCommand>();
        registrator.Register<ISetReconnectedStateCommand, SetReconnectedStateCommand>();
        registrator.Register<IUpdateIncompleteRemoteFittingStateCommand, UpdateIncompleteRemoteFittingStateCommand>();
        registrator.Register<IReconnectCommand, ReconnectCommand>();
    }
}

internal sealed class HiConnectionMonitor : IConnectionMonitor
{
    private readonly IAppLogger<HiConnectionMonitor> _logger;
    private readonly IHIConnectionManager _hiConnectionManager;
    /// <summary>
    /// Subject multicasts each OnNext to the observers attached at that moment; an event raised
    /// before an observer subscribes is not replayed to it.
    /// </summary>
    private readonly ISubject<HiConnectionEventBase> _hiConnectionEventSubject = new Subject<HiConnectionEventBase>();

    public HiConnectionMonitor(IHIConnectionManager hiConnectionManager, IAppLogger<HiConnectionMonitor> logger)
    {
        _hiConnectionManager = hiConnectionManager;
        _logger = logger;
        // Handlers are attached during construction, so events start flowing once the container
        // creates the monitor, even before any observer subscribes.
        SubscribeToEvents();
    }

    private void SubscribeToEvents()
    {
        _hiConnectionManager.ConnectionStateChanged += ConnectionStateChanged;
        _hiConnectionManager.CommunicationError += CommunicationError;
        _hiConnectionManager.ProgramChanged += ProgramChanged;
        _hiConnectionManager.BleConnectionStateChanged += BleConnectionStateChanged;
        _hiConnectionManager.BleBondingStateChanged += BleBondingStateChanged;
    }

    /// <summary>
    /// Delegates straight to the subject; disposing the returned handle detaches that observer.
    /// </summary>
    public IDisposable Subscribe(IObserver<HiConnectionEventBase> observer) => _hiConnectionEventSubject.Subscribe(observer);

    private void ConnectionStateChanged(object? sender, ConnectionStateChangedEventArgs e)
    {
        var newEvent = GetNewConnectionEvent(e.SessionId, e.Port, e.ConnectionState);
        // States that GetNewConnectionEvent maps to null are still logged below, but nothing is
        // published for them.
        if (newEvent is not null)
        {
            _hiConnectionEventSubject.OnNext(newEvent);
        }

        _logger.Information("Session state changed; SessionId: {SessionId}; port: {Port}; connectionState={ConnectionState}", e.SessionId, e.Port, e.ConnectionState);
    }

    private void CommunicationError(object? sender, CommunicationErrorEventArgs e)
    {
        _logger.Information("Communication error received; SessionId={SessionId}, port={Port}, errorId={ErrorId}, infoMessage={InfoMessage}, recoverable={Recoverable}, additionalErrorInformation={AdditionalErrorInformation}", e.SessionId, e.Port, e.ErrorId, e.InfoMessage, e.Recoverable, e.AdditionalErrorInformation);

        // A recoverable UtlClientError is logged above and then dropped without publishing
        // anything; a non-recoverable one falls through like any other error.
        if (e.ErrorId.Equals("UtlClientError", StringComparison.InvariantCultureIgnoreCase)
            && e.Recoverable)
        {
            return;
        }

        // A MissingReleasePackage error publishes two events: this specific one first, then the
        // generic HiConnectionErrorEvent below. InfoMessage is passed with the null-forgiving
        // operator.
        if (e.ErrorId.Equals("MissingReleasePackage", StringComparison.InvariantCultureIgnoreCase))
        {
            _hiConnectionEventSubject.OnNext(new HiMissingReleasePackageEvent(e.SessionId, e.Port, e.InfoMessage!));
        }

        // The last argument is true when the error is recoverable or when the extra information is
        // anything other than BluetoothErrorInformation, null included. For example,
        // Recoverable=false with BluetoothErrorInformation gives false, while Recoverable=false
        // with null information gives true.
        _hiConnectionEventSubject.OnNext(new HiConnectionErrorEvent(e.SessionId, e.Port, e.ErrorId, e.InfoMessage, e.Recoverable || e.AdditionalErrorInformation is not BluetoothErrorInformation));
    }

    /// <summary>
    /// Program changes are always forwarded and, unlike the other handlers, are not logged.
    /// </summary>
    private void ProgramChanged(object? sender, ProgramChangedEventArgs e) => _hiConnectionEventSubject.OnNext(new HiProgramChangedEvent(e.SessionId, e.Port, e.Program));

    private void BleConnectionStateChanged(object? sender, BleConnectionStateChangedEventArgs e)
    {
        var newEvent = GetNewBleConnectionEvent(e.SessionId, e.Port, e.BleConnectionState);
        if (newEvent is not null)
        {
            _hiConnectionEventSubject.OnNext(newEvent);
        }

        _logger.Information("BLE connection state changed; SessionId: {SessionId}; port: {Port}; bleConnectionState={BleConnectionState}", e.SessionId, e.Port, e.BleConnectionState);
    }

    private void BleBondingStateChanged(object? sender, BleBondingStateChangedEventArgs e)
    {
        var newEvent = GetNewBondingEvent(e.SessionId, e.Port, e.BondingState);
        if (newEvent is not null)
        {
            _hiConnectionEventSubject.OnNext(newEvent);
        }

        _logger.Information("Bonding state changed; SessionId: {SessionId}; port: {Port}; bondingState={BondingState}", e.SessionId, e.Port, e.BondingState);
    }

    private static HiConnectionEventBase? GetNewConnectionEvent(string sessionId, string port, ConnectionState connectionState)
    {
        // Connected and Ready both produce HiConnectedEvent, so observers cannot tell them apart.
        // Any state not listed yields null and is not published.
        return connectionState switch
        {
            ConnectionState.Connected => new HiConnectedEvent(sessionId, port),
            ConnectionState.Ready => new HiConnectedEvent(sessionId, port),
            ConnectionState.Disconnecting => new HiDisconnectingEvent(sessionId, port),
            ConnectionState.Disconnected => new HiDisconnectedEvent(sessionId, port),
            ConnectionState.Error => new HiErrorEvent(sessionId, port),
            _ => null
        };
    }

    private static HiConnectionEventBase? GetNewBleConnectionEvent(string sessionId, string port, BleConnectionState bleConnectionState)
    {
        // Only Connected and Disconnected produce events; every other BLE state yields null.
        return bleConnectionState switch
        {
            BleConnectionState.Connected => new BleConnectedEvent(sessionId, port),
            BleConnectionState.Disconnected => new BleDisconnectedEvent(sessionId, port),
            _ => null
        };
    }

    private static HiConnectionEventBase? GetNewBondingEvent(string session, string port, BondingState bondingState)
    {
        // BondingState.None maps to HiNotBondedEvent; any other value yields null.
        return bondingState switch
        {
            BondingState.Bonded => new HiBondedEvent(session, port),
            BondingState.Bonding => new HiBondingEvent(session, port),
            BondingState.None => new HiNotBondedEvent(session, port),
            _ => null
        };
    }
}
