/*
 * Drives the consent pages for a consumer. StartAsync stores the consumer's handlers and the
 * openFromWfu flag, then either calls OnGranted at once if consent is already granted or navigates
 * to the consent page. View models later call ShowConfirmBottomSheetAsync or CloseAsync, which
 * rely on that stored state. Every page is pushed under one navigation tag so that CloseAsync can
 * remove them together.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.Nullable;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    public sealed class ConsentFlow : IConsentFlow
    {
        private readonly NavigationTag _tag = new NavigationTag(nameof(ConsentFlow));

        private readonly INavigationService _navigationService;
        private readonly IConsentFacade _consentFacade;
        private bool _openFromWfu;
        /// <summary>
        /// Starts as an empty handler set, so calls made before StartAsync find handlers that are
        /// null rather than a null container.
        /// </summary>
        private ConsentHandlers _consentHandlers = new ConsentHandlers();

        public ConsentFlow(
            INavigationService navigationService,
            IConsentFacade consentFacade)
        {
            _navigationService = navigationService;
            _consentFacade = consentFacade;
        }

        public async Task StartAsync(ConsentHandlers consentHandlers, bool openFromWfu = false)
        {
            _consentHandlers = consentHandlers;
            _openFromWfu = openFromWfu;
            
            var consentGiven = await _consentFacade.IsGrantedAsync();
            // Only true skips the page. False or null, for example when the status is unknown,
            // shows the consent page.
            if (consentGiven is true)
            {
                await _consentHandlers.OnGranted.SafeInvoke();
            }
            else
            {
                await _navigationService.NavigateToAsync<ConsentViewModel>(_tag, true);
            }
        }

        public Task ShowConfirmBottomSheetAsync()
        {
            // Outside the WFU entry point, "not now" skips the confirmation sheet and closes at
            // once as NotGranted.
            if (!_openFromWfu)
            {
               return CloseAsync(ConsentDecision.NotGranted);
            }
            return _navigationService.NavigateToAsync<ConsentBottomSheetViewModel>(_tag, true);
        }
        
        public Task GoBackAsync()
        {
            return _navigationService.GoBackAsync(_tag);
        }

        public async Task CloseAsync(ConsentDecision consentDecision)
        {
            switch (consentDecision)
            {
                case ConsentDecision.Granted:
                    await _consentHandlers.OnGranted.SafeInvoke();
                    break;
                case ConsentDecision.NotGranted:
                    await _consentHandlers.OnAbandonRequested.SafeInvoke();
                    break;
                case ConsentDecision.None:
                    await _consentHandlers.OnGoBack.SafeInvoke();
                    break;
            }

            // Pages are removed only after the matching handler has finished. An unlisted decision
            // runs no handler but still removes the pages.
            await _navigationService.RemovePagesAsync(_tag);
        }
    }
}
