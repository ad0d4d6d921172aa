/*
 * Contract for a condition that can lock the remote assistance toggle, raising IsLockedChanged on
 * changes.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;

public interface IRemoteAssistanceToggleLockPredicate
{
    void Initialize();

    void Cleanup();

    bool IsLocked { get; }

    event EventHandler IsLockedChanged;
}
