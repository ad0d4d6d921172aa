/*
 * Opens a link given as a string; the task completes with no result.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;

public interface IWebBrowser
{
    Task OpenLinkAsync(string link);
}
