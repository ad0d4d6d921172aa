/*
 * Reads, activates, adds and removes sessions. A client's sessions are keyed by OfficeClientId and
 * a single session by OfficeSessionId. The listing calls take a start index and a count.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeSessionManager
  {
    [OperationContract()]
    OfficeClientSessionSummary LoadClientSessionSummary(OfficeClientId clientId);

    /// <summary>
    /// WCF maps this Task-returning Async method onto the LoadClientSessionSummary operation, and
    /// LoadSessionAsync onto LoadSession. Each pair must keep the same parameters.
    /// </summary>
    [OperationContract()]
    System.Threading.Tasks.Task<OfficeClientSessionSummary> LoadClientSessionSummaryAsync(OfficeClientId clientId);

    [OperationContract()]
    OfficeSessionSummary[] LoadSessionSummary(OfficeClientId clientId, int startIndex, int count);

    [OperationContract()]
    OfficeSessionSummary LoadSessionSummary(OfficeSessionId sessionId);

    [OperationContract()]
    OfficeSessionData LoadSession(OfficeSessionId sessionId);

    [OperationContract()]
    System.Threading.Tasks.Task<OfficeSessionData> LoadSessionAsync(OfficeSessionId sessionId);

    [OperationContract(IsOneWay = true)]
    void SetActiveSession(OfficeSessionId sessionId);

    /// <summary>
    /// Unlike SetActiveSession, this takes a client id, not a session id.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void ClearActiveSession(OfficeClientId clientId);

    [OperationContract()]
    System.Threading.Tasks.Task<OfficeSessionData> AddSessionAsync(OfficeClientId clientId, OfficeSessionData newSessionData);

    [OperationContract(IsOneWay = true)]
    System.Threading.Tasks.Task RemoveSessionsAsync(OfficeSessionId[] sessionId);

    [OperationContract()]
    OfficeSessionData[] LoadSessions(OfficeClientId clientId, int startIndex, int count);
  }
}
