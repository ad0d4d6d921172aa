/*
 * Runs the remote assistance consent screen. StartAsync stores the caller's completion handler. If
 * consent is already granted, it reports success at once; otherwise it opens ConsentViewModel on
 * the onboarding stack. ProceedAsync and GoBackAsync, called from that screen later, use the
 * stored handler's success or failure callback. Each falls back to navigating back when the
 * handler or the callback is null. Because the handler is shared state, each StartAsync call
 * replaces the one used by later calls.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.RemoteAssistance.Core.Consents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;

public sealed class ConsentFlow : IConsentFlow
{
    private readonly INavigationService _navigationService;
    private readonly IRemoteAssistanceConsentFacade _consentFacade;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;
    private readonly IPopupFacade _popupFacade;
    /// <summary>
    /// Kept between StartAsync and the later ProceedAsync or GoBackAsync calls made from the
    /// consent screen.
    /// </summary>
    private CompletionHandler? _completionHandler;

    public ConsentFlow(INavigationService navigationService,
                       IRemoteAssistanceConsentFacade consentFacade,
                       INoInternetPopupFacade noInternetPopupFacade,
                       IMarketingDocumentExplorer marketingDocumentExplorer,
                       IPrivacyNoticeEventLogger privacyNoticeEventLogger,
                       IPopupFacade popupFacade)
    {
        _navigationService = navigationService;
        _consentFacade = consentFacade;
        _noInternetPopupFacade = noInternetPopupFacade;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
        _popupFacade = popupFacade;
    }

    public async Task StartAsync(CompletionHandler? completionHandler)
    {
        _completionHandler = completionHandler;
        // Only a Granted status skips the screen; any other status shows it.
        if (ConsentStatus.Granted == await _consentFacade.IsGrantedAsync())
        {
        await _completionHandler.InvokeSuccessHandler();
        }
        else
        {
            await _navigationService.NavigateToAsync<ConsentViewModel>(NavigationTags.OnboardingTag);
        }
    }

    public Task ShowPrivacyNoticeAsync()
    {
        // Hands the explorer two popup starters (no internet, service not available) and a logging
        // callback. The explorer decides when each one runs. The logging callback passes false to
        // LogPrivacyEventAcknowledgedEvent.
        return _marketingDocumentExplorer.Open(
            MarketingDocumentType.PrivacyNotice,
            _popupFacade.NoInternet.Start,
            _popupFacade.ServiceNotAvailable.Start,
            () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false));
    }

    public Task ProceedAsync()
    {
        // The whole continuation runs only behind the internet check. With a handler whose
        // SuccessHandler is set, that delegate's task is returned. Otherwise the `??` yields the
        // go-back navigation.
        return _noInternetPopupFacade.RunIfInternetAvailable(() => _completionHandler
                                                                       ?.SuccessHandler
                                                                       ?.Invoke() ?? _navigationService.GoBackAsync(NavigationTags.OnboardingTag));
    }

    public Task GoBackAsync()
    {
        // The FailureHandler takes precedence; without a handler or callback, the flow just goes
        // back on the onboarding stack.
        return _completionHandler?.FailureHandler?.Invoke()
               ?? _navigationService.GoBackAsync(NavigationTags.OnboardingTag);
    }
}
