/*
 * Self-typed PhoenixEvent pairing a fitting session id with a TextMessageInfo that describes the
 * received message.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class RemoteAssistanceTextMessageReceivedEvent : PhoenixEvent<RemoteAssistanceTextMessageReceivedEvent>
  {
    public string FittingSessionId { get; set; }

    public TextMessageInfo Info { get; set; }
  }
}
