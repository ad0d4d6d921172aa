/*
 * Storage contract for Hi upgrade sessions keyed by a string id: reads, write transactions through
 * plain and Try-prefixed methods, deletion, and lookup of the medium session id linked to a Hi
 * upgrade session id.
 */
#nullable enable
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IHiUpgradeSessionStorage
{
    bool TryGetOrCreateHiUpgradeSessionForWrite(string hiUpgradeSessionId, out IHiUpgradeSessionTransaction transaction);

    HiUpgradeSession GetHiUpgradeSessionForRead(string hiUpgradeSessionId);

    bool TryGetHiUpgradeSessionForWrite(string hiUpgradeSessionId, out IHiUpgradeSessionTransaction transaction);

    IHiUpgradeSessionTransaction GetHiUpgradeSessionForWrite(string hiUpgradeSessionId);

    bool TryDeleteHiUpgradeSession(string hiUpgradeSessionId);

    bool TryFindMediumSessionIdForHiUpgradeSessionId(string hiUpgradeSessionId, out string mediumSessionId);
}
