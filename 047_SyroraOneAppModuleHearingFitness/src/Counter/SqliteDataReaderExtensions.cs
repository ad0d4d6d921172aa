/*
 * Turns the current row of a SqliteDataReader into counter contract objects, looking up every
 * column by the name that IAliasProvider.AliasColumnName returns for a table and column pair.
 * ReadCounter reads the scalar hf_counter columns and calls one Read… helper per related table for
 * each nested group. ReadSessionable reads only the hf_counter columns and leaves every group
 * null. Each group helper returns null when none of its columns holds a value, and otherwise
 * builds the group with nulls in its missing parts. None of the helpers moves the reader, so they
 * all read the same row, and only the two top-level methods catch exceptions.
 */
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Microsoft.Data.Sqlite;
using System.Data;
using Environment = Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.Environment;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

/// <summary>
/// Extension methods reading counter-related entities from a <see cref="SqliteDataReader"/>.
/// </summary>
internal static class SqliteDataReaderExtensions
{
    /// <summary>
    /// Reads a <see cref="Contracts.Counter.Counter"/> with all its measurement groups from the current row.
    /// Returns <c>null</c> on any failure.
    /// </summary>
    public static Contracts.Counter.Counter? ReadCounter(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // The catch below has no exception filter. Any exception from the scalar getters, the enum
        // cast or any nested Read… helper ends the whole read with null, not a partly built
        // counter.
        try
        {
            // The name Counter alone would bind to the enclosing Storage.Counter namespace, so the
            // record is qualified through Contracts. The first ten arguments are positional and
            // the rest are named. Each group helper runs in argument order against the same row,
            // and its null result is passed straight through as an absent group.
            return new Contracts.Counter.Counter(
                reader.GetGuid(aliasProvider.AliasColumnName("hf_counter", "id")),
                reader.GetString(aliasProvider.AliasColumnName("hf_counter", "serial_number")),
                reader.GetDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "retrieval_date")),
                (SamplingType)reader.GetInt32(aliasProvider.AliasColumnName("hf_counter", "sampling_type")),
                reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter", "session_incremental_id")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time_recovery")),
                reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter", "power_off_counter")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "on_time")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time_idle")),
                OwnVoice: reader.ReadOwnVoice(aliasProvider),
                Environment: reader.ReadEnvironment(aliasProvider),
                UsageDurations: reader.ReadUsageDurations(aliasProvider),
                VolumeOffset: reader.ReadVolumeOffsets(aliasProvider),
                StreamingUsage: reader.ReadStreamingUsage(aliasProvider),
                ProgramUsage: reader.ReadProgramUsage(aliasProvider),
                OfbmAttenuation: reader.ReadOfbmAttenuation(aliasProvider),
                SessionTimestamp: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "session_timestamp")),
                PowerMgtStatus: reader.ReadPowerMgtStatus(aliasProvider),
                SensorFusedAudiology: reader.ReadSensorFusedAudiology(aliasProvider),
                WearTime: reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "wear_time")),
                PrimaryAppVersion: reader.ReadPrimaryAppVersion(aliasProvider),
                NativeSessionEnd: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "native_session_end")),
                CalculatedSessionEnd: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "calculated_session_end")),
                MaxReadTimeError: reader.GetTimeSpan(aliasProvider.AliasColumnName("hf_counter", "max_read_time_error")),
                ReadTimeErrorRestriction: reader.GetTimeSpan(aliasProvider.AliasColumnName("hf_counter", "read_time_error_restriction")),
                OffsetCounterId: reader.GetNullableGuid(aliasProvider.AliasColumnName("hf_counter", "offset_counter_id")),
                OffsetApplied: reader.GetBoolean(aliasProvider.AliasColumnName("hf_counter", "offset_applied")),
                InterruptedByFittingSession: reader.GetBoolean(aliasProvider.AliasColumnName("hf_counter", "interrupted_by_fitting_session"))
            );
        }
        catch
        {
            // Callers cannot tell a missing column from a malformed value here. For example, a
            // null retrieval_date read through the non-nullable GetDateTimeOffset, or an unknown
            // alias, both give null.
            return null;
        }
    }

    /// <summary>
    /// Reads the counter fields of the current row, without any of the measurement groups,
    /// into a <c>Counter</c>. Returns <c>null</c> on failure.
    /// </summary>
    public static ISessionable? ReadSessionable(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // This path looks up no column from the group tables, so a query that selects only
        // hf_counter columns is enough. It still needs every hf_counter column that ReadCounter
        // reads, including the non-nullable max_read_time_error, read_time_error_restriction,
        // offset_applied and interrupted_by_fitting_session.
        try
        {
            // The full Counter record is built but returned as ISessionable. Every group slot is
            // set to null whatever the database holds, so a caller cannot tell an empty group from
            // one that was not read.
            return new Contracts.Counter.Counter(
                reader.GetGuid(aliasProvider.AliasColumnName("hf_counter", "id")),
                reader.GetString(aliasProvider.AliasColumnName("hf_counter", "serial_number")),
                reader.GetDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "retrieval_date")),
                (SamplingType)reader.GetInt32(aliasProvider.AliasColumnName("hf_counter", "sampling_type")),
                reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter", "session_incremental_id")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time_recovery")),
                reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter", "power_off_counter")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "on_time")),
                reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "charge_time_idle")),
                OwnVoice: null,
                Environment: null,
                UsageDurations: null,
                VolumeOffset: null,
                StreamingUsage: null,
                ProgramUsage: null,
                OfbmAttenuation: null,
                SessionTimestamp: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "session_timestamp")),
                PowerMgtStatus: null,
                SensorFusedAudiology: null,
                WearTime: reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter", "wear_time")),
                PrimaryAppVersion: null,
                NativeSessionEnd: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "native_session_end")),
                CalculatedSessionEnd: reader.GetNullableDateTimeOffset(aliasProvider.AliasColumnName("hf_counter", "calculated_session_end")),
                MaxReadTimeError: reader.GetTimeSpan(aliasProvider.AliasColumnName("hf_counter", "max_read_time_error")),
                ReadTimeErrorRestriction: reader.GetTimeSpan(aliasProvider.AliasColumnName("hf_counter", "read_time_error_restriction")),
                OffsetCounterId: reader.GetNullableGuid(aliasProvider.AliasColumnName("hf_counter", "offset_counter_id")),
                OffsetApplied: reader.GetBoolean(aliasProvider.AliasColumnName("hf_counter", "offset_applied")),
                InterruptedByFittingSession: reader.GetBoolean(aliasProvider.AliasColumnName("hf_counter", "interrupted_by_fitting_session"))
            );
        }
        catch
        {
            // As in ReadCounter, every exception becomes a null result.
            return null;
        }
    }

    /// <summary>
    /// Reads an optional <see cref="OwnVoice"/> (including its three SNR levels) from the current row.
    /// Returns <c>null</c> when all three levels are absent.
    /// </summary>
    public static OwnVoice? ReadOwnVoice(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // The same helper is called three times with a different triple of column names. Each
        // triple pairs one level with its low, medium and high SNR columns in the
        // hf_counter_own_voice table.
        var lowLevel = reader.ReadOwnVoiceLevel(aliasProvider, "level_low_snr_low", "level_low_snr_medium", "level_low_snr_high");
        var mediumLevel = reader.ReadOwnVoiceLevel(aliasProvider, "level_medium_snr_low", "level_medium_snr_medium", "level_medium_snr_high");
        var highLevel = reader.ReadOwnVoiceLevel(aliasProvider, "level_high_snr_low", "level_high_snr_medium", "level_high_snr_high");

        // A level is null only when all three of its SNR columns are empty, so OwnVoice is null
        // only when all nine columns are empty. If only level_medium_snr_high has a value x, the
        // result is OwnVoice(null, OwnVoiceLevel(null, null, x), null).
        return lowLevel == null && mediumLevel is null && highLevel is null
            ? null
            : new OwnVoice(lowLevel, mediumLevel, highLevel);
    }

    /// <summary>
    /// Reads one own voice level from the current row using the supplied SNR column names.
    /// Returns <c>null</c> when all three values are absent.
    /// </summary>
    public static OwnVoiceLevel? ReadOwnVoiceLevel(this SqliteDataReader reader, IAliasProvider aliasProvider, string snrLowName, string snrMediumName, string snrHighName)
    {
        // The local names say low level, but the three variables hold whichever level's columns
        // the caller passed. The table is fixed to hf_counter_own_voice, and only the column names
        // vary.
        var levelLowSnrLow = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_own_voice", snrLowName));
        var levelLowSnrMedium = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_own_voice", snrMediumName));
        var levelLowSnrHigh = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_own_voice", snrHighName));

        // The values keep their order low, medium, high SNR in the constructor. Any one value
        // being present is enough to build the level, and the other two stay null.
        return !levelLowSnrLow.HasValue && !levelLowSnrMedium.HasValue && !levelLowSnrHigh.HasValue
            ? null
            : new OwnVoiceLevel(levelLowSnrLow, levelLowSnrMedium, levelLowSnrHigh);
    }

    /// <summary>
    /// Reads an optional <see cref="Environment"/> (including its three SNR levels) from the current row.
    /// Returns <c>null</c> when all three levels are absent.
    /// </summary>
    public static Environment? ReadEnvironment(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // These are the same nine column names as the own voice group, but ReadEnvironmentLevel
        // looks them up under hf_counter_environment, so the two groups never share columns.
        var lowLevel = reader.ReadEnvironmentLevel(aliasProvider, "level_low_snr_low", "level_low_snr_medium", "level_low_snr_high");
        var mediumLevel = reader.ReadEnvironmentLevel(aliasProvider, "level_medium_snr_low", "level_medium_snr_medium", "level_medium_snr_high");
        var highLevel = reader.ReadEnvironmentLevel(aliasProvider, "level_high_snr_low", "level_high_snr_medium", "level_high_snr_high");

        // The result is null only when all three levels are null, which means all nine environment
        // columns are empty. Otherwise absent levels stay null inside the Environment.
        return lowLevel == null && mediumLevel is null && highLevel is null
            ? null
            : new Environment(lowLevel, mediumLevel, highLevel);
    }

    /// <summary>
    /// Reads an optional <see cref="EnvironmentLevel"/> from the current row using the supplied SNR column names.
    /// Returns <c>null</c> when all three values are absent.
    /// </summary>
    public static EnvironmentLevel? ReadEnvironmentLevel(this SqliteDataReader reader, IAliasProvider aliasProvider, string snrLowName, string snrMediumName, string snrHighName)
    {
        // As in ReadOwnVoiceLevel, the variable names say low level whatever level's columns were
        // passed in. The table here is hf_counter_environment.
        var levelLowSnrLow = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_environment", snrLowName));
        var levelLowSnrMedium = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_environment", snrMediumName));
        var levelLowSnrHigh = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_environment", snrHighName));

        // Any single present value makes a non-null EnvironmentLevel, with nulls in the other
        // slots.
        return !levelLowSnrLow.HasValue && !levelLowSnrMedium.HasValue && !levelLowSnrHigh.HasValue
            ? null
            : new EnvironmentLevel(levelLowSnrLow, levelLowSnrMedium, levelLowSnrHigh);
    }

    /// <summary>
    /// Reads an optional <see cref="UsageDurations"/> from the current row.
    /// Returns <c>null</c> when all seven duration values are absent.
    /// </summary>
    public static UsageDurations? ReadUsageDurations(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // These seven integer columns of hf_counter_usage_durations are read as nullable Int32,
        // unlike the TimeSpan values of the other usage groups. Any exception from the getter,
        // such as a value that does not fit, propagates to the caller.
        var lessThan05Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "less_than_05_hours"));
        var from05To2Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "from_05_to_2_hours"));
        var from2To4Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "from_2_to_4_hours"));
        var from4To8Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "from_4_to_8_hours"));
        var from8To12Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "from_8_to_12_hours"));
        var from12To20Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "from_12_to_20_hours"));
        var moreThan20Hours = reader.GetNullableInt32(aliasProvider.AliasColumnName("hf_counter_usage_durations", "more_than_20_hours"));

        // The result is null only if all seven values are absent. For example, only
        // from_2_to_4_hours = 3 gives UsageDurations(null, null, 3, null, null, null, null).
        return !lessThan05Hours.HasValue && !from05To2Hours.HasValue && !from2To4Hours.HasValue && !from4To8Hours.HasValue && !from8To12Hours.HasValue && !from12To20Hours.HasValue && !moreThan20Hours.HasValue
            ? null
            : new UsageDurations(lessThan05Hours, from05To2Hours, from2To4Hours, from4To8Hours, from8To12Hours, from12To20Hours, moreThan20Hours);
    }

    /// <summary>
    /// Reads an optional <see cref="VolumeOffset"/> (including its four programs) from the current row.
    /// Returns <c>null</c> when all four program values are absent.
    /// </summary>
    public static VolumeOffset? ReadVolumeOffsets(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // There are four programs, each with low, medium and high level columns in
        // hf_counter_volume_offset, giving twelve columns in total.
        var program1 = reader.ReadVolumeOffsetProgram(aliasProvider, "program_1_level_low", "program_1_level_medium", "program_1_level_high");
        var program2 = reader.ReadVolumeOffsetProgram(aliasProvider, "program_2_level_low", "program_2_level_medium", "program_2_level_high");
        var program3 = reader.ReadVolumeOffsetProgram(aliasProvider, "program_3_level_low", "program_3_level_medium", "program_3_level_high");
        var program4 = reader.ReadVolumeOffsetProgram(aliasProvider, "program_4_level_low", "program_4_level_medium", "program_4_level_high");

        // The VolumeOffset is null only when every program is null, meaning all twelve columns are
        // empty. A program with no values is passed as null in its slot.
        return program1 == null && program2 is null && program3 is null && program4 is null
            ? null
            : new VolumeOffset(program1, program2, program3, program4);
    }

    /// <summary>
    /// Reads an optional <see cref="VolumeOffsetProgram"/> from the current row using the supplied level column names.
    /// Returns <c>null</c> when all three level values are absent.
    /// </summary>
    public static VolumeOffsetProgram? ReadVolumeOffsetProgram(this SqliteDataReader reader, IAliasProvider aliasProvider, string levelLowName, string levelMediumName, string levelHighName)
    {
        // The three column names come from the caller, and the table is fixed to
        // hf_counter_volume_offset.
        var levelLow = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_volume_offset", levelLowName));
        var levelMedium = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_volume_offset", levelMediumName));
        var levelHigh = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_volume_offset", levelHighName));

        // The level values are TimeSpans. The program is null only when all three are absent.
        return !levelLow.HasValue && !levelMedium.HasValue && !levelHigh.HasValue
            ? null
            : new VolumeOffsetProgram(levelLow, levelMedium, levelHigh);
    }

    /// <summary>
    /// Reads an optional <see cref="StreamingUsage"/> from the current row.
    /// Returns <c>null</c> when all nine usage values are absent.
    /// </summary>
    public static StreamingUsage? ReadStreamingUsage(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // These nine TimeSpan columns of hf_counter_streaming_usage map one to one and in order to
        // the StreamingUsage constructor arguments, so adding or reordering a column means
        // changing both this list and the argument order below.
        var oBleAnalog = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_analog"));
        var oBleMicPartner = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_mic_partner"));
        var oBleMicTable = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_mic_table"));
        var oBleTv = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_tv"));
        var oBleBtPhone = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_bt_phone"));
        var oBleBtMusic = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "oble_bt_music"));
        var ableOneWay = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "able_one_way"));
        var ableTwoWay = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "able_two_way"));
        var ashaOneWay = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_streaming_usage", "asha_one_way"));

        // The group is null only when all nine values are absent. One present value, such as
        // asha_one_way alone, yields a StreamingUsage with eight nulls.
        return !oBleAnalog.HasValue && !oBleMicPartner.HasValue && !oBleMicTable.HasValue && !oBleTv.HasValue && !oBleBtPhone.HasValue && !oBleBtMusic.HasValue && !ableOneWay.HasValue && !ableTwoWay.HasValue && !ashaOneWay.HasValue
            ? null
            : new StreamingUsage(oBleAnalog, oBleMicPartner, oBleMicTable, oBleTv, oBleBtPhone, oBleBtMusic, ableOneWay, ableTwoWay, ashaOneWay);
    }

    /// <summary>
    /// Reads an optional <see cref="ProgramUsage"/> (including its four programs) from the current row.
    /// Returns <c>null</c> when all four program values are absent.
    /// </summary>
    public static ProgramUsage? ReadProgramUsage(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // These use the same twelve column names as the volume offset group, but they are read
        // from hf_counter_program_usage through ReadProgramUsageProgram.
        var program1 = reader.ReadProgramUsageProgram(aliasProvider, "program_1_level_low", "program_1_level_medium", "program_1_level_high");
        var program2 = reader.ReadProgramUsageProgram(aliasProvider, "program_2_level_low", "program_2_level_medium", "program_2_level_high");
        var program3 = reader.ReadProgramUsageProgram(aliasProvider, "program_3_level_low", "program_3_level_medium", "program_3_level_high");
        var program4 = reader.ReadProgramUsageProgram(aliasProvider, "program_4_level_low", "program_4_level_medium", "program_4_level_high");

        // The ProgramUsage is null only when all four programs are null. Otherwise an empty
        // program keeps a null slot in the position matching its number.
        return program1 == null && program2 is null && program3 is null && program4 is null
            ? null
            : new ProgramUsage(program1, program2, program3, program4);
    }

    /// <summary>
    /// Reads an optional <see cref="ProgramUsageProgram"/> from the current row using the supplied level column names.
    /// Returns <c>null</c> when all three level values are absent.
    /// </summary>
    public static ProgramUsageProgram? ReadProgramUsageProgram(this SqliteDataReader reader, IAliasProvider aliasProvider, string levelLowName, string levelMediumName, string levelHighName)
    {
        // The table is fixed to hf_counter_program_usage, and the caller supplies the level column
        // names.
        var levelLow = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_program_usage", levelLowName));
        var levelMedium = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_program_usage", levelMediumName));
        var levelHigh = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_program_usage", levelHighName));

        // The program is null only when low, medium and high are all absent.
        return !levelLow.HasValue && !levelMedium.HasValue && !levelHigh.HasValue
            ? null
            : new ProgramUsageProgram(levelLow, levelMedium, levelHigh);
    }

    /// <summary>
    /// Reads an optional <see cref="OfbmAttenuation"/> from the current row.
    /// Returns <c>null</c> when all three bands are absent.
    /// </summary>
    public static OfbmAttenuation? ReadOfbmAttenuation(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // There are three attenuation band columns in hf_counter_ofbm_attenuation, each read as a
        // nullable TimeSpan.
        var from01To03Db = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_ofbm_attenuation", "from_01_to_03_db"));
        var from03To06Db = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_ofbm_attenuation", "from_03_to_06_db"));
        var moreThan06Db = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_ofbm_attenuation", "more_than_06_db"));

        // The group is null only if all three bands are absent. Otherwise missing bands stay null
        // in their constructor slots.
        return !from01To03Db.HasValue && !from03To06Db.HasValue && !moreThan06Db.HasValue
            ? null
            : new OfbmAttenuation(from01To03Db, from03To06Db, moreThan06Db);
    }

    /// <summary>
    /// Reads an optional <see cref="PowerMgtStatus"/> from the current row.
    /// Returns <c>null</c> when all three status values are absent.
    /// </summary>
    public static PowerMgtStatus? ReadPowerMgtStatus(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // These status columns are read as nullable Int64 and passed on as raw numbers. No mapping
        // to an enum or range check happens here.
        var batteryStatus = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_power_mgt_status", "battery_status"));
        var powerStatus = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_power_mgt_status", "power_status"));
        var chargingStatus = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_power_mgt_status", "charging_status"));

        // The group is null only when battery, power and charging status are all absent.
        return !batteryStatus.HasValue && !powerStatus.HasValue && !chargingStatus.HasValue
            ? null
            : new PowerMgtStatus(batteryStatus, powerStatus, chargingStatus);
    }

    /// <summary>
    /// Reads an optional <see cref="SensorFusedAudiology"/> from the current row.
    /// Returns <c>null</c> when both values are absent.
    /// </summary>
    public static SensorFusedAudiology? ReadSensorFusedAudiology(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // Both columns of hf_counter_sensor_fused_audiology are read as nullable TimeSpans.
        var focusMode = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_sensor_fused_audiology", "focus_mode"));
        var awarenessMode = reader.GetNullableTimeSpan(aliasProvider.AliasColumnName("hf_counter_sensor_fused_audiology", "awareness_mode"));

        // This is the only two-value group. Either mode alone is enough to build a
        // SensorFusedAudiology.
        return !focusMode.HasValue && !awarenessMode.HasValue
            ? null
            : new SensorFusedAudiology(focusMode, awarenessMode);
    }

    /// <summary>
    /// Reads an optional <see cref="PrimaryAppVersion"/> from the current row.
    /// Returns <c>null</c> when all three version parts are absent.
    /// </summary>
    public static PrimaryAppVersion? ReadPrimaryAppVersion(this SqliteDataReader reader, IAliasProvider aliasProvider)
    {
        // The version parts are read as nullable Int64 from hf_counter_primary_app_version. Their
        // values are not checked or combined here.
        var major = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_primary_app_version", "major"));
        var minor = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_primary_app_version", "minor"));
        var revision = reader.GetNullableInt64(aliasProvider.AliasColumnName("hf_counter_primary_app_version", "revision"));

        // The version is null only when major, minor and revision are all absent. A partial
        // version, such as major alone, is kept with null minor and revision.
        return !major.HasValue && !minor.HasValue && !revision.HasValue
            ? null
            : new PrimaryAppVersion(major, minor, revision);
    }
}
