/*
 * Consent definition for a local-setting consent, holding just the id and version that the base
 * stores.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent;

internal sealed class LocalSettingConsentDefinition : ConsentDefinition, ILocalSettingConsentDefinition
{
    public LocalSettingConsentDefinition(Guid consentId, Version consentVersion) : base(consentId, consentVersion)
    {
    }
}
