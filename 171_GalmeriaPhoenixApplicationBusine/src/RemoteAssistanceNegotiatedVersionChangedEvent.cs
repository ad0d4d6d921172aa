/*
 * Self-typed PhoenixEvent pairing a fitting session id with the RemoteAssistanceNegotiatedVersion
 * that now applies to that session.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.RemoteAssistance.CloudSessionInterface;


namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoteAssistanceNegotiatedVersionChangedEvent : PhoenixEvent<RemoteAssistanceNegotiatedVersionChangedEvent>
{
    public string FittingSessionId { get; set; }

    public RemoteAssistanceNegotiatedVersion NegotiatedVersion{ get; set; }
}
