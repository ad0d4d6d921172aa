/*
 * Builds an HttpClient with caller-supplied delegating handlers, possibly none.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

using System.Net.Http;

public interface IHttpClientFactory
{
    HttpClient Create(params DelegatingHandler[] handlers);
}
