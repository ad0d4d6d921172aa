/*
 * Builds an MSAL public client from the configuration and brand, returning null instead of
 * throwing when MSAL rejects the options.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Microsoft.Identity.Client;

namespace Syrora.OneApp.Lib.User.Authentication.Msal;

internal sealed class PublicClientApplicationFactory : IPublicClientApplicationFactory
{
    public IPublicClientApplication CreatePublicClientApplication(IPublicClientApplicationConfiguration configuration, string brandId)
    {
        var applicationOptions = PublicClientApplicationBuilder.Create(configuration.ClientId)
                                                                 .WithIosKeychainSecurityGroup(configuration.KeychainSecurityGroup);

        // The B2C sign-in authority is only set when a tenant is configured; otherwise the builder
        // keeps its default authority.
        if (!string.IsNullOrEmpty(configuration.Tenant))
        {
            applicationOptions = applicationOptions.WithB2CAuthority(configuration.CreateAuthorityString(PolicyType.SignIn));
        }

        if (!string.IsNullOrEmpty(brandId))
        {
            applicationOptions = applicationOptions.WithRedirectUri($"msaloneapp{brandId.ToLower()}://auth");
        }

        try
        {
            IPublicClientApplication result = applicationOptions.Build();
            return result;
        }
        catch (Microsoft.Identity.Client.MsalException)
        {
            // Callers must treat null as "no client could be built".
            return null;
        }
    }
}
