using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

/// <summary>
/// Extensions for <see cref="ISessionState"/> observables.
/// </summary>
public static class SessionStateTrackerExtensions
{
    /// <summary>
    /// Detects when HearingInstruments status change to given connection status,
    /// then emits latest session state (completes futures on client side).
    /// </summary>
    /// <param name="sessionStateTracker"></param>
    /// <typeparam name="T"><see cref="ConnectionStatus"/> type
    /// which is tracked by the status changed event.</typeparam>
    /// <returns>State emitting every time given HearingInstrument connection status changes.</returns>
    public static IObservable<ISessionState> WhenStatusChangesTo<T>(this IObservable<ISessionState> sessionStateTracker)
        where T : ConnectionStatus
    => sessionStateTracker.DistinctUntilChanged(new ConnectionStatusSessionStateComparer())
            .PairWithPrevious()
            .Where(t => t.DetectChangeTo<T>())
            .Select(c => c.Item2);

    /// <summary>
    /// Emits latest session state every time connection state in all HearingInstruments matches
    /// <see cref="ConnectionStatus"/> type <typeparamref name="T"/>.
    /// </summary>
    /// <param name="sessionStateTracker"></param>
    /// <typeparam name="T"><see cref="ConnectionStatus"/> type expected by the observable.</typeparam>
    /// <returns>Current state of the session when all HearingInstruments state is <typeparamref name="T"/>.</returns>
    public static IObservable<ISessionState> WhenAllInstrumentsStateIs<T>(this IObservable<ISessionState> sessionStateTracker)
        where T : ConnectionStatus
        => sessionStateTracker.DistinctUntilChanged(new ConnectionStatusSessionStateComparer())
                .Where(state => state.AllInstrumentsStatusMeet(s => s.Is<T>()));
}
