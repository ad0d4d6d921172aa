/*
 * Deep link parameter that holds a URL string and is created only through TryCreate.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

public sealed class UrlDeepLinkParameters : DeepLinkParameter
{
    public string Url { get; }

    private UrlDeepLinkParameters(DeepLinkExecutionType executionType, string url)
        : base(executionType)
    {
        Url = url;
    }

    public static DeepLinkParameter? TryCreate(DeepLinkExecutionType executionType, string? url)
    {
        // A null or empty url returns null, and any other text is accepted as it is.
        return string.IsNullOrEmpty(url) ? null : new UrlDeepLinkParameters(executionType, url);
    }
}
