/*
 * Grants, checks and withdraws the single WFU consent through the consent storage. It logs a local
 * consent change event after a successful grant and after a withdrawal. The storage status is
 * turned into a nullable bool for callers.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;
using Syrora.OneApp.Lib.InternalFramework.Nullable;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    public sealed class ConsentFacade : IConsentFacade
    {
        private readonly IAnonymousConsentDefinition _consentDefinition;
        private readonly IConsentDefinitionProvider _consentDefinitionProvider;
        private readonly IConsentEventLogger _eventLogger;
        private readonly IConsentStorage _consentStorage;

        public ConsentFacade(
            IConsentDefinitionProvider consentDefinitionProvider,
            IConsentEventLogger eventLogger,
            IConsentStorage consentStorage
        )
        {
            // The definition is read from the provider once here and reused for every storage call
            // and log entry.
            _consentDefinition = consentDefinitionProvider.WfuConsent;
            _consentDefinitionProvider = consentDefinitionProvider;
            _eventLogger = eventLogger;
            _consentStorage = consentStorage;
        }


        public async Task<bool?> GrantAsync()
        {
            var result = await _consentStorage.GrantAsync(_consentDefinition);
            // Only a Granted result is logged; any other status is returned to the caller without
            // an event.
            if (result == ConsentStatus.Granted)
            {
                // The logging status enum is written out in full because ConsentStatus here
                // already names the storage result type.
                _eventLogger.LogLocalConsentChangeEvent(_consentDefinitionProvider.GetConsentName(_consentDefinition), Lib.LogPoints.Contracts.Features.Consent.Models.ConsentStatus.Granted);
            }

            return IsResultGranted(result);
        }

        public async Task<bool?> IsGrantedAsync() => IsResultGranted(await _consentStorage.IsGrantedAsync(_consentDefinition));

        public Task WithdrawAsync()
        {
            // The withdrawal event is attached with Tap to the storage task, so it is logged
            // alongside the withdrawal rather than before it starts.
            return _consentStorage
                .WithdrawAsync(_consentDefinition)
                .Tap(_ => _eventLogger.LogLocalConsentChangeEvent(
                    _consentDefinitionProvider.GetConsentName(_consentDefinition),
                    Lib.LogPoints.Contracts.Features.Consent.Models.ConsentStatus.Withdrawn));
        }
        private static bool? IsResultGranted(ConsentStatus statusCheck) =>
            statusCheck.ToNullableBool();
    }
}
