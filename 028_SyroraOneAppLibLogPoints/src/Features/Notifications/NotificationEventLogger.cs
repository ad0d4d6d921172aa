/*
 * Turns notification activity into analytics events. Each method builds one event object with the
 * current anonymous-data consent definition and hands it straight to the analytics tracker. No
 * state is kept between calls apart from the two injected services.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;
using Syrora.OneApp.Lib.LogPoints.Features.Notifications.Models;

namespace Syrora.OneApp.Lib.LogPoints.Features.Notifications;

internal sealed class NotificationEventLogger : INotificationEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public NotificationEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogSystemNotificationClickedEvent(string notificationType)
    {
        // The consent definition is read on every call, so each event carries the consent current
        // when it is logged rather than one captured at construction.
        var eventData = new SystemNotificationClickedEvent(_consentProvider.AnonymousDataConsent, notificationType);
        _godzillaAnalytics.TrackEvent(eventData);
    }

    public void LogSystemNotificationRequestedEvent(string notificationType, NotificationKind notificationKind)
    {
        // Same flow as the clicked event, with the notification kind added.
        var eventData = new SystemNotificationRequestedEvent(_consentProvider.AnonymousDataConsent, notificationType, notificationKind);
        _godzillaAnalytics.TrackEvent(eventData);
    }
}
