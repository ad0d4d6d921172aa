/*
 * Self-typed PhoenixEvent naming a fitting session and the id string of the notification to
 * remove.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class RemoveNotificationCenterMessageEvent : PhoenixEvent<RemoveNotificationCenterMessageEvent>
{
    public string FittingSessionId { get; set; }
    public string NotificationId { get; set; }
}
