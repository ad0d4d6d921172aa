/*
 * Drives the hearing-instrument session through a set of session modes (empty, idle, pairing,
 * interactive, remote, fitting recovery, WFU, terminated) and performs the side effects each mode
 * change needs. SetSessionModeAsync is the single entry point for a change: it holds a one-slot
 * semaphore, picks a handler from the (current, requested) pair, and stores the new mode only when
 * that handler returns true. Initialize schedules the move to idle and then wires reactive
 * pipelines on connection events, app messages and Bluetooth permission. Those pipelines, and the
 * transition handlers, share helpers that start or stop the reconnection services and send
 * disconnect, deactivate and session commands through the command executor.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;
using Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using DynamicData;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session;

internal sealed partial class SessionManager : ISessionManager
{
    private IAppLogger<SessionManager> _logger;
    private ISessionStateTracker _sessionStateTracker;
    private IHiCommandExecutor _commandExecutor;
    private IConnectionMonitor _connectionMonitor;
    private IHalSessionConfiguration _halSessionConfiguration;
    private IWatchdog _watchdog;
    private IAppMessagingCenter _appMessagingCenter;
    private IPairingManager _pairingManager;
    private IReconnectionManager _reconnectionManager;
    private IEnumerable<IRemoteControlWorker> _remoteControlWorkers;
    private IHisInChargerStateListener _hisInChargerStateListener;
    private IBluetoothPermissionSource _bluetoothPermissionSource;
    private ILegacyStorageMigrationMonitor _legacyStorageMigrationMonitor;
    private IVersionTrackingWrapper _versionTrackingWrapper;
    private readonly IScheduler _scheduler;

    /// <summary>
    /// Written by SetSessionModeAsync only after a handler succeeds; assigning it directly skips
    /// both the transition handlers and the semaphore.
    /// </summary>
    public SessionMode CurrentSessionMode { get; set; }

    public void Initialize()
    {
        // Initialize returns at once and the returned task is discarded, so the work below runs on
        // _scheduler. The idle transition is awaited before any subscription is wired, so no
        // pipeline handler can request a mode change before it.
        _ = _scheduler.ScheduleAsync(async (_, _) =>
        {
            await SetSessionModeAsync(new IdleSessionMode());
            SubscribeDisconnection();
            SubscribeConnectionError();
            SubscribeRestartSession();
            SubscribeAssignMediumAndInitialHiReconnection();
        });
    }

    /// <summary>
    /// Semaphore to enforce only one session mode change at a time.
    /// </summary>
    private readonly SemaphoreSlim _sessionModeChangeGate = new(1, 1);

    public async Task<bool> SetSessionModeAsync(SessionMode sessionMode)
    {
        // The gate is not reentrant: a transition handler that called SetSessionModeAsync itself
        // would wait forever. Mode changes started from the subscription pipelines are queued here
        // one at a time.
        await _sessionModeChangeGate.WaitAsync();
        try
        {
            _logger.LogOperationStarted($"Changing mode from {CurrentSessionMode.GetType().Name} to {sessionMode.GetType().Name}");
            // Arms are tested top to bottom. An equal mode succeeds with no work, a Terminated
            // current mode always fails, and any other mode can move to Terminated. Pairs that are
            // not listed, such as Pairing to Remote, fall through to HandleNonExistingTransition.
            // Example: Interactive to Remote stops the services, disconnects every instrument,
            // assigns the medium with the remote connection string and then switches the executor
            // to RemoteFitting.
            bool isModeChanged = CurrentSessionMode switch
            {
                _ when sessionMode.Equals(CurrentSessionMode) => true,
                EmptySessionMode _ when sessionMode is IdleSessionMode => await OpenLocalSession(),
                IdleSessionMode _ when sessionMode is PairingSessionMode => true,
                IdleSessionMode _ when sessionMode is InteractiveSessionMode => await EnableReconnectionServices(),
                IdleSessionMode _ when sessionMode is RemoteSessionMode remoteSessionMode => await OpenRemoteSessionWithIdle(remoteSessionMode),
                PairingSessionMode _ when sessionMode is IdleSessionMode => true,
                PairingSessionMode _ when sessionMode is InteractiveSessionMode => await EnableReconnectionServices(),
                InteractiveSessionMode _ when sessionMode is PairingSessionMode => await DisableReconnectionServices(),
                InteractiveSessionMode _ when sessionMode is IdleSessionMode => await DisableReconnectionServices(),
                InteractiveSessionMode _ when sessionMode is RemoteSessionMode remoteSessionMode => await OpenRemoteSessionWithInteractive(remoteSessionMode),
                InteractiveSessionMode _ when sessionMode is FittingRecoveryMode => await OpenFittingRecoverySession(),
                InteractiveSessionMode _ when sessionMode is WfuSessionMode => await OpenWfuSession(),
                RemoteSessionMode _ when sessionMode is InteractiveSessionMode => await CloseRemoteSessionGoToInteractive(),
                RemoteSessionMode _ when sessionMode is IdleSessionMode => await CloseRemoteSessionGoToIdle(),
                FittingRecoveryMode _ when sessionMode is InteractiveSessionMode => await CloseFittingRecoverySession(),
                WfuSessionMode _ when sessionMode is InteractiveSessionMode => await CloseWfuSession(),
                TerminatedSessionMode _ => false,
                _ when sessionMode is TerminatedSessionMode => await CloseLocalSession(),
                _ => HandleNonExistingTransition(CurrentSessionMode, sessionMode)
            };
            // When a handler returns false, CurrentSessionMode keeps its old value, even if the
            // handler already ran some steps before failing.
            if (isModeChanged)
            {
                CurrentSessionMode = sessionMode;
                _logger.LogOperationSucceeded();
            }
            else
            {
                _logger.LogOperationFailed("Failed to change state from " + CurrentSessionMode.GetType().Name + " to " + sessionMode.GetType().Name);
            }
            return isModeChanged;
        }
        finally
        {
            // Releasing in finally keeps later mode changes possible when a handler throws; the
            // exception still reaches the caller.
            _sessionModeChangeGate.Release();
        }
    }

    private async Task<bool> OpenLocalSession()
    {
        // A non-empty session id means a session is still open, so it is closed before the cached
        // instruments are restored.
        if (!string.IsNullOrEmpty(_sessionStateTracker.CurrentState.SessionId))
        {
            await _commandExecutor.ExecuteStateChangingCommand<ICloseSessionCommand>();
        }
        await TryRestorePairedInstrumentsAsync();
        // Always reports success, whether or not any instrument was found in the cache.
        return true;
    }

    private async Task<bool> OpenDefaultSessionAsync()
    {
        // Only ResultType.Success counts as opened; any other result type gives false.
        return (await _commandExecutor.ExecuteStateChangingCommand<IOpenSessionCommand, string>(_halSessionConfiguration.Configuration)).ResultType == ResultType.Success;
    }

    private async Task<bool> TryRestorePairedInstrumentsAsync()
    {
        InstrumentsGroup sessionFromCacheAsync = await _pairingManager.LoadSessionFromCacheAsync();
        // Returns true only when the cached group holds at least one instrument; an empty cache
        // restores nothing.
        if (sessionFromCacheAsync.HasAnyHi)
        {
            await _pairingManager.RestoreHearingInstrumentsFromCacheAsync(sessionFromCacheAsync);
            return true;
        }
        return false;
    }

    private async Task SetAndReconnectPairedHIs()
    {
        _logger.LogOperationStarted();
        try
        {
            // Three outcomes: unpair and move to Pairing, restore and reconnect, or do nothing
            // when there is neither an unpair request nor a cached instrument.
            if (await _pairingManager.ShouldUnpairHearingAidsAsync())
            {
                await _pairingManager.UnpairHearingInstrumentsAsync();
                await SetSessionModeAsync(new PairingSessionMode());
                return;
            }
            else if (await TryRestorePairedInstrumentsAsync())
            {
                // The mode is set before reconnecting, so an Interactive transition has already
                // started the reconnection services when ReconnectAsync runs.
                await RestoreSessionMode();
                await ReconnectAsync();
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged at debug level and swallowed, so the calling pipeline keeps
            // running.
            _logger.Debug("Initial HI reconnection went wrong: {e_Message}", new object[] { ex.Message });
        }
        _logger.LogOperationEnded();
    }

    private async Task ReconnectAsync()
    {
        // A null permission result counts as not granted.
        if (!(await _bluetoothPermissionSource.IsBluetoothPermissionGranted()).GetValueOrDefault())
        {
            return;
        }
        try
        {
            string[] bleConnectedPorts = await _pairingManager.GetBleConnectedPorts();
            _logger.LogOperationStarted($"Trying to connect with {bleConnectedPorts.Length} device/devices, with ports: {string.Join(',', bleConnectedPorts)}");
            await _reconnectionManager.ReconnectAsync(bleConnectedPorts);
        }
        catch (OperationCanceledException e)
        {
            // Only cancellation is caught here; other exceptions propagate to the catch in
            // SetAndReconnectPairedHIs.
            _logger.Warning(e, "Reconnection failed");
        }
        _logger.LogOperationEnded();
    }

    private async Task RestoreSessionMode()
    {
        // Interactive when the tracker has at least one selected instrument, otherwise Idle.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi)
        {
            await SetSessionModeAsync(new InteractiveSessionMode());
        }
        else
        {
            await SetSessionModeAsync(new IdleSessionMode());
        }
    }

    private Task<bool> EnableReconnectionServices()
    {
        StartReconnectionServices();
        return Task.FromResult(result: true);
    }

    private async Task<bool> CloseLocalSession()
    {
        // The watchdog is disabled first so it does not reconnect instruments while they are being
        // disconnected. Remote control is not deactivated here, and the command is sent even when
        // the port list is empty.
        _watchdog.DisableAutoReconnect();
        await _commandExecutor.ExecuteStateChangingCommand<IDisconnectHearingInstrumentsCommand, IEnumerable<string>>(_sessionStateTracker.CurrentState.GetInstruments().Select((IHearingInstrument x) => x.Port).ToArray());

        return true;
    }

    private async Task<bool> DisableReconnectionServices()
    {
        StopReconnectionServices();
        await DisconnectAllAsync();
        return true;
    }

    private Task<bool> OpenFittingRecoverySession()
    {
        // Only stops the services; existing connections stay as they are.
        StopReconnectionServices();
        return Task.FromResult(result: true);
    }

    private async Task<bool> CloseFittingRecoverySession()
    {
        await DisconnectAllAsync();
        // Instruments are disconnected and reconnected before the services restart, so the
        // watchdog does not compete with this reconnection.
        await ReconnectBleConnectedDevices();
        StartReconnectionServices();
        return true;
    }

    private async Task<bool> OpenRemoteSessionWithInteractive(RemoteSessionMode newRemoteSessionMode)
    {
        // The services are stopped before disconnecting so they do not reconnect the instruments
        // being dropped.
        StopReconnectionServices();
        await DisconnectAllAsync();
        return await SetModeAndExecuteCommandForOpenRemoteSession(newRemoteSessionMode);
    }

    private async Task<bool> OpenRemoteSessionWithIdle(RemoteSessionMode newRemoteSessionMode)
    {
        return await SetModeAndExecuteCommandForOpenRemoteSession(newRemoteSessionMode);
    }

    private Task WaitForInstrumentAfterExclusiveAsync()
    {
        // Adds an 8-second pause only for the Exclusive protocol; every other protocol continues
        // at once.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.Exclusive)
        {
            return Task.Delay(TimeSpan.FromSeconds(8.0));
        }
        return Task.CompletedTask;
    }

    private async Task<bool> CloseRemoteSessionGoToInteractive()
    {
        // The returned value reflects only the medium assignment; the disconnect and reconnect
        // steps below run regardless of it.
        bool setModeResult = await SetModeAndExecuteCommandForCloseRemoteSession();
        await DisconnectAllAsync();
        await WaitForInstrumentAfterExclusiveAsync();
        await ReconnectBleConnectedDevices(withDetection: true);
        StartReconnectionServices();
        return setModeResult;
    }

    private async Task<bool> CloseRemoteSessionGoToIdle()
    {
        return await SetModeAndExecuteCommandForCloseRemoteSession();
    }

    private async Task<bool> SetModeAndExecuteCommandForCloseRemoteSession()
    {
        // The executor returns to Default before the medium is assigned with the default
        // configuration, the reverse of the order used when opening.
        await _commandExecutor.SetExecutionModeAsync(CommandExecutionMode.Default);
        return (await _commandExecutor.ExecuteAsync<IAssignMediumCommand, string>(_halSessionConfiguration.Configuration)).ResultType == ResultType.Success;
    }

    private async Task<bool> SetModeAndExecuteCommandForOpenRemoteSession(RemoteSessionMode newRemoteSessionMode)
    {
        // The medium is assigned while the executor is still in its current mode. The switch to
        // RemoteFitting happens even if the assignment failed.
        CommandResult<Unit> commandResult = await _commandExecutor.ExecuteAsync<IAssignMediumCommand, string>(newRemoteSessionMode.ConnectionString);
        await _commandExecutor.SetExecutionModeAsync(CommandExecutionMode.RemoteFitting);
        return commandResult.ResultType == ResultType.Success;
    }

    private async Task<bool> OpenWfuSession()
    {
        // Stops the services and changes the execution mode, without disconnecting any instrument.
        StopReconnectionServices();
        await _commandExecutor.SetExecutionModeAsync(CommandExecutionMode.Wfu);
        return true;
    }

    private async Task<bool> CloseWfuSession()
    {
        await _commandExecutor.SetExecutionModeAsync(CommandExecutionMode.Default);
        await DisconnectAllAsync();
        // Waits a fixed 5 seconds between disconnecting and reconnecting with detection.
        await Task.Delay(5000);
        await ReconnectBleConnectedDevices(withDetection: true);
        StartReconnectionServices();
        return true;
    }

    private bool HandleNonExistingTransition(SessionMode oldMode, SessionMode newMode)
    {
        // Returning false makes SetSessionModeAsync log a failure and keep the current mode.
        _logger.Error("There's no defined transition from {OldModeName} to {NewModeName}", new object[] { oldMode.GetType().Name, newMode.GetType().Name });

        return false;
    }

    private void SubscribeConnectionError()
    {
        // Handles each connection error event with HandleCommunicationError. No error callback is
        // given to Subscribe.
        _connectionMonitor.OfType<HiConnectionErrorEvent>().DoAsync(HandleCommunicationError).Subscribe();
    }

    private async Task HandleCommunicationError(HiConnectionErrorEvent x)
    {
        // The status is read before DisconnectAsync changes it. Reconnection happens only when all
        // three checks hold, for example a recoverable error on a port that was exactly Activated
        // while the mode was Interactive.
        ConnectionStatus stateBeforeDisconnect = _sessionStateTracker.CurrentState.GetStatusForPort(x.Port);
        await DisconnectAsync(x.Port);
        if (x.Recoverable && CurrentSessionMode is InteractiveSessionMode && stateBeforeDisconnect.IsStatusExactly<ActivatedStatus>())
        {
            await _reconnectionManager.ReconnectAsync([x.Port]);
        }
    }

    private void SubscribeDisconnection()
    {
        // SelectMany starts SetDisconnectStateAsync for each disconnect event without waiting for
        // earlier ones, so events on different ports can be processed concurrently.
        _connectionMonitor.Where((HiConnectionEventBase e) => e is HiDisconnectedEvent).SelectMany((HiConnectionEventBase x) => SetDisconnectStateAsync(x.Port)).Subscribe();
    }

    private void SubscribeRestartSession()
    {
        // Reacts to changes in HiReconnectionError messages. It passes a change only when no such
        // message remains and the mode is Pairing, Idle or Interactive. It then waits for
        // migration, restarts the session, cancels pending reconnection tasks and reconnects the
        // paired instruments. An error is logged and ends this subscription.
        _appMessagingCenter.AllMessages.Connect().Filter((AppMessage message) => message.Id == AppMessageId.HiReconnectionError)
            .Where((IChangeSet<AppMessage> _) =>
            {
                return !_appMessagingCenter.HasMessageWithId(AppMessageId.HiReconnectionError)
                       && CurrentSessionMode is PairingSessionMode or IdleSessionMode or InteractiveSessionMode;
            })
            .Do((IChangeSet<AppMessage> _) =>
            {
                _logger.Debug("Bluetooth Permission toggle detected, restarting session");
            })
            .SelectMany((IChangeSet<AppMessage> _) => WaitForDataMigration())
            .DoAsync((Unit _) => RestartSession())
            .Do((Unit _) =>
            {
                _reconnectionManager.CancelActiveTasks();
            })
            .DoAsync((Unit _) => SetAndReconnectPairedHIs())
            .Subscribe((Unit _) => { }, ex => _logger.Warning(ex, "{Message}", new object[] { ex.Message }));
    }

    private void SubscribeAssignMediumAndInitialHiReconnection()
    {
        // Runs at most once: the first granted value opens the default session, waits for
        // migration, subscribes to BLE events, and then restores and reconnects the paired
        // instruments. An error is logged and ends the pipeline.
        _bluetoothPermissionSource.PermissionChange.FirstAsync((bool isGranted) => isGranted).DoAsync((bool _) => OpenDefaultSessionAsync()).SelectMany((bool _) => WaitForDataMigration())
            .DoAsync((Unit _) => _pairingManager.SubscribeToBleEvents())
            .Select((Unit _) => Unit.Default)
            .Take(1)
            .DoAsync((Unit _) => SetAndReconnectPairedHIs())
            .Subscribe((Unit _) => { }, ex => _logger.Warning(ex, "{Message}", new object[] { ex.Message }));
    }

    private IObservable<Unit> WaitForDataMigration()
    {
        // On the first launch of the current version, each emission of the migration monitor
        // becomes a Unit. Otherwise a single Unit is returned at once, so the pipelines continue
        // without waiting.
        if (_versionTrackingWrapper.IsFirstEverLaunchForCurrentVersion)
        {
            _logger.Debug("Migrated from Legacy Storage");
            return _legacyStorageMigrationMonitor.Select(_ => Unit.Default);
        }
        _logger.Debug("Skipped migration from Legacy Storage");
        return Observable.Return(Unit.Default);
    }

    private async Task<Unit> SetDisconnectStateAsync(string port)
    {
        _logger.Debug("Setting disconnected state of HI with port {port}...", new object[] { port });
        // Remote control is deactivated first. The disconnect-state command is sent only while the
        // tracker still lists the port as connected, so a repeated event for that port sends no
        // second command.
        await DeactivateAsync(port);
        if (_sessionStateTracker.CurrentState.GetConnectedInstruments().Any((IHearingInstrument x) => x.Port == port))
        {
            await _commandExecutor.ExecuteStateChangingCommand<ISetDisconnectStateCommand, string>(port);
        }

        return Unit.Default;
    }

    private async Task DisconnectAllAsync()
    {
        _logger.Debug("Trying to disconnect all known HIs...");
        string[] ports = _sessionStateTracker.CurrentState.GetInstruments().Select((IHearingInstrument x) => x.Port).ToArray();
        // With no known instruments nothing is sent. Otherwise every port is deactivated in
        // parallel, and once all have finished, a single disconnect command covers all of them.
        if (ports.Length != 0)
        {
            IEnumerable<Task> tasksWhoDeactivatePorts = ports.Select((string port) => DeactivateAsync(port));
            await Task.WhenAll(tasksWhoDeactivatePorts);
            await _commandExecutor.ExecuteStateChangingCommand<IDisconnectHearingInstrumentsCommand, IEnumerable<string>>(ports);
        }
    }

    private async Task<Unit> DisconnectAsync(string port)
    {
        _logger.Debug("Trying to disconnect HI with port {port}...", new object[] { port });
        // Unlike SetDisconnectStateAsync, the disconnect command is sent without checking whether
        // the port is still connected.
        await DeactivateAsync(port);
        await _commandExecutor.ExecuteStateChangingCommand<IDisconnectHearingInstrumentsCommand, IEnumerable<string>>([port]);


        return Unit.Default;
    }

    private async Task RestartSession()
    {
        _logger.LogOperationStarted();
        // The fixed order is close, open with the configuration, restore cached instruments, then
        // resubscribe to BLE events. None of the command results is checked.
        await _commandExecutor.ExecuteStateChangingCommand<ICloseSessionCommand>();
        await OpenDefaultSessionAsync();
        await TryRestorePairedInstrumentsAsync();
        await _pairingManager.SubscribeToBleEvents();
        _logger.LogOperationEnded();
    }

    private async Task ReconnectBleConnectedDevices(bool withDetection = false)
    {
        _logger.LogOperationStarted();
        try
        {
            // Pending reconnection tasks are cancelled before starting a fresh attempt over the
            // ports BLE reports as connected.
            _reconnectionManager.CancelActiveTasks();
            string[] bleConnectedPorts = await _pairingManager.GetBleConnectedPorts();
            await _reconnectionManager.ReconnectAsync(bleConnectedPorts, withDetection);
        }
        catch (OperationCanceledException e)
        {
            _logger.Warning(e, "Failed to reconnect BLE connected devices");
        }
        _logger.LogOperationEnded();
    }

    private Task DeactivateAsync(string hiPort)
    {
        // Goes through ExecuteAsync, not ExecuteStateChangingCommand, and its result is not
        // inspected by any caller.
        return _commandExecutor.ExecuteAsync<IDeactivateRemoteControlCommand, string>(hiPort);
    }

    private void StopReconnectionServices()
    {
        // The stop order is the reverse of StartReconnectionServices: the charger listener first
        // and the watchdog last.
        _hisInChargerStateListener.Stop();
        _remoteControlWorkers.ForEach(delegate(IRemoteControlWorker worker)
        {
            worker.Stop();
        });
        _watchdog.DisableAutoReconnect();
    }

    private void StartReconnectionServices()
    {
        // The start order is the watchdog first, then every remote-control worker, then the
        // charger listener.
        _watchdog.EnableAutoReconnect();
        _remoteControlWorkers.ForEach(delegate(IRemoteControlWorker worker)
        {
            worker.Start();
        });
        _hisInChargerStateListener.Start();
    }
}
