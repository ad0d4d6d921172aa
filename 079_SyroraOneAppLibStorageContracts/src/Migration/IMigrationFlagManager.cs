namespace Syrora.OneApp.Lib.Storage.Contracts.Migration;

/// <summary>
/// Manages a flag that indicates whether the data has been migrated.
/// </summary>
public interface IMigrationFlagManager
{
    /// <summary>
    /// Gets a value indicating whether the data has been migrated.
    /// </summary>
    /// <returns>True if the data has been migrated; otherwise, false.</returns>
    bool IsDataMigrated();

    /// <summary>
    /// Marks the data as migrated.
    /// </summary>
    void SetDataMigrated();
}
