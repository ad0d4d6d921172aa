/*
 * Exposes the WFU consent as a toggle in the shared consent settings. Support and visibility are
 * read once from IWfuFacade.IsSupported at construction. The granted state comes from the consent
 * facade. Granting opens the consent flow with no handlers, and withdrawing runs only when
 * internet is available.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.Contracts.Wfu;

namespace Syrora.OneApp.Module.WFU.Core.Consent;

public sealed class WfuToggleConsent : IToggleConsent
{
    private readonly IConsentFacade _consentFacade;
    private readonly IConsentFlow _consentFlow;
    private readonly ILocalizer _localizer;
    private readonly INoInternetPopupFacade _noInternetPopup;
    private readonly bool _isSupported;

    public WfuToggleConsent(
        IConsentFacade consentFacade,
        IConsentFlow consentFlow,
        ILocalizer localizer,
        IWfuFacade wfuFacade,
        INoInternetPopupFacade noInternetPopup)
    {
        _consentFacade = consentFacade;
        _consentFlow = consentFlow;
        _localizer = localizer;
        _noInternetPopup = noInternetPopup;
        _isSupported = wfuFacade.IsSupported;
        // Both flags are set when supported; when unsupported the toggle is NotVisible. A later
        // change to IsSupported is not picked up.
        Viabilities = wfuFacade.IsSupported ?  ToggleViabilities.Visible | ToggleViabilities.Error : ToggleViabilities.NotVisible;
    }

    public string Title => _localizer.GetString("WFU_ConsentToggle_Title");

    public string Description => _localizer.GetString("WFU_Consent_ConsentToggleDescription");

    public ToggleViabilities Viabilities { get; }

    public Guid OrderingKey => ToggleConsentsOrderingIds.WfuConsentOrderId;

    public Task<bool> IsFeatureSupported() => Task.FromResult(_isSupported);

    public Task<bool?> IsGrantedAsync()
    {
        return _consentFacade.IsGrantedAsync();
    }

    public Task StartGrantFlowAsync()
    {
        // Empty handlers and openFromWfu left false mean "not now" closes straight away as
        // NotGranted, and no consumer callback runs for any decision.
        return _consentFlow.StartAsync(new ConsentHandlers());
    }

    public Task StartWithdrawFlowAsync()
    {
        // Withdrawal goes directly through the facade, which logs the change, without opening any
        // consent page.
        return _noInternetPopup.RunIfInternetAvailable(() => _consentFacade.WithdrawAsync());
    }
}
