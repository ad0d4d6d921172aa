/*
 * Declares the asynchronous session contract: log on or off, change password, get tokens for a
 * policy optionally without showing UI, and read details of the logged-in user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper
{
    public interface ILoginSessionManager
    {
        Task<Token> LogOnAsync();
        Task<Token> GetTokenAsync();
        Task<LoggedUserDetails> GetLoggedUserDetails();

        Task<Token> ChangePasswordAsync();
        Task<Token> GetTokenAsync(Policy policy, bool doNotShowUI = false, IDictionary<string, string> parameters = null);
        Task LogOffAsync();
    }
}
