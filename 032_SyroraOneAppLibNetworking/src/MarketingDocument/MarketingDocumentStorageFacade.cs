/*
 * Opens a marketing document by fetching capability data, choosing a localized link for the
 * requested document type and handing it to the system browser, reporting the outcome as an
 * OperationResult. The capability result decides the path: retrieved data leads to the browser
 * step, while no-internet, service-unavailable and unknown results are logged and mapped to a
 * result without opening anything. Reachability is checked again just before the browser call.
 * Choosing a link for the language and region is left to the link selector, fed with key/value
 * pairs from the DTO's external links.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.LocalizedLinks;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.Networking.MarketingDocument;

internal sealed class MarketingDocumentStorageFacade : IMarketingDocumentStorageFacade
{
    private readonly ICapabilityClient<OneAppCapabilityDto> _oneAppCapabilityClient;
    private readonly ILinkSelector _linkSelector;
    private readonly IAppLogger<MarketingDocumentStorageFacade> _appLogger;
    private readonly INetworkStateProvider _networkStateProvider;
    private readonly IBrowser _browser;

    public MarketingDocumentStorageFacade(ICapabilityClient<OneAppCapabilityDto> oneAppCapabilityClient, ILinkSelector linkSelector, IAppLogger<MarketingDocumentStorageFacade> appLogger, INetworkStateProvider networkStateProvider, IBrowser browser)
    {
        _oneAppCapabilityClient = oneAppCapabilityClient;
        _linkSelector = linkSelector;
        _appLogger = appLogger;
        _networkStateProvider = networkStateProvider;
        _browser = browser;
    }

    public async Task<OperationResult> OpenDocumentAsync(MarketingDocumentType documentType)
    {
        // The result is matched by its runtime type below, so a CapabilityResult subtype not
        // listed here falls into the default branch.
        CapabilityResult capabilityResult = await _oneAppCapabilityClient.GetCapabilityData();
        switch (capabilityResult)
        {
            case CapabilityRetrieved<OneAppCapabilityDto> success:
                return await OpenDocumentInBrowserAsync(success.CapabilityDto, documentType);
            case InternetNotAvailable:
                _appLogger.Warning("Internet not available.", nameof(OpenDocumentAsync));
                return OperationResult.NoInternet;
            case ServiceNotAvailable:
                _appLogger.Warning("OneAppCapability not available.", nameof(OpenDocumentAsync));
                return OperationResult.ServiceNotAvailable;
            // Unknown result types are reported as ServiceNotAvailable, so callers only ever see
            // the two error outcomes from this method.
            default:
                _appLogger.Warning("Capability result not supported.", nameof(OpenDocumentAsync));
                return OperationResult.ServiceNotAvailable;
        }
    }

    private async Task<OperationResult> OpenDocumentInBrowserAsync(OneAppCapabilityDto dtoCapabilityDto, MarketingDocumentType documentType)
    {
        // Checked again even after a successful capability call, so a connection lost in between
        // yields NoInternet instead of a browser attempt.
        if (!_networkStateProvider.IsInternetReachable)
            return OperationResult.NoInternet;

        // A document type without a link mapping throws ArgumentOutOfRangeException rather than
        // returning a result, so callers see an exception, not BrowserOpenError.
        Func<OneAppCapabilityDto, Uri> getLinkFunc = documentType switch
        {
            MarketingDocumentType.InstructionForUse => GetInstructionForUseLocalizedLink,
            MarketingDocumentType.PrivacyNotice => GetPrivacyNoticeLocalizedLink,
            _ => throw new ArgumentOutOfRangeException(nameof(documentType))
        };

        // A false return from the browser becomes BrowserOpenError, which the explorer's handlers
        // do not cover.
        bool openResult = await _browser.OpenAsync(getLinkFunc(dtoCapabilityDto).ToString());
        return openResult ? OperationResult.Success : OperationResult.BrowserOpenError;
    }

    /// <summary>
    /// Each pair in the DTO's InstructionForUse map becomes a LocalizedLink, and the selector
    /// returns one Uri for the current language and region.
    /// </summary>
    private Uri GetInstructionForUseLocalizedLink(OneAppCapabilityDto apiCallResult)
    {
        return _linkSelector.GetLanguageAndRegionLocalizedLink(apiCallResult.ExternalLinks.InstructionForUse.Select(MapToLocalizedLink));
    }

    /// <summary>
    /// Same mapping as above, over the PrivacyNotice map.
    /// </summary>
    private Uri GetPrivacyNoticeLocalizedLink(OneAppCapabilityDto apiCallResult)
    {
        return _linkSelector.GetLanguageAndRegionLocalizedLink(apiCallResult.ExternalLinks.PrivacyNotice.Select(MapToLocalizedLink));
    }

    /// <summary>
    /// Key and value are passed to the LocalizedLink constructor in that order.
    /// </summary>
    private static LocalizedLink MapToLocalizedLink(KeyValuePair<string, string> linkData)
    {
        return new LocalizedLink(linkData.Key, linkData.Value);
    }
}
