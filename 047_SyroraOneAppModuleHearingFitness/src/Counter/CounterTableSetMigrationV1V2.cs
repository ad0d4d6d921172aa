/*
 * Brings the counter tables to schema version 1.2 by running one multi-statement SQLite script on
 * a thread-pool task. The script first drops duplicate hf_counter rows, keeping only the row with
 * the latest retrieval_date for each session_incremental_id, serial_number and sampling_type, and
 * deletes the rows those duplicates point to in the seven hf_counter_* detail tables. It then
 * turns charge_time, charge_time_idle and charge_time_recovery into fractional day counts,
 * subtracts offset chains for rows marked offset_applied, writes the results back as text and
 * swaps the session-end index.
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
/// Keeps no state of its own; all work happens inside the SQL script, and the temporary tables it
/// creates live in the connection's temp schema until that connection closes.
/// </summary>
public class CounterTableSetMigrationV1V2 : IMigration<Contracts.Counter.Counter>
{
    /// <summary>
    /// Returns a new Version(1, 2) on every read; System.Version compares by value, so each
    /// instance equals the others.
    /// </summary>
    public Version TargetVersion => new Version(major: 1, minor: 2);

    /// <summary>
    /// Runs the synchronous ExecuteNonQuery as a task on the default thread-pool scheduler.
    /// DenyChildAttach keeps tasks started inside it from attaching, and CancellationToken.None
    /// means the work cannot be cancelled once queued. A SQL error does not throw here; it faults
    /// the returned task, so the caller only sees it by awaiting.
    /// </summary>
    public Task MigrateAsync(SqliteConnection connection) => Task.Factory.StartNew(() =>
        {
            // The connection must already be open, because ExecuteNonQuery throws otherwise. No
            // transaction is started here, so unless the caller holds one, statements that
            // finished before a failing one stay applied.
            SqliteCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            // The dedup temp table is filled before any DELETE, so the detail ids survive removal
            // of their parent rows; when rows in a group tie on the latest retrieval_date, LIMIT 1
            // keeps just one. In each duration, the text before the first '.' counts as days and
            // STRFTIME reads the rest as hours, minutes and seconds; a value with no '.' gives 0
            // days. The summed seconds are multiplied by 60, then '%J' with 'unixepoch' and
            // '-2440587.5 days' turns seconds into days, e.g. 86400 becomes 1.0.
            command.CommandText =
                """

                                CREATE TEMPORARY TABLE temp_hfcounter_to_delete AS
                                SELECT id, own_voice_id, environment_id, usage_durations_id, volume_offset_id, streaming_usage_id, program_usage_id, ofbm_attenuation_id
                                FROM (
                                SELECT a.*
                                FROM hf_counter a
                                WHERE id NOT IN (SELECT id FROM hf_counter b WHERE b.session_incremental_id = a.session_incremental_id AND b.serial_number = a.serial_number AND b.sampling_type = a.sampling_type ORDER BY DATETIME(b.retrieval_date) DESC LIMIT 1)
                                );

                                DELETE
                                FROM hf_counter
                                WHERE id IN (SELECT id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_own_voice
                                WHERE id IN (SELECT own_voice_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_environment
                                WHERE id IN (SELECT environment_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_usage_durations
                                WHERE id IN (SELECT usage_durations_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_volume_offset
                                WHERE id IN (SELECT volume_offset_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_streaming_usage
                                WHERE id IN (SELECT streaming_usage_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_program_usage
                                WHERE id IN (SELECT program_usage_id FROM temp_hfcounter_to_delete);

                                DELETE
                                FROM hf_counter_ofbm_attenuation
                                WHERE id IN (SELECT ofbm_attenuation_id FROM temp_hfcounter_to_delete);

                                CREATE TEMPORARY TABLE temp_hfcounter_julian_cts AS
                                SELECT hc.id as ID, hc.offset_counter_id, hc.charge_time, hc.charge_time_idle, hc.charge_time_recovery as ctr,
                                    STRFTIME('%J',
                                    (
                                        (SUBSTR(hc.charge_time, 0, INSTR(hc.charge_time, '.')) * 24 * 60 * 60) +
                                        (STRFTIME('%H', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)) * 60 * 60) +
                                        (STRFTIME('%M', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)) * 60) +
                                        (STRFTIME('%f', SUBSTR(hc.charge_time, INSTR(hc.charge_time, '.') + 1)))
                                    ) * 60, 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_JULIAN_DAYS,
                                    STRFTIME('%J',
                                    (
                                        (SUBSTR(hc.charge_time_idle, 0, INSTR(hc.charge_time_idle, '.')) * 24 * 60 * 60) +
                                        (STRFTIME('%H', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)) * 60 * 60) +
                                        (STRFTIME('%M', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)) * 60) +
                                        (STRFTIME('%f', SUBSTR(hc.charge_time_idle, INSTR(hc.charge_time_idle, '.') + 1)))
                                    ) * 60, 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_IDLE_JULIAN_DAYS,
                                    STRFTIME('%J',
                                    (
                                        (SUBSTR(hc.charge_time_recovery, 0, INSTR(hc.charge_time_recovery, '.')) * 24 * 60 * 60) +
                                        (STRFTIME('%H', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)) * 60 * 60) +
                                        (STRFTIME('%M', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)) * 60) +
                                        (STRFTIME('%f', SUBSTR(hc.charge_time_recovery, INSTR(hc.charge_time_recovery, '.') + 1)))
                                    ) * 60, 'unixepoch', '-2440587.5 days') AS CHARGE_TIME_RECOVERY_JULIAN_DAYS,
                                    hc.offset_applied
                                FROM hf_counter hc;

                                WITH RECURSIVE cte(id, CHARGE_TIME_JULIAN_DAYS, CHARGE_TIME_IDLE_JULIAN_DAYS, CHARGE_TIME_RECOVERY_JULIAN_DAYS, offset_counter_id) AS(
                                    SELECT id, CHARGE_TIME_JULIAN_DAYS, CHARGE_TIME_IDLE_JULIAN_DAYS, CHARGE_TIME_RECOVERY_JULIAN_DAYS, offset_counter_id
                                    FROM temp_hfcounter_julian_cts
                                    WHERE offset_applied = 1
                                UNION ALL
                                    SELECT c.id,
                                        IIF(CAST(c.CHARGE_TIME_JULIAN_DAYS AS decimal) - CAST(cts.CHARGE_TIME_JULIAN_DAYS AS decimal) < 0, 0,
                                            CAST(c.CHARGE_TIME_JULIAN_DAYS AS decimal) - CAST(cts.CHARGE_TIME_JULIAN_DAYS AS decimal)),
                                        IIF(CAST(c.CHARGE_TIME_IDLE_JULIAN_DAYS AS decimal) -  CAST(cts.CHARGE_TIME_IDLE_JULIAN_DAYS AS decimal) < 0, 0,
                                            CAST(c.CHARGE_TIME_IDLE_JULIAN_DAYS AS decimal) -  CAST(cts.CHARGE_TIME_IDLE_JULIAN_DAYS AS decimal)),
                                        IIF(CAST(c.CHARGE_TIME_RECOVERY_JULIAN_DAYS AS decimal) -  CAST(cts.CHARGE_TIME_RECOVERY_JULIAN_DAYS AS decimal) < 0, 0,
                                            CAST(c.CHARGE_TIME_RECOVERY_JULIAN_DAYS AS decimal) -  CAST(cts.CHARGE_TIME_RECOVERY_JULIAN_DAYS AS decimal)),
                                        cts.offset_counter_id
                                    FROM cte c
                                    JOIN temp_hfcounter_julian_cts cts ON c.offset_counter_id = cts.id
                                    ORDER BY 1
                                )
                                UPDATE temp_hfcounter_julian_cts
                                SET
                                    CHARGE_TIME_JULIAN_DAYS = cte.CHARGE_TIME_JULIAN_DAYS,
                                    CHARGE_TIME_IDLE_JULIAN_DAYS = cte.CHARGE_TIME_IDLE_JULIAN_DAYS,
                                    CHARGE_TIME_RECOVERY_JULIAN_DAYS = cte.CHARGE_TIME_RECOVERY_JULIAN_DAYS
                                FROM cte
                                WHERE temp_hfcounter_julian_cts.id = cte.id AND cte.offset_counter_id IS NULL;

                                UPDATE hf_counter
                                SET
                                    charge_time = (SELECT IIF((CTS.CHARGE_TIME_JULIAN_DAYS + 0 >= 1.0),
                                        SUBSTR(CTS.CHARGE_TIME_JULIAN_DAYS, 0, INSTR(CTS.CHARGE_TIME_JULIAN_DAYS, '.')) || STRFTIME('.%H:%M:%S', CTS.CHARGE_TIME_JULIAN_DAYS + 0.5),
                                        STRFTIME('%H:%M:%S', CTS.CHARGE_TIME_JULIAN_DAYS + 0.5)) FROM temp_hfcounter_julian_cts CTS WHERE hf_counter.id = CTS.id),
                                    charge_time_idle = (SELECT IIF((CTS.CHARGE_TIME_IDLE_JULIAN_DAYS + 0 >= 1.0),
                                        SUBSTR(CTS.CHARGE_TIME_IDLE_JULIAN_DAYS, 0, INSTR(CTS.CHARGE_TIME_IDLE_JULIAN_DAYS, '.')) || STRFTIME('.%H:%M:%S', CTS.CHARGE_TIME_IDLE_JULIAN_DAYS + 0.5),
                                        STRFTIME('%H:%M:%S', CTS.CHARGE_TIME_IDLE_JULIAN_DAYS + 0.5)) FROM temp_hfcounter_julian_cts CTS WHERE hf_counter.id = CTS.id),
                                    charge_time_recovery = (SELECT IIF((CTS.CHARGE_TIME_RECOVERY_JULIAN_DAYS + 0 >= 1.0),
                                        SUBSTR(CTS.CHARGE_TIME_RECOVERY_JULIAN_DAYS, 0, INSTR(CTS.CHARGE_TIME_RECOVERY_JULIAN_DAYS, '.')) || STRFTIME('.%H:%M:%S', CTS.CHARGE_TIME_RECOVERY_JULIAN_DAYS + 0.5),
                                        STRFTIME('%H:%M:%S', CTS.CHARGE_TIME_RECOVERY_JULIAN_DAYS + 0.5)) FROM temp_hfcounter_julian_cts CTS WHERE hf_counter.id = CTS.id);

                                DROP INDEX IF EXISTS hf_sn_sampling_se;
                                CREATE INDEX IF NOT EXISTS hf_sn_sampling_cse ON hf_counter (serial_number, sampling_type, calculated_session_end);

                                """;
            // The recursive CTE starts at each offset_applied = 1 row and follows
            // offset_counter_id, subtracting the linked row's day counts and clamping negative
            // results to 0. Only the chain's last result, where offset_counter_id is NULL, is
            // written. For example, A = 5.0 linked to B = 2.0 with no further link gives A = 3.0.
            // When the days are written back as text, adding 0.5 moves the Julian noon origin to
            // midnight, so 1.25 becomes '1.06:00:00' and 0.25 becomes '06:00:00'.
            command.ExecuteNonQuery();
        },
        CancellationToken.None,
        TaskCreationOptions.DenyChildAttach,
        TaskScheduler.Default);
}
