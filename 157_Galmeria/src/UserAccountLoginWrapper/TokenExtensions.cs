using System.Net.Http.Headers;

namespace Galmeria.UserAccountLoginWrapper;

/// <summary>
/// Convenience extensions that create a new TokenInfoExtractor on each call to read user details or
/// build a bearer header from a token.
/// </summary>
public static class TokenExtensions
{
    public static LoggedUserDetails GetLoggedUserDetails(this Token token)
    {
        var helper = new TokenInfoExtractor();
        return helper.GetLoggedUserDetails(token);
    }

    public static AuthenticationHeaderValue CreateHeader(this Token token)
    {
        var helper = new TokenInfoExtractor();
        return helper.CreateHeader(token);
    }
}
