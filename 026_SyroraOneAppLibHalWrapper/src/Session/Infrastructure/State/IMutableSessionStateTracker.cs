/*
 * Writable form of ISessionStateTracker that adds SetNewState and also lets callers subscribe to
 * ISessionState values.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

internal interface IMutableSessionStateTracker : ISessionStateTracker, IObservable<ISessionState>
{
    void SetNewState(ISessionState newSessionState);
}
