/*
 * Stores typed values in secure storage as strings. Strings go in unchanged, and other values are
 * written as JSON using the caller's options or the shared defaults. Reads reverse this and return
 * default when nothing is stored.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;

namespace Syrora.OneApp.Lib.Storage.SecureStorage;

internal sealed class SecureStorageRepository(ISecureStorageWrapper secureStorageWrapper) : ISecureStorageRepository
{
    /// <summary>
    /// Shared general-purpose options, used whenever a caller passes null.
    /// </summary>
    private static readonly JsonSerializerOptions DefaultSerializerOptions =
        new(JsonSerializerDefaults.General);

    public async Task<T> GetValueByKeyAsync<T>(string key, JsonSerializerOptions jsonSerializerOptions = null)
    {
        // Blank keys are rejected on both reads; writes and removals pass the key straight
        // through.
        if (string.IsNullOrWhiteSpace(key))
        {
            throw new InvalidOperationException("Cannot query storage with empty key");
        }

        jsonSerializerOptions ??= DefaultSerializerOptions;

        var storedValue = await secureStorageWrapper.GetValueAsync(key);
        // Strings are stored without serialization, so they are returned as stored
        if (typeof(T) == typeof(string) && !string.IsNullOrWhiteSpace(storedValue))
        {
            // Casting through object is how a generic method returns the string as T.
            return (T)(object)storedValue;
        }
        // A blank or missing stored value yields default, for example null for reference types or
        // 0 for int.
        return
            !string.IsNullOrWhiteSpace(storedValue)
            ? JsonSerializer.Deserialize<T>(storedValue, jsonSerializerOptions)
            : default;
    }

    public async Task<string> GetRawValueByKeyAsync(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            throw new InvalidOperationException("Cannot query storage with empty key");
        }

        var storedValue = await secureStorageWrapper.GetValueAsync(key);
        // Unlike the typed read, a missing value comes back as an empty string rather than null.
        return storedValue ?? string.Empty;
    }

    public bool RemoveValue(string key)
    {
        return secureStorageWrapper.RemoveValue(key);
    }

    public Task SetValueAsync<T>(string key, T value, JsonSerializerOptions jsonSerializerOptions = null)
    {
        // Special case string as they do not need to be serialized
        if (value is string strValue)
        {
            return secureStorageWrapper.SetValueAsync(key, strValue);
        }
        jsonSerializerOptions ??= DefaultSerializerOptions;

        var serializedValue = JsonSerializer.Serialize(value, jsonSerializerOptions);
        return secureStorageWrapper.SetValueAsync(key, serializedValue);
    }
}
