/*
 * Creates the key/value table at version 1.0.0.0. The KeySerializedValue<IStoreable> type argument
 * ties it to KeyValueTableSetDescription.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class KeyValueTableMigrationV1V0 : IMigration<KeySerializedValue<IStoreable>>
{
    public Version TargetVersion => new (1, 0, 0, 0);
    
    public Task MigrateAsync(SqliteConnection connection)
    {
        return Task.Factory.StartNew(() =>
        {
            var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            // The composite primary key on key and type_name lets KeyValueRepository reject a
            // second insert of the same Guid for one type. IF NOT EXISTS leaves an existing table
            // alone.
            command.CommandText = """
                                  CREATE TABLE IF NOT EXISTS key_serialized_value (key TEXT, type_name TEXT, serialized_value TEXT, PRIMARY KEY (key, type_name));
                                  """;
            command.ExecuteNonQuery();
        }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
    }
}
