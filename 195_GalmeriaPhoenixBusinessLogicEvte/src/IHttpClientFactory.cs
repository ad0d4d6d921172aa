/*
 * Hides how an HttpClient is built around a given handler, so callers can supply their own.
 */
using System.Net.Http;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

public interface IHttpClientFactory
{
    HttpClient Create(HttpClientHandler clientHandler);
}
