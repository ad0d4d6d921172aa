/*
 * Builds an immutable analytics event that records a change in how often repetitive-disconnection
 * notifications are shown, and what caused the change to be reported. The constructor passes a
 * fixed event name and the anonymous-data consent to the base event, then keeps the frequency and
 * trigger source in get-only properties. The values cannot change after the event is built and
 * handed to tracking.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Troubleshooting.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.Low, Purpose = "App performance monitoring", ValidFrom = "23H1+")]
internal sealed class NotificationFrequencyOfRepetitiveDisconnectionsChangedEvent : AnonymousDataEvent
{
    /// <summary>
    /// The consent definition is not chosen here. The caller supplies it, and in this program that
    /// is the anonymous-data consent read from the provider.
    /// </summary>
    public NotificationFrequencyOfRepetitiveDisconnectionsChangedEvent(IAnonymousConsentDefinition consentDefinition, RepetitiveDisconnectionsNotificationFrequency frequency, NotificationFrequencyOfRepetitiveDisconnectionsTriggerSource source) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.NotificationFrequencyOfRepetitiveDisconnectionsChanged, consentDefinition)
    {
        Frequency = frequency;
        EventTriggeredBy = source;
    }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low, ValidFrom = "23H1+",
        Purpose = "Reduced - when user click show less notification,\nDeactivated - when user click don't show notification,\nActivated - when user has not reduced the display of notifications")]
    public RepetitiveDisconnectionsNotificationFrequency Frequency { get; }

    /// <summary>
    /// The property holds the enum value exactly as passed in. The comment text names the two
    /// trigger values that are expected to be reported.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low, ValidFrom = "23H1+", Comment = @"{ ""AppLaunched"" | ""StateChanged"" }")]
    public NotificationFrequencyOfRepetitiveDisconnectionsTriggerSource EventTriggeredBy { get; }
}
