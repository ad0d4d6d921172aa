using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClient.Identity;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient;

/// <summary>
/// Both dependencies are Lazy: the provider and the factory are built on first use, not at
/// construction.
/// </summary>
public class IdentityManagement : IIdentityManagement
{
    private readonly Lazy<IB2CIdentityProviderFactory> b2CIdentityProviderFactory;
    private readonly Lazy<IIdentityProvider> provider;

    /// <param name="provider">The authentication provider that will be accessed by the Identity Manager</param>
    public IdentityManagement(Lazy<IIdentityProvider> provider,
        Lazy<IB2CIdentityProviderFactory> b2CIdentityProviderFactory)
    {
        this.provider = provider;
        this.b2CIdentityProviderFactory = b2CIdentityProviderFactory;
    }

    /// <summary>
    ///     Acquires a sign-in token through the configured identity provider.
    /// </summary>
    /// <param name="parameters">
    ///     Extra query parameters passed with the authentication request.
    /// </param>
    public Task LogOnAsync(IDictionary<string, string> parameters = null)
    {
        // The header produced by GetToken is discarded; callers only await completion.
        return provider.Value.GetToken(PolicyType.SignIn, parameters);
    }

    /// <summary>
    ///     Configures the provider for non-interactive sign-in with the given credentials and acquires a sign-in token.
    /// </summary>
    /// <param name="userName">The user's login</param>
    /// <param name="password">The user's password</param>
    public Task LogOnNonInteractiveAsync(string userName, string password)
    {
        // The factory is configured before provider.Value is read in this method.
        b2CIdentityProviderFactory.Value.ConfigureNonInteractive(userName, password);

        return provider.Value.GetToken(PolicyType.SignIn);
    }

    /// <summary>
    ///     Signs the user out.
    /// </summary>
    public Task LogOffAsync()
    {
        return provider.Value.Logout();
    }

    /// <summary>
    ///     Acquires a token for the given policy type.
    /// </summary>
    public Task SignUpAsync(PolicyType policyType, IDictionary<string, string> parameters = null)
    {
        // policyType is passed through unchanged, so any policy can be requested here, not only
        // sign-up.
        return provider.Value.GetToken(policyType, parameters);
    }

    /// <summary>
    ///     Acquires a token with the reset password policy.
    /// </summary>
    public Task ResetPasswordAsync(IDictionary<string, string> parameters = null)
    {
        return provider.Value.GetToken(PolicyType.ResetPassword, parameters);
    }

    /// <summary>
    ///     Acquires a token with the edit profile policy.
    /// </summary>
    public Task EditProfileAsync(IDictionary<string, string> parameters = null)
    {
        return provider.Value.GetToken(PolicyType.EditProfile, parameters);
    }
}
