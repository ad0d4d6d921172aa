/*
 * Base for app message sources that map each session state to a message, or to null, through
 * Selector.
 */
using System;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public abstract class HIsStatusMessageSource<T>: IAppMessageSource<T> where T : AppMessage
{
    private readonly ISessionStateTracker _sessionStateTracker;
    
    protected HIsStatusMessageSource(ISessionStateTracker sessionStateTracker)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    /// <summary>
    /// Each subscriber gets its own pipeline on the tracker. DistinctUntilChanged uses default
    /// equality and forwards a value only when it differs from the previous one, so repeated nulls
    /// reach the observer once per run.
    /// </summary>
    public IDisposable Subscribe(IObserver<T> observer) => _sessionStateTracker.Select(Selector).DistinctUntilChanged().Subscribe(observer);

    protected abstract T Selector(ISessionState state);
}
