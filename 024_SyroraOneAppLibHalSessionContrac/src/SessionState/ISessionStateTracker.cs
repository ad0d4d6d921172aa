/*
 * Observable stream of session states that also exposes the latest state directly.
 */
using System;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState
{
    public interface ISessionStateTracker : IObservable<ISessionState>
    {
        public ISessionState CurrentState { get; }
    }
}
