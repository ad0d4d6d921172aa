/*
 * Self-typed PhoenixEvent carrying a single OfficeClientId identifying the client concerned, with
 * no session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class InternalOfficeClientChangedEvent : PhoenixEvent<InternalOfficeClientChangedEvent>
  {
    public OfficeClientId ClientId { get; set; }
  }
}
