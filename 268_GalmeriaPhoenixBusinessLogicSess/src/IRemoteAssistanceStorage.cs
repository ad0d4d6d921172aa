/*
 * Storage contract linking remote assistance sessions to fitting sessions in both directions. A
 * session is created under a remote assistance id together with its fitting session id, and either
 * id can be used to look up the other. Reads by fitting session id come in Find, FindAny and Try
 * forms, and reads by remote assistance id come in ById forms. Write transactions are opened by
 * fitting session id.
 */
#nullable enable
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IRemoteAssistanceStorage
{
    public bool TryGetOrCreateRemoteAssistanceSessionForWrite(string remoteAssistanceId, string fittingSessionId, out IRemoteAssitanceSessionTransaction transaction);

    /// <summary>
    /// Deletion is keyed by the remote assistance id, not the fitting session id.
    /// </summary>
    public bool TryDeleteRemoteAssistanceSession(string remoteAssistanceId);

    public string FindFittingSessionIdByRemoteAssistanceId(string remoteAssistanceId);

    public bool TryFindFittingSessionIdByRemoteAssistanceId(string remoteAssistanceId, out string fittingSessionId);

    public string FindRemoteAssistanceIdByFittingSessionId(string fittingSessionId);

    public bool TryFindRemoteAssistanceIdByFittingSessionId(string fittingSessionId, out string remoteAssistanceId);

    public RemoteAssistanceSession FindRemoteAssistanceSessionForRead(string fittingSessionId);

    public RemoteAssistanceSession FindAnyRemoteAssistanceSessionForRead(string fittingSessionId);

    public bool TryFindRemoteAssistanceSessionForRead(string fittingSessionId, out RemoteAssistanceSession remoteAssistanceSession);

    public RemoteAssistanceSession FindRemoteAssistanceSessionByIdForRead(string remoteAssistanceId);

    public bool TryFindRemoteAssistanceSessionByIdForRead(string remoteAssistanceId, out RemoteAssistanceSession remoteAssistanceSession);

    public IRemoteAssitanceSessionTransaction FindRemoteAssistanceSessionForWrite(string fittingSessionId);

    public bool TryFindRemoteAssistanceSessionForWrite(string fittingSessionId, out IRemoteAssitanceSessionTransaction remoteAssitanceSessionTransaction);
}
