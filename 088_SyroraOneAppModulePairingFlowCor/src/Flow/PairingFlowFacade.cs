using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework.Nullable;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
// using Syrora.OneApp.Lib.UI.Core.Extensions; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow;

/// <summary>
/// On start, chooses one of three paths: skip pairing, unpair and run the flow, or restore cached
/// instruments and reconnect.
/// </summary>
internal sealed class PairingFlowFacade : IPairingFlowFacade
{
    private readonly IRoutingStrategy _routingStrategy;
    private readonly IPairingManager _pairingManager;
    private readonly IPairingSessionLogger _pairingSessionLogger;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly ISessionManager _sessionManager;
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly IReconnectionManager _reconnectionManager;
    private readonly IAppLogger<PairingFlowFacade> _appLogger;
    private readonly IUninterruptibleProcesses _uninterruptibleProcesses;
    private readonly IBluetoothPermissionSource _bluetoothPermissionSource;

    private IDisposable _appSentToForegroundSubscription;

    public PairingFlowFacade(
        IRoutingStrategy routingStrategy,
        IPairingManager pairingManager,
        IPairingSessionLogger pairingSessionLogger,
        ISessionStateTracker sessionStateTracker,
        ISessionManager sessionManager,
        IAppLifetimeEventsSource appLifetimeEventsSource,
        IReconnectionManager reconnectionManager,
        IAppLogger<PairingFlowFacade> appLogger,
        IUninterruptibleProcesses uninterruptibleProcesses,
        IBluetoothPermissionSource bluetoothPermissionSource)
    {
        _routingStrategy = routingStrategy;
        _pairingManager = pairingManager;
        _pairingSessionLogger = pairingSessionLogger;
        _sessionStateTracker = sessionStateTracker;
        _sessionManager = sessionManager;
        _appLifetimeEventsSource = appLifetimeEventsSource;
        _reconnectionManager = reconnectionManager;
        _appLogger = appLogger;
        _uninterruptibleProcesses = uninterruptibleProcesses;
        _bluetoothPermissionSource = bluetoothPermissionSource;
    }

    public async Task Start(PairingFlowCallbacks pairingFlowCallbacks)
    {
        _appLogger.LogOperationStarted();
        // Already interactive and not asked to remove devices: finish straight away without
        // switching to pairing mode.
        if (_sessionManager.CurrentSessionMode
                is InteractiveSessionMode
            && pairingFlowCallbacks is
            {
                RemovePairedDevices: false
            })
        {
            await CallPairingFinished(pairingFlowCallbacks.PairingFlowCompletionHandler);
            return;
        }

        // Pairing mode is set before any unpairing or cache loading happens.
        await _sessionManager.SetSessionModeAsync(new PairingSessionMode());


        // Unpair when the caller asks for it. Otherwise unpair only if Bluetooth permission is
        // granted, no connected BLE device matches the cache, and a non-blank session id exists.
        var shouldUnpairHa = pairingFlowCallbacks is { RemovePairedDevices: true } ||
                             (await ShouldUnpairHearingAidsAsync() &&
                              !string.IsNullOrWhiteSpace(_sessionStateTracker.CurrentState.SessionId));
        if (shouldUnpairHa)
        {
            await _pairingManager.UnpairHearingInstrumentsAsync();
            await StartFlowAsync(pairingFlowCallbacks);
        }
        else
        {
            // If the cache holds an instrument, the session is restored and the completion handler
            // runs before reconnecting starts.
            var instrumentGroup = await _pairingManager.LoadSessionFromCacheAsync();
            if (instrumentGroup.HasAnyHi)
            {
                await RestoreSessionWithoutPairing(instrumentGroup,
                    pairingFlowCallbacks?.PairingFlowCompletionHandler);
                await ReconnectAsync();
            }
            else
            {
                await StartFlowAsync(pairingFlowCallbacks);
            }
             _appLogger.LogOperationEnded();
        }
    }

    /// <summary>
    /// A null permission answer counts as not granted.
    /// </summary>
    private async Task<bool> CheckBluetoothPermission() =>
        (await _bluetoothPermissionSource.IsBluetoothPermissionGranted()) ?? false;

    private async Task ReconnectAsync()
    {
        var isBluetoothPermissionGranted = await CheckBluetoothPermission();
        if (!isBluetoothPermissionGranted)
        {
            // Without Bluetooth permission, reconnecting is skipped and nothing is reported.
            return;
        }

        var ids = await _pairingManager.GetBleConnectedPorts();
        _appLogger.LogOperationStarted($"Trying to connect with {ids.Length} device/devices, with ports: {string.Join(',', ids)}");
        await _reconnectionManager.ReconnectAsync(ids, cancellationToken: CancellationToken.None);
        _appLogger.LogOperationEnded();
    }

    private async Task RestoreSessionWithoutPairing(InstrumentsGroup instrumentGroup, Func<Task> onFinished)
    {
        await _pairingManager.RestoreHearingInstrumentsFromCacheAsync(instrumentGroup);
        await CallPairingFinished(onFinished);
    }

    private async Task StartFlowAsync(PairingFlowCallbacks pairingFlowCallbacks)
    {
        // The foreground watcher is removed so it cannot start a second flow over this one.
        // CallPairingFinished subscribes it again once instruments are selected.
        ClearPairingFlowOpenForUnpairedHiSubscription();
        _pairingSessionLogger.Start();
        await _pairingSessionLogger.LogPairingSessionStarted();


        await _routingStrategy.StartFlowAsync(() => CallPairingFinished(pairingFlowCallbacks?.PairingFlowCompletionHandler));
    }

    /// <summary>
    /// Without permission, or before the session is open (its bonded devices can not be read yet), this is always false,
    /// so hearing aids are never unpaired.
    /// </summary>
    private async Task<bool> ShouldUnpairHearingAidsAsync()
    {
        var isBluetoothPermissionGranted = await CheckBluetoothPermission();
        return isBluetoothPermissionGranted &&
               !string.IsNullOrWhiteSpace(_sessionStateTracker.CurrentState.SessionId) &&
               !await _pairingManager.AnyBleConnectedDevicesMatchCached();
    }

    private async Task CallPairingFinished(Func<Task> completionHandler)
    {
        // Any selected instrument leads to interactive mode plus the foreground watcher. No
        // instrument leads to idle mode.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi)
        {
            await _sessionManager.SetSessionModeAsync(new InteractiveSessionMode());
            SubscribePairingFlowOpenForUnpairedHi();
        }
        else
        {
            await _sessionManager.SetSessionModeAsync(new IdleSessionMode());
        }

        await completionHandler.SafeInvoke();
    }

    private void SubscribePairingFlowOpenForUnpairedHi()
    {
        // On each return to the foreground, this checks three things: the mode is interactive, no
        // uninterruptible process is running, and the cache no longer matches connected devices.
        // If all hold, it unpairs and restarts the flow on the main thread with no callbacks.
        _appSentToForegroundSubscription ??= _appLifetimeEventsSource.WhenEnterForeground()
            .Where(_ =>
                _sessionManager.CurrentSessionMode is InteractiveSessionMode
                && !_uninterruptibleProcesses.AnyProcessInProgress)
            .WhereAsync(_ => ShouldUnpairHearingAidsAsync())
            .Do(_ => { _pairingManager.UnpairHearingInstrumentsAsync(); })
            .ObserveOn(RxApp.MainThreadScheduler)
            .DoAsync(_ => StartFlowAsync(null))
            .Subscribe();
    }

    private void ClearPairingFlowOpenForUnpairedHiSubscription()
    {
        _appSentToForegroundSubscription?.Dispose();
        _appSentToForegroundSubscription = null;
    }
}
