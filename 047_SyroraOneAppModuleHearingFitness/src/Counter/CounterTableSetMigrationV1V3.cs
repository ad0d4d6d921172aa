/*
 * Moves the counter tables to schema version 1.3 with one multi-statement SQLite script run on a
 * thread-pool task. It replaces session_end with native_session_end plus a virtual
 * final_session_end that falls back to calculated_session_end, so reads of final_session_end
 * follow whichever source is set. Native session ends are derived for sampling_type 0 rows from
 * each session's timestamp and the growth of its summed charge durations since the previous
 * session of the same serial number. The session-end index is then rebuilt on final_session_end.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

/// <summary>
/// Holds no state; the temporary tables the script creates stay in the connection's temp schema
/// until it closes.
/// </summary>
public class CounterTableSetMigrationV1V3 : IMigration<Contracts.Counter.Counter>
{
    public Version TargetVersion => new Version(major: 1, minor: 3);

    /// <summary>
    /// Runs on the thread pool with no cancellation, and SQL errors fault the returned task. The
    /// connection must already be open.
    /// </summary>
    public Task MigrateAsync(SqliteConnection connection) => Task.Factory.StartNew(() =>
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            // A duration counts the text before the first '.' as days and the text after it as
            // hours, minutes and seconds. For example, '1.02:00:00' gives 93600 seconds, which the
            // 'unixepoch' and '-2440587.5 days' modifiers turn into 1.0833 days. Within each
            // serial number, ordered by session_incremental_id, the native end is
            // JULIANDAY(session_timestamp) plus the session's summed durations minus the previous
            // session's sum; 2.25 against 2.0 adds 0.25 days, or six hours. IS_VALID requires a
            // changed session_timestamp and an id exactly one above the previous id; the first
            // session has no previous row and gets NULL.
            command.CommandText =
                """

                ALTER TABLE hf_counter
                    DROP COLUMN session_end;
                ALTER TABLE hf_counter
                    ADD native_session_end TEXT;
                ALTER TABLE hf_counter
                    ADD final_session_end TEXT GENERATED ALWAYS AS (COALESCE(native_session_end, calculated_session_end)) VIRTUAL;

                CREATE TEMPORARY TABLE temp_hfcounter_cts AS
                SELECT hc.id as ID, hc.offset_counter_id, hc.charge_time, hc.charge_time_idle, hc.charge_time_recovery as ctr,
                    STRFTIME('%J',
                    (
                        (SUBSTR(hc.charge_time, 0, INSTR(hc.charge_time, '.')) * 24 * 60 * 60) +
                        (STRFTIME('%H', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)) * 60 * 60) +
                        (STRFTIME('%M', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)) * 60) +
                        (STRFTIME('%f', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)))
                    ), 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_JULIAN_DAYS,
                    STRFTIME('%J',
                    (
                        (SUBSTR(hc.charge_time_idle, 0, INSTR(hc.charge_time_idle, '.')) * 24 * 60 * 60) +
                        (STRFTIME('%H', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)) * 60 * 60) +
                        (STRFTIME('%M', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)) * 60) +
                        (STRFTIME('%f', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)))
                    ), 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_IDLE_JULIAN_DAYS,
                    STRFTIME('%J',
                    (
                        (SUBSTR(hc.charge_time_recovery, 0, INSTR(hc.charge_time_recovery, '.')) * 24 * 60 * 60) +
                        (STRFTIME('%H', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)) * 60 * 60) +
                        (STRFTIME('%M', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)) * 60) +
                        (STRFTIME('%f', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)))
                    ), 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_RECOVERY_JULIAN_DAYS,
                    hc.offset_applied
                FROM hf_counter hc;

                CREATE TEMPORARY TABLE temp_hfcounter_deltas AS
                SELECT hc.serial_number AS SN, hc.session_incremental_id AS SID,
                    JULIANDAY(session_timestamp) +
                    (SELECT CHARGE_TIME_JULIAN_DAYS + CHARGE_TIME_IDLE_JULIAN_DAYS + CHARGE_TIME_RECOVERY_JULIAN_DAYS FROM temp_hfcounter_cts CTS WHERE hc.id = CTS.id) -
                    LAG((SELECT CHARGE_TIME_JULIAN_DAYS + CHARGE_TIME_IDLE_JULIAN_DAYS + CHARGE_TIME_RECOVERY_JULIAN_DAYS FROM temp_hfcounter_cts CTS WHERE hc.id = CTS.id), 1) OVER (
                        PARTITION BY serial_number
                        ORDER BY hc.session_incremental_id ASC
                    ) AS NATIVE_SESSION_TIMESTAMP_JULIAN,
                    COALESCE (session_timestamp, 'ts1') != COALESCE (LAG(session_timestamp, 1) OVER (
                        PARTITION BY serial_number
                        ORDER BY hc.session_incremental_id ASC
                    ), 'ts2') AND (hc.session_incremental_id - 1 = LAG(session_incremental_id, 1) OVER (
                        PARTITION BY serial_number
                        ORDER BY hc.session_incremental_id ASC
                    )) AS IS_VALID
                FROM hf_counter hc
                LEFT JOIN temp_hfcounter_cts cts ON hc.id = cts.id
                WHERE hc.sampling_type = 0;

                UPDATE hf_counter
                SET
                    native_session_end = (SELECT IIF(IS_VALID, STRFTIME('%Y-%m-%d %H:%M:%S+00:00', NATIVE_SESSION_TIMESTAMP_JULIAN), NULL)
                        FROM temp_hfcounter_deltas DTS WHERE hf_counter.serial_number = DTS.SN AND hf_counter.session_incremental_id = DTS.SID);

                DROP INDEX IF EXISTS hf_sn_sampling_cse;
                CREATE INDEX IF NOT EXISTS hf_sn_sampling_fse ON hf_counter (serial_number, sampling_type, final_session_end);
                            
                """;
            // In the final UPDATE the scalar subquery matches on serial number and session id
            // only. Rows with no sampling_type 0 entry carrying the same pair receive NULL.
            command.ExecuteNonQuery();
        },
        CancellationToken.None,
        TaskCreationOptions.DenyChildAttach,
        TaskScheduler.Default);
}
