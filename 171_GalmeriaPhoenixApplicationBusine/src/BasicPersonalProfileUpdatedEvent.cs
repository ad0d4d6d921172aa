/*
 * Self-typed PhoenixEvent whose single payload field is a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class BasicPersonalProfileUpdatedEvent : PhoenixEvent<BasicPersonalProfileUpdatedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
