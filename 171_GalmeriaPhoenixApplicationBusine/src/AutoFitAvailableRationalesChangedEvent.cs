/*
 * Self-typed PhoenixEvent whose only payload is a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitAvailableRationalesChangedEvent : PhoenixEvent<AutoFitAvailableRationalesChangedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
