/*
 * Wraps another secure storage repository so that its calls run one at a time. A single-slot
 * semaphore is held across each awaited inner call. The async methods wait asynchronously, while
 * RemoveValue blocks the calling thread.
 */
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Storage.SecureStorage;

internal sealed class SynchronizationSecureStorageDecorator(ISecureStorageRepository innerRepository) : ISecureStorageRepository
{
    /// <summary>
    /// An initial and maximum count of one make this a mutual-exclusion lock shared by all four
    /// methods; it is not reentrant.
    /// </summary>
    private readonly SemaphoreSlim _synchronization = new(1, 1);

    public async Task<T> GetValueByKeyAsync<T>(string key, JsonSerializerOptions jsonSerializerOptions = null)
    {
        try
        {
            await _synchronization.WaitAsync();
            return await innerRepository.GetValueByKeyAsync<T>(key, jsonSerializerOptions);
        }
        finally
        {
            _synchronization.Release();
        }
    }

    public async Task<string> GetRawValueByKeyAsync(string key)
    {
        try
        {
            await _synchronization.WaitAsync();
            return await innerRepository.GetRawValueByKeyAsync(key);
        }
        finally
        {
            _synchronization.Release();
        }
    }

    public async Task SetValueAsync<T>(string key, T value, JsonSerializerOptions jsonSerializerOptions = null)
    {
        try
        {
            await _synchronization.WaitAsync();
            await innerRepository.SetValueAsync(key, value, jsonSerializerOptions);
        }
        finally
        {
            _synchronization.Release();
        }
    }

    public bool RemoveValue(string key)
    {
        try
        {
            // This is a blocking wait, so RemoveValue stalls its thread until any in-flight async
            // operation releases the lock.
            _synchronization.Wait();
            return innerRepository.RemoveValue(key);
        }
        finally
        {
            _synchronization.Release();
        }
    }
}
