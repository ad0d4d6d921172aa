/*
 * Upgrades the counter schema to 1.1 by adding session-end and offset columns plus two indexes to
 * hf_counter, again as one script run on the thread pool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

public class CounterTableSetMigrationV1V1 : IMigration<Contracts.Counter.Counter>
{
    public Version TargetVersion => new(1, 1);

    public Task MigrateAsync(SqliteConnection connection)
    {
        return Task.Factory.StartNew(() =>
        {
            var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            // session_end is computed on read: it is session_timestamp, or calculated_session_end
            // when that is NULL. It must be VIRTUAL because SQLite's ALTER TABLE cannot add STORED
            // generated columns. Adding the NOT NULL offset_applied requires a default, so
            // existing rows get 1.
            command.CommandText =
                """

ALTER TABLE hf_counter
    ADD calculated_session_end TEXT;
ALTER TABLE hf_counter
    ADD session_end TEXT GENERATED ALWAYS AS (COALESCE(session_timestamp, calculated_session_end)) VIRTUAL;
CREATE INDEX hf_sn_sampling_se ON hf_counter (serial_number, sampling_type, session_end);
CREATE INDEX hf_sn_sampling_sid ON hf_counter (serial_number, sampling_type, session_incremental_id);

ALTER TABLE hf_counter
    ADD offset_counter_id TEXT REFERENCES hf_counter(id);
ALTER TABLE hf_counter
    ADD offset_applied INTEGER NOT NULL DEFAULT 1;
""";
            command.ExecuteNonQuery();
        }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
    }
}
