/*
 * Forwards token requests for a chosen policy to a token provider and reads user details from the
 * returned token. Convenience methods fix the policy: sign-in for logon and silent fetches,
 * reset-password for password changes. Logoff is passed straight to the provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper;

internal class LoginSessionManager : ILoginSessionManager
{
    private readonly ITokenInfoExtractor tokenInfoExtractor;
    private readonly ITokenProvider tokenProvider;

    internal LoginSessionManager(ITokenProvider tokenProvider, ITokenInfoExtractor tokenInfoExtractor)
    {
        this.tokenProvider = tokenProvider;
        this.tokenInfoExtractor = tokenInfoExtractor;
    }

    public Task<Token> LogOnAsync()
    {
        return GetTokenAsync(Policy.SignIn);
    }

    /// <summary>
    /// Passes doNotShowUI as true, so this silent fetch differs from LogOnAsync, which may show UI.
    /// </summary>
    public Task<Token> GetTokenAsync()
    {
        return GetTokenAsync(Policy.SignIn, true);
    }

    /// <summary>
    /// Uses the silent fetch and returns null when no token comes back, rather than throwing.
    /// </summary>
    public async Task<LoggedUserDetails> GetLoggedUserDetails()
    {
        var token = await GetTokenAsync().ConfigureAwait(false);
        if (token == null) return null;

        return tokenInfoExtractor.GetLoggedUserDetails(token);
    }

    public Task<Token> ChangePasswordAsync()
    {
        return GetTokenAsync(Policy.ResetPassword);
    }

    public Task<Token> GetTokenAsync(Policy policy, bool doNotShowUI = false,
        IDictionary<string, string> parameters = null)
    {
        return tokenProvider.GetToken(policy, doNotShowUI, parameters);
    }

    public Task LogOffAsync()
    {
        return tokenProvider.Logout();
    }
}
