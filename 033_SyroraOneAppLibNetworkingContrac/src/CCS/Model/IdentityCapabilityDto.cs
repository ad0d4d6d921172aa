/*
 * Binds the identity configuration JSON into one object that several configuration interfaces
 * expose to different consumers, such as token acquisition, sign-up and password reset. Top-level
 * strings bind directly, while policies, third-party authorizers, redirects and scopes bind into
 * nested classes. Three interface members are implemented explicitly by reading those nested
 * objects, and each one returns an empty value instead of null when its object is missing.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// Interface members not implemented explicitly below are met by the public properties.
    /// CacheVersion is not bound from JSON and gets a new value for each instance, even when the
    /// input is identical.
    /// </summary>
    public sealed class IdentityCapabilityDto : IPublicClientApplicationConfiguration,
                                                IStringAuthorizableConfiguration,
                                                ITokenAcquisitionConfiguration,
                                                ISignUpParameters,
                                                IOneCustomerParameters,
                                                IDataLocationParameters,
                                                IResetPasswordParameters,
                                                IDeleteAccountParameters
    {
        /// <summary>
        /// Gets the cache version that can be used by logic components that depend upon
        /// identity config - for example, knowing when to delete tokens.
        /// </summary>
        public Guid CacheVersion { get; } = Guid.NewGuid();

        [JsonPropertyName("client_id")]
        public string ClientId { get; set; }

        [JsonPropertyName("tenant_name")]
        public string Tenant { get; set; }

        [JsonPropertyName("aad_instance")]
        public string AadInstance { get; set; }

        [JsonPropertyName("policies")]
        public Policies Policies { get; set; }

        [JsonPropertyName("third_party_authorization")]
        public ThirdPartyAuthorization ThirdPartyAuthorization { get; set; }

        [JsonPropertyName("application_scopes")]
        public ApplicationScopes ApplicationScopes { get; set; }

        [JsonPropertyName("onecustomer_api_endpoint_base")]
        public string OneCustomerBaseUrl { get; set; }

        [JsonPropertyName("external_redirects")]
        public ExternalRedirects ExternalRedirects { get; set; }

        [JsonPropertyName("keychain_security_group")]
        public string KeychainSecurityGroup { get; set; }

        [JsonPropertyName("policy_flow_version")]
        public string SignUpFlowVersion { get; set; }

        [JsonPropertyName("fallback_country")]
        public string FallbackCountryCode { get; set; }

        /// <summary>
        /// When scopes are present this yields Read, Edit and JoinVisit in that order, nulls
        /// included; without an application_scopes object it yields an empty sequence.
        /// </summary>
        IEnumerable<string> ITokenAcquisitionConfiguration.Scopes => this.ApplicationScopes?.ToArray() ?? Array.Empty<string>();

        /// <summary>
        /// Returns an empty string when external_redirects or its account_created value is missing,
        /// so callers never get null.
        /// </summary>
        string ISignUpParameters.SignUpRedirectUrl => this.ExternalRedirects?.AccountCreated ?? string.Empty;

        /// <summary>
        /// Uses the same fallback as the sign-up redirect, but reads password_reset.
        /// </summary>
        string IResetPasswordParameters.PasswordResetRedirectUrl => this.ExternalRedirects?.PasswordReset ?? string.Empty;
    }

    public sealed class Policies
    {
        [JsonPropertyName("sign_up")]
        public string SignUp { get; set; }

        [JsonPropertyName("sign_in")]
        public string SignIn { get; set; }

        [JsonPropertyName("reset_password")]
        public string ResetPassword { get; set; }
    }

    public sealed class ThirdPartyAuthorization : IThirdPartyAuthorizationConfiguration
    {
        [JsonPropertyName("apple_authorizer")]
        public string AppleAuthorizer { get; set; }

        [JsonPropertyName("facebook_authorizer")]
        public string FacebookAuthorizer { get; set; }

        [JsonPropertyName("google_authorizer")]
        public string GoogleAuthorizer { get; set; }
    }

    public sealed class ExternalRedirects
    {
        [JsonPropertyName("account_created")]
        public string AccountCreated { get; set; }

        [JsonPropertyName("password_reset")]
        public string PasswordReset { get; set; }
    }

    public sealed class ApplicationScopes
    {
        [JsonPropertyName("read")]
        public string Read { get; set; }

        [JsonPropertyName("edit")]
        public string Edit { get; set; }

        [JsonPropertyName("join_visit")]
        public string JoinVisit { get; set; }

        /// <summary>
        /// Returns exactly three entries in a fixed order and keeps unset ones, so an object with
        /// only read set yields the read value followed by two nulls.
        /// </summary>
        public string[] ToArray()
        {
            return new[] { Read, Edit, JoinVisit };
        }
    }
}
