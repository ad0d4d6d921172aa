/*
 * Declares how a token yields logged-in user details and an HTTP authorization header.
 */
using System.Net.Http.Headers;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper
{
    public interface ITokenInfoExtractor
    {
        LoggedUserDetails GetLoggedUserDetails(Token token);

        AuthenticationHeaderValue CreateHeader(Token token);
    }
}
