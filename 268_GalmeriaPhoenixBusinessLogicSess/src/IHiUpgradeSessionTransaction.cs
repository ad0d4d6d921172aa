/*
 * Write handle for one Hi upgrade session: edit Session, then Commit or Rollback, and dispose it.
 */
#nullable enable
using System;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IHiUpgradeSessionTransaction : IDisposable
{
    string HiUpgradeSessionId {get;}
    HiUpgradeSession Session {get;set;}

    void Commit();
    void Rollback();
}
