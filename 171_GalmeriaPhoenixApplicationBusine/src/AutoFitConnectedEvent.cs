/*
 * Self-typed PhoenixEvent carrying only a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitConnectedEvent : PhoenixEvent<AutoFitConnectedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
