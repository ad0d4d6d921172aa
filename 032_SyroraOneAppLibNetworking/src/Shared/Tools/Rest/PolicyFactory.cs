/*
 * Builds Polly policies for Refit REST calls: a retry policy for server errors, request timeouts
 * and bad JSON, and a variant that puts a 24-hour in-memory cache in front of that retry. Each
 * factory instance owns one cache, so every cache policy it returns shares the same stored
 * results.
 */
using System;
using System.Net;
using System.Text.Json;
using System.Threading;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Polly;
using Polly.Caching;
using Polly.Caching.Memory;
using Refit;

namespace Syrora.OneApp.Lib.Networking.Shared.Tools.Rest
{
    internal class PolicyFactory : IPolicyFactory
    {
        /// <summary>
        /// Base of the exponential backoff: with three retries the waits are 2, 4 and 8 seconds.
        /// </summary>
        private const int PowBase = 2;
        private const int CacheTimespanHour = 24;
        private const int DefaultRetryCount = 3;

        private readonly IAsyncCacheProvider _asyncCacheProvider;

        public PolicyFactory()
        {
            var memoryCache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions());
            _asyncCacheProvider = new MemoryCacheProvider(memoryCache);
        }

        private IAsyncPolicy DefaultPolicy(CancellationToken token)
        {
            return Policy
                .Handle<ApiException>(exception => (int)exception.StatusCode >= 500 || exception.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<JsonException>()
                .WaitAndRetryAsync(DefaultRetryCount,
                    attempt => TimeSpan.FromSeconds(Math.Pow(PowBase, attempt)), (exception, time) =>
                    {
                        // Runs before each wait, so a cancelled token throws here and stops
                        // further retries.
                        token.ThrowIfCancellationRequested();
                    });
        }

        private IAsyncPolicy CachePolicy(CancellationToken token)
        {
            // The cache is the outer policy, so a cache hit skips the retry policy entirely.
            return Policy.CacheAsync(_asyncCacheProvider, TimeSpan.FromHours(CacheTimespanHour)).WrapAsync(DefaultPolicy(token));
        }

        public IAsyncPolicy GetDefaultAsyncPolicy(CancellationToken? token = default)
        {
            // A null token becomes None, so these retries cannot be cancelled.
            return DefaultPolicy(token ?? CancellationToken.None);
        }

        public IAsyncPolicy GetCacheAsyncPolicy(CancellationToken? token = default)
        {
            return CachePolicy(token ?? CancellationToken.None);
        }
    }
}
