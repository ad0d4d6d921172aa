/*
 * Self-typed PhoenixEvent pairing a fitting session id with a RemoteAssistanceConnectionInfo that
 * describes the current connection status.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceConnectionChangedEvent : PhoenixEvent<RemoteAssistanceConnectionChangedEvent>
{
    public string FittingSessionId { get; set; }

    public RemoteAssistanceConnectionInfo Status { get; set; }
}
