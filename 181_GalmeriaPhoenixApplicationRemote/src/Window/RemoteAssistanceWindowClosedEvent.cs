/*
 * An event type with no payload, derived from PhoenixEvent.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;

using global::Galmeria.Phoenix.Application.ApplicationCore;

public class RemoteAssistanceWindowClosedEvent : PhoenixEvent<RemoteAssistanceWindowClosedEvent>
{
}
