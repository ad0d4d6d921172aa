/*
 * Anonymous-data analytics event recording that a system notification was requested. It carries
 * the free-form notification type string and the NotificationKind value. NotificationEventLogger
 * creates it with the consent definition current at the time of the call.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Notifications.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.Notifications.Models;

[GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Purpose = "App performance monitoring")]
internal sealed class SystemNotificationRequestedEvent : AnonymousDataEvent
{
    /// <summary>
    /// The base receives the NotificationRequested event name, which differs from this class name.
    /// </summary>
    public SystemNotificationRequestedEvent(IAnonymousConsentDefinition consentDefinition, string notificationType, NotificationKind notificationKind) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.NotificationRequested, consentDefinition)
    {
        NotificationType = notificationType;
        NotificationKind = notificationKind;
    }

    [GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Purpose = "Type of notification", Comment = "{ \"OngoingRemoteVisit\" | \"InAppNotification\" | \"WfuUpdateAvailable\" | ... }")]
    public string NotificationType { get; }

    /// <summary>
    /// The data-dictionary entry lists the kinds "Local" and "Badge" for this value.
    /// </summary>
    [GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Comment = "{ \"Local\" | \"Badge\" }")]
    public NotificationKind NotificationKind { get; }
}
