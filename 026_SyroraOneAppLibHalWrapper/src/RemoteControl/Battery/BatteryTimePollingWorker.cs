/*
 * Requests a battery refresh every five minutes while the session reports any side as activated
 * and the battery time tracker is supported. Start subscribes to the session state, and Stop tears
 * that subscription down. The combined flag and the polling stream are both handed to
 * SwitchStream.
 */
using DryIoc;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Infrastructure;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

[ContainerRegistered(As = typeof(IRemoteControlWorker))]
public sealed class BatteryTimePollingWorker : IRemoteControlWorker
{
    private readonly TimeSpan _pollingBatteryInterval;
    private readonly IRefreshBatteryManager _batteryManager;
    private readonly IBatteryTimeTracker _batteryTimeTracker;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<BatteryTimePollingWorker> _logger;
    private readonly IScheduler? _scheduler;
    private IDisposable? _subscription;
    private IScheduler PollingScheduler => _scheduler ?? TaskPoolScheduler.Default;


    public BatteryTimePollingWorker(
        IRefreshBatteryManager batteryManager,    
        IBatteryTimeTracker batteryTimeTracker,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<BatteryTimePollingWorker> logger,
        IScheduler? scheduler = null)
    {
        _batteryManager = batteryManager;
        _batteryTimeTracker = batteryTimeTracker;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;
        _scheduler = scheduler;
        _pollingBatteryInterval = TimeSpan.FromMinutes(5);
    }


    public void Start()
    {
        _logger.Debug("Started");
        // A second Start while already running keeps the existing subscription instead of adding
        // another.
        _subscription ??= Subscribe();
    }

    public void Stop()
    {
        _logger.Debug("Stopped");
        // Resetting to null lets a later Start subscribe again.
        _subscription?.Dispose();
        _subscription = null;
    }

    private IDisposable Subscribe()
    {
        // Interval emits its first tick one full interval after subscription, not immediately.
        // Each tick calls Refresh on the battery manager.
        var pollingBatteryDataStream = Observable
            .Interval(_pollingBatteryInterval, PollingScheduler)
            .Do(_ => _logger.Debug("Refreshing battery data to get battery time left."))
            .DoAsync(_ => _batteryManager.Refresh());

        // The flag is recomputed on every session state change. DistinctUntilChanged ensures
        // SwitchStream sees only actual flips between true and false.
        return _sessionStateTracker
            .Select(s => s.AnyStatusIs<ActivatedStatus>() && _batteryTimeTracker.IsSupported())
            .DistinctUntilChanged()
            .SwitchStream(
                anyActivated => anyActivated, 
                pollingBatteryDataStream
            )
            .Subscribe();
    }
}
