/*
 * Flattens the schema names of CounterTablesIdentifiers into two lists of string constants, one of
 * table names and one of column names, so command text can use a short name such as
 * CounterStorageColumnNames.WearTime. Each entry only re-exports a CounterTablesIdentifiers
 * member, so a schema name is changed there. The column list is keyed by member name alone, so a
 * name shared by several tables appears once, read from one table's identifiers.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

/// <summary>
/// The table names and (table-independent) column names the counter insert/update/delete commands are written
/// with, under the names CounterTablesIdentifiers holds them.
/// </summary>
internal static class CounterStorageTableNames
{
    /// <summary>
    /// The main counter table; the ten constants after it name the side tables, one for each of the
    /// other identifier classes of CounterTablesIdentifiers.
    /// </summary>
    public const string Counter = CounterTablesIdentifiers.MainTable.TableName;
    /// <summary>
    /// A const initializer must be a constant expression, so every CounterTablesIdentifiers member
    /// used in this file has to be a const string itself; turning one into a static readonly field
    /// stops this file from compiling.
    /// </summary>
    public const string Environment = CounterTablesIdentifiers.EnvironmentIdentifiers.TableName;
    public const string OfbmAttenuation = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.TableName;
    public const string OwnVoice = CounterTablesIdentifiers.OwnVoiceIdentifiers.TableName;
    public const string PowerMgtStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.TableName;
    /// <summary>
    /// The table is named here, but the column list below carries only its Major, Minor and
    /// Revision columns; the main table's PrimaryAppVersionId column has no entry in
    /// CounterStorageColumnNames.
    /// </summary>
    public const string PrimaryAppVersion = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.TableName;
    public const string ProgramUsage = CounterTablesIdentifiers.ProgramUsageIdentifiers.TableName;
    public const string SensorFusedAudiology = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.TableName;
    public const string StreamingUsage = CounterTablesIdentifiers.StreamingUsageIdentifiers.TableName;
    public const string UsageDurations = CounterTablesIdentifiers.UsageDurationsIdentifiers.TableName;
    /// <summary>
    /// Because these are const, the compiler writes the string value into each use, and they can be
    /// joined into further const strings, such as an interpolated string built only from constants.
    /// </summary>
    public const string VolumeOffset = CounterTablesIdentifiers.VolumeOffsetIdentifiers.TableName;
}

/// <summary>
/// Column names for every counter table in one alphabetical list with no table prefix. A member
/// name used by more than one table is listed once, with the value of the identifier class named on
/// its line.
/// </summary>
internal static class CounterStorageColumnNames
{
    /// <summary>
    /// DbStatics spells these three as ABLEOneWay, ABLETwoWay and ASHAOneWay, but each pair reads
    /// the same identifier member.
    /// </summary>
    public const string AbleOneWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AbleOneWay;
    public const string AbleTwoWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AbleTwoWay;
    public const string AshaOneWay = CounterTablesIdentifiers.StreamingUsageIdentifiers.AshaOneWay;
    public const string AwarenessMode = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.AwarenessMode;
    public const string BatteryStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.BatteryStatus;
    public const string CalculatedSessionEnd = CounterTablesIdentifiers.MainTable.CalculatedSessionEnd;
    public const string ChargeTime = CounterTablesIdentifiers.MainTable.ChargeTime;
    /// <summary>
    /// ChargeTimeIdle is the member DbStatics names IdleChargeTime; both read
    /// MainTable.ChargeTimeIdle, so only the C# name differs.
    /// </summary>
    public const string ChargeTimeIdle = CounterTablesIdentifiers.MainTable.ChargeTimeIdle;
    public const string ChargeTimeRecovery = CounterTablesIdentifiers.MainTable.ChargeTimeRecovery;
    public const string ChargingStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.ChargingStatus;
    /// <summary>
    /// EnvironmentId and the other names ending in Id below come from MainTable, not from the side
    /// table they are named after; Id itself is the one exception.
    /// </summary>
    public const string EnvironmentId = CounterTablesIdentifiers.MainTable.EnvironmentId;
    public const string FocusMode = CounterTablesIdentifiers.SensorFusedAudiologyIdentifiers.FocusMode;
    /// <summary>
    /// These constants end in dB while the identifier members they read end in Db; the casing of
    /// the C# name does not change the value.
    /// </summary>
    public const string From01To03dB = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.From01To03Db;
    public const string From03To06dB = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.From03To06Db;
    public const string From05To2Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From05To2Hours;
    public const string From12To20Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From12To20Hours;
    public const string From2To4Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From2To4Hours;
    public const string From4To8Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From4To8Hours;
    public const string From8To12Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.From8To12Hours;
    /// <summary>
    /// The only Id constant, read from EnvironmentIdentifiers; DbStatics instead keeps a separate
    /// Id per table, each read from that table's own identifier class.
    /// </summary>
    public const string Id = CounterTablesIdentifiers.EnvironmentIdentifiers.Id;
    public const string InterruptedByFittingSession = CounterTablesIdentifiers.MainTable.InterruptedByFittingSession;
    public const string LessThan05Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.LessThan05Hours;
    /// <summary>
    /// The nine level and Snr columns come from EnvironmentIdentifiers. OwnVoiceIdentifiers has
    /// members of the same names, listed in DbStatics.Counters.CounterOwnVoice, and they get no
    /// entries of their own here.
    /// </summary>
    public const string LevelHighSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrHigh;
    public const string LevelHighSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrLow;
    public const string LevelHighSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelHighSnrMedium;
    public const string LevelLowSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrHigh;
    public const string LevelLowSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrLow;
    public const string LevelLowSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelLowSnrMedium;
    public const string LevelMediumSnrHigh = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrHigh;
    public const string LevelMediumSnrLow = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrLow;
    public const string LevelMediumSnrMedium = CounterTablesIdentifiers.EnvironmentIdentifiers.LevelMediumSnrMedium;
    public const string Major = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Major;
    public const string MaxReadTimeError = CounterTablesIdentifiers.MainTable.MaxReadTimeError;
    public const string Minor = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Minor;
    public const string MoreThan06dB = CounterTablesIdentifiers.OfbmAttenuationIdentifiers.MoreThan06Db;
    public const string MoreThan20Hours = CounterTablesIdentifiers.UsageDurationsIdentifiers.MoreThan20Hours;
    /// <summary>
    /// NativeSessionEnd sits in this list with CalculatedSessionEnd; the main table's
    /// FinalSessionEnd column appears only in DbStatics.Counters.Counter.
    /// </summary>
    public const string NativeSessionEnd = CounterTablesIdentifiers.MainTable.NativeSessionEnd;
    /// <summary>
    /// The six Oble streaming columns; DbStatics writes their C# names with an OBLE prefix but
    /// reads the same members.
    /// </summary>
    public const string ObleAnalog = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleAnalog;
    public const string ObleBtMusic = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleBtMusic;
    public const string ObleBtPhone = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleBtPhone;
    public const string ObleMicPartner = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleMicPartner;
    public const string ObleMicTable = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleMicTable;
    public const string ObleTv = CounterTablesIdentifiers.StreamingUsageIdentifiers.ObleTv;
    public const string OfbmAttenuationId = CounterTablesIdentifiers.MainTable.OfbmAttenuationId;
    public const string OffsetApplied = CounterTablesIdentifiers.MainTable.OffsetApplied;
    public const string OffsetCounterId = CounterTablesIdentifiers.MainTable.OffsetCounterId;
    public const string OnTime = CounterTablesIdentifiers.MainTable.OnTime;
    public const string OwnVoiceId = CounterTablesIdentifiers.MainTable.OwnVoiceId;
    public const string PowerMgtStatusId = CounterTablesIdentifiers.MainTable.PowerMgtStatusId;
    public const string PowerOffCounter = CounterTablesIdentifiers.MainTable.PowerOffCounter;
    public const string PowerStatus = CounterTablesIdentifiers.PowerMgtStatusIdentifiers.PowerStatus;
    /// <summary>
    /// The twelve Program*Level* names come from ProgramUsageIdentifiers. VolumeOffsetIdentifiers
    /// defines members of the same twelve names, listed in DbStatics.Counters.CounterVolumeOffset,
    /// which have no separate constants here.
    /// </summary>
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
    public const string ProgramUsageId = CounterTablesIdentifiers.MainTable.ProgramUsageId;
    public const string ReadTimeErrorRestriction = CounterTablesIdentifiers.MainTable.ReadTimeErrorRestriction;
    public const string RetrievalDate = CounterTablesIdentifiers.MainTable.RetrievalDate;
    public const string Revision = CounterTablesIdentifiers.PrimaryAppVersionIdentifiers.Revision;
    public const string SamplingType = CounterTablesIdentifiers.MainTable.SamplingType;
    public const string SensorFusedAudiologyId = CounterTablesIdentifiers.MainTable.SensorFusedAudiologyId;
    public const string SerialNumber = CounterTablesIdentifiers.MainTable.SerialNumber;
    public const string SessionIncrementalId = CounterTablesIdentifiers.MainTable.SessionIncrementalId;
    public const string SessionTimestamp = CounterTablesIdentifiers.MainTable.SessionTimestamp;
    public const string StreamingUsageId = CounterTablesIdentifiers.MainTable.StreamingUsageId;
    public const string UsageDurationsId = CounterTablesIdentifiers.MainTable.UsageDurationsId;
    public const string VolumeOffsetId = CounterTablesIdentifiers.MainTable.VolumeOffsetId;
    /// <summary>
    /// The list is in alphabetical order of constant name; a new column goes in that order and
    /// reads from the identifier class of its own table.
    /// </summary>
    public const string WearTime = CounterTablesIdentifiers.MainTable.WearTime;
}
