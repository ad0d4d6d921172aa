/*
 * Self-typed PhoenixEvent listing the OfficeSessionId values of the added sessions in one array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionAddedEvent : PhoenixEvent<SessionAddedEvent>
  {
    public OfficeSessionId[] SessionIds { get; set; }
  }
}
