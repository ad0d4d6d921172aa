namespace Syrora.OneApp.Lib.Storage.Migration;

/// <summary>
/// Moves the database password from the legacy secure storage; runs before the other workers.
/// </summary>
internal interface ISqlitePasswordMigrationWorker
{
    Task<bool> Execute();
}
