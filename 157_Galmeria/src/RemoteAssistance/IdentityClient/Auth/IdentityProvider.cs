/*
 * Wraps a shared interactive login session manager so that callers get bearer headers by policy
 * and can read the signed-in user's details. Each successful token request copies the user details
 * from the token into the properties. Logout clears them, so they reflect the last token obtained.
 * The policy types callers use are mapped onto the wrapper's policies before each request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GALMERIA.RemoteAssistance.ClientInterfaces;
using GALMERIA.RemoteAssistance.Common;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using Galmeria.UserAccountLoginWrapper;

namespace Galmeria.RemoteAssistance.IdentityClient.Auth;

public class IdentityProvider : IIdentityProvider, IIdentityTokenProvider
{
    /// <summary>
    /// Comes from LoginSessionManagerCreator, which returns one process-wide instance unless
    /// enforceCreation is true, so several providers may share one session.
    /// </summary>
    private readonly ILoginSessionManager loginSessionManager;

    public string Email { get; private set; }
    public string UserName { get; private set; }
    public bool IsHcp { get; private set; }

    public string UserRegion { get; private set; }
    public string UserCountry { get; private set; }
    
    public string Oid { get; private set; }
    
    /// <summary>
    /// When enforceCreation is true, the shared session manager is rebuilt from these arguments and
    /// replaces the one other providers were given.
    /// </summary>
    public IdentityProvider(IB2CConfiguration configuration, IEnvironmentPlatform environmentPlatform,
        bool enforceCreation = false)
    {
        Check.ThrowIfNull(() => configuration, () => environmentPlatform);

        var loggerAdapter = new LoggerAdapter();
        loginSessionManager =
            LoginSessionManagerCreator.CreateInteractiveLoginSessionManager(configuration, environmentPlatform,
                loggerAdapter,
                enforceCreation);
    }

    /// <summary>
    ///     Gets the token from loginSessionManager associated with the policy type
    /// </summary>
    public async Task<AuthenticationHeaderValue> GetToken(PolicyType policyType,
        IDictionary<string, string> parameters = null)
    {
        // Passes doNotShowUI as false, so this request may open sign-in UI for the given policy.
        var token = await loginSessionManager.GetTokenAsync(ConvertPolicyType(policyType), false, parameters)
            .ConfigureAwait(false);

        // User details are refreshed on every call, so the properties always match the most recent
        // token.
        var details = token.GetLoggedUserDetails();

        Email = details.Email;
        UserName = details.Username;
        IsHcp = details.IsHcp;
        UserRegion = details.UserRegion;
        UserCountry = details.UserCountry;
        Oid = details.Oid;
        
        return token.CreateHeader();
    }

    /// <summary>
    /// Signs out first and then resets every cached user property to its empty state.
    /// </summary>
    public async Task Logout()
    {
        await loginSessionManager.LogOffAsync().ConfigureAwait(false);
        Email = null;
        UserName = null;
        IsHcp = false;
        UserRegion = null;
        UserCountry = null;
        Oid = null;
    }

    /// <summary>
    /// Requests the sign-in policy with no extra parameters.
    /// </summary>
    public async Task<AuthenticationHeaderValue> GetToken()
    {
        return await GetToken(PolicyType.SignIn).ConfigureAwait(false);
    }

    private Policy ConvertPolicyType(PolicyType policyType)
    {
        // Any policy type not listed throws ArgumentOutOfRangeException before any token request
        // is made.
        return policyType switch
        {
            // The professional's token for the consumer-side services is the signed-in one.
            PolicyType.SignIn or PolicyType.B2BC2C => Policy.SignIn,
            PolicyType.SignUp => Policy.SignUp,
            PolicyType.ResetPassword => Policy.ResetPassword,
            PolicyType.EditProfile => Policy.EditProfile,
            PolicyType.Last => Policy.Last,
            _ => throw new ArgumentOutOfRangeException(nameof(policyType), policyType, null)
        };
    }
}
