/*
 * Self-typed PhoenixEvent pairing a fitting session id with the
 * RemoteAssistanceCloudOperationResult of the connect attempt.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceConnectCompletedEvent : PhoenixEvent<RemoteAssistanceConnectCompletedEvent>
{
    public string FittingSessionId { get; set; }

    public RemoteAssistanceCloudOperationResult Result { get; set; }
}
