/*
 * Backs the consent screen shown before the app starts, with three commands: grant anonymous
 * analytics consent and continue, continue without granting, and open the privacy notice. Both
 * continuing paths end by running the completion handler that navigation supplies through
 * HandleInputParameter, so the caller decides what follows the screen.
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

public sealed class BeforeWeStartViewModel : ReactiveObject, INavigationAware<CompletionHandler>
{
    private readonly IAnonymousDataConsentFacade _anonymousData;
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
    private readonly IPopupFacade _popupFacade;
    private CompletionHandler _beforeWeStartCompletionHandler;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;

    public BeforeWeStartViewModel(
        IAnonymousDataConsentFacade anonymousData, 
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IPopupFacade popupFacade,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger) 
    {
        _anonymousData = anonymousData;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _popupFacade = popupFacade;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
        // A handler that does nothing, so both finishing commands still complete before navigation
        // has passed a real one.
        _beforeWeStartCompletionHandler = new CompletionHandler(SuccessHandler: () => Task.CompletedTask);
        GrantAnonymousAnalyticsConsentCommand = ReactiveCommand.CreateFromTask(AllowForConsent);
        // Declining skips the consent grant and goes straight to the completion handler, leaving
        // consent unchanged.
        NotNowCommand = ReactiveCommand.CreateFromTask(FinishViewAsync);
        OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(ShowPrivacyNoticeAsync);
    }

    public ICommand GrantAnonymousAnalyticsConsentCommand { get; }
    public ICommand NotNowCommand { get; }
    public ICommand OpenPrivacyNoticeCommand { get; set; }

    public void HandleInputParameter(CompletionHandler param)
    {
        _beforeWeStartCompletionHandler = param;
    }

    private async Task AllowForConsent()
    {
        // The grant is awaited first, so the completion handler never runs when granting throws;
        // ReactiveCommand then surfaces the exception.
        await _anonymousData.GrantAsync();
        await FinishViewAsync();
    }

    private Task FinishViewAsync()
    {
        return _beforeWeStartCompletionHandler.InvokeSuccessHandler();
    }

    private Task ShowPrivacyNoticeAsync()
    {
        // Open receives the no-internet and service-unavailable popup starters and a callback that
        // logs the acknowledgment event with false; the explorer decides when each one runs.
        return _marketingDocumentExplorer.Open(
            MarketingDocumentType.PrivacyNotice,
            _popupFacade.NoInternet.Start, 
            _popupFacade.ServiceNotAvailable.Start,
            () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false));
    }
}
