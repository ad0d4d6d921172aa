/*
 * Presents the anonymous data consent as a user toggle. Its title and description come from
 * localized strings, and status queries, grant and withdraw calls pass straight through to the
 * consent facade.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace Syrora.OneApp.Module.Startup.Core.Consents;

internal sealed class AnonymousDataToggleConsent : IToggleConsent
{
    private readonly ILocalizer _localizer;
    private readonly IAnonymousDataConsentFacade _consentFacade;
    private readonly ILocalFeatureToggles _featureToggles;

    public AnonymousDataToggleConsent(IAnonymousDataConsentFacade consentFacade,
        ILocalizer localizer,
        ILocalFeatureToggles featureToggles)
    {
        _consentFacade = consentFacade;
        _localizer = localizer;
        _featureToggles = featureToggles;
    }

    public string Title => _localizer.GetString("ToggleConsent_AnonymousDataUsageTitle");

    public string Description => _localizer.GetString("ToggleConsent_AnonymousDataUsageContent");

    /// <summary>
    /// The toggle is offered only when the local feature toggles do not enforce anonymous data
    /// logging.
    /// </summary>
    public Task<bool> IsFeatureSupported() => Task.FromResult(!_featureToggles.EnforceAnonymousDataLogging);

    /// <summary>
    /// A shared ordering id sets this toggle's place among the other consent toggles.
    /// </summary>
    public Guid OrderingKey => ToggleConsentsOrderingIds.AnonymousDataConsentOrderId;

    public ToggleViabilities Viabilities => ToggleViabilities.Always;

    public Task<bool?> IsGrantedAsync() => _consentFacade.IsGrantedAsync();

    public Task StartGrantFlowAsync() => _consentFacade.GrantAsync();

    public Task StartWithdrawFlowAsync() => _consentFacade.WithdrawAsync();
}
