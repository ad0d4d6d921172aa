/*
 * Turns session state updates into per-side watch connection states by mapping each side's status
 * through ToWatchConnectionStatus, and emits only when the pair of states changes.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class SessionStatusWatchTracker : IWatchTracker<WatchSessionStatus>
{
    private readonly IObservable<WatchSessionStatus> _tracker;

    public SessionStatusWatchTracker(ISessionStateTracker sessionStateTracker)
    {
        // Because WatchSessionStatus has value equality, DistinctUntilChanged skips session
        // updates that change other fields but leave both mapped states the same.
        _tracker = sessionStateTracker
            .Select(model => new WatchSessionStatus(
                model.LeftConnectionStatus.ToWatchConnectionStatus(), model.RightConnectionStatus.ToWatchConnectionStatus()))
            .DistinctUntilChanged();
    }

    public IDisposable Subscribe(IObserver<WatchSessionStatus> observer)
    {
        return _tracker.Subscribe(observer);
    }
}
