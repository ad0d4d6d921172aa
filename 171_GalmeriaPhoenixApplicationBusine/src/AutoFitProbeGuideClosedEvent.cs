/*
 * Self-typed PhoenixEvent whose single payload field is a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitProbeGuideClosedEvent : PhoenixEvent<AutoFitProbeGuideClosedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
