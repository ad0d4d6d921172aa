/*
 * Creates version 1.0 of the counter schema as one multi-statement SQL script run on the thread
 * pool. Each hf_counter row holds the serial number, retrieval date, sampling type and session
 * data. It links to one row in each of seven detail tables through its *_id columns, which are
 * foreign keys to each detail table's TEXT id. The hf_sn_sampling index covers lookups by serial
 * number together with sampling type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

public class CounterTableSetMigrationV1V0 : IMigration<Contracts.Counter.Counter>
{
    /// <summary>
    /// The hf_counter table created at version 1.0 is the one that the 1.1 migration later alters.
    /// </summary>
    public Version TargetVersion => new(1, 0);

    public Task MigrateAsync(SqliteConnection connection)
    {
        // StartNew with DenyChildAttach and TaskScheduler.Default runs the synchronous
        // ExecuteNonQuery on a thread-pool thread rather than on the current scheduler.
        // CancellationToken.None means the work cannot be cancelled before it starts.
        return Task.Factory.StartNew(() =>
        {
            var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            // Microsoft.Data.Sqlite executes the statements in this text one after another. The
            // two grid tables have nine cells, three level values by three snr values. Volume
            // offset and program usage have twelve cells, four programs by three levels. Usage
            // durations has seven INTEGER buckets, and every other bucket column is TEXT.
            command.CommandText =
                """

CREATE TABLE IF NOT EXISTS hf_counter_own_voice
(
    id                      TEXT PRIMARY KEY,
    level_low_snr_low       TEXT,
    level_low_snr_medium    TEXT,
    level_low_snr_high      TEXT,
    level_medium_snr_low    TEXT,
    level_medium_snr_medium TEXT,
    level_medium_snr_high   TEXT,
    level_high_snr_low      TEXT,
    level_high_snr_medium   TEXT,
    level_high_snr_high     TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter_environment
(
    id                      TEXT PRIMARY KEY,
    level_low_snr_low       TEXT,
    level_low_snr_medium    TEXT,
    level_low_snr_high      TEXT,
    level_medium_snr_low    TEXT,
    level_medium_snr_medium TEXT,
    level_medium_snr_high   TEXT,
    level_high_snr_low      TEXT,
    level_high_snr_medium   TEXT,
    level_high_snr_high     TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter_usage_durations
(
    id                  TEXT PRIMARY KEY,
    less_than_05_hours  INTEGER,
    from_05_to_2_hours  INTEGER,
    from_2_to_4_hours   INTEGER,
    from_4_to_8_hours   INTEGER,
    from_8_to_12_hours  INTEGER,
    from_12_to_20_hours INTEGER,
    more_than_20_hours  INTEGER
);

CREATE TABLE IF NOT EXISTS hf_counter_volume_offset
(
    id                     TEXT PRIMARY KEY,
    program_1_level_low    TEXT,
    program_1_level_medium TEXT,
    program_1_level_high   TEXT,
    program_2_level_low    TEXT,
    program_2_level_medium TEXT,
    program_2_level_high   TEXT,
    program_3_level_low    TEXT,
    program_3_level_medium TEXT,
    program_3_level_high   TEXT,
    program_4_level_low    TEXT,
    program_4_level_medium TEXT,
    program_4_level_high   TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter_streaming_usage
(
    id               TEXT PRIMARY KEY,
    oble_analog      TEXT,
    oble_mic_partner TEXT,
    oble_mic_table   TEXT,
    oble_tv          TEXT,
    oble_bt_phone    TEXT,
    oble_bt_music    TEXT,
    able_one_way     TEXT,
    able_two_way     TEXT,
    asha_one_way     TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter_program_usage
(
    id                     TEXT PRIMARY KEY,
    program_1_level_low    TEXT,
    program_1_level_medium TEXT,
    program_1_level_high   TEXT,
    program_2_level_low    TEXT,
    program_2_level_medium TEXT,
    program_2_level_high   TEXT,
    program_3_level_low    TEXT,
    program_3_level_medium TEXT,
    program_3_level_high   TEXT,
    program_4_level_low    TEXT,
    program_4_level_medium TEXT,
    program_4_level_high   TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter_ofbm_attenuation
(
    id               TEXT PRIMARY KEY,
    from_01_to_03_db TEXT,
    from_03_to_06_db TEXT,
    more_than_06_db  TEXT
);

CREATE TABLE IF NOT EXISTS hf_counter
(
    id                     TEXT PRIMARY KEY,
    serial_number          TEXT    NOT NULL,
    retrieval_date         TEXT    NOT NULL,
    sampling_type          INTEGER NOT NULL,
    session_incremental_id INTEGER,
    charge_time            TEXT,
    charge_time_recovery   TEXT,
    power_off_counter      INTEGER,
    on_time                TEXT,
    charge_time_idle       TEXT,
    own_voice_id           TEXT,
    environment_id         TEXT,
    usage_durations_id     TEXT,
    volume_offset_id       TEXT,
    streaming_usage_id     TEXT,
    program_usage_id       TEXT,
    ofbm_attenuation_id    TEXT,
    session_timestamp      TEXT,
    FOREIGN KEY (own_voice_id) REFERENCES hf_counter_own_voice (id),
    FOREIGN KEY (environment_id) REFERENCES hf_counter_environment (id),
    FOREIGN KEY (usage_durations_id) REFERENCES hf_counter_usage_durations (id),
    FOREIGN KEY (volume_offset_id) REFERENCES hf_counter_volume_offset (id),
    FOREIGN KEY (streaming_usage_id) REFERENCES hf_counter_streaming_usage (id),
    FOREIGN KEY (program_usage_id) REFERENCES hf_counter_program_usage (id),
    FOREIGN KEY (ofbm_attenuation_id) REFERENCES hf_counter_ofbm_attenuation (id)
);

CREATE INDEX hf_sn_sampling ON hf_counter (serial_number, sampling_type);
""";
            // A SqliteException from any statement surfaces as a fault of the returned task.
            command.ExecuteNonQuery();
        }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
    }
}
