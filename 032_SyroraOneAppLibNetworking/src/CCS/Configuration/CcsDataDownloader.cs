/*
 * Fetches one capability's configuration from the CCS endpoint for the DTO type it is built for.
 * The REST client is created once, from the configured endpoint. Each download reads the ETag
 * stored for that DTO type. It then runs the call through the API call executor, passing the
 * capability's name and version, the caller's request, the authorization key and the environment.
 * The response's ETag is saved only after a successful response that has content, and the response
 * is returned whether or not it succeeded.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Caching;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Refit;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal sealed class CcsDataDownloader<TCapabilityDto> : ICcsDataDownloader<TCapabilityDto>
    where TCapabilityDto : class
{
    private readonly IApiCallExecutor _apiCallExecutor;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAppLogger<CcsDataDownloader<TCapabilityDto>> _logger;
    private readonly ICapabilityConfigurationProvider<TCapabilityDto> _capabilityConfigurationProvider;
    private readonly IETagStorage _eTagStorage;
    private readonly ICcsClientApi _ccsClient;

    public CcsDataDownloader(
        IRestServiceFactory restServiceFactory,
        IApiCallExecutor apiCallExecutor,
        IAppConfiguration appConfiguration,
        IAppLogger<CcsDataDownloader<TCapabilityDto>> logger,
        ICapabilityConfigurationProvider<TCapabilityDto> capabilityConfigurationProvider,
        IETagStorage eTagStorage)
    {
        _apiCallExecutor = apiCallExecutor;
        _appConfiguration = appConfiguration;
        _logger = logger;
        _capabilityConfigurationProvider = capabilityConfigurationProvider;
        _eTagStorage = eTagStorage;
        // The client is bound to CcsEndpoint as read here, so a later change to that setting does
        // not reach this instance.
        _ccsClient = restServiceFactory.CreateServiceFor<ICcsClientApi>(_appConfiguration.CcsEndpoint);
    }

    public async Task<IApiResponse<CcsResponseDto<TCapabilityDto>>> DownloadDataAsync(
        CapabilityRequestDto request)
    {
        // The ETag is read once, before the executor runs, so every invocation of the lambda sends
        // the same stored value.
        string eTag = await _eTagStorage.RetrieveETagAsync<TCapabilityDto>();

        string capabilityName = _capabilityConfigurationProvider.Name;
        ApiResult<IApiResponse<CcsResponseDto<TCapabilityDto>>> result =
            await _apiCallExecutor.ExecuteWithDefaultPolicyAsync<IApiResponse<CcsResponseDto<TCapabilityDto>>>(
                async () =>
                {
                    _logger
                        .Debug(
                            "[Request data for {capabilityName}]: {@Request}",
                            new object[] { capabilityName, request })
                        ;

                    IApiResponse<CcsResponseDto<TCapabilityDto>> result = await _ccsClient
                        .DownloadCapabilityAsync<CcsResponseDto<TCapabilityDto>>(
                            capabilityName,
                            _capabilityConfigurationProvider.Version.ToString(),
                            request,
                            _appConfiguration.CcsAuthorizationKey,
                            _appConfiguration.CcsEnvironment,
                            eTag)
                        ;

                    return result;
                })
            ;

        // Refit leaves Content null on an unsuccessful response, so the ETag is replaced only for
        // a response that is both successful and carries data. Otherwise the stored value stays as
        // it was.
        if (result is {Value.Content: not null} && result.IsSuccessful)
        {
            // When the response has no ETag header, null is passed to storage.
            await _eTagStorage.SaveETagAsync<TCapabilityDto>((result.Value as IApiResponse)?.Headers.ETag?.Tag);
        }
        
        return result.Value;
    }
}
