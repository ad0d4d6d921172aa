/*
 * Contract for logging an in-app notification's received, displayed and link-clicked events, each
 * keyed by its Guid, plus the three notification settings switches.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.InAppNotification;

public interface IInAppNotificationEventLogger
{
    void LogInAppNotificationReceivedEvent(Guid notificationId);

    void LogInAppNotificationDisplayedEvent(Guid notificationId);

    void LogLinkFromNotificationClickedEvent(Guid notificationId);

    void LogNotificationSettingsEvent(bool goalAchieved, bool progressSummaryEnabled, bool connectionReminderEnabled);
}
