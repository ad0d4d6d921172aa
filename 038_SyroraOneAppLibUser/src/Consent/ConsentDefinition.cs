/*
 * Shared base for the consent kinds that stores the consent id and version given at construction,
 * read-only afterwards.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent;

internal abstract class ConsentDefinition : IConsentDefinition
{
    protected ConsentDefinition(Guid consentId, Version consentVersion)
    {
        this.ConsentId = consentId;
        this.ConsentVersion = consentVersion;
    }

    public Guid ConsentId { get; }

    public Version ConsentVersion { get; }
}
