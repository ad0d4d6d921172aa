/*
 * Write handle for one Rem connection session, edited through Session and ended by Commit or
 * Rollback.
 */
#nullable enable
using System;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IRemConnectionSessionTransaction : IDisposable
{
    string RemConnectionSessionId {get;}
    RemConnectionSession Session {get;set;}

    void Commit();
    void Rollback();
}
