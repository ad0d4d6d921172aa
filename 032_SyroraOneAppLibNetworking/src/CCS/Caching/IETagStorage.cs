/*
 * Contract for saving and reading one ETag per type argument.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public interface IETagStorage
{
    Task<string?> RetrieveETagAsync<T>();

    Task SaveETagAsync<T>(string eTag);
}
