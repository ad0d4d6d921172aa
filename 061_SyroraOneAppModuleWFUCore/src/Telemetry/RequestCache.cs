/*
 * Thin wrapper over a repository of cached requests: saving puts the whole record, deleting uses
 * only its Id, and reading returns the stored records.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public sealed class RequestCache : IRequestCache
{
    private readonly IRepository<RequestCacheData> _sqlRepository;

    public RequestCache(IRepository<RequestCacheData> sqlRepository)
    {
        _sqlRepository = sqlRepository;
    }

    public Task SaveAsync(RequestCacheData requestCacheData)
    {
        return _sqlRepository.PutAsync(requestCacheData);
    }

    public Task DeleteAsync(RequestCacheData requestCacheData)
    {
        // Other fields of the passed record are ignored.
        return _sqlRepository.DeleteAsync(requestCacheData.Id);
    }

    public Task<IEnumerable<RequestCacheData>> GetCachedRequestsAsync()
    {
        return _sqlRepository.GetAsync();
    }
}
