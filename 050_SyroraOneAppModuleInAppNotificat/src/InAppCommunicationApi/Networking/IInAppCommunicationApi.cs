using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;
using Refit;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Networking;

/// <summary>
/// The marketing message service at the capability's notification URL: the request values go as query parameters,
/// the cached ETag lets the service answer 304 when nothing changed.
/// </summary>
public interface IInAppCommunicationApi
{
    [Get("/notifications")]
    Task<IApiResponse<IEnumerable<MarketingCommunicationResponseDto>>> GetNotifications(
        [Header("x-api-key")] string apiKey,
        [Header("If-None-Match")] string? eTag,
        [Query] MarketingCommunicationRequestDto request);
}
