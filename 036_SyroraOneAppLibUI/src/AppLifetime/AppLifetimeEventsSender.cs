/*
 * Publishes app lifetime changes as observable streams: each Raise method logs a line and pushes a
 * value into one of three subjects, which consumers see only through AsObservable, so they can
 * subscribe but cannot emit. Background state is held in a BehaviorSubject, while termination and
 * focus use plain subjects, whose late subscribers miss earlier events.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Lib.UI.AppLifetime;

public sealed class AppLifetimeEventsSender(IAppLogger<AppLifetimeEventsSender> logger) : IAppLifetimeEventsSender, IAppLifetimeEventsSource
{
    /// <summary>
    /// Starts at false, so the app counts as foreground until told otherwise, and each new
    /// IsInBackground subscriber gets the latest value at once.
    /// </summary>
    private readonly BehaviorSubject<bool> _isInBackgroundSubject = new BehaviorSubject<bool>(false);
    private readonly ISubject<Unit> _terminateSubject = new Subject<Unit>();
    private readonly ISubject<bool> _focusGainedSubject = new Subject<bool>();

    public bool CurrentlyInBackground => _isInBackgroundSubject.Value;

    public IObservable<bool> IsInBackground => _isInBackgroundSubject.AsObservable();
    public IObservable<Unit> Terminated => _terminateSubject.AsObservable();
    /// <summary>
    /// Emits every focus change, false as well as true.
    /// </summary>
    public IObservable<bool> FocusGained => _focusGainedSubject.AsObservable();

    public void RaiseSentToBackground()
    {
        logger.Information("App sent to the background");
        _isInBackgroundSubject.OnNext(true);
    }

    public void RaiseSentToForeground()
    {
        logger.Information("App sent to the foreground");
        _isInBackgroundSubject.OnNext(false);
    }

    public void RaiseTerminated()
    {
        logger.Information("App terminated");
        _terminateSubject.OnNext(Unit.Default);
    }

    public void RaiseFocusChanged(bool hasFocus)
    {
        logger.Information("App focus changed to {hasFocus}", new object[] { hasFocus });
        _focusGainedSubject.OnNext(hasFocus);
    }
}
