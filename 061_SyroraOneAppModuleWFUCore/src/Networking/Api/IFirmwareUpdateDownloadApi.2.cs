/*
 * Refit client whose single GET uses an empty path, so it requests the client's base address
 * itself and returns the raw HttpContent.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
namespace Syrora.OneApp.Module.WFU.Core.Networking.Api;

public interface IFirmwareUpdateDownloadApi
{
    [Get("")]
    Task<HttpContent> DownloadUpdatePackageContentAsync();
}
