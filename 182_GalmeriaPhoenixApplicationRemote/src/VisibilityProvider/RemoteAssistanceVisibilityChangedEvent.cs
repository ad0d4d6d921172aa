/*
 * Event announcing a change in remote assistance visibility, carrying the new IsVisible value.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;

public class RemoteAssistanceVisibilityChangedEvent : PhoenixEvent<RemoteAssistanceVisibilityChangedEvent>
{
    public bool IsVisible { get; set; }
}
