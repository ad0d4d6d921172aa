/*
 * Self-typed PhoenixEvent listing the OfficeSessionId values of the removed sessions in one array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionRemovedEvent : PhoenixEvent<SessionRemovedEvent>
  {
    public OfficeSessionId[] SessionIds { get; set; }
  }
}
