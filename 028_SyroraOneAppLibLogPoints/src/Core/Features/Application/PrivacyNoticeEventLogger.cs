/*
 * Tracks an anonymous privacy notice acknowledgement event, but only when the stored anonymous
 * data consent is Accepted. Otherwise it stores a true flag under a key named after the
 * IPrivacyNoticeEventLogger interface and tracks nothing.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Application.Models;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Application;

internal sealed class PrivacyNoticeEventLogger : IPrivacyNoticeEventLogger
{
    private readonly IDataEventAnalytics _dataEventAnalytics;
    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;
    private readonly IPreferencesWrapper _preferencesWrapper;

    public PrivacyNoticeEventLogger(IDataEventAnalytics dataEventAnalytics, IConsentStorage consentStorage, IConsentDefinitionProvider consentDefinitionProvider, IPreferencesWrapper preferencesWrapper)
    {
        _dataEventAnalytics = dataEventAnalytics;
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
        _preferencesWrapper = preferencesWrapper;
    }

    public async Task LogPrivacyEventAcknowledgedEvent(bool isRestored)
    {
        var anonymousDataConsent = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.AnonymousDataConsent);
        // Any status other than Accepted, such as one not yet granted, sets the flag and returns
        // before an event is built.
        if (anonymousDataConsent != ConsentStatus.Accepted)
        {
            _preferencesWrapper.Set(nameof(IPrivacyNoticeEventLogger), true);
            return;
        }

        // The event carries the same anonymous consent that was checked above, plus whether the
        // acknowledgement was restored.
        var privacyNoticeAcknowledgedEvent = new PrivacyNoticeAcknowledgedEvent(_consentDefinitionProvider.AnonymousDataConsent, isRestored);
        _dataEventAnalytics.TrackEvent(privacyNoticeAcknowledgedEvent);
    }
}
