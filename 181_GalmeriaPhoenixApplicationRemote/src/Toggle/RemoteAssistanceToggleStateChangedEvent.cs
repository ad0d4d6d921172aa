/*
 * Event carrying the new toggle state, published whenever RemoteAssistanceToggleModule's state
 * changes.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

public class RemoteAssistanceToggleStateChangedEvent : PhoenixEvent<RemoteAssistanceToggleStateChangedEvent>
{
    public RemoteAssistanceToggleState NewRemoteAssistanceToggleState { get; set; }
}
