/*
 * Self-typed PhoenixEvent listing the OfficeClientId values of the added clients in one array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class ClientAddedEvent : PhoenixEvent<ClientAddedEvent>
  {
    public OfficeClientId[] ClientIds { get; set; }
  }
}
