/*
 * Connects the remote assistance consent operations to the shared consent storage. Each of the
 * four methods forwards to the storage method of the same name. All of them target the
 * RemoteFittingConsent definition from the provider. The class keeps no state, so the stored
 * consent status is owned entirely by IConsentStorage.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Consents
{
    public sealed class RemoteAssistanceConsentFacade : IRemoteAssistanceConsentFacade
    {
        private readonly IConsentDefinitionProvider _consentDefinitionProvider;
        private readonly IConsentStorage _consentStorage;

        public RemoteAssistanceConsentFacade(IConsentDefinitionProvider consentDefinitionProvider,
                                             IConsentStorage consentStorage)
        {
            _consentDefinitionProvider = consentDefinitionProvider;
            _consentStorage = consentStorage;
        }

        public Task<ConsentStatus> GrantAsync()
        {
            // The definition is read from the provider on every call rather than cached here.
            return _consentStorage.GrantAsync(_consentDefinitionProvider.RemoteFittingConsent);
        }

        public Task<ConsentStatus> IsGrantedAsync()
        {
            return _consentStorage.IsGrantedAsync(_consentDefinitionProvider.RemoteFittingConsent);
        }

        public Task<ConsentStatus> WithdrawAsync()
        {
            return _consentStorage.WithdrawAsync(_consentDefinitionProvider.RemoteFittingConsent);
        }

        public Task<ConsentStatus> RejectAsync()
        {
            return _consentStorage.RejectAsync(_consentDefinitionProvider.RemoteFittingConsent);
        }
    }
}
