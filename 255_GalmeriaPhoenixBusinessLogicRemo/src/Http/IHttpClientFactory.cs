/*
 * Contract whose Create method returns an HttpClient for callers.
 */
using System.Net.Http;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Http
{
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
