/*
 * Event carrying the toggle lock's new value.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock;

public class RemoteAssistanceToggleLockStateChangedEvent : PhoenixEvent<RemoteAssistanceToggleLockStateChangedEvent>
{
    public bool IsLocked { get; set; }
}
