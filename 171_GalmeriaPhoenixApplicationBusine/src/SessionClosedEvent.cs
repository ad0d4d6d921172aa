/*
 * Self-typed PhoenixEvent whose single payload field is the closed session's fitting session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionClosedEvent : PhoenixEvent<SessionClosedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
