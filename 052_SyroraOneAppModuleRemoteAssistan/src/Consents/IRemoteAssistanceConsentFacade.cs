/*
 * Consent operations for the remote assistance feature. Each returns the resulting ConsentStatus
 * asynchronously.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Consents
{
    public interface IRemoteAssistanceConsentFacade
    {
        Task<ConsentStatus> GrantAsync();

        Task<ConsentStatus> IsGrantedAsync();

        Task<ConsentStatus> WithdrawAsync();

        Task<ConsentStatus> RejectAsync();
    }
}
