/*
 * Self-typed PhoenixEvent carrying only a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AutoFitDisconnectedEvent : PhoenixEvent<AutoFitDisconnectedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
