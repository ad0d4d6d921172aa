/*
 * Builds the retry policy for consent API calls. A call that fails with 401 Unauthorized, and
 * whose body starts with the recent-migration message, is retried up to 12 times, 5 seconds apart.
 * Before each retry the access token is refreshed silently. The retry policy is the outer layer
 * and wraps the factory's default policy, so every attempt, retries included, runs through the
 * default policy.
 */
using System.Net;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Polly;
using Refit;

namespace Syrora.OneApp.Lib.User.Consent.Api
{
    internal sealed class ConsentRetryPolicy : IConsentRetryPolicy
    {
        private readonly IPolicyFactory _policyFactory;
        private readonly ITokenProvider _tokenProvider;
        private const string MigrationMessage = "The user migrated recently";
        private const int RetryCount = 12;
        private const int WaitDuration = 5;

        public ConsentRetryPolicy(IPolicyFactory policyFactory, ITokenProvider tokenProvider)
        {
            _policyFactory = policyFactory;
            _tokenProvider = tokenProvider;
        }

        public IAsyncPolicy GetPolicy(CancellationToken? token = null)
        {
            var defaultBaseAsyncPolicy = _policyFactory.GetDefaultAsyncPolicy(token);
            var customPolicy = Policy.Handle<ApiException>(ShouldHandleException)
                .WaitAndRetryAsync(RetryCount, _ => TimeSpan.FromSeconds(WaitDuration),
                    async (ex, _) =>
                    {
                        await _tokenProvider.RefreshAccessTokenSilently();
                    });
            return customPolicy.WrapAsync(defaultBaseAsyncPolicy);
        }
        
        /// <summary>
        /// A null exception or null content yields false, so only matching ApiExceptions are
        /// retried.
        /// </summary>
        private static bool ShouldHandleException(ApiException exception) => exception?.StatusCode == HttpStatusCode.Unauthorized &&
                                                                             exception.Content?.StartsWith(MigrationMessage) == true;
    }
}
