/*
 * Self-typed PhoenixEvent carrying a fitting session id, the ValidationResult of the load, and a
 * free-text info string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class SessionDataLoadedEvent : PhoenixEvent<SessionDataLoadedEvent>
  {
    public string FittingSessionId { get; set; }

    public ValidationResult LoadResult { get; set; }
    public string Info { get; set; }
  }
}
