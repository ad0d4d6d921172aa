/*
 * Registered as a singleton factory, it wraps the supplied handler in a new HttpClient on every
 * call.
 */
using System.Net.Http;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;
[Export(typeof(IHttpClientFactory), IsSingleton = true)]
public class HttpClientFactory : IHttpClientFactory
{
    public HttpClient Create(HttpClientHandler clientHandler)
    {
        return new HttpClient(clientHandler);
    }
}
