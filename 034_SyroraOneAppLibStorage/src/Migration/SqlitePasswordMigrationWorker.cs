/*
 * Copies the SQLite database password from legacy secure storage into the current secure storage
 * under the same key.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Storage.Migration;

internal sealed class SqlitePasswordMigrationWorker : ISqlitePasswordMigrationWorker, IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IMauiSecureStorageDataWriter _dataWriter;

    private const string SqlitePasswordKey = "oneapp_sqlite_pk";

    public SqlitePasswordMigrationWorker(ILegacyDataManager dataManager, IMauiSecureStorageDataWriter dataWriter)
    {
        _dataManager = dataManager;
        _dataWriter = dataWriter;
    }

    public async Task<bool> Execute()
    {
        var sqlitePassword = await _dataManager.ReadFromLegacyStorage(SqlitePasswordKey);
        // Legacy reads give an empty string when the key is absent, so a blank result means there
        // is nothing to move and counts as success. Otherwise the result is whatever the writer
        // reports.
        if (!string.IsNullOrWhiteSpace(sqlitePassword))
        {
            return await _dataWriter.Save(SqlitePasswordKey, sqlitePassword);
        }
        return true;
    }
}
