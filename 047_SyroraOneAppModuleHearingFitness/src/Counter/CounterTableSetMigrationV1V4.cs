/*
 * Moves the counter tables to schema version 1.4 with a DDL-only SQLite script run on a
 * thread-pool task. The script adds max_read_time_error, read_time_error_restriction, wear_time
 * and interrupted_by_fitting_session to hf_counter, and creates three detail tables that new
 * nullable hf_counter columns reference by TEXT id.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

public class CounterTableSetMigrationV1V4 : IMigration<Contracts.Counter.Counter>
{
    public Version TargetVersion => new Version(major: 1, minor: 4);

    public Task MigrateAsync(SqliteConnection connection) => Task.Factory.StartNew(() =>
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            // Existing rows take the column defaults: '00:15:00', '00:00:00', and 0 for
            // interrupted_by_fitting_session. wear_time and the three reference ids stay NULL.
            // SQLite accepts the NOT NULL column only because it has a non-null default. The
            // detail tables use IF NOT EXISTS but the ALTER TABLE statements do not, so running
            // the script on a table that already has max_read_time_error fails at the first
            // statement.
            command.CommandText =
                """

                ALTER TABLE hf_counter
                    ADD max_read_time_error TEXT DEFAULT '00:15:00';

                ALTER TABLE hf_counter
                    ADD read_time_error_restriction TEXT DEFAULT '00:00:00';

                ALTER TABLE hf_counter
                    ADD wear_time TEXT;

                CREATE TABLE IF NOT EXISTS hf_counter_power_mgt_status
                (
                    id              TEXT PRIMARY KEY,
                    battery_status  INTEGER,
                    power_status    INTEGER,
                    charging_status INTEGER
                );

                CREATE TABLE IF NOT EXISTS hf_counter_sensor_fused_audiology
                (
                    id                           TEXT PRIMARY KEY,
                    focus_mode                   TEXT,
                    awareness_mode               TEXT
                );

                CREATE TABLE IF NOT EXISTS hf_counter_primary_app_version
                (
                    id       TEXT PRIMARY KEY,
                    major    INTEGER,
                    minor    INTEGER,
                    revision INTEGER
                );

                ALTER TABLE hf_counter
                    ADD power_mgt_status_id TEXT REFERENCES hf_counter_power_mgt_status(id);

                ALTER TABLE hf_counter
                    ADD sensor_fused_audiology_id TEXT REFERENCES hf_counter_sensor_fused_audiology(id);

                ALTER TABLE hf_counter
                    ADD primary_app_version_id TEXT REFERENCES hf_counter_primary_app_version(id);

                ALTER TABLE hf_counter
                    ADD interrupted_by_fitting_session INTEGER NOT NULL DEFAULT 0;
                            
                """;
            // Errors fault the returned task rather than throwing here, and the connection must be
            // open before this call.
            command.ExecuteNonQuery();
        },
        CancellationToken.None,
        TaskCreationOptions.DenyChildAttach,
        TaskScheduler.Default);
}
