using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

/// <summary>
/// Keeps every ETag in one stored record with a fixed id, keyed by the type name of the model.
/// </summary>
public sealed class ETagStorage(IRepository<ETagStorageStoreable> repository) : IETagStorage
{
    private readonly IRepository<ETagStorageStoreable> _repository = repository;

    private readonly SemaphoreSlim _readerWriterLock = new(1, 1);
        
    private Guid ETagStorageId { get; } = new("f08d3153-f0a3-40a2-be8f-3a7b687a5a39");

    public async Task<string?> RetrieveETagAsync<T>()
    {
        await _readerWriterLock.WaitAsync();
        try
        {
            var existingDataContainer = await _repository.GetAsync(ETagStorageId);
            var key = GetKey<T>();
            // A missing record, missing key, or blank value all give null, so callers send no
            // If-None-Match header.
            var foundETagString = existingDataContainer?.ETags.GetValueOrDefault(key, string.Empty);
            return string.IsNullOrWhiteSpace(foundETagString) ? null : foundETagString;
        }
        finally
        {
            _readerWriterLock.Release();
        }
    }

    public async Task SaveETagAsync<T>(string eTag)
    {
        // Azure uses a "weak" mechanism for ETags. This means that, in most cases, it only guarantees that the data is similar,
        // instead of exactly the same. This is an optimisation, based on the assumption that a client cannot fully utilise an exact match (bit by bit) anyways,
        // when it has no access to the backend system. Due to this, we get a 200OK response even when our ETag doesn't match the one Azure calculated in a newer version of the data, 
        // which contradicts the RFC standard. To mitigate this issue, we make sure to remove the ETag when necessary.
        await _readerWriterLock.WaitAsync();
        try
        {
            var existingDataContainer = await _repository.GetAsync(ETagStorageId);
            // When no record with the fixed id exists yet, nothing is saved and the ETag is
            // dropped.
            if (existingDataContainer is not null)
            {
                if (eTag is null)
                {
                    existingDataContainer.ETags.Remove(GetKey<T>());
                }
                else
                {
                    existingDataContainer.ETags[GetKey<T>()] = eTag;
                }
                await _repository.PutAsync(existingDataContainer);
            }
        }
        finally
        {
            _readerWriterLock.Release();
        }
    }

    /// <summary>
    /// Built from the short type name alone, so two types sharing a name in different namespaces
    /// share one ETag.
    /// </summary>
    private static string GetKey<T>() => $"ETag_{typeof(T).Name}";
}
