/*
 * Self-typed PhoenixEvent pairing a fitting session id with the video call credentials object
 * placed in Result.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceVideoCallDataAvailableEvent : PhoenixEvent<RemoteAssistanceVideoCallDataAvailableEvent>
{
    public string FittingSessionId { get; set; }

    public OpenTokVideoCallCredentials Result { get; set; }
}
