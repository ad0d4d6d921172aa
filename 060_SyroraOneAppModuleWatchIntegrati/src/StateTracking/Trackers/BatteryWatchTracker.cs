/*
 * Turns battery tracker updates into WatchBatteryLevel values holding left and right percentages,
 * with null for an absent side, and suppresses consecutive equal values. Subscribe only attaches
 * observers to that pipeline, which is built once in the constructor.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class BatteryWatchTracker : IWatchTracker<WatchBatteryLevel>
{
    private readonly IObservable<WatchBatteryLevel> _tracker;

    public BatteryWatchTracker(IBatteryLevelsTracker batteryLevelsTracker)
    {
        _tracker = batteryLevelsTracker
            .Select(model => new WatchBatteryLevel(model.Left?.Percentage.Value, model.Right?.Percentage.Value))
            .DistinctUntilChanged();
    }

    public IDisposable Subscribe(IObserver<WatchBatteryLevel> observer)
    {
        return _tracker.Subscribe(observer);
    }
}
