/*
 * Decides whether a crash from the previous run may be reported. Three things must all hold: app
 * configuration enables crash log upload, Crashlytics reports a crash on the previous execution,
 * and storage holds the anonymous data consent as Granted.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public sealed class CrashReportConditionController : ICrashReportConditionController
{
    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;
    private readonly ICrashlyticsWrapper _crashlytics;
    private readonly IAppConfiguration _appConfiguration;

    public CrashReportConditionController(
        IConsentStorage consentStorage,
        IConsentDefinitionProvider consentDefinitionProvider,
        ICrashlyticsWrapper crashlytics,
        IAppConfiguration appConfiguration)
    {
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
        _crashlytics = crashlytics;
        _appConfiguration = appConfiguration;
    }

    public async Task<bool> CanReportCrash()
    {
        // Because && short-circuits, Crashlytics is not queried when uploads are disabled in
        // configuration.
        var crashLogAvailable = _appConfiguration.UploadCrashLogs && _crashlytics.DidCrashOnPreviousExecution();
        if (crashLogAvailable)
        {
            return await IsAnonymousDataConsentGranted().ConfigureAwait(false);
        }

        // Here crashLogAvailable is always false, so this returns false without checking consent.
        return crashLogAvailable;
    }


    private async Task<bool> IsAnonymousDataConsentGranted()
    {
        ConsentStatus consentStatus = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.AnonymousDataConsent);
        // Any stored status other than Granted counts as not granted.
        return consentStatus == ConsentStatus.Granted;
    }
}
