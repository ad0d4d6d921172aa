using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Storage.Migration.LegacySecureStorage;

/// <summary>
/// A legacy data reader for the legacy version of secure storage
/// </summary>
public sealed class LegacyDataManager : ILegacyDataManager
{
    public Task<string> ReadFromLegacyStorage(string key)
    {
        return LegacySecureStorage.GetAsync(key);
    }

    /// <summary>
    /// Clears the entire legacy secure storage preferences, not only the keys that were migrated.
    /// </summary>
    public void ClearLegacyStorage()
    {
        LegacySecureStorage.RemoveAll();
    }
}
