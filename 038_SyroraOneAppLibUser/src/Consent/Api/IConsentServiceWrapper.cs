/*
 * Declares consent operations on a single consent definition: check, grant, withdraw and reject,
 * each returning the resulting ConsentStatus asynchronously.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using System.Runtime;

namespace Syrora.OneApp.Lib.User.Consent.Api;

internal interface IConsentServiceWrapper
{
    Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consentDefinition);

    Task<ConsentStatus> GrantAsync(IConsentDefinition consentDefinition);

    Task<ConsentStatus> WithdrawAsync(IConsentDefinition consentDefinition);

    Task<ConsentStatus> RejectAsync(IConsentDefinition consentDefinition);
}
