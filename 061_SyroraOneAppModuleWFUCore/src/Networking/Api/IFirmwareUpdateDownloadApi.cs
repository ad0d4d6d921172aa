using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Api;

/// <summary>
/// Interface for firmware update download API.
/// </summary>
public interface IFirmwareUpdateDownloadApi
{
    /// <summary>
    /// Downloads the update package content.
    /// </summary>
    /// <returns>Task with HTTP content.</returns>
    [Get("/v2/wfu/package")]
    Task<HttpContent> DownloadUpdatePackageContentAsync();
}
