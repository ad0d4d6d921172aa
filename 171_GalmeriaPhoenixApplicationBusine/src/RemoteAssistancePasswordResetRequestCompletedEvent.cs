/*
 * Self-typed PhoenixEvent carrying a single RemoteAssistancePasswordResetRequestCompleted result
 * and no fitting session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistancePasswordResetRequestCompletedEvent : PhoenixEvent<RemoteAssistancePasswordResetRequestCompletedEvent>
{
    public RemoteAssistancePasswordResetRequestCompleted Result { get; set; }
}
