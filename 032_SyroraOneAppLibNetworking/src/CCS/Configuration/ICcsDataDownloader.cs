/*
 * Contract for downloading one capability's data, wrapped in CcsResponseDto and IApiResponse.
 */
using System.Threading.Tasks;
using Refit;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal interface ICcsDataDownloader<TCapabilityDto>
    where TCapabilityDto : class
{
    Task<IApiResponse<CcsResponseDto<TCapabilityDto>>> DownloadDataAsync(CapabilityRequestDto request);
}
