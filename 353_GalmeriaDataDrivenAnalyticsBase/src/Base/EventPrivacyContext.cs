using System;

namespace Galmeria.DataDriven.Analytics.Base
{
    /// <summary>
    /// Anonymous events carry at most a consent id; personal events carry the consent they were
    /// given under and the identity (with its provider) they belong to.
    /// </summary>
    public sealed class EventPrivacyContext
    {
        private EventPrivacyContext(bool isAnonymous, string consentId, Version consentVersion, string identity, string identityProvider)
        {
            IsAnonymous = isAnonymous;
            ConsentId = consentId;
            ConsentVersion = consentVersion;
            Identity = identity;
            IdentityProvider = identityProvider;
        }

        public bool IsAnonymous { get; }

        public string ConsentId { get; }

        public Version ConsentVersion { get; }

        public string Identity { get; }

        public string IdentityProvider { get; }

        public static EventPrivacyContext CreateAnonymousContext(string consentId = null)
        {
            return new EventPrivacyContext(true, consentId, null, null, null);
        }

        /// <summary>
        /// A personal context needs all four values; one missing gives an anonymous context.
        /// </summary>
        public static EventPrivacyContext CreatePersonalContext(string consentId, Version consentVersion, string identity, string identityProvider)
        {
            if (string.IsNullOrEmpty(consentId) || consentVersion == null || string.IsNullOrEmpty(identity) || string.IsNullOrEmpty(identityProvider))
            {
                return CreateAnonymousContext(consentId);
            }

            return new EventPrivacyContext(false, consentId, consentVersion, identity, identityProvider);
        }
    }
}
