/*
 * Opens a link in the system browser through MAUI's default Browser and awaits the platform call.
 */
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.Networking.ExternalLinks.WebLink;

public sealed class WebBrowser : IWebBrowser
{
    public async Task OpenLinkAsync(string link)
    {
        await Browser.Default.OpenAsync(link);
    }
}
