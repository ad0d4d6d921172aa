/*
 * Self-typed PhoenixEvent carrying a fitting session id, a success flag for the save, and a
 * free-text info string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionSavedEvent : PhoenixEvent<SessionSavedEvent>
  {
    public string FittingSessionId { get; set; }

    public bool Success { get; set; }
    public string Info { get; set; }
  }
}
