/*
 * Anonymous-data analytics event recording that the user clicked a system notification. It carries
 * only the notification type string, which NotificationEventLogger passes through unchanged.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.Notifications.Models;

[GodzillaDataDictionary(ValidFrom = "23H1", DataSensitivity = Sensitivity.None, Purpose = "App performance monitoring")]
internal sealed class SystemNotificationClickedEvent : AnonymousDataEvent
{
    /// <summary>
    /// Pairs the SystemNotificationClicked event name with the consent definition and stores the
    /// type as given, without validation.
    /// </summary>
    public SystemNotificationClickedEvent(IAnonymousConsentDefinition consentDefinition, string notificationType) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.SystemNotificationClicked, consentDefinition)
    {
        NotificationType = notificationType;
    }

    [GodzillaDataDictionary(ValidFrom = "23H1", DataSensitivity = Sensitivity.None, Purpose = "Type of notification", Comment = "e.g.: \"OngoingRemoteVisit\", \"InAppNotification\"")]
    public string NotificationType { get; }
}
