/*
 * Holds the B2C sign-in settings that identity providers read: five policy names, scopes, client
 * id, and the authority host, tenant and redirect override, with fallbacks computed on read.
 * GetPolicyFromType maps a Policy value to one of the policy names. When the source configuration
 * changes, InvokeConfigurationChanged overwrites every value in place and raises
 * ConfigurationChanged, so every holder of this instance sees the new settings.
 */
using System;
using System.Linq;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient.Identity
{
    class B2CConfiguration : IB2CConfiguration
    {
        /// <summary>
        /// Raw values as given; an empty or null aadInstance or tenant is replaced by a computed
        /// value only in the matching getter.
        /// </summary>
        private string aadInstance;
        private string clientId;
        private string tenant;
        public B2CConfiguration(string signInPolicy, string signUpPolicy, string editProfilePolicy, string resetPasswordPolicy, string aadInstance, string clientId, string tenant, string redirectUri, string[] scopes, string invitationFlowPolicy)
        {
            SignInPolicy = signInPolicy;
            SignUpPolicy = signUpPolicy;
            EditProfilePolicy = editProfilePolicy;
            ResetPasswordPolicy = resetPasswordPolicy;
            this.aadInstance = aadInstance;
            this.clientId = clientId;
            this.tenant = tenant;
            this.redirectUri = redirectUri;
            Scopes = scopes;
            InvitationFlowPolicy = invitationFlowPolicy;
        }

        public event EventHandler ConfigurationChanged;

        public string SignInPolicy { get; protected set; }
        public string SignUpPolicy { get; protected set; }
        public string ResetPasswordPolicy { get; protected set; }
        public string EditProfilePolicy { get; protected set; }
        public string InvitationFlowPolicy { get; protected set; }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any Policy value outside the five listed cases,
        /// such as a cast integer.
        /// </summary>
        public string GetPolicyFromType(Policy policy)
        {
            switch (policy)
            {
                case Policy.SignIn:
                    return SignInPolicy;
                case Policy.SignUp:
                    return SignUpPolicy;
                case Policy.ResetPassword:
                    return ResetPasswordPolicy;
                case Policy.EditProfile:
                    return EditProfilePolicy;
                case Policy.InvitationFlowPolicy:
                    return InvitationFlowPolicy;
                default: throw new ArgumentOutOfRangeException(nameof(policy), $"Policy type {policy} is not supported");
            }
        }

        public string[] Scopes { get; protected set; }
        public string AadInstance
        {
            get
            {
                if (!string.IsNullOrEmpty(aadInstance))
                {
                    return aadInstance;
                }

                return "https://" + Tenant.Split('.').FirstOrDefault() + ".b2clogin.com";
            }
        }
        public string ClientId
        {
            get
            {
                return clientId;
            }
        }
        public string Tenant
        {
            get
            {
                if (!string.IsNullOrEmpty(tenant))
                {
                    return tenant;
                }

                // Fallback tenant used when none was configured; AadInstance also derives from it.
                return "exampletenant.example";
            }
        }

        public string RedirectUriOverride
        {
            get
            {
                if (!string.IsNullOrEmpty(redirectUri))
                {
                    return redirectUri;
                }

                // Null is normalised to an empty string, so callers only need to test for empty.
                return string.Empty;
            }
        }

        private string redirectUri;

        /// <summary>
        /// Values are read through the new object's getters, so fallbacks are stored as concrete
        /// values: an empty tenant becomes the fallback tenant, and aadInstance becomes the derived
        /// URL, which no longer follows later Tenant changes.
        /// </summary>
        internal void InvokeConfigurationChanged(B2CConfiguration newB2cConfiguration)
        {
            SignInPolicy = newB2cConfiguration.SignInPolicy;
            SignUpPolicy = newB2cConfiguration.SignUpPolicy;
            EditProfilePolicy = newB2cConfiguration.EditProfilePolicy;
            ResetPasswordPolicy = newB2cConfiguration.ResetPasswordPolicy;
            aadInstance = newB2cConfiguration.AadInstance;
            clientId = newB2cConfiguration.ClientId;
            tenant = newB2cConfiguration.Tenant;
            redirectUri = newB2cConfiguration.RedirectUriOverride;
            Scopes = newB2cConfiguration.Scopes;
            InvitationFlowPolicy = newB2cConfiguration.InvitationFlowPolicy;
            // Raised with a null sender and null arguments only after all fields are updated, so
            // handlers must read the new values from this instance.
            ConfigurationChanged?.Invoke(null, null);
        }
    }
}
