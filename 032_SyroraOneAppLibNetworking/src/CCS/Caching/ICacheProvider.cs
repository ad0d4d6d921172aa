/*
 * Contract for reading and replacing cached models by string key.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public interface ICacheProvider<T>
{
    Task<CacheData<T>?> GetAsync(string key);

    Task PutAsync(T model, Guid id, string key);
}
