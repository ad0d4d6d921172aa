/*
 * Contravariant handler for one request type; TryHandle reports asynchronously whether it handled
 * the request.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts;

public interface IWatchIntentHandler<in T> where T : RequestData
{
	Task<bool> TryHandle(T requestData);
}
