/*
 * Declares token operations over an MSAL public client application: list cached accounts, get a
 * token silently or interactively, and remove an account's cached tokens.
 */
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Microsoft.Identity.Client;

namespace Syrora.OneApp.Lib.User.Authentication.Msal;

internal interface IPublicClientApplicationProvider
{
    Task<OperationResult<IEnumerable<IAccount>>> GetAccountsAsync();

    /// <summary>
    /// forceRefresh defaults to false, so callers opt in to a refresh.
    /// </summary>
    Task<OperationResult<AuthToken>> AcquireTokenSilently(IAccount account, PolicyType policy, bool forceRefresh = false);

    Task<OperationResult> RemoveTokensFromCacheAsync(IAccount account);

    /// <summary>
    /// Interactive acquisition needs no existing account, only a policy and extra string
    /// parameters.
    /// </summary>
    Task<OperationResult<AuthToken>> AcquireTokenInteractive(PolicyType policy, Dictionary<string, string> parameters);
}
