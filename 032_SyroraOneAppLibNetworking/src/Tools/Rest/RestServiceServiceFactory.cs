/*
 * Creates Refit clients for an API interface over an HttpClient obtained per base URL, with
 * System.Text.Json reading property names case-insensitively and writing them in camelCase.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Refit;

namespace Syrora.OneApp.Lib.Networking.Tools.Rest;

internal sealed class RestServiceServiceFactory : IRestServiceFactory
{
    private readonly IHttpClientFactory _httpClientFactory;

    public RestServiceServiceFactory(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public T CreateServiceFor<T>(string baseApiUrl)
    {
        // The client comes from the injected factory, so services for the same base URL can share
        // one HttpClient.
        var _httpClient = _httpClientFactory.GetHttpClient(baseApiUrl);
        var refitSettings = GetRefitSettings();
        return RestService.For<T>(_httpClient, refitSettings);
    }

    private static RefitSettings GetRefitSettings()
    {
        var jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true
        };

        return new RefitSettings
        {
            ContentSerializer = new SystemTextJsonContentSerializer(jsonSerializerOptions),
            Buffered = true
        };
    }
}
