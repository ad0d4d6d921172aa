/*
 * Holds the current session state and publishes each change. It starts from the factory's empty
 * state. SetNewState replaces the state, logs each side's connection status and pushes the new
 * state to subscribers.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

internal sealed class SessionStateTracker : IMutableSessionStateTracker
{
    private readonly IAppLogger<SessionStateTracker> _appLogger;
    private readonly ISubject<ISessionState> _sessionStateSubject;
    private ISessionState _currentState;

    public SessionStateTracker(ISessionStateFactory sessionStateFactory, IAppLogger<SessionStateTracker> appLogger)
    {
        _appLogger = appLogger;
        _currentState = sessionStateFactory.CreateEmpty();
        // A BehaviorSubject replays the latest state, so a new subscriber first gets the current
        // state and then each later change.
        _sessionStateSubject = new BehaviorSubject<ISessionState>(_currentState);
    }

    public ISessionState CurrentState
    {
        get => _currentState;
        private set
        {
            // The comparison is by reference. Setting the same instance again neither logs nor
            // notifies, while an equal but new instance still does both.
            if (ReferenceEquals(_currentState, value))
            {
                return;
            }

            // The field is stored before notifying, so an observer reading CurrentState inside
            // OnNext sees the new value.
            _currentState = value;
            LogSessionStateChange();
            _sessionStateSubject.OnNext(_currentState);
        }
    }

    public void SetNewState(ISessionState newSessionState)
    {
        CurrentState = newSessionState;
    }

    public IDisposable Subscribe(IObserver<ISessionState> observer) => _sessionStateSubject.Subscribe(observer);

    private void LogSessionStateChange()
    {
        // Logs the name of the status type, or "unavailable" when that side has no status.
        string leftState = _currentState.LeftConnectionStatus != null
            ? _currentState.LeftConnectionStatus.GetType().Name
            : "unavailable";
        string rightState = _currentState.RightConnectionStatus != null
            ? _currentState.RightConnectionStatus.GetType().Name
            : "unavailable";

        _appLogger.Debug(
            "SessionId: {SessionId}, Left HI status: {leftHiStatus}, Right HI status: {rightHiStatus}",
            _currentState.SessionId,
            leftState,
            rightState);
    }
}
