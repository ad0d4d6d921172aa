using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;

/// <summary>
/// Kind of the database.
/// </summary>
[DataDictionary(
    Service = "Godzilla",
    Type = "Data",
    DataSensitivity = Sensitivity.None)]
public enum DatabaseKind
{
    /// <summary>
    /// Standalone SQLite database.
    /// </summary>
    StandaloneSqlite,
}
