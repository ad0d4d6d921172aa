/*
 * Presents the remote assistance consent as a toggle in the shared consent settings. Title and
 * description are localized on each read. The granted state comes from the consent facade's
 * status. Granting is handed to the consent flow, while withdrawing goes straight to the facade
 * behind a no-internet check.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Consents
{
    public sealed class RemoteAssistanceToggleConsent : IToggleConsent
    {
        private readonly IRemoteAssistanceConsentFacade _consentFacade;
        private readonly IConsentFlow _consentFlow;
        private readonly ILocalizer _localizer;
        private readonly INoInternetPopupFacade _noInternetPopup;

        public RemoteAssistanceToggleConsent(IRemoteAssistanceConsentFacade consentFacade, IConsentFlow consentFlow, ILocalizer localizer, INoInternetPopupFacade noInternetPopup)
        {
            _consentFacade = consentFacade;
            _consentFlow = consentFlow;
            _localizer = localizer;
            _noInternetPopup = noInternetPopup;
        }

        public string Title => _localizer.GetString("RemoteAssistance_ConsentToggle_Title");

        public string Description => _localizer.GetString("RemoteAssistance_ConsentToggle_Description");

        /// <summary>
        /// Marks this toggle as applying to installed units.
        /// </summary>
        public ToggleViabilities Viabilities => ToggleViabilities.InstalledUnit;

        public Guid OrderingKey => ToggleConsentsOrderingIds.RemoteFittingConsentOrderId;

        /// <summary>
        /// Support is reported unconditionally; no device or account check is made.
        /// </summary>
        public Task<bool> IsFeatureSupported() => Task.FromResult(true);

        public async Task<bool?> IsGrantedAsync()
        {
            var isGranted = await _consentFacade.IsGrantedAsync();
            // The ConsentStatus is turned into a nullable bool by ToNullableBool.
            return isGranted.ToNullableBool();
        }

        public Task StartGrantFlowAsync()
        {
            // Passes a null completion handler. ConsentFlow.ProceedAsync and GoBackAsync therefore
            // fall back to going back on the onboarding navigation stack.
            return _consentFlow.StartAsync(default);
        }

        public Task StartWithdrawFlowAsync()
        {
            // The withdrawal call runs only through RunIfInternetAvailable. This toggle does not
            // ask for confirmation.
            return _noInternetPopup.RunIfInternetAvailable(() => _consentFacade.WithdrawAsync());
        }
    }
}
