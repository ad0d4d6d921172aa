namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    /// <summary>
    /// Moves one feature's legacy preferences into the app's storage, after the secure storage step.
    /// </summary>
    public interface IMauiPreferenceMigrationWorker
    {
        /// <summary>
        /// True when the worker's data is migrated or there was nothing to migrate.
        /// </summary>
        Task<bool> Execute();
    }
}
