/*
 * Sessions of one client: list ids, load data or a summary, append a session, remove one, and get
 * or set the active session. AppendSession returns session data rather than void.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface ISessionManager
    {
        IClientDataReadOnly ClientData { get; }

        ISessionData AppendSession(ISessionData sessionData);
        ISessionId GetActiveSessionId();
        IList<ISessionId> GetSessionIds();
        ISessionData LoadSessionData(ISessionId sessionId);
        IDataProviderSessionSummary LoadSessionSummary(ISessionId sessionId);
        void RemoveSession(ISessionId sessionId);
        void SetActiveSession(ISessionId sessionId);
    }
}
