/*
 * Self-typed PhoenixEvent whose single payload field is a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionDataCopiedEvent : PhoenixEvent<SessionDataCopiedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
