/*
 * Reads user data out of B2C JWT access tokens and formats a token as an HTTP authorization
 * header. Each reader parses the raw token string with JwtSecurityTokenHandler and picks single
 * claims by type name. B2CTokenProvider calls these methods on tokens it acquires silently.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http.Headers;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;

namespace Syrora.OneApp.Lib.User.Authentication.Token
{
    internal static class B2CTokenExtensions
    {
        private const string AuthScheme = "Bearer";
        private const string EmailsKey = "emails";
        private const string NameKey = "name";
        private const string OidKey = "oid";
        private const string ExtUserCountryKey = "extension_user_country";

        /// <summary>
        /// Produces "Bearer &lt;token&gt;" for the Authorization header.
        /// </summary>
        public static AuthenticationHeaderValue CreateHeader(this AuthToken authToken) => new AuthenticationHeaderValue(AuthScheme, authToken.Value);

        /// <summary>
        /// Takes the first claim of the given type, or null when the token has none; an array claim
        /// such as emails is split into several claims of that type, so only its first entry is
        /// returned.
        /// </summary>
        private static string ExtractClaim(JwtSecurityToken source, string key) => source.Claims.FirstOrDefault(c => c.Type == key).Map(x => x?.Value);

        public static LoggedUser GetLoggedUserDetails(this AuthToken authToken)
        {
            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken throws ArgumentException when the string is not a well-formed JWT.
            var jwtSecurityToken = handler.ReadJwtToken(authToken.Value);
            return new LoggedUser(
                ExtractClaim(jwtSecurityToken, EmailsKey),
                ExtractClaim(jwtSecurityToken, NameKey),
                ExtractClaim(jwtSecurityToken, ExtUserCountryKey)
            );
        }

        public static string GetOid(this AuthToken authToken)
        {
            var handler = new JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(authToken.Value);
            return ExtractClaim(jwtSecurityToken, OidKey);
        }

        public static UserIdentity GetUserIdentity(this AuthToken authToken)
        {
            return new UserIdentity("identity", "identityProvider");
        }
    }
}
