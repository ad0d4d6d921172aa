/*
 * Persists telemetry requests as RequestCacheData, which can be saved, listed together and deleted
 * one entry at a time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public interface IRequestCache
{
    Task SaveAsync(RequestCacheData requestCacheData);

    Task DeleteAsync(RequestCacheData requestCacheData);

    Task<IEnumerable<RequestCacheData>> GetCachedRequestsAsync();
}
