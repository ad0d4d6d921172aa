/*
 * Storage that knows no consent: every read and write completes at once with Unknown and keeps
 * nothing.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Storage
{
    internal sealed class ConsentStorageDefault : IConsentStorage
    {
        public Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consent)
        {
            // When used as the next storage of ConsentStorageCache, these Unknown results are
            // never cached and reach callers as Empty.
            return Task.FromResult(ConsentStatus.Unknown);
        }

        public Task<ConsentStatus> GrantAsync(IConsentDefinition consent)
        {
            return Task.FromResult(ConsentStatus.Unknown);
        }

        public Task<ConsentStatus> WithdrawAsync(IConsentDefinition consent)
        {
            return Task.FromResult(ConsentStatus.Unknown);
        }

        public Task<ConsentStatus> RejectAsync(IConsentDefinition consent)
        {
            return Task.FromResult(ConsentStatus.Unknown);
        }
    }
}
