/*
 * Runs the one-time move of data from legacy storage into the current stores, recording each stage
 * on a performance sensor. The order is fixed: check the flags, migrate the SQLite password, start
 * the SQLite connection, run the legacy data workers, clear legacy storage, then run the
 * preference workers. Only the preferences-migrated flag is written here, and only after every
 * preference worker succeeds, so a failed run repeats on the next call. Exceptions are recorded as
 * a sensor step instead of propagating, and the finalizer is marked completed on every exit path.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Migration;

internal sealed class LegacyStorageMigrationService : ILegacyStorageMigrationService
{
    private readonly ISqlitePasswordMigrationWorker _sqlitePasswordMigrationWorker;
    private readonly IEnumerable<IMigrationWorker> _workers;
    private readonly IEnumerable<IMauiPreferenceMigrationWorker> _preferenceWorkers;
    private readonly ILegacyDataManager _dataManager;
    private readonly IMigrationFlagManager _migrationFlagManager;
    private readonly ISqliteConnectionProvider _sqliteConnectionProvider;
    private readonly IVersionTrackingWrapper _versionTracking;
    private readonly ILegacyStorageMigrationFinalizer _legacyStorageMigrationFinalizer;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    /// <summary>
    /// Guards StartSqliteConnection so the provider is started at most once, since both the legacy
    /// path and the main path reach it.
    /// </summary>
    private bool _sqlConnectionStarted;

    public LegacyStorageMigrationService(ISqlitePasswordMigrationWorker sqlitePasswordMigrationWorker,
        IEnumerable<IMigrationWorker> workers, IEnumerable<IMauiPreferenceMigrationWorker> preferenceWorkers,
        ILegacyDataManager dataManager, IMigrationFlagManager migrationFlagManager,
        ISqliteConnectionProvider sqliteConnectionProvider, IVersionTrackingWrapper versionTracking,
        ILegacyStorageMigrationFinalizer legacyStorageMigrationFinalizer,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _sqlitePasswordMigrationWorker = sqlitePasswordMigrationWorker;
        _workers = workers;
        _preferenceWorkers = preferenceWorkers;
        _dataManager = dataManager;
        _migrationFlagManager = migrationFlagManager;
        _sqliteConnectionProvider = sqliteConnectionProvider;
        _versionTracking = versionTracking;
        _legacyStorageMigrationFinalizer = legacyStorageMigrationFinalizer;
        _performanceMeasurementService = performanceMeasurementService;
    }

    public async Task MigrateAsync()
    {
        const string perfTag = "Dev.Migration";

        IPerformanceSensor? performanceSensor = _performanceMeasurementService.StartMeasurement(perfTag);
        try
        {
            // Returning here still runs the finally block, so the finalizer is marked completed
            // even when there is nothing to do.
            if (_migrationFlagManager.PreferencesMigrated())
            {
                performanceSensor?.RecordStep("Legacy Storage Migration already done");
                return;
            }

            // On the first launch the flag is set and both migrations are skipped.
            if (_versionTracking.IsFirstEverLaunch)
            {
                performanceSensor?.RecordStep("First Launch Ever, skipping Legacy Storage Migration");
                _migrationFlagManager.SetPreferencesMigrated();
                return;
            }

            // A failed legacy migration does not stop the preference migration below; the failure
            // is only recorded.
            if (!_migrationFlagManager.IsSecureStorageMigrated())
            {
                performanceSensor?.RecordStep("Starting Legacy Storage Migration");
                bool successfulLegacyMigration = await ApplyLegacyStorageMigrationAsync();
                if (successfulLegacyMigration)
                {
                    performanceSensor?.RecordStep("Finishing Legacy Storage Migration");
                }
                else
                {
                    performanceSensor?.RecordStep("Could not finish Legacy Storage Migration");
                }
            }

            // Called again because the legacy path may have been skipped, or may have stopped
            // before starting the connection when the password step failed. A repeated call is a
            // no-op.
            StartSqliteConnection();
            bool successfulPreferencesMigration = await MigratePreferencesAsync();

            if (successfulPreferencesMigration)
            {
                performanceSensor?.RecordStep("Finishing Preferences Migration");
                _migrationFlagManager.SetPreferencesMigrated();
            }
            else
            {
                performanceSensor?.RecordStep("Could not finish Preferences Migration");
            }
        }
        catch (Exception err)
        {
            performanceSensor?.RecordStep($"Error during data migration: {err.Message}");
        }
        finally
        {
            _legacyStorageMigrationFinalizer.MarkCompleted();
            performanceSensor?.Finish();
        }
    }

    private void StartSqliteConnection()
    {
        if (_sqlConnectionStarted)
            return;

        // Only a provider that also implements IAppStartService is started. The flag is set either
        // way, so later calls return early.
        if (_sqliteConnectionProvider is IAppStartService startedSqliteConnectionProvider)
            startedSqliteConnectionProvider.Start();

        _sqlConnectionStarted = true;
    }

    private async Task<bool> ApplyLegacyStorageMigrationAsync()
    {
        // The password moves before the connection starts and before any data worker runs. If it
        // fails, no worker runs and legacy storage is kept.
        bool successfulEncryption = await _sqlitePasswordMigrationWorker.Execute();

        if (successfulEncryption)
        {
            StartSqliteConnection();

            bool successfulMigration = await MigrateLegacyStorageAsync();
            successfulEncryption = successfulEncryption && successfulMigration;
            // Legacy storage is cleared only when the password step and every data worker
            // succeeded, so any failure leaves the source data in place.
            if (successfulEncryption)
                _dataManager.ClearLegacyStorage();
        }

        return successfulEncryption;
    }

    private async Task<bool> MigrateLegacyStorageAsync()
    {
        bool success = true;
        foreach (IMigrationWorker worker in _workers)
        {
            // Every worker runs even after an earlier one fails, because each is awaited before
            // its result is combined. The method returns true only if all succeed, and also
            // returns true when there are no workers.
            bool workerSuccess = await worker.Execute();
            success = success && workerSuccess;
        }

        return success;
    }

    private async Task<bool> MigratePreferencesAsync()
    {
        bool success = true;
        foreach (IMauiPreferenceMigrationWorker worker in _preferenceWorkers)
        {
            // The same rule as for the legacy workers applies: all of them run, and the result is
            // true only if none returned false.
            bool workerSuccess = await worker.Execute();
            success = success && workerSuccess;
        }

        return success;
    }
}
