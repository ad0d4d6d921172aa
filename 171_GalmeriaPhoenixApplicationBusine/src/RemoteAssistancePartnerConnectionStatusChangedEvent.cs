/*
 * Self-typed PhoenixEvent pairing a fitting session id with a PartnerStatusInfo describing the
 * partner's connection status.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class RemoteAssistancePartnerConnectionStatusChangedEvent : PhoenixEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public PartnerStatusInfo Info { get; set; }
  }
}
