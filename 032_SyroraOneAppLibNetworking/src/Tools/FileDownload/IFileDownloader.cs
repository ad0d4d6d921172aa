/*
 * Refit interface issuing a GET to the base address and returning the raw content.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Tools.FileDownload;

public interface IFileDownloader
{
    [Get("")]
    Task<HttpContent> Download();
}
