/*
 * Storage contract for fitting session data keyed by fitting session id: existence check, read,
 * write transactions in plain and Try forms, create-on-write, and deletion.
 */
#nullable enable
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface ISessionStorage
{
    bool TryGetOrCreateSessionForWrite(string fittingSessionId, out ISessionDataTransaction transaction);

    SessionData GetSessionForRead(string fittingSessionId);

    ISessionDataTransaction GetSessionForWrite(string fittingSessionId);
    bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction transaction);

    bool TryDeleteSession(string fittingSessionId);

    bool DoesSessionExist(string fittingSessionId);
}
