/*
 * Holds the literal table and column names used for hearing-fitness counter storage as
 * compile-time string constants, with one nested static class per table. MainTable describes the
 * central row, and most of its columns ending in _id share their stems with the detail tables
 * declared after it, such as environment_id and hf_counter_environment. Each nested class repeats
 * its own Id constant, so code building a query for one table needs only that class. Because these
 * are const fields, each value is copied into every use site when the code is compiled.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

internal static class CounterTablesIdentifiers
{
    /// <summary>
    /// The nine columns form a three-by-three grid: each of the low, medium and high level names is
    /// combined with each of the low, medium and high SNR names. The strings are identical to those
    /// in OwnVoiceIdentifiers, but they are separate constants, so editing one set does not change
    /// the other.
    /// </summary>
    public static class EnvironmentIdentifiers
    {
        public const string TableName = "hf_counter_environment";
        public const string Id = "id";
        public const string LevelLowSnrLow = "level_low_snr_low";
        public const string LevelLowSnrMedium = "level_low_snr_medium";
        public const string LevelLowSnrHigh = "level_low_snr_high";
        public const string LevelMediumSnrLow = "level_medium_snr_low";
        public const string LevelMediumSnrMedium = "level_medium_snr_medium";
        public const string LevelMediumSnrHigh = "level_medium_snr_high";
        public const string LevelHighSnrLow = "level_high_snr_low";
        public const string LevelHighSnrMedium = "level_high_snr_medium";
        public const string LevelHighSnrHigh = "level_high_snr_high";
    }

    /// <summary>
    /// Every other table name in this file shares this table's hf_counter prefix. Besides its own
    /// scalar columns, ten of its _id columns match the detail tables below by stem: own_voice,
    /// environment, usage_durations, volume_offset, streaming_usage, program_usage,
    /// ofbm_attenuation, power_mgt_status, sensor_fused_audiology and primary_app_version.
    /// </summary>
    public static class MainTable
    {
        public const string TableName = "hf_counter";
        public const string Id = "id";
        public const string SerialNumber = "serial_number";
        public const string RetrievalDate = "retrieval_date";
        public const string SamplingType = "sampling_type";
        public const string SessionIncrementalId = "session_incremental_id";
        public const string ChargeTime = "charge_time";
        public const string ChargeTimeRecovery = "charge_time_recovery";
        public const string PowerOffCounter = "power_off_counter";
        public const string OnTime = "on_time";
        public const string ChargeTimeIdle = "charge_time_idle";
        public const string OwnVoiceId = "own_voice_id";
        public const string EnvironmentId = "environment_id";
        public const string UsageDurationsId = "usage_durations_id";
        public const string VolumeOffsetId = "volume_offset_id";
        public const string StreamingUsageId = "streaming_usage_id";
        public const string ProgramUsageId = "program_usage_id";
        public const string OfbmAttenuationId = "ofbm_attenuation_id";
        public const string SessionTimestamp = "session_timestamp";
        public const string PowerMgtStatusId = "power_mgt_status_id";
        public const string SensorFusedAudiologyId = "sensor_fused_audiology_id";
        public const string WearTime = "wear_time";
        public const string PrimaryAppVersionId = "primary_app_version_id";
        /// <summary>
        /// The calculated, native and final session ends are three distinct columns whose names
        /// differ only in their first word, so picking the wrong constant still produces a
        /// valid-looking column name.
        /// </summary>
        public const string CalculatedSessionEnd = "calculated_session_end";
        public const string NativeSessionEnd = "native_session_end";
        public const string FinalSessionEnd = "final_session_end";
        public const string MaxReadTimeError = "max_read_time_error";
        public const string ReadTimeErrorRestriction = "read_time_error_restriction";
        public const string OffsetCounterId = "offset_counter_id";
        public const string OffsetApplied = "offset_applied";
        public const string InterruptedByFittingSession = "interrupted_by_fitting_session";
    }

    /// <summary>
    /// There are three buckets, each named by the dB range in its identifier, with one column per
    /// bucket.
    /// </summary>
    public static class OfbmAttenuationIdentifiers
    {
        public const string TableName = "hf_counter_ofbm_attenuation";
        public const string Id = "id";
        public const string From01To03Db = "from_01_to_03_db";
        public const string From03To06Db = "from_03_to_06_db";
        public const string MoreThan06Db = "more_than_06_db";
    }

    /// <summary>
    /// These are the same nine level-by-SNR column names as in EnvironmentIdentifiers, here under
    /// hf_counter_own_voice, so only TableName tells the two apart when a query is built.
    /// </summary>
    public static class OwnVoiceIdentifiers
    {
        public const string TableName = "hf_counter_own_voice";
        public const string Id = "id";
        public const string LevelLowSnrLow = "level_low_snr_low";
        public const string LevelLowSnrMedium = "level_low_snr_medium";
        public const string LevelLowSnrHigh = "level_low_snr_high";
        public const string LevelMediumSnrLow = "level_medium_snr_low";
        public const string LevelMediumSnrMedium = "level_medium_snr_medium";
        public const string LevelMediumSnrHigh = "level_medium_snr_high";
        public const string LevelHighSnrLow = "level_high_snr_low";
        public const string LevelHighSnrMedium = "level_high_snr_medium";
        public const string LevelHighSnrHigh = "level_high_snr_high";
    }

    /// <summary>
    /// There are three status columns, one each for battery, power and charging, next to the row
    /// Id.
    /// </summary>
    public static class PowerMgtStatusIdentifiers
    {
        public const string TableName = "hf_counter_power_mgt_status";
        public const string Id = "id";
        public const string BatteryStatus = "battery_status";
        public const string PowerStatus = "power_status";
        public const string ChargingStatus = "charging_status";
    }

    /// <summary>
    /// The version is stored as three separate columns for major, minor and revision rather than as
    /// one combined string.
    /// </summary>
    public static class PrimaryAppVersionIdentifiers
    {
        public const string TableName = "hf_counter_primary_app_version";
        public const string Id = "id";
        public const string Major = "major";
        public const string Minor = "minor";
        public const string Revision = "revision";
    }

    /// <summary>
    /// The twelve columns cover programs 1 to 4, each with a low, medium and high level column.
    /// VolumeOffsetIdentifiers uses exactly these twelve names, so the table name is what separates
    /// the two.
    /// </summary>
    public static class ProgramUsageIdentifiers
    {
        public const string TableName = "hf_counter_program_usage";
        public const string Id = "id";
        public const string Program1LevelLow = "program_1_level_low";
        public const string Program1LevelMedium = "program_1_level_medium";
        public const string Program1LevelHigh = "program_1_level_high";
        public const string Program2LevelLow = "program_2_level_low";
        public const string Program2LevelMedium = "program_2_level_medium";
        public const string Program2LevelHigh = "program_2_level_high";
        public const string Program3LevelLow = "program_3_level_low";
        public const string Program3LevelMedium = "program_3_level_medium";
        public const string Program3LevelHigh = "program_3_level_high";
        public const string Program4LevelLow = "program_4_level_low";
        public const string Program4LevelMedium = "program_4_level_medium";
        public const string Program4LevelHigh = "program_4_level_high";
    }

    /// <summary>
    /// There are two columns, one for each mode named here.
    /// </summary>
    public static class SensorFusedAudiologyIdentifiers
    {
        public const string TableName = "hf_counter_sensor_fused_audiology";
        public const string Id = "id";
        public const string FocusMode = "focus_mode";
        public const string AwarenessMode = "awareness_mode";
    }

    /// <summary>
    /// The nine streaming columns are grouped by prefix: six oble_ columns, two able_ columns split
    /// into one-way and two-way, and one asha_ column that is one-way only.
    /// </summary>
    public static class StreamingUsageIdentifiers
    {
        public const string TableName = "hf_counter_streaming_usage";
        public const string Id = "id";
        public const string ObleAnalog = "oble_analog";
        public const string ObleMicPartner = "oble_mic_partner";
        public const string ObleMicTable = "oble_mic_table";
        public const string ObleTv = "oble_tv";
        public const string ObleBtPhone = "oble_bt_phone";
        public const string ObleBtMusic = "oble_bt_music";
        public const string AbleOneWay = "able_one_way";
        public const string AbleTwoWay = "able_two_way";
        public const string AshaOneWay = "asha_one_way";
    }

    /// <summary>
    /// The seven duration buckets rise in the order of the hours in their names, from
    /// less_than_05_hours to more_than_20_hours. Adjoining buckets share an end value; for example,
    /// from_2_to_4_hours and from_4_to_8_hours both name 4.
    /// </summary>
    public static class UsageDurationsIdentifiers
    {
        public const string TableName = "hf_counter_usage_durations";
        public const string Id = "id";
        public const string LessThan05Hours = "less_than_05_hours";
        public const string From05To2Hours = "from_05_to_2_hours";
        public const string From2To4Hours = "from_2_to_4_hours";
        public const string From4To8Hours = "from_4_to_8_hours";
        public const string From8To12Hours = "from_8_to_12_hours";
        public const string From12To20Hours = "from_12_to_20_hours";
        public const string MoreThan20Hours = "more_than_20_hours";
    }

    /// <summary>
    /// These are the same twelve program-by-level column names as in ProgramUsageIdentifiers, here
    /// under hf_counter_volume_offset.
    /// </summary>
    public static class VolumeOffsetIdentifiers
    {
        public const string TableName = "hf_counter_volume_offset";
        public const string Id = "id";
        public const string Program1LevelLow = "program_1_level_low";
        public const string Program1LevelMedium = "program_1_level_medium";
        public const string Program1LevelHigh = "program_1_level_high";
        public const string Program2LevelLow = "program_2_level_low";
        public const string Program2LevelMedium = "program_2_level_medium";
        public const string Program2LevelHigh = "program_2_level_high";
        public const string Program3LevelLow = "program_3_level_low";
        public const string Program3LevelMedium = "program_3_level_medium";
        public const string Program3LevelHigh = "program_3_level_high";
        public const string Program4LevelLow = "program_4_level_low";
        public const string Program4LevelMedium = "program_4_level_medium";
        public const string Program4LevelHigh = "program_4_level_high";
    }
}
