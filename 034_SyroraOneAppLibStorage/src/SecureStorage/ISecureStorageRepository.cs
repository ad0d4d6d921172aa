using System.Text.Json;

namespace Syrora.OneApp.Lib.Storage.SecureStorage;

/// <summary>
/// Core abstraction over the MAUI <see cref="Microsoft.Maui.Storage.SecureStorage"/>.
/// Not intended to be used directly by application code – use the async
/// <see cref="ISecureStorageWrapper"/> facade instead.
/// </summary>
internal interface ISecureStorageRepository
{
    /// <summary>
    /// Values are stored as JSON. The options passed in must match the ones used by SetValueAsync
    /// for the same key.
    /// </summary>
    Task<T?> GetValueByKeyAsync<T>(string key, JsonSerializerOptions? jsonSerializerOptions = default);
    /// <summary>
    /// This returns the stored string without deserializing it.
    /// </summary>
    Task<string?> GetRawValueByKeyAsync(string key);
    Task SetValueAsync<T>(string key, T? value, JsonSerializerOptions? jsonSerializerOptions = default);

    /// <summary>
    /// Removes a value for the given key.
    /// </summary>
    /// <returns>
    /// <c>true</c> if a value existed and was removed; otherwise <c>false</c>.
    /// </returns>
    bool RemoveValue(string key);
}
