/*
 * A chain link that sends IPersonalConsentDefinition consents straight to the consent service
 * wrapper, one wrapper method per operation, and returns its status unchanged; consents of other
 * types go on to nextStorage.
 */
using Syrora.OneApp.Lib.User.Consent.Api;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Storage;

internal sealed class ConsentStorageService : ConsentStorageLinkBase<IPersonalConsentDefinition>
{
    private IConsentServiceWrapper consentService;

    public ConsentStorageService(
        IConsentServiceWrapper consentServiceWrapper,
        IConsentStorage nextStorage)
        : base(nextStorage) =>
        consentService = consentServiceWrapper;

    protected override Task<ConsentStatus> OnIsGrantedAsync(IPersonalConsentDefinition consent)
    {
        return consentService.IsGrantedAsync(consent);
    }

    protected override Task<ConsentStatus> OnGrantAsync(IPersonalConsentDefinition consent)
    {
        return consentService.GrantAsync(consent);
    }

    protected override Task<ConsentStatus> OnWithdrawAsync(IPersonalConsentDefinition consent)
    {
        return consentService.WithdrawAsync(consent);
    }

    /// <summary>
    /// The base RejectAsync calls this handler, so a rejection reaches the wrapper's RejectAsync.
    /// </summary>
    protected override Task<ConsentStatus> OnRejectedAsync(IPersonalConsentDefinition consent)
    {
        return consentService.RejectAsync(consent);
    }
}
