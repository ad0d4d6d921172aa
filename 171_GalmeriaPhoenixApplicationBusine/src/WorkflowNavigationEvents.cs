/*
 * Declares two self-typed PhoenixEvents with no properties, so only the event type tells them
 * apart.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class NotifyNavigationFlowFinishedEvent : PhoenixEvent<NotifyNavigationFlowFinishedEvent>
  {
  }

  public class NotifyNavigationFlowStartedEvent : PhoenixEvent<NotifyNavigationFlowStartedEvent>
  {
  }
}
