using System.Net;

namespace Galmeria.UserAccountLoginWrapper;

/// <summary>
/// Pairs a web response with its body text, which has already been read into a string.
/// </summary>
internal sealed class WebResponseWithBody
{
    internal WebResponseWithBody(WebResponse webResponse, string webResponseBody)
    {
        WebResponse = webResponse;
        WebResponseBody = webResponseBody;
    }

    public WebResponse WebResponse { get; }

    public string WebResponseBody { get; }
}
