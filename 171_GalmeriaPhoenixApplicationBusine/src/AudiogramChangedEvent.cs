/*
 * Self-typed PhoenixEvent pairing a fitting session id with an array of StrictSide values that
 * names the sides concerned.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class AudiogramChangedEvent : PhoenixEvent<AudiogramChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public StrictSide[] Sides { get; set; }
  }
}
