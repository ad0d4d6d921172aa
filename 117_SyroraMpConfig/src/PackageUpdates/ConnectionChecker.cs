/*
 * Reports whether the configured service base URL answers a liveness request. HasConnection first
 * checks that a network interface is up. When a base URL is set, it sends a GET through the named
 * "PingClient" HTTP client and treats only a success status code as connected. A missing URL or
 * any thrown exception gives false.
 */
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
namespace Syrora.MpConfig.PackageUpdates;
internal class ConnectionChecker : IConnectionChecker
{
    private readonly IPcsConfigurationProvider pcsConfigurationProvider;
    private readonly ILoggerFactory? loggerFactory;
    private ILogger? logger;
    private readonly IHttpClientFactory httpClientFactory;
    /// <summary>
    /// Created on first use; with no factory passed in, messages go to the null logger factory and
    /// are discarded.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactory.CreateLogger<ConnectionChecker>();
    private ILoggerFactory LoggerFactory => loggerFactory ?? NullLoggerFactory.Instance;

    public ConnectionChecker(IPcsConfigurationProvider pcsConfigurationProvider, IHttpClientFactory httpClientFactory, ILoggerFactory? loggerFactory = null)
    {
        this.pcsConfigurationProvider = pcsConfigurationProvider;
        this.loggerFactory = loggerFactory;
        this.httpClientFactory = httpClientFactory;
    }

    public async Task<bool> HasConnection()
    {
        // Skips the HTTP request entirely when no network interface is available.
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return false;
        }
        bool success = false;
        string? IsloPdbAddress = pcsConfigurationProvider.BaseUrl?.ToString();

        if (!string.IsNullOrEmpty(IsloPdbAddress))
        {
            try
            {

                var httpClient = httpClientFactory.CreateClient("PingClient");
                var response = await httpClient.GetAsync(pcsConfigurationProvider.BaseUrl!.Combine("status/isalive")).ConfigureAwait(false);

                success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                // Timeouts, name resolution failures and similar errors are logged and leave
                // success false instead of propagating.
                Logger.LogError(ex, "Failed to check connection to PCS");
            }
        }
        else
        {
            Logger.LogWarning("No PCS base URL provided, skipping connection check..");
        }

        return success;
    }

}
