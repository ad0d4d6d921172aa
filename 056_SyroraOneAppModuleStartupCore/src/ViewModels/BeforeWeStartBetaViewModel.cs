/*
 * Backs a consent screen shown before the app starts, with two commands: grant anonymous analytics
 * consent and then finish the screen, or open the privacy notice. Finishing means running the
 * completion handler that navigation passes in through HandleInputParameter. Unlike
 * BeforeWeStartViewModel, this screen has no command to continue without granting.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.Startup.Core.Consents;
using ReactiveUI;

namespace Syrora.OneApp.Module.Startup.Core.ViewModels;

public sealed class BeforeWeStartBetaViewModel : ReactiveObject, INavigationAware<CompletionHandler>
{
    private readonly IAnonymousDataConsentFacade _anonymousData;
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
    private readonly IPopupFacade _popupFacade;
    private CompletionHandler _beforeWeStartCompletionHandler;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;

    public BeforeWeStartBetaViewModel(
        IAnonymousDataConsentFacade anonymousData, 
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IPopupFacade popupFacade,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger) 
    {
        _anonymousData = anonymousData;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _popupFacade = popupFacade;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
        // A handler that does nothing, so finishing the view still completes if navigation never
        // passed a handler.
        _beforeWeStartCompletionHandler = new CompletionHandler(SuccessHandler: () => Task.CompletedTask);
        GrantAnonymousAnalyticsConsentCommand = ReactiveCommand.CreateFromTask(AllowForConsent);
        OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(ShowPrivacyNoticeAsync);
    }

    public ICommand GrantAnonymousAnalyticsConsentCommand { get; }
    public ICommand OpenPrivacyNoticeCommand { get; set; }

    public void HandleInputParameter(CompletionHandler param)
    {
        _beforeWeStartCompletionHandler = param;
    }

    private async Task AllowForConsent()
    {
        // Consent is awaited before the view finishes, so the handler runs only after the grant
        // completes; if the grant throws, the handler is skipped and the command reports the
        // failure.
        await _anonymousData.GrantAsync();
        await FinishViewAsync();
    }

    private Task FinishViewAsync()
    {
        return _beforeWeStartCompletionHandler.InvokeSuccessHandler();
    }

    private Task ShowPrivacyNoticeAsync()
    {
        // The explorer receives the popup starters for the no-internet and service-unavailable
        // cases and a callback that logs the acknowledgment event with false; when each one is
        // invoked is up to the explorer.
        return _marketingDocumentExplorer.Open(
            MarketingDocumentType.PrivacyNotice,
            _popupFacade.NoInternet.Start, 
            _popupFacade.ServiceNotAvailable.Start,
            () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false));
    }
}
