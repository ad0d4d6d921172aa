/*
 * Wraps secure key/value storage; reads are asynchronous and marked SecureReturn, removals
 * synchronous.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;

public interface ISecureStorageWrapper
{
    [SecureReturn]
    Task<string> GetValueAsync(string key);

    Task SetValueAsync(string key, string value);

    bool RemoveValue(string key);

    void RemoveAll();
}
