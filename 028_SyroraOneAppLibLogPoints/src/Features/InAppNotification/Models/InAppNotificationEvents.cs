using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.InAppNotification.Models;

/// <summary>
/// Event of one in-app notification (received, displayed, its link clicked); the notification id relates the three.
/// </summary>
internal sealed class InAppNotificationEvent : AnonymousDataEvent
{
    public InAppNotificationEvent(EventName name, IAnonymousConsentDefinition consentDefinition, Guid notificationId) :
        base(name, consentDefinition)
    {
        NotificationId = notificationId;
    }

    public Guid NotificationId { get; }
}

/// <summary>
/// Event sent with the user's notification settings.
/// </summary>
internal sealed class NotificationSettingsEvent : AnonymousDataEvent
{
    public NotificationSettingsEvent(IAnonymousConsentDefinition consentDefinition, bool goalAchieved, bool progressSummaryEnabled, bool connectionReminderEnabled) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.NotificationSettings, consentDefinition)
    {
        GoalAchieved = goalAchieved;
        ProgressSummaryEnabled = progressSummaryEnabled;
        ConnectionReminderEnabled = connectionReminderEnabled;
    }

    public bool GoalAchieved { get; }

    public bool ProgressSummaryEnabled { get; }

    public bool ConnectionReminderEnabled { get; }
}
