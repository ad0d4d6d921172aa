/*
 * Keeps one cached model per string key in memory, backed by a repository of CacheData records.
 * The first GetAsync or PutAsync loads the records the repository returns and drops those without
 * a key; after that, reads come only from the in-memory dictionary. PutAsync stamps the new entry
 * with the current UTC time from the date-time provider and replaces any earlier entry for that
 * key, both in memory and in the repository. A single-slot semaphore lets only one caller touch
 * the dictionary at a time.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public sealed class CacheProvider<T>(IRepository<CacheData<T>> repository, IDateTimeProvider dateTimeProvider) : ICacheProvider<T>
    where T : class
{
    private readonly IRepository<CacheData<T>> _repository = repository;
    private readonly IDateTimeProvider _dateTimeProvider = dateTimeProvider;

    private bool _initialized;

    /// <summary>
    /// One entry per key, filled on first use and updated by PutAsync alongside the repository.
    /// </summary>
    private readonly Dictionary<string, CacheData<T>> _memoryCache = [];
    private readonly SemaphoreSlim _readerWriterLock = new(1, 1);

    public async Task<CacheData<T>?> GetAsync(string key)
    {
        await InitializeIfNeeded();

        await _readerWriterLock.WaitAsync();
        try
        {
            // A missing key gives null rather than an exception.
            return _memoryCache.TryGetValue(key, out var cachedData) ? cachedData : null;
        }
        finally
        {
            _readerWriterLock.Release();
        }
    }

    private async Task InitializeIfNeeded()
    {
        if (_initialized) return;
        await _readerWriterLock.WaitAsync();
        try
        {
            // Oldest first, so when a key appears more than once the loop ends holding the newest
            // entry in memory.
            var cachedData = (await _repository.GetAsync()).OrderBy(x => x.CreationDate);
            foreach (var cachedDatum in cachedData)
            {
                // Entries without a key are obsolete and have to be deleted.
                if (string.IsNullOrEmpty(cachedDatum.Key))
                {
                    _repository.DeleteAsync(cachedDatum.Id);
                    continue;
                }
                // Dictionary.Add throws on an existing key, so removing it first lets a later
                // record replace an earlier one; records for one key created at times 1 and 2
                // leave the time-2 record.
                _memoryCache.Remove(cachedDatum.Key);
                _memoryCache.Add(cachedDatum.Key, cachedDatum);
            }
        }
        finally
        {
            // Set in finally, so loading is marked done even when it throws, and it is not tried
            // again.
            _initialized = true;
            _readerWriterLock.Release();
        }
    }

    public async Task PutAsync(T model, Guid id, string key)
    {
        await InitializeIfNeeded();

        await _readerWriterLock.WaitAsync();
        try
        {
            var cacheData = new CacheData<T>(id, key, model, _dateTimeProvider.GetCurrentUtc());
            if (_memoryCache.TryGetValue(key, out var data))
            {
                _repository.DeleteAsync(data.Id);
            }
            _memoryCache.Remove(key);
            _repository.PutAsync(cacheData);
            _memoryCache.Add(key, cacheData);
        }
        finally
        {
            _readerWriterLock.Release();
        }
    }
}
