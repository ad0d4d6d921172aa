/*
 * Contract for logging system notifications being requested or clicked. notificationType is free
 * text, and a request also carries its NotificationKind.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications;

public interface INotificationEventLogger
{
    void LogSystemNotificationClickedEvent(string notificationType);

    void LogSystemNotificationRequestedEvent(string notificationType, NotificationKind notificationKind);
}
