/*
 * Self-typed PhoenixEvent carrying the OfficeConnectionKey of the connection that was closed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class OfficeDisconnectedEvent : PhoenixEvent<OfficeDisconnectedEvent>
  {
    public OfficeConnectionKey Connection { get; set; }
  }
}
