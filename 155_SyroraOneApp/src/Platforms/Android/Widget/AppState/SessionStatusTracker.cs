/*
 * Turns each session state update into a WatchSessionStatus that holds the converted left and
 * right connection states, and hands that stream to watch observers.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Platforms.Android.Widget.AppState;

public sealed class SessionStatusTracker : IWatchTracker<WatchSessionStatus>
{
    private readonly IObservable<WatchSessionStatus> _tracker;

    public SessionStatusTracker(ISessionStateTracker sessionStateTracker)
    {
        // DistinctUntilChanged compares each new status with the last one passed on, using
        // WatchSessionStatus equality, and drops repeats.
        _tracker = sessionStateTracker
            .Select(model => new WatchSessionStatus(
                model.LeftConnectionStatus.ToWatchConnectionStatus(),
                model.RightConnectionStatus.ToWatchConnectionStatus()
            )
        )
        .DistinctUntilChanged();
    }
    
    /// <summary>
    /// Each Subscribe call builds its own subscription to the session tracker, with its own
    /// last-value state for DistinctUntilChanged.
    /// </summary>
    public IDisposable Subscribe(IObserver<WatchSessionStatus> observer) =>
        _tracker.Subscribe(observer);
}
