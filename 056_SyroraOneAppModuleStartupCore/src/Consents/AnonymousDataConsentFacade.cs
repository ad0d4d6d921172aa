/*
 * Wraps granting, withdrawing and querying the anonymous data consent, and keeps Firebase
 * analytics status and consent event logs in step with what storage reports. The consent
 * definition is read once from the provider at construction and reused by every call. Granting
 * acts only when storage confirms Granted, and then also sends any pending privacy notice
 * acknowledgement flagged in preferences. Withdrawing logs the rejection before calling storage.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using LogConsentStatus = Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models.ConsentStatus;

namespace Syrora.OneApp.Module.Startup.Core.Consents;

public class AnonymousDataConsentFacade : IAnonymousDataConsentFacade
{
    private readonly IAnonymousConsentDefinition _consentDefinition;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;
    private readonly IConsentEventLogger _eventLogger;
    private readonly IFirebaseLoggerConfigurator _firebaseLoggerConfigurator;
    private readonly IConsentStorage _consentStorage;
    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;

    public AnonymousDataConsentFacade(IConsentDefinitionProvider consentDefinitionProvider,
        IConsentStorage consentStorage,
        IFirebaseLoggerConfigurator firebaseLoggerConfigurator,
        IConsentEventLogger eventLogger,
        IPreferencesWrapper preferencesWrapper,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger)
    {
        _consentDefinitionProvider = consentDefinitionProvider;
        _consentDefinition = consentDefinitionProvider.AnonymousDataConsent;
        _consentStorage = consentStorage;
        _firebaseLoggerConfigurator = firebaseLoggerConfigurator;
        _eventLogger = eventLogger;
        _preferencesWrapper = preferencesWrapper;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
    }


    public async Task<bool?> IsGrantedAsync()
    {
        var status = await _consentStorage.IsGrantedAsync(_consentDefinition);
        // Converts the storage status into the nullable bool that the toggle interface expects.
        return status.ToNullableBool();
    }

    public async Task GrantAsync()
    {
        var status = await _consentStorage.GrantAsync(_consentDefinition);
        // If storage does not confirm Granted, nothing is logged and analytics stays unchanged.
        if (status == ConsentStatus.Granted)
        {
            UpdateFirebaseStatus(status);
            _eventLogger.LogLocalConsentChangeEvent(_consentDefinitionProvider.GetConsentName(_consentDefinition), LogConsentStatus.Granted);
            // The preference keyed by the interface name marks a pending privacy notice
            // acknowledgement. It defaults to false and is cleared after logging, so the event is
            // sent once.
            if (_preferencesWrapper.Get(nameof(IPrivacyNoticeEventLogger), false))
            {
                await _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(true);
                _preferencesWrapper.Set(nameof(IPrivacyNoticeEventLogger), false);
            }

        }
    }

    public async Task WithdrawAsync()
    {
        // The rejection is logged before storage is called, so it is recorded even if the
        // withdrawal does not take effect.
        _eventLogger.LogLocalConsentChangeEvent(_consentDefinitionProvider.GetConsentName(_consentDefinition), LogConsentStatus.Rejected);
        var status = await _consentStorage.WithdrawAsync(_consentDefinition);
        // Analytics is turned off only when storage reports a status other than Granted.
        if (status != ConsentStatus.Granted)
        {
            UpdateFirebaseStatus(status);
        }
    }

    private void UpdateFirebaseStatus(ConsentStatus consentStatus) =>
        _firebaseLoggerConfigurator.SetAnalyticsStatus(consentStatus == ConsentStatus.Granted);
}
