/*
 * Storage contract for Rem connection sessions, with create, read, write and delete keyed by the
 * Rem connection id. Only TryFindRemConnectionId takes a fitting session id. The Find read and
 * write methods take the Rem connection id, and FindSessionIdForRemConnectionId maps back to the
 * fitting session.
 */
#nullable enable
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IRemConnectionStorage
{
    bool TryGetOrCreateRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction transaction);

    RemConnectionSession GetRemConnectionForRead(string remConnectionId);

    bool TryGetRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction transaction);

    bool TryDeleteRemConnection(string remConnectionId);

    bool TryFindRemConnectionId(string fittingSessionId, out string remConnectionId);

    RemConnectionSession FindRemConnectionForRead(string remConnectionId);

    bool TryFindRemConnectionForRead(string remConnectionId, out RemConnectionSession remConnection);

    IRemConnectionSessionTransaction FindRemConnectionForWrite(string remConnectionId);

    bool TryFindRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction remConnectionTransaction);

    string FindSessionIdForRemConnectionId(string remConnectionId);

    bool TryFindSessionIdForRemConnectionId(string remConnectionId, out string fittingSessionId);
}
