/*
 * Reports two migration flags; only the preferences flag can be set here.
 */
namespace Syrora.OneApp.Lib.Storage.Migration;

public interface IMigrationFlagManager
{
    bool IsSecureStorageMigrated();
    bool PreferencesMigrated();

    void SetPreferencesMigrated();
}
