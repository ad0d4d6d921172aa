/*
 * Self-typed PhoenixEvent carrying one EndUserRegion value as the outcome of the region check,
 * with no session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class RemoteAssistancePartnerRegionCheckedEvent : PhoenixEvent<RemoteAssistancePartnerRegionCheckedEvent>
  {
    public EndUserRegion RegionMatch { get; set; }
  }
}
