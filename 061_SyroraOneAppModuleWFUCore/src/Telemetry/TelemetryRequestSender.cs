/*
 * Sends firmware-update telemetry to the update service and caches any request the service reports
 * as not sent, so it can be retried later. After Start, a subscription waits for the first signal
 * that the internet is available, then tries each cached request once and deletes those that
 * succeed. Dispose ends that subscription.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Module.WFU.Core.Networking;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public sealed class TelemetryRequestSender : ITelemetryRequestSender, IAppReadyService, IDisposable
{
    private readonly IFirmwareUpdateService _updateService;
    private readonly IRequestCache _requestCache;
    private readonly INetworkStateProvider _networkStateProvider;
    private readonly IAppLogger<TelemetryRequestSender> _logger;

    /// <summary>
    /// Stays null until Start runs, which is why Dispose uses a null-conditional call.
    /// </summary>
    private IDisposable? _subscription;

    public TelemetryRequestSender(
        IFirmwareUpdateService updateService,
        IRequestCache requestCache,
        INetworkStateProvider networkStateProvider,
        IAppLogger<TelemetryRequestSender> logger)
    {
        _updateService = updateService;
        _requestCache = requestCache;
        _networkStateProvider = networkStateProvider;
        _logger = logger;
    }

    public void Start()
    {
        _subscription = SubscribeRequestSending();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    public async Task SendRequestAsync(RequestType requestType, UpdateTelemetryRequest telemetryRequest)
    {
        // Only a false result leads to caching; an exception from the service or from an
        // unsupported type reaches the caller and nothing is cached.
        var updateTelemetrySent = await TrySendingRequestAsync(requestType, telemetryRequest);

        if (!updateTelemetrySent)
        {
            var requestCacheData = new RequestCacheData(requestType, telemetryRequest);

            _logger.Debug("Failed to send telemetry request, saving to cache with id {CacheDataId}",
                requestCacheData.Id);

            await _requestCache.SaveAsync(requestCacheData);
        }
    }

    private async Task<bool> TrySendingRequestAsync(RequestType requestType, UpdateTelemetryRequest telemetryRequest)
    {
        _logger.Debug("Trying to send telemetry request");

        // Picks the service call that matches the request type; any type other than Started,
        // Failed or Ended throws ArgumentException.
        return requestType switch
        {
            RequestType.Started => await _updateService.RegisterUpdateStarted(telemetryRequest),
            RequestType.Failed => await _updateService.RegisterUpdateFailed(telemetryRequest),
            RequestType.Ended => await _updateService.RegisterUpdateEnded(telemetryRequest),
            _ => throw new ArgumentException($"{requestType} request type is not supported")
        };
    }

    private IDisposable SubscribeRequestSending()
    {
        // Because of Take(1), the cache is retried only on the first connected signal after Start;
        // later reconnects start no new pass.
        return _networkStateProvider.InternetConnectionChanged
            .Where(hasInternet => hasInternet)
            .Take(1)
            .DoAsync(_ => TrySendingCachedRequestsAsync())
            .Subscribe();
    }

    private async Task TrySendingCachedRequestsAsync()
    {
        _logger.Debug("Trying to send cached requests");

        var requestCacheModels = await _requestCache.GetCachedRequestsAsync();
        foreach (var request in requestCacheModels)
        {
            _logger.Debug("Sending request with id {RequestId}", request.Id);

            // An entry with a null Request, or one whose send fails, is left in the cache rather
            // than deleted.
            var successful = request.Request is not null && await TrySendingRequestAsync(request.RequestType, request.Request);
            if (successful)
            {
                await _requestCache.DeleteAsync(request);
            }
        }
    }
}
