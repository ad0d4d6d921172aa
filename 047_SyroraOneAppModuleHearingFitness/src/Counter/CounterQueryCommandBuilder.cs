/*
 * Builds one parameterised SQLite SELECT over the counter table, with optional joined detail
 * tables, filters, ordering and a row limit, using fluent calls that each return the same builder.
 * The query text is kept in three buffers. Filter, ORDER BY and LIMIT text goes into the main
 * buffer in call order. Each Include call adds a LEFT OUTER JOIN to the join buffer and its
 * aliased columns to the select buffer. Values are bound on the caller's command as they arrive,
 * under names from one shared counter. Build then puts the SELECT list, FROM clause and joins in
 * front of the main text and returns that same command.
 */
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

using static DbStatics;
using static DbStatics.Counters;
using SqliteCommand = Microsoft.Data.Sqlite.SqliteCommand;

/// <summary>
/// Accumulates query text across fluent calls and writes it into a caller-supplied command; one
/// instance yields one statement.
/// </summary>
internal class CounterQueryCommandBuilder
{
    /// <summary>
    /// The command passed in by the caller: parameters are added to it during each call, and Build
    /// sets its text and returns this same object.
    /// </summary>
    private readonly SqliteCommand _baseCommand;
    /// <summary>
    /// Produces the column text for every selected table/column pair, both for joined tables and
    /// for the counter table's own columns in Build.
    /// </summary>
    private readonly IAliasProvider _aliasProvider;
    /// <summary>
    /// Holds filter, ORDER BY and LIMIT fragments in the order the methods were called; Build later
    /// inserts the SELECT head at position 0.
    /// </summary>
    private readonly StringBuilder _commandTextBuilder;
    /// <summary>
    /// Join clauses appended by the Include methods, placed after the FROM table in Build.
    /// </summary>
    private readonly StringBuilder _joinsStringBuilder;
    /// <summary>
    /// Extra select columns from joined tables, each ending in a comma so Build can place the
    /// counter table's own columns after them.
    /// </summary>
    private readonly StringBuilder _selectStringBuilder;
    /// <summary>
    /// False until the first filter; every filter reads it to start with WHERE or AND, then sets
    /// it.
    /// </summary>
    private bool _whereClauseExists;
    /// <summary>
    /// Next parameter suffix, starting at 0 and shared by every method that binds a value, so names
    /// stay unique in one command.
    /// </summary>
    private int _parameterCount;

    public CounterQueryCommandBuilder(SqliteCommand baseCommand, IAliasProvider aliasProvider)
    {
        _baseCommand = baseCommand;
        _aliasProvider = aliasProvider;
        _commandTextBuilder = new StringBuilder();
        _joinsStringBuilder = new StringBuilder();
        _selectStringBuilder = new StringBuilder();
        _whereClauseExists = false;
    }
    
    // Where Methods //

    public CounterQueryCommandBuilder WithId(Guid id)
    {
        // The first filter opens the clause with WHERE and each later one joins with AND, so
        // filters can be chained in any order among themselves.
        var whereNext = _whereClauseExists ? "AND" : "WHERE";
        // The value is bound before the text is appended, and the SQL holds only the placeholder
        // name, never the value itself.
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, id);
        _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.Id} = {parameterName}\n");
        _whereClauseExists = true;

        return this;
    }
    
    /// <summary>
    /// Filters on the counter's sampling type; the enum value is passed to the command as is, and
    /// how it is stored depends on the provider.
    /// </summary>
    public CounterQueryCommandBuilder WithSamplingType(SamplingType samplingType)
    {
        var whereNext = _whereClauseExists ? "AND" : "WHERE";
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, samplingType);
        _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.SamplingType} = {parameterName}\n");
        _whereClauseExists = true;

        return this;
    }

    /// <summary>
    /// Exact-match filter on serial number, bound as a parameter like every other filter value.
    /// </summary>
    public CounterQueryCommandBuilder WithSerialNumber(string serialNumber)
    {
        var whereNext = _whereClauseExists ? "AND" : "WHERE";
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, serialNumber);
        _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.SerialNumber} = {parameterName}\n");
        _whereClauseExists = true;

        return this;
    }
    
    /// <summary>
    /// Filters on a set of session incremental ids, or, with no ids at all, on any row where that
    /// id is set.
    /// </summary>
    public CounterQueryCommandBuilder WithSessionIncrementalIds(params long[] ids)
    {
        var whereNext = _whereClauseExists ? "AND" : "WHERE";

        // An empty array gives IS NOT NULL rather than an empty IN list, so calling with no
        // arguments means "any row that has a session id".
        if (ids.Length == 0)
        {
            _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.SessionIncrementalId} IS NOT NULL\n");
        }
        else
        {
            // One name is drawn per id, in array order, so the names and values line up by index;
            // with two earlier parameters and ids {5, 7}, this yields $p2 and $p3, binds 5 and 7,
            // and emits IN ($p2, $p3).
            var paramNames = ids.Select(_ => CreateNextParameterName()).ToArray();
            for (var i = 0; i < ids.Length; i++)
            {
                _baseCommand.Parameters.AddWithValue(paramNames[i], ids[i]);
            }

            var placeholders = string.Join(", ", paramNames);
            _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.SessionIncrementalId} IN ({placeholders})\n");
        }

        // Set in both branches, so a later filter joins with AND whether or not ids were given.
        _whereClauseExists = true;

        return this;
    }
    
    /// <summary>
    /// Strict comparison on the final session end: queryLower true keeps values before the given
    /// moment, false keeps values after it; a row equal to it matches neither way.
    /// </summary>
    public CounterQueryCommandBuilder WithFinalSessionEndComparison(DateTimeOffset dateTimeOffset, bool queryLower)
    {
        var whereNext = _whereClauseExists ? "AND" : "WHERE";
        var comparer = queryLower ? "<" : ">";
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, dateTimeOffset);
        // The fragment holds two conditions; the NULL test drops rows with no final session end,
        // and the second line always starts with AND because the first line already opened or
        // continued the clause.
        _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.FinalSessionEnd} IS NOT NULL\nAND {Tables.Counter}.{Counter.FinalSessionEnd} {comparer} {parameterName}\n");
        _whereClauseExists = true;

        return this;
    }
    
    /// <summary>
    /// Same shape as the final-session-end comparison, on the session incremental id: with id 10,
    /// true gives "&lt; $pN" and false gives "&gt; $pN", so 10 itself is never returned.
    /// </summary>
    public CounterQueryCommandBuilder WithSessionIncrementalIdComparison(long id, bool queryLower)
    {
        var whereNext = _whereClauseExists ? "AND" : "WHERE";
        var comparer = queryLower ? "<" : ">";
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, id);
        // Rows with no session id are left out by the NULL test before the comparison is applied.
        _commandTextBuilder.Append($"\n{whereNext} {Tables.Counter}.{Counter.SessionIncrementalId} IS NOT NULL\nAND {Tables.Counter}.{Counter.SessionIncrementalId} {comparer} {parameterName}\n");
        _whereClauseExists = true;
        
        return this;
    }
    
    // Modifier methods //

    public CounterQueryCommandBuilder OrderBySessionCounter(bool descending = false)
    {
        // Defaults to ascending; text is appended where the call falls, so for SQL clause order
        // this must come after every filter and before Limit.
        var orderType = descending ? "DESC" : "ASC";
        _commandTextBuilder.Append($"\nORDER BY {Tables.Counter}.{Counter.SessionIncrementalId} {orderType}\n");
        return this;
    }
    
    /// <summary>
    /// The row count is bound as a parameter like the filter values and uses the same counter; this
    /// should be the last clause method called before Build.
    /// </summary>
    public CounterQueryCommandBuilder Limit(int limit)
    {
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, limit);
        _commandTextBuilder.Append($"\nLIMIT {parameterName}\n");
        return this;
    }
    
    // Joined table methods //

    public CounterQueryCommandBuilder IncludeOwnVoice()
    {
        // The raw string opens with an empty line, so each join starts on its own line after the
        // FROM table or the previous join.
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterOwnVoice}
                                        ON {Tables.Counter}.{Counter.OwnVoiceId} = {Tables.CounterOwnVoice}.{CounterOwnVoice.Id}
                                    """);
        
        // Nine own-voice columns, each with a trailing comma; a LEFT OUTER JOIN keeps counter rows
        // with no matching own-voice row, and these columns are then NULL.
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelLowSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelLowSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelLowSnrHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelMediumSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelMediumSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelMediumSnrHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelHighSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelHighSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOwnVoice, CounterOwnVoice.LevelHighSnrHigh)},
                                      """);

        // Nothing records which tables were already joined, so a second call adds the same join
        // and columns again.
        return this;
    }
    
    /// <summary>
    /// Joins the environment table by its id column on the counter row and selects its nine level
    /// and SNR columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeEnvironment()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterEnvironment}
                                        ON {Tables.Counter}.{Counter.EnvironmentId} = {Tables.CounterEnvironment}.{CounterEnvironment.Id}
                                    """);
        
        // Like every Include method, columns land in the select list ahead of the counter's own
        // columns, in the order the Include calls were made.
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelLowSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelLowSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelLowSnrHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelMediumSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelMediumSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelMediumSnrHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelHighSnrLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelHighSnrMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterEnvironment, CounterEnvironment.LevelHighSnrHigh)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the usage-durations table and selects its seven duration-band columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeUsageDurations()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterUsageDurations}
                                        ON {Tables.Counter}.{Counter.UsageDurationsId} = {Tables.CounterUsageDurations}.{CounterUsageDurations.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.LessThan05Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.From05To2Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.From2To4Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.From4To8Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.From8To12Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.From12To20Hours)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterUsageDurations, CounterUsageDurations.MoreThan20Hours)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the volume-offset table and selects twelve columns, three levels for each of four
    /// programs.
    /// </summary>
    public CounterQueryCommandBuilder IncludeVolumeOffset()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterVolumeOffset}
                                        ON {Tables.Counter}.{Counter.VolumeOffsetId} = {Tables.CounterVolumeOffset}.{CounterVolumeOffset.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program1LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program1LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program1LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program2LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program2LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program2LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program3LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program3LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program3LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program4LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program4LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterVolumeOffset, CounterVolumeOffset.Program4LevelHigh)},
                                      """);

        return this;
    }

    /// <summary>
    /// Joins the streaming-usage table and selects its nine streaming-type columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeStreamingUsage()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterStreamingUsage}
                                        ON {Tables.Counter}.{Counter.StreamingUsageId} = {Tables.CounterStreamingUsage}.{CounterStreamingUsage.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLEAnalog)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLEMicPartner)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLEMicTable)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLETv)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLEBtPhone)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.OBLEBtMusic)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.ABLEOneWay)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.ABLETwoWay)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterStreamingUsage, CounterStreamingUsage.ASHAOneWay)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the program-usage table and selects twelve columns in the same program and level
    /// layout as the volume offsets.
    /// </summary>
    public CounterQueryCommandBuilder IncludeProgramUsage()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterProgramUsage}
                                        ON {Tables.Counter}.{Counter.ProgramUsageId} = {Tables.CounterProgramUsage}.{CounterProgramUsage.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program1LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program1LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program1LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program2LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program2LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program2LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program3LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program3LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program3LevelHigh)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program4LevelLow)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program4LevelMedium)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterProgramUsage, CounterProgramUsage.Program4LevelHigh)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the OFBM attenuation table and selects its three attenuation-band columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeOfbmAttenuation()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterOfbmAttenuation}
                                        ON {Tables.Counter}.{Counter.OfbmAttenuationId} = {Tables.CounterOfbmAttenuation}.{CounterOfbmAttenuation.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOfbmAttenuation, CounterOfbmAttenuation.From01To03Db)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOfbmAttenuation, CounterOfbmAttenuation.From03To06Db)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterOfbmAttenuation, CounterOfbmAttenuation.MoreThan06Db)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the power-management table and selects its battery, power and charging status columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludePowerMgtStatus()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterPowerMgtStatus}
                                        ON {Tables.Counter}.{Counter.PowerMgtStatusId} = {Tables.CounterPowerMgtStatus}.{CounterPowerMgtStatus.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPowerMgtStatus, CounterPowerMgtStatus.BatteryStatus)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPowerMgtStatus, CounterPowerMgtStatus.PowerStatus)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPowerMgtStatus, CounterPowerMgtStatus.ChargingStatus)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the sensor-fused audiology table and selects its two mode columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeSensorFusedAudiology()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterSensorFusedAudiology}
                                        ON {Tables.Counter}.{Counter.SensorFusedAudiologyId} =
                                            {Tables.CounterSensorFusedAudiology}.{CounterSensorFusedAudiology.Id}
                                    """);
        
        // Only two columns, but each still ends in a comma like the other Include fragments, since
        // Build always follows the select buffer with the counter's columns.
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterSensorFusedAudiology, CounterSensorFusedAudiology.FocusMode)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterSensorFusedAudiology, CounterSensorFusedAudiology.AwarenessMode)},
                                      """);

        return this;
    }
    
    /// <summary>
    /// Joins the primary app version table and selects its major, minor and revision parts.
    /// </summary>
    public CounterQueryCommandBuilder IncludePrimaryAppVersion()
    {
        _joinsStringBuilder.Append($"""

                                    LEFT OUTER JOIN {Tables.CounterPrimaryAppVersion}
                                        ON {Tables.Counter}.{Counter.PrimaryAppVersionId} =
                                            {Tables.CounterPrimaryAppVersion}.{CounterPrimaryAppVersion.Id}
                                    """);
        
        _selectStringBuilder.Append($"""
                                      
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPrimaryAppVersion, CounterPrimaryAppVersion.Major)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPrimaryAppVersion, CounterPrimaryAppVersion.Minor)},
                                      {_aliasProvider.AliasColumnSyntax(Tables.CounterPrimaryAppVersion, CounterPrimaryAppVersion.Revision)},
                                      """);

        return this;
    }

    /// <summary>
    /// Applies all ten joins in a fixed order, adding 69 columns in front of the counter table's
    /// own columns.
    /// </summary>
    public CounterQueryCommandBuilder IncludeAll()
    {
        return IncludeOwnVoice()
            .IncludeEnvironment()
            .IncludeUsageDurations()
            .IncludeVolumeOffset()
            .IncludeStreamingUsage()
            .IncludeProgramUsage()
            .IncludeOfbmAttenuation()
            .IncludePowerMgtStatus()
            .IncludeSensorFusedAudiology()
            .IncludePrimaryAppVersion();
    }
    
    public CounterQueryCommandBuilder IncludeSessionable()
    {
        return this;
    }
    
    public SqliteCommand Build()
    {
        // Puts the head in front of the text already gathered, so filters, ordering and limit
        // follow FROM and the joins. The select buffer comes first and its trailing commas run
        // straight into the counter's 19 columns; the last one has no comma because FROM comes
        // next. Since the builder's own text is changed, a second Build would add another SELECT
        // head and another semicolon.
        _commandTextBuilder.Insert(0, $"""

                                          SELECT {_selectStringBuilder}
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.Id)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.SerialNumber)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.RetrievalDate)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.SamplingType)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.SessionIncrementalId)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.ChargeTime)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.ChargeTimeRecovery)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.PowerOffCounter)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.OnTime)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.IdleChargeTime)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.SessionTimestamp)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.WearTime)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.NativeSessionEnd)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.CalculatedSessionEnd)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.MaxReadTimeError)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.ReadTimeErrorRestriction)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.OffsetCounterId)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.OffsetApplied)},
                                          {_aliasProvider.AliasColumnSyntax(Tables.Counter, Counter.InterruptedByFittingSession)}
                                          FROM {Tables.Counter} {_joinsStringBuilder}
                                          """);

        // The statement is terminated only once, after any ORDER BY or LIMIT text.
        _commandTextBuilder.Append(";");
        _baseCommand.CommandType = CommandType.Text;
        // The parameters were already added to this command during the fluent calls, so setting
        // the text is the only step left before it can run.
        _baseCommand.CommandText = _commandTextBuilder.ToString();

        return _baseCommand;
    }

    /// <summary>
    /// Post-increment gives "$p0" on the first call, then "$p1", and so on; the "$" prefix is a
    /// named-parameter form that SQLite accepts.
    /// </summary>
    private string CreateNextParameterName()
    {
        return $"$p{_parameterCount++}";
    }
}
