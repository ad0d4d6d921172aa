/*
 * Presents the newsletter marketing consent as a settings toggle and as a trigger that can prompt
 * the user on its own. Granting goes through the marketing consent flow. The request handed to
 * that flow carries two callbacks. The grant callback stores the consent together with the entered
 * name, the logged user's country, the region-less locale language and the app brand. The reject
 * callback stores a rejection. Withdrawing writes straight to consent storage, and the trigger
 * opens the grant flow only when the feature is on and no decision is stored yet.
 */
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Models;

namespace Syrora.OneApp.Module.Authentication.Core.Consents;

public class MarketingConsentToggle : IToggleConsent, IMarketingConsentTrigger
{
    private readonly IConsentStorage _consentStorage;
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;
    private readonly IMarketingConsentFlow _marketingConsentFlow;
    private readonly ILocalizer _localizer;
    private readonly IAppConfiguration _appConfiguration;
    private readonly ITokenProvider _tokenProvider;
    private readonly ILocalFeatureToggles _featureToggles;
    
    public MarketingConsentToggle(
        IConsentStorage consentStorage,
        IConsentDefinitionProvider consentDefinitionProvider,
        IMarketingConsentFlow marketingConsentFlow,
        ILocalizer localizer,
        IAppConfiguration appConfiguration,
        ITokenProvider tokenProvider,
        ILocalFeatureToggles featureToggles)
    {
        _consentStorage = consentStorage;
        _consentDefinitionProvider = consentDefinitionProvider;
        _marketingConsentFlow = marketingConsentFlow;
        _localizer = localizer;
        _appConfiguration = appConfiguration;
        _tokenProvider = tokenProvider;
        _featureToggles = featureToggles;
    }
    public string Title => _localizer.GetString("ToggleConsent_NewsletterTitle");

    public string Description => _localizer.GetString("ToggleConsent_NewsletterContent");

    public ToggleViabilities Viabilities => ToggleViabilities.Settings;

    public Guid OrderingKey => ToggleConsentsOrderingIds.MarketingConsentOrderId;

    /// <summary>
    /// Support depends only on the local feature toggle, wrapped in an already completed task.
    /// </summary>
    public Task<bool> IsFeatureSupported() => Task.FromResult(_featureToggles.IsMarketingConsentEnabled);

    /// <summary>
    /// ToNullableBool turns the stored consent status into the nullable answer, so callers must
    /// handle null as well as true and false.
    /// </summary>
    public async Task<bool?> IsGrantedAsync() => (await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.MarketingConsent)).ToNullableBool();

    public Task StartGrantFlowAsync()
    {
        // Both callbacks run only when the flow invokes them. The logged user is fetched at grant
        // time, and if none is returned the null-conditional passes a null country to
        // WithCountryCode.
        var request = MarketingToggleRequest.Create(
            grant: async (firstName, lastName) => await _consentStorage.GrantAsync(_consentDefinitionProvider.MarketingConsent.WithUserName(firstName, lastName)
                .WithCountryCode((await _tokenProvider.GetLoggedUserAsync())?.Country).WithLanguageCode(_localizer.LocaleLanguageCode.NoRegion)
                .WithBrand(_appConfiguration.ApplicationBrand)),
            reject: () => _consentStorage.RejectAsync(_consentDefinitionProvider.MarketingConsent)
        );

        // Only the first element of the split is kept, and the returned task finishes when that
        // observable completes.
        var (marketingConsentSubscription, _) = _marketingConsentFlow.Start(request).Split();
        return marketingConsentSubscription.ToTask();
    }

    /// <summary>
    /// Withdrawal opens no flow and goes straight to storage.
    /// </summary>
    public Task StartWithdrawFlowAsync() => _consentStorage.WithdrawAsync(_consentDefinitionProvider.MarketingConsent);
    public async Task TryExecuteTriggerAsync()
    {
        if (_featureToggles.IsMarketingConsentEnabled is false) return;

        var marketingConsent = await _consentStorage.IsGrantedAsync(_consentDefinitionProvider.MarketingConsent);
        // Any stored status other than Undefined skips the prompt, so a recorded decision is not
        // asked for again.
        if (marketingConsent == ConsentStatus.Undefined)
        {
            await StartGrantFlowAsync();
        }
    }
}
