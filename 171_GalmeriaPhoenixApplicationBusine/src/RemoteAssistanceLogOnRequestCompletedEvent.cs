/*
 * Self-typed PhoenixEvent with a single RemoteAssistanceLogOnRequestResult property and no session
 * id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceLogOnRequestCompletedEvent : PhoenixEvent<RemoteAssistanceLogOnRequestCompletedEvent>
{
    public RemoteAssistanceLogOnRequestResult Result { get; set; }
}
