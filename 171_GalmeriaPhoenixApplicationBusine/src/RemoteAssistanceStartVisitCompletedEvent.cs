/*
 * Self-typed PhoenixEvent whose single payload field is a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class RemoteAssistanceStartVisitCompletedEvent : PhoenixEvent<RemoteAssistanceStartVisitCompletedEvent>
  {
    public string FittingSessionId { get; set; }
  }
}
