/*
 * Self-typed PhoenixEvent pairing a fitting session id with a string array giving the path of the
 * trimmer concerned.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class TrimmerChangedEvent : PhoenixEvent<TrimmerChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public string[] TrimmerPath { get; set; }
  }
}
