/*
 * Supplies an HttpClient through a property for callers that make HTTP requests.
 */
using System.Net.Http;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    public interface IHttpClientFactory
    {
        HttpClient HttpClient { get; }
    }
}
