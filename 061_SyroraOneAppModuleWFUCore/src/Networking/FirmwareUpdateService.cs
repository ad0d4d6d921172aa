/*
 * Calls a remote firmware-update service to register consent, query for an available update
 * package, download a package's bytes and report update start, end and failure. The main API
 * client is built on first use from the endpoint in the capability data and kept once built. Until
 * capability data is retrieved, those calls return false or null without touching the network.
 * Consent and availability calls run through the executor with a retry policy, while downloads and
 * telemetry use the executor's default policy. Each kind of request has its own semaphore, so only
 * one request of that kind is in flight at a time.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Module.WFU.Core.Networking.Api;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Polly;
using AvailableUpdatePackageRequest = Syrora.OneApp.Module.WFU.Core.Networking.Request.AvailableUpdatePackageRequest;
using WfuConsentRequest = Syrora.OneApp.Module.WFU.Core.Networking.Request.WfuConsentRequest;

namespace Syrora.OneApp.Module.WFU.Core.Networking;

internal sealed class FirmwareUpdateService : IFirmwareUpdateService
{
    /// <summary>
    /// Retries on any exception up to three times, waiting a fixed 5 seconds each time, so one call
    /// may run four times with about 15 seconds of waiting.
    /// </summary>
    private readonly IAsyncPolicy _customPolicy;
    /// <summary>
    /// Makes the lazy build of _firmwareUpdateApi run for only one caller at a time.
    /// </summary>
    private readonly SemaphoreSlim _lazyApiGate = new(1);
    private readonly SemaphoreSlim _consentGate = new(1);
    private readonly SemaphoreSlim _updateCheckGate = new(1);
    private readonly SemaphoreSlim _packageDownloadGate = new(1);
    private readonly IApiCallExecutor _callExecutor;
    private readonly IRestServiceFactory _restServiceFactory;
    private readonly ICapabilityClient<WfuCapabilityDto> _wfuCapabilityClient;
    private readonly IAppLogger<FirmwareUpdateService> _logger;
    /// <summary>
    /// Stays null while capability data is unavailable, so each later call tries to build it again.
    /// </summary>
    private IFirmwareUpdateApi? _firmwareUpdateApi;

    public FirmwareUpdateService(IApiCallExecutor callExecutor,
        IRestServiceFactory restServiceFactory,
        ICapabilityClient<WfuCapabilityDto> wfuCapabilityClient,
        IAppLogger<FirmwareUpdateService> logger)
    {
        _callExecutor = callExecutor;
        _restServiceFactory = restServiceFactory;
        _wfuCapabilityClient = wfuCapabilityClient;
        _logger = logger;

        _customPolicy = Policy
            .Handle<Exception>()
            .WaitAndRetryAsync(
                retryCount: 3,
                sleepDurationProvider: _ => TimeSpan.FromSeconds(5),
                onRetry: (exception, span) => logger.Debug($"Retrying call to Hattori service, reason {exception.Message}"));
    }
    
    public async Task<bool> RegisterWfuConsent(WfuConsentRequest request)
    {
        // No API client means no capability data yet, so the call reports failure without a
        // request.
        if (await GetLazyFirmwareUpdateApi() is not { } api)
            return false;

        _logger.Debug($"Hattori request: {JsonSerializer.Serialize(request)}");
        
        // The lambda runs once per attempt, so each retry takes and releases the consent gate
        // again.
        var result = await _callExecutor.ExecuteWithCustomPolicy(() => TryRegisterConsentAsync(api, request), _customPolicy);
        return result.IsSuccessful;
    }

    public async Task<UpdateAvailableNetworkData?> GetAvailableUpdatePackageAsync(AvailableUpdatePackageRequest request)
    {
        if (await GetLazyFirmwareUpdateApi() is not { } api)
            return null;

         _logger.Debug($"Hattori request: {JsonSerializer.Serialize(request)}");
        
        var result = await _callExecutor.ExecuteWithCustomPolicy(() => TryGettingUpdateAvailabilityAsync(api, request), _customPolicy);

        // Null both when the executor yields no value and when the service returned no body.
        return result.Value?.ToDomainModel();
    }

    public async Task<DownloadedPackage?> DownloadUpdatePackageAsync(string packageUrl)
    {
        // The download client is rooted at the package URL itself, not the capability endpoint, so
        // it does not need the lazy API.
        var firmwareUpdateDownloadApi = _restServiceFactory.CreateServiceFor<IFirmwareUpdateDownloadApi>(packageUrl);
        
        var apiResult = await _callExecutor.ExecuteWithDefaultPolicyAsync(async () =>
            await TryDownloadingPackageAsync(firmwareUpdateDownloadApi));
        
        try 
        {
            if (apiResult.Value != null)
            {
                // The whole package is read into memory, and the content is disposed only after a
                // successful read.
                var packageBytes = await apiResult.Value.ReadAsByteArrayAsync();
                var downloadedPackage = new DownloadedPackage(packageBytes);
                apiResult.Value.Dispose();
                return downloadedPackage;
            }
        }
        catch (Exception e)
        {
            // Read failures are logged and end in null rather than an exception.
            _logger.Warning(e, "Failed to read update package with error");
        }
        return null;
    }

    /// <summary>
    /// CallerMemberName makes the operation name the public method's name, here
    /// "RegisterUpdateStarted".
    /// </summary>
    public Task<bool> RegisterUpdateStarted(UpdateTelemetryRequest request)
        => ExecuteTelemetryRequestAsync(api => api.RegisterUpdateStarted, request);

    public Task<bool> RegisterUpdateEnded(UpdateTelemetryRequest request)
        => ExecuteTelemetryRequestAsync(api => api.RegisterUpdateEnded, request);

    public Task<bool> RegisterUpdateFailed(UpdateTelemetryRequest request)
        => ExecuteTelemetryRequestAsync(api => api.RegisterUpdateFailed, request);

    private async Task<AvailableUpdatePackageResponseDto?> TryGettingUpdateAvailabilityAsync(IFirmwareUpdateApi api, AvailableUpdatePackageRequest request)
    {
        try
        {
            // The wait sits inside the try, so the finally releases the gate even if the request
            // throws.
            await _updateCheckGate.WaitAsync();
            return await api.GetAvailableUpdatePackageAsync(request);
        }
        finally
        {
            _updateCheckGate.Release();
        }
    }

    private async Task TryRegisterConsentAsync(IFirmwareUpdateApi api, WfuConsentRequest request)
    {
        try
        {
            await _consentGate.WaitAsync();
            await api.RegisterConsentForFirmwareUpdate(request);
        }
        finally
        {
            _consentGate.Release();
        }
    }

    private async Task<HttpContent?> TryDownloadingPackageAsync(IFirmwareUpdateDownloadApi api)
    {
        try
        {
            await _packageDownloadGate.WaitAsync();
            return await api.DownloadUpdatePackageContentAsync();
        }
        finally
        {
            _packageDownloadGate.Release();
        }
    }

    /// <summary>
    /// apiCall picks a method from the API, so all three telemetry calls share the lazy build and
    /// the executor.
    /// </summary>
    private async Task<bool> ExecuteTelemetryRequestAsync(
        Func<IFirmwareUpdateApi, Func<UpdateTelemetryRequest, Task>> apiCall,
        UpdateTelemetryRequest request,
        [CallerMemberName] string operationName = "")
    {
        if (await GetLazyFirmwareUpdateApi() is not { } api)
            return false;

        var result = await _callExecutor.ExecuteWithDefaultPolicyAsync(() => apiCall(api)(request), operationName: operationName);
        return result.IsSuccessful;
    }

    private async Task<T?> BuildApi<T>() where T : class
    {
        var result = await _wfuCapabilityClient.GetCapabilityData();
        // Any capability result other than CapabilityRetrieved is treated as unavailable.
        var wfu = result is CapabilityRetrieved<WfuCapabilityDto> allWfu ? allWfu.CapabilityDto : null;

        // For a class T, default is null, which the callers read as "no API".
        return wfu is not null
            ? _restServiceFactory.CreateServiceFor<T>(wfu.Dfu.Endpoint)
            : default;
    }

    private async Task<IFirmwareUpdateApi?> GetLazyFirmwareUpdateApi()
    {
        await _lazyApiGate.WaitAsync();
        try
        {
            // ??= builds only while the field is null, and the gate stops two callers from
            // building at once.
            _firmwareUpdateApi ??= await BuildApi<IFirmwareUpdateApi>();
        }
        finally
        {
            _lazyApiGate.Release();
        }

        // Read after the gate is released, which holds because the field only ever changes from
        // null to built.
        return _firmwareUpdateApi;
    }
}
