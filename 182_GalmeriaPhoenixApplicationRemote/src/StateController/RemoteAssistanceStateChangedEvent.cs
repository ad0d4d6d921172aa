/*
 * Event announcing a transition to a new remote assistance state, carried in NewState.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

public class RemoteAssistanceStateChangedEvent : PhoenixEvent<RemoteAssistanceStateChangedEvent>
{
    public RemoteAssistanceStateBase NewState { get; set; }
}
