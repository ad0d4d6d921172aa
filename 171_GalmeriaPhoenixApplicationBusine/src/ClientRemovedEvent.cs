/*
 * Self-typed PhoenixEvent listing the OfficeClientId values of the removed clients in one array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class ClientRemovedEvent : PhoenixEvent<ClientRemovedEvent>
  {
    public OfficeClientId[] ClientIds { get; set; }
  }
}
