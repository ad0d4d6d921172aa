/*
 * Turns a troubleshooting log call into a tracked analytics event. Each call builds a
 * notification-frequency event from its arguments plus the anonymous-data consent, then hands it
 * to the injected tracker. The logger keeps no state of its own beyond the two injected services.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Troubleshooting.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Troubleshooting.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Troubleshooting;

internal sealed class TroubleshootingEventLogger : ITroubleshootingEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public TroubleshootingEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// Consent is read from the provider on every call, not once at construction. Each event
    /// therefore carries whatever definition the provider returns at the moment it is logged.
    /// </summary>
    public void LogNotificationFrequencyOfRepetitiveDisconnectionsChanged(RepetitiveDisconnectionsNotificationFrequency frequency, NotificationFrequencyOfRepetitiveDisconnectionsTriggerSource triggerSource)
    {
        var eventModel = new NotificationFrequencyOfRepetitiveDisconnectionsChangedEvent(_consentProvider.AnonymousDataConsent, frequency, triggerSource);
        _godzillaAnalytics.TrackEvent(eventModel);
    }
}
