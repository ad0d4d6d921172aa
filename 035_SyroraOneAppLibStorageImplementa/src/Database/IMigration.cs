/*
 * Contract for one storeable type: a target version plus an asynchronous step run against a SQLite
 * connection.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

public interface IMigration<out T>
    where T: IStoreable
{
    Version TargetVersion { get; }

    Task MigrateAsync(SqliteConnection connection);
}
