/*
 * Self-typed PhoenixEvent pairing a fitting session id with changed response curves, given as a
 * Sideable array.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.EventBroker;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class ResponseChangedEvent : PhoenixEvent<ResponseChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public Sideable<ChangedResponseCurve[]> ChangedCurves { get; set; }
  }
}
