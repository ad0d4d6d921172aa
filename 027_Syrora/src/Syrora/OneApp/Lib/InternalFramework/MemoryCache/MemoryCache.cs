/*
 * String-keyed cache of T shared across threads: a ReaderWriterLockSlim lets TryGetValue calls
 * read the Dictionary at once, while AddOrUpdate and TryRemoveValue each take exclusive access.
 */
namespace Syrora.OneApp.Lib.InternalFramework.MemoryCache;

public sealed class MemoryCache<T>
{
    private readonly ReaderWriterLockSlim _lock = new();
    private readonly Dictionary<string, T> _cache = [];

    public void AddOrUpdate(string key, T cachedValue)
    {
        try
        {
            _lock.EnterWriteLock();
            // Indexer assignment overwrites an existing key, where Add would throw.
            _cache[key] = cachedValue;
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }

    public bool TryGetValue(string key, out T retrievedValue)
    {
        try
        {
            _lock.EnterReadLock();
            // On a miss retrievedValue is default(T); the null-forgiving operator only silences
            // the nullable warning.
            return _cache.TryGetValue(key, out retrievedValue!);
        }
        finally
        {
            _lock.ExitReadLock();
        }
    }

    public bool TryRemoveValue(string key)
    {
        try
        {
            _lock.EnterWriteLock();
            return _cache.Remove(key);
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }
}
