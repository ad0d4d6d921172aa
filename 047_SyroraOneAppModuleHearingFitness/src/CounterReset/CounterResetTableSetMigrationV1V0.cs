/*
 * Migration to schema version 1.0 that creates the hf_counterreset table, whose three last_*
 * columns can hold ids of hf_counter rows.
 */
using System.Data;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset
{
    public class CounterResetTableSetMigrationV1V0 : IMigration<Contracts.CounterReset.CounterReset>
    {
        public Version TargetVersion => new(1, 0);

        public Task MigrateAsync(SqliteConnection connection)
        {
            // The blocking ExecuteNonQuery runs on a thread-pool task, and DenyChildAttach stops
            // tasks started inside it from attaching as children.
            return Task.Factory.StartNew(() =>
            {
                var command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // IF NOT EXISTS turns a rerun into a no-op; dates and Guids are stored as TEXT.
                command.CommandText =
                    @"
CREATE TABLE IF NOT EXISTS hf_counterreset
(
    id           TEXT PRIMARY KEY,
    serial_number TEXT,
    reset_date    TEXT,
    last_daily    TEXT,
    last_monthly  TEXT,
    last_fitting  TEXT,
    FOREIGN KEY (last_daily)   REFERENCES hf_counter (id),
    FOREIGN KEY (last_monthly) REFERENCES hf_counter (id),
    FOREIGN KEY (last_fitting) REFERENCES hf_counter (id)
);
                ";

                command.ExecuteNonQuery();
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }
    }
}
