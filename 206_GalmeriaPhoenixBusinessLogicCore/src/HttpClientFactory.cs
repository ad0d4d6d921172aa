/*
 * Supplies a single application-wide HttpClient, exported as a singleton. The client is created
 * lazily on first access and then reused.
 */
using System;
using System.Net.Http;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine
{
    [Export(typeof(IHttpClientFactory), IsSingleton = true)]
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient HttpClient
        {
            get
            {
                return this.httpClient.Value;
            }
        }

        /// <summary>
        /// Lazy's default mode creates the client only once, even under concurrent first access.
        /// </summary>
        private readonly Lazy<HttpClient> httpClient = new Lazy<HttpClient>(() => new HttpClient());
    }
}
