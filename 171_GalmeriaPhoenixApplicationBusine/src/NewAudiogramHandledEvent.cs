/*
 * Self-typed PhoenixEvent naming an office client and two flags saying whether the audiogram and
 * the ACT were impacted.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NewAudiogramHandledEvent : PhoenixEvent<NewAudiogramHandledEvent>
  {
    public OfficeClientId ClientId { get; set; }
    
    public bool AudiogramImpacted { get; set; }

    public bool ActImpacted { get; set; }
  }
}
