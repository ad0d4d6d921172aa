/*
 * Self-typed PhoenixEvent pairing a fitting session id with the SendMessageResponseErrorResult
 * returned for a message whose version did not match.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceMessageWithWrongVersionReceivedEvent : PhoenixEvent<RemoteAssistanceMessageWithWrongVersionReceivedEvent>
{
    public string FittingSessionId { get; set; }

    public SendMessageResponseErrorResult ErrorResult{ get; set; }
}
