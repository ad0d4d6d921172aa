/*
 * Wraps the generic data-location downloader with a language fallback. It first delegates to the
 * inner downloader. Only when that yields no content and an error does it read the supported
 * language tags from the error body. It then picks a tag, trying the UI language first and en-GB
 * second, and repeats the CCS call itself with the request's language replaced. The repeat goes
 * straight to its own client and executor, so no ETag is saved from it; both calls send the same
 * stored ETag.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Caching;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using DryIoc.ImTools;
using Refit;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal sealed class DataLocationDataDownloaderDecorator : ICcsDataDownloader<DataLocationCapabilityDto>
{
    private readonly ICcsDataDownloader<DataLocationCapabilityDto> _decoratedCcsDataDownloader;
    private readonly ICcsClientApi _ccsClient;
    private readonly IApiCallExecutor _apiCallExecutor;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAppLogger<DataLocationDataDownloaderDecorator> _logger;
    private readonly ICapabilityConfigurationProvider<DataLocationCapabilityDto> _capabilityConfigurationProvider;
    private readonly IETagStorage _eTagStorage;
    /// <summary>
    /// This is the language tried after the UI language when choosing a tag.
    /// </summary>
    private readonly LanguageCode[] _fallbackLanguagePreference = {new("en", "GB")};
    private readonly ILocalizer _localizer;

    public DataLocationDataDownloaderDecorator(
        ICcsDataDownloader<DataLocationCapabilityDto> decoratedCcsDataDownloader,
        IRestServiceFactory restServiceFactory,
        IApiCallExecutor apiCallExecutor,
        IAppConfiguration appConfiguration,
        IAppLogger<DataLocationDataDownloaderDecorator> logger,
        ICapabilityConfigurationProvider<DataLocationCapabilityDto> capabilityConfigurationProvider,
        IETagStorage eTagStorage,
        ILocalizer localizer)
    {
        _decoratedCcsDataDownloader = decoratedCcsDataDownloader;
        _apiCallExecutor = apiCallExecutor;
        _appConfiguration = appConfiguration;
        _logger = logger;
        _capabilityConfigurationProvider = capabilityConfigurationProvider;
        _eTagStorage = eTagStorage;
        _localizer = localizer;
        _ccsClient = restServiceFactory.CreateServiceFor<ICcsClientApi>(_appConfiguration.CcsEndpoint);
    }

    public async Task<IApiResponse<CcsResponseDto<DataLocationCapabilityDto>>> DownloadDataAsync(
        CapabilityRequestDto request)
    {
        IApiResponse<CcsResponseDto<DataLocationCapabilityDto>>? downloadResponse =
            await _decoratedCcsDataDownloader.DownloadDataAsync(request);

        // The inner result passes through when it has content or has no error. It also passes
        // through when it is null, because both null-conditional checks then see null. The
        // fallback runs only for a non-null response with no content and an error.
        if (downloadResponse?.Content != null || downloadResponse?.Error == null)
        {
            return downloadResponse;
        }

        // Only a Refit ApiException carries a response body to parse. Any other error leaves the
        // payload null, which leads to the null return below.
        CcsResponseDto<DataLocationCapabilityErrorDto>? errorPayload =
            downloadResponse.Error is ApiException apiException ? await apiException.GetContentAsAsync<
                CcsResponseDto<DataLocationCapabilityErrorDto>>() : null;

        string[]? supportedLanguageTags = errorPayload?.CapabilityData?.SupportedLanguageTags;
        // With no usable tags the method returns null rather than the inner error response.
        if (supportedLanguageTags == null ||
            Array.TrueForAll(supportedLanguageTags, string.IsNullOrEmpty))
        {
            return null;
        }
        
        string? eTag = await _eTagStorage.RetrieveETagAsync<DataLocationCapabilityDto>();

        LanguageCode[] preferredLanguageCodes = _fallbackLanguagePreference
            .PrependToNonEmpty(_localizer.UiLanguageCode);

        // The seed is null and each step keeps the first non-null match, so a later language code
        // is searched only if every earlier one failed. Example: with tags ["fr", "de"], where
        // neither the UI code nor en-GB matches in any form, the result is "fr" from index 0.
        // Index 0 is taken even if it is empty, since the check above only rules out all tags
        // being empty.
        string selectedLanguageTag = preferredLanguageCodes.Aggregate<LanguageCode, string?>(
                null,
                (acc, languageCode) => acc ?? FindBestMatch(
                    supportedLanguageTags,
                    languageCode)) ??
                                     supportedLanguageTags[0];

        string capabilityName = _capabilityConfigurationProvider.Name;
        // The original request is copied field by field, with the chosen tag in the language slot
        // and a null UserCountry turned into an empty string.
        request = new CapabilityRequestDto(
            request.ApplicationId,
            request.ApplicationVersion,
            request.BuildId,
            request.BrandId,
            request.Module,
            request.ConfigurationId,
            request.System,
            selectedLanguageTag,
            request.UserCountry ?? string.Empty);
        
        ApiResult<IApiResponse<CcsResponseDto<DataLocationCapabilityDto>>> result =
            await _apiCallExecutor.ExecuteWithDefaultPolicyAsync<
                IApiResponse<CcsResponseDto<DataLocationCapabilityDto>>>(
                async () =>
                {
                    _logger
                        .Debug(
                            "[Request data for {capabilityName}]: {@Request}",
                            new object[] { capabilityName, request })
                        ;

                    IApiResponse<CcsResponseDto<DataLocationCapabilityDto>>? result
                        = await _ccsClient
                            .DownloadCapabilityAsync
                            <
                                CcsResponseDto<DataLocationCapabilityDto>
                            >(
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

        return result.Value;
    }

    /// <summary>
    /// Tries the dash-separated form, then the underscore-separated form, then the region-less
    /// form, each against the whole list. Comparison is invariant and ignores case. Returns the
    /// first tag for the earliest form that matches, or null.
    /// </summary>
    private static string? FindBestMatch(string[] languageTags, LanguageCode searchedValue)
    {
        static bool TagEquals(string tag, string value) =>
            string.Equals(tag, value, System.StringComparison.InvariantCultureIgnoreCase);

        return languageTags.Find(tag => TagEquals(tag, searchedValue.DashSeparated))
               ?? languageTags.Find(tag => TagEquals(tag, searchedValue.UnderscoreSeparated))
               ?? languageTags.Find(tag => TagEquals(tag, searchedValue.NoRegion));
    }
}
