/*
 * Gets B2C tokens through MSAL. GetToken builds the policy's tfp authority and takes the public
 * client application from Application(). It tries the first cached account for that policy
 * silently, and otherwise asks through the sign-in window. The application is built on first use
 * and kept in a field; when the platform supplies cache options, a persistent cache file is
 * attached to it. Logout removes every account from that same application. MSAL and HTTP failures
 * are rethrown as the program's own exception types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;

namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Signs in through MSAL with the B2C policy's authority: silently from the token cache first,
    /// then with the sign-in window unless doNotShowUI is set (then null is returned).
    /// </summary>
    internal class InteractiveTokenProvider : ITokenProvider
    {
        /// <summary>
        /// GetToken matches this code against the text of an MsalServiceException message, not
        /// against its error code.
        /// </summary>
        private const string ResetPasswordErrorCode = "AADB2C90118";
        private readonly IB2CConfiguration configuration;
        private readonly IEnvironmentPlatform environmentPlatform;
        private readonly ILogger logger;
        /// <summary>
        /// Stays null until the first Application() call. The ConfigurationChanged handler sets it
        /// back to null, so the next call rebuilds it with the new client id, authority and cache.
        /// </summary>
        private IPublicClientApplication application;

        public InteractiveTokenProvider(IB2CConfiguration configuration, IEnvironmentPlatform environmentPlatform, ILogger logger)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.environmentPlatform = environmentPlatform ?? throw new ArgumentNullException(nameof(environmentPlatform));
            // A null logger is allowed; Application() then sets up no MSAL logging.
            this.logger = logger;

            // A changed configuration (tenant, client, policies) needs a new application.
            this.configuration.ConfigurationChanged += (sender, args) => application = null;
        }

        public async Task<Token> GetToken(Policy policy, bool doNotShowUI = false, IDictionary<string, string> parameters = null)
        {
            var policyName = configuration.GetPolicyFromType(policy);
            var authority = Authority(policyName);
            var app = await Application().ConfigureAwait(false);
            // Null Scopes become an empty array, so the MSAL builders never receive null.
            var scopes = configuration.Scopes ?? new string[0];

            try
            {
                // Accounts are filtered by the policy name, and only the first match is tried
                // silently.
                var accounts = await app.GetAccountsAsync(policyName).ConfigureAwait(false);
                var account = accounts.FirstOrDefault();
                if (account != null)
                {
                    try
                    {
                        // Only MsalUiRequiredException is swallowed here, which leads on to the
                        // doNotShowUI check. Any other failure reaches the outer filters.
                        var silent = await app.AcquireTokenSilent(scopes, account).WithB2CAuthority(authority).ExecuteAsync().ConfigureAwait(false);
                        return ToToken(silent);
                    }
                    catch (MsalUiRequiredException)
                    {
                    }
                }

                if (doNotShowUI)
                {
                    return null;
                }

                var builder = app.AcquireTokenInteractive(scopes)
                    .WithB2CAuthority(authority)
                    .WithExtraQueryParameters(UriHelper.ToParametersString(parameters));
                // With no handle, the builder keeps MSAL's default parent for the window.
                var window = environmentPlatform.GetParentWindowHandle();
                if (window != null)
                {
                    builder = builder.WithParentActivityOrWindow(window);
                }

                return ToToken(await builder.ExecuteAsync().ConfigureAwait(false));
            }
            catch (MsalServiceException e) when (e.Message.Contains(ResetPasswordErrorCode))
            {
                // The filters run in order, so a 503 whose message also contains the reset code
                // becomes a reset request.
                throw new ResetPasswordRequestedException(e.Message, e);
            }
            catch (MsalServiceException e) when (e.StatusCode == 503)
            {
                throw new B2CServiceUnavailableException(e.Message, e);
            }
            catch (MsalClientException e) when (e.ErrorCode == MsalError.AuthenticationCanceledError)
            {
                throw new OperationCanceledException(e.Message, e);
            }
            catch (HttpRequestException e)
            {
                throw new NetworkException(e.Message, e);
            }
        }

        public async Task Logout()
        {
            var app = await Application().ConfigureAwait(false);
            foreach (var account in await app.GetAccountsAsync().ConfigureAwait(false))
            {
                await app.RemoveAsync(account).ConfigureAwait(false);
            }
        }

        private string Authority(string policyName)
        {
            // A trailing slash on AadInstance is trimmed, so instance, "tfp", tenant and policy
            // are joined with single slashes.
            return string.Format(CultureInfo.InvariantCulture, "{0}/tfp/{1}/{2}", configuration.AadInstance.TrimEnd('/'), configuration.Tenant, policyName);
        }

        private static Token ToToken(AuthenticationResult result)
        {
            // B2C gives no access token when only openid scopes are asked for; the id token
            // then carries the user's claims.
            var value = string.IsNullOrEmpty(result.AccessToken) ? result.IdToken : result.AccessToken;
            // Returns null when both tokens are empty. GetToken can therefore return null even
            // after a successful interactive sign-in.
            return string.IsNullOrWhiteSpace(value) ? null : new Token(value);
        }

        private async Task<IPublicClientApplication> Application()
        {
            if (application != null)
            {
                return application;
            }

            // The build-time authority uses the SignIn policy. GetToken replaces it on each
            // request through WithB2CAuthority.
            var builder = PublicClientApplicationBuilder.Create(configuration.ClientId)
                .WithB2CAuthority(Authority(configuration.GetPolicyFromType(Policy.SignIn)))
                .WithRedirectUri(string.IsNullOrEmpty(configuration.RedirectUriOverride) ? "http://localhost" : configuration.RedirectUriOverride);
            if (logger != null)
            {
                // The containsPii flag is ignored, and PII logging is turned off by the final
                // false argument.
                builder = builder.WithLogging((level, message, containsPii) => logger.Log(level.ToLogLevel(), message), logger.MinLevel.ToMsalLogLevel(), false);
            }

            var app = builder.Build();

            var cacheOptions = environmentPlatform.PersistentTokenCacheOptions;
            if (cacheOptions != null)
            {
                var properties = new StorageCreationPropertiesBuilder(cacheOptions.CacheFileName, cacheOptions.CacheDirectory).Build();
                var cacheHelper = await MsalCacheHelper.CreateAsync(properties).ConfigureAwait(false);
                // The cache is registered before the field is set, so the first token request
                // already sees persisted accounts.
                cacheHelper.RegisterCache(app.UserTokenCache);
            }

            application = app;
            return app;
        }
    }
}
