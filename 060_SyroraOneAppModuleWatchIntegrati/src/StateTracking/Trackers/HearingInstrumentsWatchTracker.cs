/*
 * Maps each session state update to WatchInstrumentsState through ToWatchInstrumentsState and
 * drops consecutive equal values. Subscribe attaches observers to that single pipeline, which is
 * built once in the constructor.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class HearingInstrumentsWatchTracker : IWatchTracker<WatchInstrumentsState>
{
    private readonly IObservable<WatchInstrumentsState> _tracker;

    public HearingInstrumentsWatchTracker(ISessionStateTracker sessionStateTracker)
    {
        _tracker = sessionStateTracker.Select(model => model.ToWatchInstrumentsState())
            .DistinctUntilChanged();
    }

    public IDisposable Subscribe(IObserver<WatchInstrumentsState> observer)
    {
        return _tracker.Subscribe(observer);
    }
}
