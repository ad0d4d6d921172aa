/*
 * Drives automatic reconnection from three reactive sources: BLE connected events, Bluetooth
 * turning back on, and a session status changing to activated while an HI is still disconnected.
 * EnableAutoReconnect builds one merged subscription and a cancellation source.
 * DisableAutoReconnect, also reached through Stop, cancels pending reconnects and disposes the
 * subscription. The shared _reconnecting flag is set by a BLE event and cleared when
 * ReconnectAsync finishes, and it suppresses the Bluetooth-on trigger in between.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;

public sealed class Watchdog : IWatchdog, IRunInForeground
{
    private bool _reconnecting;
    private readonly IPairingManager _pairingManager;
    private readonly IConnectionMonitor _connectionMonitor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBluetoothStateTracker _bluetoothStateTracker;
    private readonly IReconnectionManager _reconnectionManager;
    private readonly IAppLogger<Watchdog> _logger;


    /// <summary>
    /// A new source is created on every enable and cancelled on disable. While it is null,
    /// ExecuteReconnect falls back to CancellationToken.None.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    private IDisposable? _subscription;
    private readonly IScheduler _scheduler;

    /// <summary>
    /// Yields the port of the first HI whose status is exactly DisconnectedStatus, or null when no
    /// HI matches.
    /// </summary>
    private string? GetDisconnectedPorts()
    {
        return _sessionStateTracker.CurrentState.GetHisWithStatusByCondition(hi => hi.IsStatusExactly<DisconnectedStatus>())
            .FirstOrDefault()?.Port;
    }

    private Task ForceReconnect(string? port) => port is not null
        ? _reconnectionManager.ForceReconnectAsync(port)
        : Task.CompletedTask;

    public Watchdog(IPairingManager pairingManager,
        IConnectionMonitor connectionMonitor,
        ISessionStateTracker sessionStateTracker,
        IBluetoothStateTracker bluetoothStateTracker,
        IReconnectionManager reconnectionManager,
        IAppLogger<Watchdog> logger,
        IScheduler? scheduler = null)
    {
        _pairingManager = pairingManager;
        _connectionMonitor = connectionMonitor;
        _sessionStateTracker = sessionStateTracker;
        _bluetoothStateTracker = bluetoothStateTracker;
        _reconnectionManager = reconnectionManager;
        _logger = logger;
        // Only the activation delay uses this scheduler. It defaults to the task pool when none is
        // passed.
        _scheduler = scheduler ?? TaskPoolScheduler.Default;
    }

    public bool IsServiceRunning { get; private set; }
    public bool ShouldStartOnAppLaunch => false;

    public void Start()
    {
    }


    public void Stop()
    {
        DisableAutoReconnect();
    }

    public void EnableAutoReconnect()
    {
        // Repeated enables are ignored while running, so at most one subscription and cancellation
        // source exist at a time.
        if (IsServiceRunning)
        {
            return;
        }

        _cancellationTokenSource = new CancellationTokenSource();
        _subscription ??= SubscribeReconnection();
        IsServiceRunning = true;

        _logger.Debug("Watchdog has been enabled");
    }

    public void DisableAutoReconnect()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;

        _subscription?.Dispose();
        _subscription = null;

        IsServiceRunning = false;

        _logger.Debug("Watchdog has been disabled");
    }

    private IDisposable SubscribeReconnection()
    {
        // Each BLE or Bluetooth-on trigger runs ReconnectAsync. The activation stream is merged
        // after that step, so its values never reach ReconnectAsync. Subscribe takes no handlers
        // and only keeps the chain alive until it is disposed.
        return GetBleEventTrigger()
            .Do(port => _logger.Debug("Reconnection was triggered from Ble Event Observable for port: {port}", port))
            .Merge(GetPlatformSpecificTrigger())
            .DoAsync(ReconnectAsync)
            .Merge(ForceReconnectIfDisconnected())
            .Subscribe();
    }

    private async Task ReconnectAsync(string? port)
    {
        _logger.LogOperationStarted();
        // A null port, which comes from the Bluetooth-on trigger, widens the attempt to every port
        // the pairing manager reports as BLE-connected.
        var knownPorts = port is not null ? [port] : await _pairingManager.GetBleConnectedPorts();
        _logger.Debug("Trying to connect with {DevicesCount} device/devices, with ports: {KnownPorts}", knownPorts.Length,
            string.Join(',', knownPorts));
        await ExecuteReconnect(knownPorts);
        _logger.LogOperationEnded();
    }

    private IObservable<string?> GetBleEventTrigger()
    {
        return _connectionMonitor.Where(x => x is BleConnectedEvent)
            .Do(_ => _reconnecting = true)
            .Select(x => x.Port);
    }

    private IObservable<string?> GetPlatformSpecificTrigger()
    {
        // Emits null only when Bluetooth goes from off to on. Throttle waits for 3000 ms without a
        // new transition, so turning Bluetooth off and on twice within two seconds yields one
        // trigger about three seconds after the last one. That trigger is dropped if a
        // BLE-triggered reconnect is still running.
        return _bluetoothStateTracker.BluetoothStateObservable
                .Skip(1) //first event that contains the state when the reconnection was started
                .PairWithPrevious()
                .Where(x => x is { previous: false, current: true })
                .Throttle(TimeSpan.FromMilliseconds(3000))
                .Where(_ => !_reconnecting)
                .Do(_ => _logger.Debug("Reconnection was triggered from Bluetooth ON Observable"))
            .Select(_ => (string?)null);
    }

    private IObservable<string?> ForceReconnectIfDisconnected()
    {
        // When a session status turns to ActivatedStatus, this waits 5 seconds, then
        // force-reconnects the first disconnected HI, if there is one. The trailing empty string
        // only lets this stream merge with the string? stream.
        return _sessionStateTracker.DistinctUntilChanged().WhenStatusChangesTo<ActivatedStatus>()
            .Delay(TimeSpan.FromSeconds(5), _scheduler)
            .Select(_ => GetDisconnectedPorts())
            .DoAsync(ForceReconnect)
            .Select(_ => string.Empty);
    }

    private async Task ExecuteReconnect(string[] ports)
    {
        try
        {
            // A failure is logged as a warning rather than thrown into the reactive chain. The
            // finally block clears _reconnecting even after a failure, so later Bluetooth-on
            // triggers are not suppressed.
            await _reconnectionManager.ReconnectAsync(ports, false,
                _cancellationTokenSource?.Token ?? CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.Warning(ex, "Reconnection failed");
        }
        finally
        {
            _reconnecting = false;
        }
    }
}
