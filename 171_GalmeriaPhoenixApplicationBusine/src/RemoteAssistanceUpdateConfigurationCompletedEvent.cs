/*
 * Self-typed PhoenixEvent carrying a single RemoteAssistanceUpdateConfigurationCompleted result
 * and no session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceUpdateConfigurationCompletedEvent : PhoenixEvent<RemoteAssistanceUpdateConfigurationCompletedEvent>
{
    public RemoteAssistanceUpdateConfigurationCompleted Result { get; set; }
}
