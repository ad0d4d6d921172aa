/*
 * Registers one named instance of the configuration services in a dependency-injection container,
 * together with the HTTP resilience policies and named HTTP clients they use. Each service is
 * registered under a string key built from the instance name, and its dependencies are resolved by
 * those same keys inside factory lambdas. The lambdas run only when a service is first requested,
 * so the order of registration does not matter. The accessor type chooses which data accessor the
 * backend reader and updater services receive. The ping, query and download clients each take a
 * retry-and-timeout policy from a shared Polly registry by name, and the extension class lets
 * callers add or replace those policies.
 */
using Syrora.MpConfig.Composition;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;
using Polly.Registry;
using Polly.Timeout;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Syrora.MpConfig.Core.Composition
{
    /// <summary>
    /// Stateless holder for Configure; everything it sets up lives in the service collection passed
    /// in.
    /// </summary>
    public static class ContainerConfiguration
    {
        /// <summary>
        /// instanceName is the key, or the prefix of the key, for every keyed registration below;
        /// accessorType is joined to it with a dot to pick one of the accessor registrations for
        /// the backend reader and updater.
        /// </summary>
        public static void Configure(IServiceCollection serviceCollection, string instanceName,
            DataAccessorType accessorType)
        {
            // The SqLite reader and writer share this instance's address provider, connection
            // cache and non-deprecated decrypter; the logger factory is optional because
            // GetService may return null.
            serviceCollection.AddSingleton<IConfigurationDataAccessorReader>(provider =>
                {
                    return new SqLiteDataAccessorReader(provider.GetRequiredService<IConfigurationDataAddressProvider>(instanceName),
                        provider.GetRequiredService<IConnectionCache>(instanceName),
                        provider.GetRequiredService<IDecrypter>(instanceName),
                        provider.GetService<ILoggerFactory>());
                }, $"{instanceName}.{DataAccessorType.SqLite}");

            // The writer also takes the policy registry, from which the "SqLiteDataAccessorWriter"
            // policy added near the end of Configure can be looked up; the registry is resolved
            // without a key, so all instances share it.
            serviceCollection.AddSingleton<IConfigurationDataAccessorWriter>(provider =>
                {
                    return new SqLiteDataAccessorWriter(provider.GetRequiredService<IConfigurationDataAddressProvider>(instanceName),
                        provider.GetRequiredService<IConnectionCache>(instanceName),
                        provider.GetRequiredService<IDecrypter>(instanceName),
                        provider.GetRequiredService<IPolicyRegistry<string>>(),
                        provider.GetService<ILoggerFactory>());
                }, $"{instanceName}.{DataAccessorType.SqLite}");

            // The Pcs reader has no writer registration here; it reads through seven domain
            // providers, each registered below under the plain instance name.
            serviceCollection.AddSingleton<IConfigurationDataAccessorReader>(provider =>
                {
                    return new PcsDataAccessorReader(provider.GetRequiredService<IPcsReleasePackageProvider>(instanceName),
                        provider.GetRequiredService<IPcsHiidProvider>(instanceName),
                        provider.GetRequiredService<IPcsUtlServiceContractsProvider>(instanceName),
                        provider.GetRequiredService<IPcsFsvmProvider>(instanceName),
                        provider.GetRequiredService<IPcsStyleRelationsProvider>(instanceName),
                        provider.GetRequiredService<IPcsBrandingRestrictionsProvider>(instanceName),
                        provider.GetRequiredService<IPcsFsPlatformConstantsProvider>(instanceName),
                        provider.GetService<ILoggerFactory>());
                }, $"{instanceName}.{DataAccessorType.Pcs}");

            // Decorator: the named provider wraps the unnamed IPcsConfigurationProvider from the
            // container, and the Pcs providers and the auth token provider receive this wrapped
            // one. GetService is used, so the inner provider is not demanded at resolution time.
            serviceCollection.AddSingleton<IPcsConfigurationProvider>(provider =>
                    new PcsConfigurationCache(provider.GetService<IPcsConfigurationProvider>(), provider.GetService<ILoggerFactory>()),
                instanceName);

            // Uses the deprecated decrypter key and the shared IHttpClientFactory, through which
            // the named query and download clients configured below can be created.
            serviceCollection.AddSingleton<IPcsQueryProvider>(provider =>
                    new PcsQueryProvider(provider.GetRequiredService<IDecrypter>(instanceName + ".Deprecated"),
                        provider.GetRequiredService<IHttpClientFactory>(), provider.GetService<ILoggerFactory>()),
                instanceName);
#pragma warning disable CS0618 // Type or member is obsolete
            serviceCollection.AddSingleton<IPcsReleasePackageProvider>(provider =>
                    new PcsReleasePackageProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                        provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetService<ILoggerFactory>()),
                instanceName);
#pragma warning restore CS0618 // Type or member is obsolete

            // This provider, the utility-contracts provider and the platform-constants provider
            // depend only on the configuration cache and the query provider.
            serviceCollection.AddSingleton<IPcsHiidProvider>(provider =>
                    new PcsHiidProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName), provider.GetRequiredService<IPcsQueryProvider>(instanceName),
                        provider.GetService<ILoggerFactory>()),
                instanceName);

            serviceCollection.AddSingleton<IPcsUtlServiceContractsProvider>(provider =>
                    new PcsUtlServiceContractsProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                        provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetService<ILoggerFactory>()),
                instanceName);

            // This provider and the next two also take the release package provider, so resolving
            // any of them builds that provider first.
            serviceCollection.AddSingleton<IPcsFsvmProvider>(provider =>
                new PcsFsvmProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                    provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetRequiredService<IPcsReleasePackageProvider>(instanceName),
                    provider.GetService<ILoggerFactory>()), instanceName);

            serviceCollection.AddSingleton<IPcsStyleRelationsProvider>(provider =>
                    new PcsStyleRelationsProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                        provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetRequiredService<IPcsReleasePackageProvider>(instanceName),
                        provider.GetService<ILoggerFactory>()),
                instanceName);

            serviceCollection.AddSingleton<IPcsBrandingRestrictionsProvider>(provider =>
                    new PcsBrandingRestrictionsProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                        provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetRequiredService<IPcsReleasePackageProvider>(instanceName),
                        provider.GetService<ILoggerFactory>()),
                instanceName);
            serviceCollection.AddSingleton<IPcsFsPlatformConstantsProvider>(provider =>
                    new PcsFsPlatformConstantsProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName),
                        provider.GetRequiredService<IPcsQueryProvider>(instanceName), provider.GetService<ILoggerFactory>()),
                instanceName);

            // The reader is resolved under instanceName.accessorType with GetRequiredService, so
            // an accessor type without a matching reader registration makes resolving this service
            // throw.
            serviceCollection.AddSingleton<IConfigurationBackendReaderService>(provider =>
                    new ConfigurationBackendReaderService(provider.GetRequiredService<IConfigurationDataAccessorReader>($"{instanceName}.{accessorType}"),
                        provider.GetService<ILoggerFactory>(), provider.GetRequiredService<IConfigurationDataAddressProvider>(instanceName)),
                instanceName);

            // The writer is fetched with GetService, so, unlike the reader, it is not required at
            // resolution; in this method only the SqLite key has a writer registration.
            serviceCollection.AddSingleton<IConfigurationBackendUpdaterService>(provider =>
                    new ConfigurationBackendUpdaterService(provider.GetService<IConfigurationDataAccessorWriter>($"{instanceName}.{accessorType}"),
                        provider.GetRequiredService<IDecrypter>(instanceName + ".Deprecated"), provider.GetRequiredService<IHttpClientFactory>(),
                        provider.GetService<ILoggerFactory>()),
                instanceName);

            // Same decorator pattern as the configuration cache: the named address provider wraps
            // the unnamed one and also receives the unnamed service configuration provider.
            serviceCollection.AddSingleton<IConfigurationDataAddressProvider>(provider =>
                    new ConfigurationDataAddressProvider(provider.GetService<IConfigurationDataAddressProvider>(),
                        provider.GetService<IServiceConfigurationProvider>()),
                instanceName);

            // Wraps the unnamed input provider; the connection cache registered below consumes
            // this named one.
            serviceCollection.AddSingleton<IConnectionCacheInputProvider>(provider =>
                    new ConnectionCacheInputProvider(provider.GetService<IConnectionCacheInputProvider>()),
                instanceName);

            // Two decrypters per instance: the plain key serves the SqLite accessors, and the
            // .Deprecated key serves the query provider and the backend updater service.
            serviceCollection.AddSingleton<IDecrypter>(provider => new Decrypter(), instanceName);
            serviceCollection.AddSingleton<IDecrypter>(provider => new DecrypterDeprecated(), instanceName + ".Deprecated");

            // Registered by its concrete type under the instance name; the reader service is
            // required, while the updater and the remaining inputs are optional.
            serviceCollection.AddSingleton(provider =>
                {
                    return new DevelopmentModelSupport(provider.GetRequiredService<IConfigurationBackendReaderService>(instanceName),
                        provider.GetService<IConfigurationBackendUpdaterService>(instanceName),
                        provider.GetService<IServiceConfigurationProvider>(),
                        provider.GetService<IDevelopmentModelChecksProvider>());
                }, instanceName);

            // One cache per instance, shared by the SqLite reader and writer.
            serviceCollection.AddSingleton<IConnectionCache>(provider => new ConnectionCache(provider.GetService<IConnectionCacheInputProvider>(instanceName)), instanceName);

            // Source of the X-Authorization value that the query and download clients read when
            // they are created.
            serviceCollection.AddSingleton<IAuthTokenProvider>(provider =>
                    new SharedSecretAuthTokenProvider(provider.GetRequiredService<IPcsConfigurationProvider>(instanceName)),
                instanceName);

            // The custom TryAdd used below keeps any policy already stored under the same key
            // instead of failing on the duplicate.
            var policyRegistry = serviceCollection.AddPolicyRegistry();

            // Retry is the outer policy and timeout the inner one, so the 3-second limit applies
            // to each attempt; a timed-out attempt raises TimeoutRejectedException, which the
            // retry handles, giving up to 4 attempts with 100 ms pauses between them.
            policyRegistry.TryAdd("PingPolicy",
                HttpPolicyExtensions.HandleTransientHttpError().Or<TimeoutRejectedException>()
                    .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromMilliseconds(100))
                    .WrapAsync(Policy.TimeoutAsync<HttpResponseMessage>(3)));
            // Attempt n waits 2^n × 200 ms, so the five waits sum to 12.4 s; with a 5-second limit
            // on each of up to 6 attempts, the worst case is about 42.4 s, inside the query
            // client's 300-second timeout.
            policyRegistry.TryAdd(MpConfigPolicyExtensions.MpConfigHttpPolicy.PcsQueryPolicy.ToTextualName(),
                HttpPolicyExtensions.HandleTransientHttpError().Or<TimeoutRejectedException>()
                    .WaitAndRetryAsync(5, attempt => TimeSpan.FromMilliseconds(Math.Pow(2, attempt) * 200)) //Retry, 400ms, 800ms, 1.6s, 3.2s, 6.4s
                    .WrapAsync(Policy.TimeoutAsync<HttpResponseMessage>(5)));
            // The waits total 14 s; four 30-second attempts plus those waits give about 134 s at
            // most, below the download client's 300-second limit.
            policyRegistry.TryAdd(MpConfigPolicyExtensions.MpConfigHttpPolicy.PcsDownloadPolicy.ToTextualName(),
                HttpPolicyExtensions.HandleTransientHttpError().Or<TimeoutRejectedException>()
                    .WaitAndRetryAsync(3, attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt))) //Retry, 2s, 4s, 8s
                    .WrapAsync(Policy.TimeoutAsync<HttpResponseMessage>(30))); // Timeout per attempt: 30s
            // Not an HTTP policy: here the timeout is outer, so its 10 seconds bound the whole
            // retry loop rather than a single attempt; 200 retries at 50 ms would alone take 10 s,
            // so the timeout is what normally ends a long wait.
            policyRegistry.TryAdd("SqLiteDataAccessorWriter",
                Policy.TimeoutAsync(TimeSpan.FromSeconds(10))
                    .WrapAsync(Policy.Handle<System.IO.IOException>() //Retry the database is locked
                        .WaitAndRetryAsync(200, retryAttempt => TimeSpan.FromMilliseconds(50))));

            // HttpClient.Timeout spans the whole send, including the retries done by the policy
            // handler, so these 10 seconds cap the ping call in total; cookies are turned off on
            // the handler of each client.
            var pingClientBuilder = serviceCollection.AddHttpClient("PingClient",
                    (_, client) =>
                    {
                        client.Timeout = TimeSpan.FromSeconds(10);
                        client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                    })
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { UseCookies = false });
            pingClientBuilder.AddPolicyHandlerFromRegistry("PingPolicy");

            // The configure action runs each time the factory creates this client, so the auth
            // token is read anew for every client instance rather than once at startup.
            var queryClientBuilder = serviceCollection.AddHttpClient("PcsQueryClient",
                    (serviceProvider, client) =>
                    {
                        client.Timeout = TimeSpan.FromSeconds(300);
                        var defaultRequestHeaders = client.DefaultRequestHeaders;
                        // Clearing first leaves the headers holding only the no-cache setting and
                        // the token added below.
                        defaultRequestHeaders.Clear();
                        // Resolves the instance's SharedSecretAuthTokenProvider, which reads from
                        // the wrapped Pcs configuration provider.
                        var authToken = serviceProvider.GetRequiredService<IAuthTokenProvider>(instanceName).GetAuthToken();
                        defaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                        defaultRequestHeaders.Add("X-Authorization", authToken);
                    })
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { UseCookies = false });
            // The name must match the key used with TryAdd above; both go through ToTextualName so
            // they stay equal.
            queryClientBuilder.AddPolicyHandlerFromRegistry(MpConfigPolicyExtensions.MpConfigHttpPolicy.PcsQueryPolicy.ToTextualName());

            var downloadClientBuilder = serviceCollection.AddHttpClient("PcsDownloadClient",
                    (serviceProvider, client) =>
                    {
                        // 30 * 10 is 300 s, the same total limit as the query client, covering the
                        // 30-second attempts and their waits.
                        client.Timeout = TimeSpan.FromSeconds(30 * 10);
                        var defaultRequestHeaders = client.DefaultRequestHeaders;
                        defaultRequestHeaders.Clear();
                        var authToken = serviceProvider.GetRequiredService<IAuthTokenProvider>(instanceName).GetAuthToken();
                        defaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                        defaultRequestHeaders.Add("X-Authorization", authToken);
                    })
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { UseCookies = false });
            // Attaches the download policy by the same textual key it was stored under.
            downloadClientBuilder.AddPolicyHandlerFromRegistry(MpConfigPolicyExtensions.MpConfigHttpPolicy.PcsDownloadPolicy.ToTextualName());
        }
    }

    public static class MpConfigPolicyExtensions
    {
        /// <summary>
        /// Removes and then adds under the enum's textual key, so an existing entry is overwritten
        /// instead of making Add fail on a duplicate; when the collection has no registry yet, one
        /// is created and the policy added.
        /// </summary>
        public static void ReplaceMpConfigHttpPolicy<TPolicy>(this IServiceCollection collection, MpConfigHttpPolicy policyName, TPolicy newPolicy) where TPolicy : IsPolicy
        {
            var policyKey = policyName.ToTextualName();
            var registryDescriptor =
                collection.FirstOrDefault(d => d.ServiceType == typeof(IPolicyRegistry<string>));
            if (registryDescriptor != null)
            {
                // The registry is taken from the descriptor's ImplementationInstance, the object
                // AddPolicyRegistry placed in the collection, so the HTTP clients that read from
                // it see the change.
                var policyRegistry = registryDescriptor.ImplementationInstance as IPolicyRegistry<string>;

                policyRegistry.Remove(policyKey);
                policyRegistry.Add(policyKey, newPolicy);
            }
            else
            {
                var policyRegistry = collection.AddPolicyRegistry();
                policyRegistry.Add(policyKey, newPolicy);
            }
        }

        /// <summary>
        /// Attempts to add the capability to retrieve a policy by key.
        /// </summary>
        /// <typeparam name="TKey">The type used to key policies.</typeparam>
        /// <param name="policyRegistry">
        /// The <see cref="IPolicyRegistry{TKey}" /> to act on.
        /// </param>
        /// <param name="key">The key used to add and retrieve the policy.</param>
        /// <param name="policy">The policy to associate with the key.</param>
        public static bool TryAdd<TKey, TPolicy>(this IPolicyRegistry<TKey> policyRegistry, TKey key, TPolicy policy) where TPolicy : IsPolicy
        {
            if (policyRegistry == null) throw new ArgumentNullException(nameof(policyRegistry));
            if (policy == null) throw new ArgumentNullException(nameof(policy));
            if (key == null) throw new ArgumentNullException(nameof(key));
            // The scan compares keys with object.Equals over every entry; a match returns false
            // and leaves the stored policy unchanged, so the defaults in Configure never override
            // a policy that is already present.
            if (policyRegistry.Any(x => Equals(x.Key, key)))
            {
                return false;
            }

            policyRegistry.Add(key, policy);
            return true;
        }
        /// <summary>
        /// Given the <paramref name="policyName"/> this method will get the text version of this policy
        /// </summary>
        /// <param name="policyName">The policy to get the text from</param>
        /// <returns>The text version of this policy</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown when a non supported policy is given</exception>
        internal static string ToTextualName(this MpConfigHttpPolicy policyName)
        {
            // Any value outside the two cases, for example (MpConfigHttpPolicy)5, throws, so a new
            // enum member needs a case here before it can be used as a registry key.
            return policyName switch
            {
                MpConfigHttpPolicy.PcsQueryPolicy => "PcsQueryPolicy",
                MpConfigHttpPolicy.PcsDownloadPolicy => "PcsDownloadPolicy",
                _ => throw new ArgumentOutOfRangeException(nameof(policyName), policyName, null)
            };
        }

        /// <summary>
        /// An enum class to consolidate all Http Polly Policies used
        /// </summary>
        public enum MpConfigHttpPolicy
        {
            /// <summary>
            /// Its textual name keys the retry-and-timeout policy of the query client.
            /// </summary>
            PcsQueryPolicy,
            /// <summary>
            /// Its textual name keys the retry-and-timeout policy of the download client.
            /// </summary>
            PcsDownloadPolicy
        }
    }
}
