/*
 * Payload-free event signalling a change in whether remote assistance is blocking execution.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController
{
    public class RemoteAssistanceBlockingExecutionChangedEvent : PhoenixEvent<RemoteAssistanceBlockingExecutionChangedEvent>
    {
    }
}
