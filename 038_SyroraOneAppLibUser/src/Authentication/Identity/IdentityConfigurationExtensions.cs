/*
 * Builds the B2C authority URL and looks up policy and social authorizer names from their enums,
 * throwing when a requested value is unsupported or unset.
 */
using System;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Syrora.OneApp.Lib.User.Contracts.Authentication;

namespace Syrora.OneApp.Lib.User.Authentication.Identity;

internal static class IdentityConfigurationExtensions
{
    public static string CreateAuthorityString(this IStringAuthorizableConfiguration config, PolicyType policy)
    {
        var tenantPolicy = "tfp/" + config.Tenant + "/";

        try
        {
            // With Policies null the call is skipped and nothing is appended, leaving
            // "tfp/tenant/". A failed policy lookup is rewrapped below.
            tenantPolicy += config.Policies?.GetPolicyFromType(policy);
            var aadUri = new Uri(config.AadInstance);
            var policyUri = new Uri(aadUri, tenantPolicy);
            return policyUri.OriginalString;
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(
                $"Incorrect configuration: check if AadInstance \"{config.AadInstance}\" is a correct absolute Uri, or \"{tenantPolicy}\" is a correct relative url.",
                e);
        }
    }

    public static string GetPolicyFromType(this Policies policies, PolicyType policy)
    {
        // EditProfile and InvitationFlowPolicy fall to the default and throw, like an unset value.
        return policy switch
        {
            PolicyType.SignIn => policies?.SignIn,
            PolicyType.SignUp => policies?.SignUp,
            PolicyType.ResetPassword => policies?.ResetPassword,
            _ => null
        } ?? throw new ArgumentOutOfRangeException($"{policy} not supported");
    }

    public static string GetAuthorizerFromType(
        this IThirdPartyAuthorizationConfiguration config,
        SocialMediaType social)
    {
        // None yields null instead of throwing, while a known provider with no authorizer
        // configured still throws.
        if (social == SocialMediaType.None) return null;
        return social switch
               {
                   SocialMediaType.Apple => config?.AppleAuthorizer,
                   SocialMediaType.Facebook => config?.FacebookAuthorizer,
                   SocialMediaType.Google => config?.GoogleAuthorizer,
                   _ => null
               }
               ?? throw new ArgumentOutOfRangeException($"{social} not supported");
    }
}
