/*
 * Reports in-app notification activity and the notification settings. Each method builds one event
 * with the provider's AnonymousDataConsent read at call time and passes it to TrackEvent.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.InAppNotification;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.LogPoints.Features.InAppNotification.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Features.InAppNotification;

/// <summary>
/// Sends the in-app notification events and the notification settings, each carrying the anonymous-data consent
/// current at call time.
/// </summary>
internal sealed class InAppNotificationEventLogger : IInAppNotificationEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public InAppNotificationEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// Received, displayed and link clicked share InAppNotificationEvent and differ only in the
    /// event name. Passing the same notificationId to all three lets their events be matched to one
    /// notification.
    /// </summary>
    public void LogInAppNotificationReceivedEvent(Guid notificationId) =>
        _dataEventAnalytics.TrackEvent(new InAppNotificationEvent(EventName.InAppNotificationReceived, _consentProvider.AnonymousDataConsent, notificationId));

    public void LogInAppNotificationDisplayedEvent(Guid notificationId) =>
        _dataEventAnalytics.TrackEvent(new InAppNotificationEvent(EventName.InAppNotificationDisplayed, _consentProvider.AnonymousDataConsent, notificationId));

    public void LogLinkFromNotificationClickedEvent(Guid notificationId) =>
        _dataEventAnalytics.TrackEvent(new InAppNotificationEvent(EventName.LinkFromNotificationClicked, _consentProvider.AnonymousDataConsent, notificationId));

    /// <summary>
    /// The three settings are sent together in one event, so each event records their state at that
    /// moment rather than a single change.
    /// </summary>
    public void LogNotificationSettingsEvent(bool goalAchieved, bool progressSummaryEnabled, bool connectionReminderEnabled) =>
        _dataEventAnalytics.TrackEvent(new NotificationSettingsEvent(_consentProvider.AnonymousDataConsent, goalAchieved, progressSummaryEnabled, connectionReminderEnabled));
}
