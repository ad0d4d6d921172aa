using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Provides access tokens.
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        /// Asynchronously retrieves token for the specified policy. If <paramref name="doNotShowUI"/> is <c>true</c>,
        /// the token is returned without showing UI to the user.
        /// </summary>
        /// <param name="policy">Policy for which we request the token.</param>
        /// <param name="doNotShowUI">True if the token can be silently retrieved without showing UI to the user; false otherwise.</param>
        /// <param name="parameters">Additional parameters</param>
        /// <returns>The token for the specified policy.</returns>
        Task<Token> GetToken(Policy policy, bool doNotShowUI = false, IDictionary<string, string> parameters = null);

        /// <summary>
        /// Logs out the user from the B2C.
        /// </summary>
        Task Logout();
    }
}
