/*
 * Self-typed PhoenixEvent carrying a fitting session id, a NoahEventAction, and an array of
 * NoahEventType values used as a filter.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NoahOfficeLockableEvent : PhoenixEvent<NoahOfficeLockableEvent>
  {
    public string FittingSessionId { get; set; }

    public NoahEventAction NoahEventAction { get; set; }

    public NoahEventType[] EventFilter{ get; set; }
  }
}
