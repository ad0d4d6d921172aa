using System.Net.Http.Headers;

namespace Syrora.OneApp.Lib.User.Contracts.Authentication.Token;

/// <summary>
/// An access token of the signed-in user (a JWT).
/// </summary>
public sealed record AuthToken(string Value);

/// <summary>
/// The signed-in user's tokens, acquired silently from the token cache.
/// </summary>
public interface ITokenProvider
{
    Task<AuthToken> GetTokenAsync();

    Task<bool> IsUserLoggedInAsync();

    Task<LoggedUser> GetLoggedUserAsync();

    Task<UserIdentity> GetUserIdentityAsync();

    Task<string> GetOidAsync();

    AuthenticationHeaderValue CreateAuthenticationHeaderValue(AuthToken authToken);

    LoggedUser GetLoggedUserDetails(AuthToken authToken);

    Task RefreshAccessTokenSilently();
}
