/*
 * Thin wrapper over MAUI SecureStorage. When it is constructed on the first ever launch, as
 * reported by the version tracker, it clears every stored entry.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;

namespace Syrora.OneApp.Lib.Storage.SecureStorage;

internal sealed class SecureStorageWrapper : ISecureStorageWrapper
{
    public SecureStorageWrapper(IVersionTrackingWrapper versionTrackingWrapper)
    {
        if (versionTrackingWrapper.IsFirstEverLaunch)
        {
            RemoveAll();
        }
    }

    public Task<string> GetValueAsync(string key)
    {
        return Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(key);
    }

    public Task SetValueAsync(string key, string value)
    {
        // Any existing entry for the key is removed before the new value is set.
        Microsoft.Maui.Storage.SecureStorage.Remove(key);
        return Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(key, value);
    }

    public bool RemoveValue(string key)
    {
        return Microsoft.Maui.Storage.SecureStorage.Default.Remove(key);
    }

    public void RemoveAll()
    {
        Microsoft.Maui.Storage.SecureStorage.Default.RemoveAll();
    }
}
