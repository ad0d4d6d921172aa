/*
 * Refit interface that POSTs a capability request to a path built from the capability name and
 * version. It sends an Authorization header plus optional Environment and If-None-Match ETag
 * headers, and returns the typed result wrapped in IApiResponse.
 */
using Refit;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal interface ICcsClientApi
{
    [Post("/{capabilityName}/{capabilityVersion}")]
    Task<IApiResponse<TResponse>> DownloadCapabilityAsync<TResponse>(
        [AliasAs("capabilityName")] string capabilityName,
        [AliasAs("capabilityVersion")] string capabilityVersion,
        [Body] CapabilityRequestDto capabilityRequestParams,
        [Header("Authorization")] string authorization,
        [Header("Environment")] string? environment = null,
        [Header("If-None-Match")] string? eTag = null);
}
