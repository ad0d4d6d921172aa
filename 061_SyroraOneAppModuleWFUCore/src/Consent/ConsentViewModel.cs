/*
 * Backs the consent page and routes its buttons into the consent flow. Granting is attempted only
 * when internet is available; success closes the flow as Granted, and any other result shows a
 * service-not-available popup while the page stays open. Back closes the flow with no decision,
 * and "not now" defers to the flow's confirmation step. The alert bar uses the WFU-specific
 * priorities.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    public sealed partial class ConsentViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
    {
        private readonly IConsentFlow _consentFlow;
        private readonly IConsentFacade _consentFacade;
        private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;
        private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;
        private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
        private readonly IPopupFacade _popupFacade;

        public ConsentViewModel(IConsentFlow consentFlow, IConsentFacade consentFacade,
            INoInternetPopupFacade noInternetPopupFacade, IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade, IAlertBarViewModelBuilder alertBarBuilder,
            IPrivacyNoticeEventLogger privacyNoticeEventLogger, IMarketingDocumentExplorer marketingDocumentExplorer,
            IPopupFacade popupFacade)
        {
            _consentFlow = consentFlow;
            _consentFacade = consentFacade;
            _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
            _privacyNoticeEventLogger = privacyNoticeEventLogger;
            _marketingDocumentExplorer = marketingDocumentExplorer;
            _popupFacade = popupFacade;

            // The grant attempt is wrapped so that it runs only when the no-internet facade allows
            // it.
            GrantCommand = ReactiveCommand.CreateFromTask(() => noInternetPopupFacade.RunIfInternetAvailable(TryGrantConsentAsync));
            // Back maps to ConsentDecision.None, which runs the consumer's OnGoBack handler and
            // removes the consent pages.
            GoBackCommand = ReactiveCommand.CreateFromTask(() => consentFlow.CloseAsync(ConsentDecision.None));
            // Whether this shows a bottom sheet or closes as NotGranted depends on the openFromWfu
            // value given to the flow's StartAsync.
            NotNowCommand = ReactiveCommand.CreateFromTask(consentFlow.ShowConfirmBottomSheetAsync);
            OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(ShowPrivacyNoticeAsync);

            AlertBarViewModel = alertBarBuilder
                .WithCustomPriorities(AlertPriorities.WfuPriorities)
                .Build();
        }

        public IAlertBarViewModel AlertBarViewModel { get; }

        public ICommand GrantCommand { get; }
        public ICommand GoBackCommand { get; }
        public ICommand NotNowCommand { get; set; }
        public ICommand OpenPrivacyNoticeCommand { get; set; }

        private async Task TryGrantConsentAsync()
        {
            var result = await _consentFacade.GrantAsync();
            // False and null both count as not granted here, so the page stays open and the
            // service-not-available popup is shown.
            if (result is true)
            {
                await _consentFlow.CloseAsync(ConsentDecision.Granted);
                return;
            }

            await _serviceNotAvailablePopupFacade.Start();
        }

        /// <summary>
        /// Logs the privacy notice as not acknowledged by passing false.
        /// </summary>
        private Task LogPrivacyNoticeNotAcknowledgedAsync() =>
            _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false);
    }
}
