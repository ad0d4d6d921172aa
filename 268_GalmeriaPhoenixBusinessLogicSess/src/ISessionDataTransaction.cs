/*
 * Write handle for one fitting session's data, edited through Session and ended by Commit or
 * Rollback.
 */
#nullable enable
using System;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface ISessionDataTransaction : IDisposable
{
    string FittingSessionId {get;}
    SessionData Session {get;set;}

    void Commit();
    void Rollback();
}
