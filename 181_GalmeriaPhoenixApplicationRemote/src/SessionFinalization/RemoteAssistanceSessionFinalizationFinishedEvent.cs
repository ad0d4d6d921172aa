/*
 * Event type with no payload; the indicator view model publishes it once it closes.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    public class RemoteAssistanceSessionFinalizationFinishedEvent : PhoenixEvent<RemoteAssistanceSessionFinalizationFinishedEvent>
    { }
}
