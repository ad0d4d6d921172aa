/*
 * Rewrites the hf_counter table's schema and data for version 1.5 in a single batch of SQL
 * statements: it drops two columns, moves the sampling index to native_session_end, repairs
 * self-referencing offsets and deletes rows offset against later sessions.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter
{
    public sealed class CounterTableSetMigrationV1V5 : IMigration<Contracts.Counter.Counter>
    {
        /// <summary>
        /// The blocking ExecuteNonQuery runs on a thread-pool thread, and the returned task faults
        /// if any statement throws.
        /// </summary>
        public Task MigrateAsync(SqliteConnection connection)
            => Task.Factory.StartNew(() =>
            {
                var cmd = connection.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The old index is dropped first because SQLite refuses to drop an indexed column.
                // The UPDATE gives a row whose offset points to itself the offset of the latest
                // earlier session with the same serial number, or NULL when no such row exists.
                // The DELETE then uses these updated offsets.
                cmd.CommandText = @"
DROP INDEX IF EXISTS hf_sn_sampling_fse;

ALTER TABLE hf_counter
    DROP COLUMN final_session_end;

ALTER TABLE hf_counter
    DROP COLUMN calculated_session_end;

CREATE INDEX IF NOT EXISTS hf_sn_sampling_nse ON hf_counter (serial_number, sampling_type, native_session_end);

UPDATE hf_counter
SET
    offset_counter_id = (SELECT hc.offset_counter_id
        FROM hf_counter hc
            WHERE hf_counter.session_incremental_id > hc.session_incremental_id
            AND hf_counter.serial_number = hc.serial_number
            AND hf_counter.id != hc.offset_counter_id
        ORDER BY hc.session_incremental_id DESC
        LIMIT 1)
WHERE
    offset_counter_id = id;

DELETE FROM hf_counter
WHERE id IN (
    SELECT a.id FROM hf_counter a
    INNER JOIN hf_counter b ON a.offset_counter_id = b.id
    WHERE b.session_incremental_id > a.session_incremental_id
);
            ";
                cmd.ExecuteNonQuery();
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);

        public Version TargetVersion => new Version(1, 5);
    }
}
