/*
 * Write handle for one medium connection session, edited through Session and ended by Commit or
 * Rollback.
 */
#nullable enable
using System;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IMediumConnectionSessionTransaction : IDisposable
{
    string MediumConnectionSessionId {get;}
    MediumConnectionSession Session {get;set;}

    void Commit();
    void Rollback();
}
