/*
 * Checks whether the package service can be reached. It first asks the OS whether any network
 * interface is up. If a base URL is configured, it then sends a GET to that URL's status/isalive
 * path and reports true only for a success status code. No network, no URL or a failed request all
 * give false, and failures are logged rather than thrown.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.PackageUpdates
{
    internal class ConnectionChecker : IConnectionChecker
    {
        private readonly IPcsConfigurationProvider pcsConfigurationProvider;
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        private readonly IHttpClientFactory httpClientFactory;

        /// <summary>
        /// Creates the logger on first use, so a missing factory still yields a working no-op
        /// logger.
        /// </summary>
        private ILogger Logger =>
            logger ??= LoggerFactory.CreateLogger<ConnectionChecker>();


        private ILoggerFactory LoggerFactory => loggerFactory ?? NullLoggerFactory.Instance;

        public ConnectionChecker(IPcsConfigurationProvider pcsConfigurationProvider,
                                 IHttpClientFactory httpClientFactory,
                                 ILoggerFactory loggerFactory = null)
        {
            this.pcsConfigurationProvider = pcsConfigurationProvider;
            this.loggerFactory = loggerFactory;
            this.httpClientFactory = httpClientFactory;
        }
        public async Task<bool> HasConnection()
        {
            // Cheap local check that returns false before any configuration or HTTP access.
            var hasNetworkConnection = NetworkInterface.GetIsNetworkAvailable();
            if (!hasNetworkConnection)
            {
                return hasNetworkConnection;
            }

            // A null BaseUrl and one whose text is empty are both treated as unconfigured and fall
            // through to the warning.
            if (!string.IsNullOrEmpty(pcsConfigurationProvider.BaseUrl?.ToString()))
            {
                try
                {

                    // The client comes from the factory under the name PingClient on each call, so
                    // its settings are whatever that name is registered with.
                    var response =
                        await httpClientFactory.CreateClient("PingClient")
                                               .GetAsync(pcsConfigurationProvider.BaseUrl.Combine("status/isalive"))
                                               .ConfigureAwait(false);

                    return response.IsSuccessStatusCode;
                }
                catch (Exception e)
                {
                    // Any exception, including a timeout surfaced as a cancellation, is swallowed
                    // so callers see only false.
                    Logger.LogError(e, "Failed to check connection to PCS");
                    return false;
                }
            }

            Logger.LogWarning("No PCS base URL provided, skipping connection check..");
            return false;
        }
    }
}
