/*
 * Hands every caller one shared HttpClient, created on the first Create call. Lazy's default
 * thread-safe mode builds it only once, even when threads race.
 */
using System;
using System.Net.Http;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Http
{
    [Export(typeof(IHttpClientFactory), IsSingleton = true)]
    public class HttpClientFactory : IHttpClientFactory
    {
        private readonly Lazy<HttpClient> httpClient = new(() => new HttpClient());

        [ImportingConstructor]
        public HttpClientFactory()
        {
        }

        public HttpClient Create()
        {
            return httpClient.Value;
        }
    }
}
