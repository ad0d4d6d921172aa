/*
 * Chains consent storages together. Each link handles only consents of its type parameter and
 * passes every other consent, unchanged, to the next IConsentStorage. The four public methods
 * share one shape: a type test chooses between the link's abstract On handler and the same call on
 * nextLink, so a consent moves down the chain until a link of matching type answers.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Storage;

internal abstract class ConsentStorageLinkBase<TProperConsentDefinition> : IConsentStorage
    where TProperConsentDefinition : IConsentDefinition
{
    /// <summary>
    /// Receives every consent whose type this link does not match; it is set once, in the
    /// constructor.
    /// </summary>
    private IConsentStorage nextLink;

    protected abstract Task<ConsentStatus> OnIsGrantedAsync(TProperConsentDefinition consent);

    protected abstract Task<ConsentStatus> OnGrantAsync(TProperConsentDefinition consent);

    protected abstract Task<ConsentStatus> OnWithdrawAsync(TProperConsentDefinition consent);

    protected abstract Task<ConsentStatus> OnRejectedAsync(TProperConsentDefinition consent);

    // Using Decorator pattern because of rule 2 in the ConsetStorage use case:
    // "If more that one in between chain link can handle consent, the next link do not know about it."
    protected ConsentStorageLinkBase(IConsentStorage nextStorage)
    {
        nextLink = nextStorage;
    }

    /// <summary>
    /// For a consent of another type the conditional yields null, so ?? awaits nextLink instead.
    /// For a matching consent the handler runs, and nextLink is called only if that result is null.
    /// </summary>
    public async Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consent)
    {
        return (consent is TProperConsentDefinition consentAsT
            ? await OnIsGrantedAsync(consentAsT) : (ConsentStatus?)null)
                ?? await nextLink.IsGrantedAsync(consent);
    }

    public async Task<ConsentStatus> GrantAsync(IConsentDefinition consent)
    {
        return (consent is TProperConsentDefinition consentAsT
            ? await OnGrantAsync(consentAsT) : (ConsentStatus?)null)
                ?? await nextLink.GrantAsync(consent);
    }

    public async Task<ConsentStatus> WithdrawAsync(IConsentDefinition consent)
    {
        return (consent is TProperConsentDefinition consentAsT
            ? await OnWithdrawAsync(consentAsT) : (ConsentStatus?)null)
                ?? await nextLink.WithdrawAsync(consent);
    }

    public async Task<ConsentStatus> RejectAsync(IConsentDefinition consent)
    {
        return (consent is TProperConsentDefinition consentAsT
            ? await OnRejectedAsync(consentAsT) : (ConsentStatus?)null)
                ?? await nextLink.RejectAsync(consent);
    }
}
