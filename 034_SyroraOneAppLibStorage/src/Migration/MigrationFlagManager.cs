/*
 * Keeps the migration completion flags as booleans in app preferences. Each flag reads as false
 * until its key has been written.
 */
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.Storage.Migration;

internal sealed class MigrationFlagManager : IMigrationFlagManager
{
    private readonly IPreferencesWrapper _preferencesWrapper;

    private const string DataStorageMigratedKey = "XamarinToMauiDataStorageMigrated";
    private const string PreferencesMigratedKey = "MauiPreferencesMigrated";

    public MigrationFlagManager(IPreferencesWrapper preferencesWrapper)
    {
        _preferencesWrapper = preferencesWrapper;
    }

    public bool IsSecureStorageMigrated() => _preferencesWrapper.Get(DataStorageMigratedKey, false);

    public bool PreferencesMigrated() => _preferencesWrapper.Get(PreferencesMigratedKey, false);

    /// <summary>
    /// Once this is set, MigrateAsync returns early on every later run.
    /// </summary>
    public void SetPreferencesMigrated() => _preferencesWrapper.Set(PreferencesMigratedKey, true);
}
