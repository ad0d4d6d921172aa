/*
 * Supplies bearer headers and user details from a login session manager that signs in with a fixed
 * login and password, without any UI. The session manager is built once in the constructor. The
 * two-argument GetToken also stores the token's user details in the properties, and Logout clears
 * them.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GALMERIA.RemoteAssistance.ClientInterfaces;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using Galmeria.UserAccountLoginWrapper;

namespace Galmeria.RemoteAssistance.IdentityClient.Auth;

public class NonInteractiveIdentityProvider : IIdentityProvider, IIdentityTokenProvider
{
    public const string HCPUserLogin = "hcp-user@test.example";
    public const string HCPUserPassword = "<hcp-user-password>";
    public const string HCPInstallationId = "<hcp-installation-id>";

    public const string NooneUserLogin = "noone-user@test.example";
    public const string NooneUserPassword = "<noone-user-password>";
    public const string NooneInstallationId = "<noone-installation-id>";
    /// <summary>
    /// Built by CreateNonInteractiveLoginSessionManager, which creates a fresh manager on each call
    /// instead of using the shared interactive instance.
    /// </summary>
    private readonly ILoginSessionManager loginSessionManager;

    public string Email { get; private set; }
    public string UserName { get; private set; }

    public bool IsHcp { get; private set; }

    public string UserRegion { get; private set; }
    public string UserCountry { get; private set; }
    
    public string Oid { get; private set; }

    /// <summary>
    /// The login and password are passed to the token provider, which throws ArgumentNullException
    /// if either is null.
    /// </summary>
    public NonInteractiveIdentityProvider(string login, string password, IB2CConfiguration configuration)
    {
        loginSessionManager =
            LoginSessionManagerCreator.CreateNonInteractiveLoginSessionManager(configuration, login, password);
    }

    public async Task<AuthenticationHeaderValue> GetToken(PolicyType policyType, IDictionary<string, string> parameters)
    {
        // The parameterless overload always asks for the sign-in policy without UI, whatever
        // policy type was passed in.
        var token = await loginSessionManager.GetTokenAsync().ConfigureAwait(false);
        var details = token.GetLoggedUserDetails();

        Email = details.Email;
        UserName = details.Username;
        IsHcp = details.IsHcp;
        UserRegion = details.UserRegion;
        UserCountry = details.UserCountry;
        Oid = details.Oid;

        return token.CreateHeader();
    }

    public async Task Logout()
    {
        await loginSessionManager.LogOffAsync().ConfigureAwait(false);

        Email = null;
        UserName = null;
        IsHcp = false;
        UserCountry = null;
        UserRegion = null;
        Oid = null;
    }

    /// <summary>
    /// Returns the header without updating Email, UserName or the other properties, so those stay
    /// as the last two-argument call left them.
    /// </summary>
    public async Task<AuthenticationHeaderValue> GetToken()
    {
        var token = await loginSessionManager.GetTokenAsync().ConfigureAwait(false);
        return new AuthenticationHeaderValue("Bearer", token.Value);
    }
}
