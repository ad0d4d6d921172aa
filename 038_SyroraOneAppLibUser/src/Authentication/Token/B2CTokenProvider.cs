/*
 * Supplies the current user's token and details by renewing a cached token silently, never
 * interactively. Each public getter starts a fresh silent acquisition and returns null, or false,
 * when no cached account yields a token. Header creation and claim reading are passed on to the
 * B2CTokenExtensions methods.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Syrora.OneApp.Lib.User.Authentication.Msal;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Microsoft.Identity.Client;

namespace Syrora.OneApp.Lib.User.Authentication.Token
{
    internal sealed class B2CTokenProvider : ITokenProvider
    {
        private IPublicClientApplicationProvider publicClientApplicationProvider;

        public B2CTokenProvider(IPublicClientApplicationProvider publicClientApplicationProvider)
        {
            this.publicClientApplicationProvider = publicClientApplicationProvider;
        }

        /// <summary>
        /// There is no stored token; each call goes back to the cached accounts.
        /// </summary>
        public Task<AuthToken> GetTokenAsync() => AcquireTokenSilentAsync(PolicyType.SignIn);

        public async Task<bool> IsUserLoggedInAsync()
        {
            var token = await GetTokenAsync();
            // A missing token or an empty token string both count as logged out.
            return !string.IsNullOrEmpty(token?.Value);
        }

        public async Task<LoggedUser> GetLoggedUserAsync()
        {
            var token = await GetTokenAsync();
            return token?.GetLoggedUserDetails();
        }

        public async Task<UserIdentity> GetUserIdentityAsync()
        {
            var token = await GetTokenAsync();
            return token?.GetUserIdentity();
        }

        public async Task<string> GetOidAsync()
        {
            var token = await GetTokenAsync();
            return token?.GetOid();
        }

        public AuthenticationHeaderValue CreateAuthenticationHeaderValue(AuthToken authToken) => authToken.CreateHeader();

        public LoggedUser GetLoggedUserDetails(AuthToken authToken) => authToken.GetLoggedUserDetails();

        /// <summary>
        /// Forces renewal instead of reusing a cached token; the token itself is discarded, so only
        /// the cache is updated.
        /// </summary>
        public Task RefreshAccessTokenSilently() => AcquireTokenSilentAsync(PolicyType.SignIn, true);

        /// <summary>
        /// Tries each cached account in turn and returns the first token obtained. When MSAL throws
        /// for an account, its tokens are removed from the cache and the loop goes on, so a broken
        /// account is not tried again on later calls.
        /// </summary>
        private async Task<AuthToken> AcquireTokenSilentAsync(PolicyType policy, bool forceRefresh = false)
        {
            var accounts = (await publicClientApplicationProvider.GetAccountsAsync().ConfigureAwait(false)).Value;
            if (accounts == null) return null;

            foreach (var user in accounts)
            {
                try
                {
                    var token = await publicClientApplicationProvider.AcquireTokenSilently(user, policy, forceRefresh).ConfigureAwait(false);
                    return token.Value;
                }
                catch (MsalException)
                {
                    await publicClientApplicationProvider.RemoveTokensFromCacheAsync(user).ConfigureAwait(false);
                }
            }

            return null;
        }
    }
}
