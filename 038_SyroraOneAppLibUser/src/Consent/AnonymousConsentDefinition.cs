/*
 * Anonymous kind of consent definition, carrying only the consent id and version that the shared
 * base stores.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent;

internal sealed class AnonymousConsentDefinition : ConsentDefinition, IAnonymousConsentDefinition
{
    public AnonymousConsentDefinition(Guid consentId, Version consentVersion) : base(consentId, consentVersion)
    {
    }
}
