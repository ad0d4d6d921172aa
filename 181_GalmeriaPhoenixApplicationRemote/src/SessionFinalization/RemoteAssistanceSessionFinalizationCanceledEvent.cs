/*
 * Event type with no payload; the module sets its cancel flag when this event is published.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    public class RemoteAssistanceSessionFinalizationCanceledEvent : PhoenixEvent<RemoteAssistanceSessionFinalizationCanceledEvent>
    { }
}
