/*
 * Write handle for one remote assistance session, edited through Session and ended by Commit or
 * Rollback.
 */
#nullable enable
using System;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IRemoteAssitanceSessionTransaction : IDisposable
{
    string RemoteAssistanceSessionId {get;}
    RemoteAssistanceSession Session {get;set;}

    void Commit();
    void Rollback();
}
