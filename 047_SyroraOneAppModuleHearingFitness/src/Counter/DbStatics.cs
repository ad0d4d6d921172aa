/*
 * Gives the counter schema names a table-scoped shape: Tables lists the eleven table names, and
 * Counters holds one static class per table with that table's column names. Scoping by table keeps
 * columns of the same member name apart, so DbStatics.Counters.CounterOwnVoice.LevelHighSnrHigh
 * and DbStatics.Counters.CounterEnvironment.LevelHighSnrHigh each read their own identifier class.
 * Every value is a const string copied from CounterTablesIdentifiers, so each referenced member
 * must stay a const for this file to compile.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

/// <summary>
/// The table and column names the counter queries are written with, under the names CounterTablesIdentifiers
/// holds them.
/// </summary>
internal static class DbStatics
{
    /// <summary>
    /// Each name carries a Counter prefix and pairs by name with a nested class under Counters, for
    /// example Tables.CounterOwnVoice with Counters.CounterOwnVoice.
    /// </summary>
    public static class Tables
    {
        /// <summary>
        /// Counter is the main table; the remaining ten are the side tables, matching by name the
        /// ten main-table columns of Counters.Counter that end in Id and are named after a table.
        /// </summary>
        public const string Counter = CounterTablesIdentifiers.MainTable.TableName;
        public const string CounterEnvironment = CounterTablesIdentifiers.EnvironmentIdentifiers.TableName;
        public const string CounterOfbmAttenuation = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.TableName;
        public const string CounterOwnVoice = CounterTablesIdentifiers.OwnVoiceIdentifiers.TableName;
        public const string CounterPowerMgtStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.TableName;
        public const string CounterPrimaryAppVersion = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.TableName;
        public const string CounterProgramUsage = CounterTablesIdentifiers.ProgramUsageIdentifiers.TableName;
        public const string CounterSensorFusedAudiology = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.TableName;
        public const string CounterStreamingUsage = CounterTablesIdentifiers.StreamingUsageIdentifiers.TableName;
        public const string CounterUsageDurations = CounterTablesIdentifiers.UsageDurationsIdentifiers.TableName;
        /// <summary>
        /// CounterStorageTableNames exports the same eleven values under unprefixed names; both
        /// read the same TableName members, so the two lists cannot hold different strings.
        /// </summary>
        public const string CounterVolumeOffset = CounterTablesIdentifiers.VolumeOffsetIdentifiers.TableName;
    }

    /// <summary>
    /// Column names grouped by table; the members of each class read the identifier class of that
    /// table, with Counter reading MainTable.
    /// </summary>
    public static class Counters
    {
        /// <summary>
        /// Main-table columns. Besides the members CounterStorageColumnNames also has, this class
        /// holds FinalSessionEnd, Id and PrimaryAppVersionId, which only text written against
        /// DbStatics can name.
        /// </summary>
        public static class Counter
        {
            /// <summary>
            /// The main table has three session end columns, CalculatedSessionEnd, FinalSessionEnd
            /// and NativeSessionEnd, each read from its own identifier member.
            /// </summary>
            public const string CalculatedSessionEnd = CounterTablesIdentifiers.MainTable.CalculatedSessionEnd;
            public const string ChargeTime = CounterTablesIdentifiers.MainTable.ChargeTime;
            public const string ChargeTimeRecovery = CounterTablesIdentifiers.MainTable.ChargeTimeRecovery;
            /// <summary>
            /// EnvironmentId through VolumeOffsetId are the ten main-table columns named after the
            /// side tables in Tables; each reads MainTable, not the side table's identifiers.
            /// </summary>
            public const string EnvironmentId = CounterTablesIdentifiers.MainTable.EnvironmentId;
            public const string FinalSessionEnd = CounterTablesIdentifiers.MainTable.FinalSessionEnd;
            /// <summary>
            /// The main table's own Id, from MainTable.Id; every side table class below has an Id
            /// member of its own read from that table's identifiers.
            /// </summary>
            public const string Id = CounterTablesIdentifiers.MainTable.Id;
            /// <summary>
            /// The C# name is IdleChargeTime while the identifier member is ChargeTimeIdle, the
            /// name CounterStorageColumnNames keeps; a search for one name misses the other.
            /// </summary>
            public const string IdleChargeTime = CounterTablesIdentifiers.MainTable.ChargeTimeIdle;
            public const string InterruptedByFittingSession = CounterTablesIdentifiers.MainTable.InterruptedByFittingSession;
            public const string MaxReadTimeError = CounterTablesIdentifiers.MainTable.MaxReadTimeError;
            public const string NativeSessionEnd = CounterTablesIdentifiers.MainTable.NativeSessionEnd;
            public const string OfbmAttenuationId = CounterTablesIdentifiers.MainTable.OfbmAttenuationId;
            public const string OffsetApplied = CounterTablesIdentifiers.MainTable.OffsetApplied;
            public const string OffsetCounterId = CounterTablesIdentifiers.MainTable.OffsetCounterId;
            public const string OnTime = CounterTablesIdentifiers.MainTable.OnTime;
            public const string OwnVoiceId = CounterTablesIdentifiers.MainTable.OwnVoiceId;
            public const string PowerMgtStatusId = CounterTablesIdentifiers.MainTable.PowerMgtStatusId;
            public const string PowerOffCounter = CounterTablesIdentifiers.MainTable.PowerOffCounter;
            /// <summary>
            /// PrimaryAppVersionId is the tenth such column; CounterStorageColumnNames has entries
            /// for the other nine only.
            /// </summary>
            public const string PrimaryAppVersionId = CounterTablesIdentifiers.MainTable.PrimaryAppVersionId;
            public const string ProgramUsageId = CounterTablesIdentifiers.MainTable.ProgramUsageId;
            public const string ReadTimeErrorRestriction = CounterTablesIdentifiers.MainTable.ReadTimeErrorRestriction;
            public const string RetrievalDate = CounterTablesIdentifiers.MainTable.RetrievalDate;
            public const string SamplingType = CounterTablesIdentifiers.MainTable.SamplingType;
            public const string SensorFusedAudiologyId = CounterTablesIdentifiers.MainTable.SensorFusedAudiologyId;
            public const string SerialNumber = CounterTablesIdentifiers.MainTable.SerialNumber;
            public const string SessionIncrementalId = CounterTablesIdentifiers.MainTable.SessionIncrementalId;
            public const string SessionTimestamp = CounterTablesIdentifiers.MainTable.SessionTimestamp;
            public const string StreamingUsageId = CounterTablesIdentifiers.MainTable.StreamingUsageId;
            public const string UsageDurationsId = CounterTablesIdentifiers.MainTable.UsageDurationsId;
            public const string VolumeOffsetId = CounterTablesIdentifiers.MainTable.VolumeOffsetId;
            /// <summary>
            /// Members are in alphabetical order of constant name here, as in each class of this
            /// file.
            /// </summary>
            public const string WearTime = CounterTablesIdentifiers.MainTable.WearTime;
        }
        /// <summary>
        /// Nine columns, one for each pairing of a High, Low or Medium level with a High, Low or
        /// Medium Snr, plus the table's Id.
        /// </summary>
        public static class CounterEnvironment
        {
            public const string Id = CounterTablesIdentifiers.EnvironmentIdentifiers.Id;
            public const string LevelHighSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrHigh;
            public const string LevelHighSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrLow;
            public const string LevelHighSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrMedium;
            public const string LevelLowSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrHigh;
            public const string LevelLowSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrLow;
            public const string LevelLowSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrMedium;
            public const string LevelMediumSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrHigh;
            public const string LevelMediumSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrLow;
            public const string LevelMediumSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrMedium;
        }
        /// <summary>
        /// Three attenuation band columns and Id. The constants end in Db here, matching the
        /// identifier members, while CounterStorageColumnNames writes dB.
        /// </summary>
        public static class CounterOfbmAttenuation
        {
            public const string From01To03Db = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.From01To03Db;
            public const string From03To06Db = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.From03To06Db;
            public const string Id = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.Id;
            public const string MoreThan06Db = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.MoreThan06Db;
        }
        /// <summary>
        /// The same nine level and Snr member names as CounterEnvironment, but read from
        /// OwnVoiceIdentifiers; this class is the only place in the file where the own voice values
        /// of those names can be reached.
        /// </summary>
        public static class CounterOwnVoice
        {
            public const string Id = CounterTablesIdentifiers.OwnVoiceIdentifiers.Id;
            public const string LevelHighSnrHigh = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelHighSnrHigh;
            public const string LevelHighSnrLow = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelHighSnrLow;
            public const string LevelHighSnrMedium = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelHighSnrMedium;
            public const string LevelLowSnrHigh = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelLowSnrHigh;
            public const string LevelLowSnrLow = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelLowSnrLow;
            public const string LevelLowSnrMedium = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelLowSnrMedium;
            public const string LevelMediumSnrHigh = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelMediumSnrHigh;
            public const string LevelMediumSnrLow = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelMediumSnrLow;
            public const string LevelMediumSnrMedium = CounterTablesIdentifiers.OwnVoiceIdentifiers.LevelMediumSnrMedium;
        }
        /// <summary>
        /// Three status columns and Id; BatteryStatus, ChargingStatus and PowerStatus also appear,
        /// unscoped, in CounterStorageColumnNames.
        /// </summary>
        public static class CounterPowerMgtStatus
        {
            public const string BatteryStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.BatteryStatus;
            public const string ChargingStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.ChargingStatus;
            public const string Id = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.Id;
            public const string PowerStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.PowerStatus;
        }
        /// <summary>
        /// Three version part columns and Id; the main-table column named after this table,
        /// PrimaryAppVersionId, exists only in Counters.Counter.
        /// </summary>
        public static class CounterPrimaryAppVersion
        {
            public const string Id = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Id;
            public const string Major = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Major;
            public const string Minor = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Minor;
            public const string Revision = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Revision;
        }
        /// <summary>
        /// Twelve columns, Program1 to Program4 each at High, Low and Medium level, plus Id.
        /// </summary>
        public static class CounterProgramUsage
        {
            /// <summary>
            /// Each side table's Id reads its own identifier class, so the Id values of different
            /// tables can differ although the member name is the same.
            /// </summary>
            public const string Id = CounterTablesIdentifiers.ProgramUsageIdentifiers.Id;
            public const string Program1LevelHigh = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program1LevelHigh;
            public const string Program1LevelLow = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program1LevelLow;
            public const string Program1LevelMedium = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program1LevelMedium;
            public const string Program2LevelHigh = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program2LevelHigh;
            public const string Program2LevelLow = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program2LevelLow;
            public const string Program2LevelMedium = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program2LevelMedium;
            public const string Program3LevelHigh = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program3LevelHigh;
            public const string Program3LevelLow = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program3LevelLow;
            public const string Program3LevelMedium = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program3LevelMedium;
            public const string Program4LevelHigh = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program4LevelHigh;
            public const string Program4LevelLow = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program4LevelLow;
            public const string Program4LevelMedium = CounterTablesIdentifiers.ProgramUsageIdentifiers.Program4LevelMedium;
        }
        /// <summary>
        /// Two mode columns and Id; apart from Id this table shares no member names with another
        /// table.
        /// </summary>
        public static class CounterSensorFusedAudiology
        {
            public const string AwarenessMode = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.AwarenessMode;
            public const string FocusMode = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.FocusMode;
            public const string Id = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.Id;
        }
        /// <summary>
        /// Nine streaming columns and Id. The C# names use ABLE, ASHA and OBLE in capitals while
        /// the identifier members use Able, Asha and Oble; a rename in CounterTablesIdentifiers
        /// changes the right-hand side here, not the C# name on the left.
        /// </summary>
        public static class CounterStreamingUsage
        {
            public const string ABLEOneWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AbleOneWay;
            public const string ABLETwoWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AbleTwoWay;
            public const string ASHAOneWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AshaOneWay;
            public const string Id = CounterTablesIdentifiers.StreamingUsageIdentifiers.Id;
            public const string OBLEAnalog = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleAnalog;
            public const string OBLEBtMusic = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleBtMusic;
            public const string OBLEBtPhone = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleBtPhone;
            public const string OBLEMicPartner = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleMicPartner;
            public const string OBLEMicTable = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleMicTable;
            public const string OBLETv = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleTv;
        }
        /// <summary>
        /// Seven duration bucket columns and Id, in alphabetical order, so From12To20Hours precedes
        /// From2To4Hours.
        /// </summary>
        public static class CounterUsageDurations
        {
            public const string From05To2Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From05To2Hours;
            public const string From12To20Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From12To20Hours;
            public const string From2To4Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From2To4Hours;
            public const string From4To8Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From4To8Hours;
            public const string From8To12Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From8To12Hours;
            public const string Id = CounterTablesIdentifiers.UsageDurationsIdentifiers.Id;
            public const string LessThan05Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.LessThan05Hours;
            public const string MoreThan20Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.MoreThan20Hours;
        }
        /// <summary>
        /// The same twelve Program*Level* member names as CounterProgramUsage, read from
        /// VolumeOffsetIdentifiers; as with own voice, this is the only place in the file where
        /// those values can be reached under these names.
        /// </summary>
        public static class CounterVolumeOffset
        {
            public const string Id = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Id;
            public const string Program1LevelHigh = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program1LevelHigh;
            public const string Program1LevelLow = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program1LevelLow;
            public const string Program1LevelMedium = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program1LevelMedium;
            public const string Program2LevelHigh = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program2LevelHigh;
            public const string Program2LevelLow = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program2LevelLow;
            public const string Program2LevelMedium = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program2LevelMedium;
            public const string Program3LevelHigh = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program3LevelHigh;
            public const string Program3LevelLow = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program3LevelLow;
            public const string Program3LevelMedium = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program3LevelMedium;
            public const string Program4LevelHigh = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program4LevelHigh;
            public const string Program4LevelLow = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program4LevelLow;
            /// <summary>
            /// Last column of the last table: a column added to any table needs a member in its
            /// class here, and also one in CounterStorageColumnNames if the insert, update and
            /// delete commands are to use it.
            /// </summary>
            public const string Program4LevelMedium = CounterTablesIdentifiers.VolumeOffsetIdentifiers.Program4LevelMedium;
        }
    }
}
