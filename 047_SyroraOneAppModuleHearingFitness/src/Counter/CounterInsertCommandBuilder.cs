/*
 * Turns one counter record into a single SQLite command that holds several INSERT statements.
 * There is one statement for each nested part of the record that is present, and a final one for
 * the counter row itself. Build calls the per-part methods first. Each of them creates a new Guid
 * key, keeps it in a field and writes an INSERT for its own table. The main-table insertion then
 * writes those keys as reference columns of the counter row. All statements share one parameter
 * counter, so the names $p0, $p1 and so on stay unique across the whole command text, and absent
 * values are written as the SQL literal NULL instead of being bound.
 */
using System;
using System.Data;
using System.Text;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

/// <summary>
/// Holds the state of one build: the collected SQL text, the running parameter number and the
/// generated keys of the nested rows. Nothing resets these fields after Build, so a later call on
/// the same instance would add to what is already there.
/// </summary>
internal class CounterInsertCommandBuilder
{
    /// <summary>
    /// Next number handed out by CreateNextParameterName. It only grows, so each name is used once
    /// per command.
    /// </summary>
    private int _parameterCount;

    /// <summary>
    /// Command given by the caller. Parameters are added to it as statements are written, and Build
    /// returns this same instance with its text set.
    /// </summary>
    private readonly SqliteCommand _baseCommand;
    /// <summary>
    /// Collects the INSERT statements in call order. Its contents become the command text only in
    /// Build.
    /// </summary>
    private readonly StringBuilder _commandTextBuilder;

    // Nested table IDs.
    private Guid? _ownVoiceId;
    private Guid? _environmentId;
    private Guid? _usageDurationsId;
    private Guid? _volumeOffsetId;
    private Guid? _streamingUsageId;
    private Guid? _programUsageId;
    private Guid? _ofbmAttenuationId;
    private Guid? _powerMgtStatusId;
    private Guid? _sensorFusedAudiologyId;
    private Guid? _primaryAppVersionId;
    
    /// <summary>
    /// The builder writes into the given command's Parameters and CommandText but does not open,
    /// execute or dispose it.
    /// </summary>
    public CounterInsertCommandBuilder(SqliteCommand baseCommand)
    {
        _baseCommand = baseCommand;
        _commandTextBuilder = new StringBuilder();
    }

    /// <summary>
    /// The nested insertions must run before AddMainTableInsertion, because that method reads the
    /// key fields they set. If the order were swapped, every reference column would be written as
    /// NULL. Parameter numbers follow this call order, not the column order of the main table.
    /// </summary>
    public SqliteCommand Build(Contracts.Counter.Counter counter)
    {
        // Each of these calls returns at once when its part is null, so a counter with no nested
        // parts yields only the main INSERT.
        AddOwnVoiceInsertionIfNeeded(counter.OwnVoice);
        AddEnvironmentInsertionIfNeeded(counter.Environment);
        AddUsageDurationsInsertionIfNeeded(counter.UsageDurations);
        AddVolumeOffsetInsertionIfNeeded(counter.VolumeOffset);
        AddStreamingUsageInsertionIfNeeded(counter.StreamingUsage);
        AddProgramUsageInsertionIfNeeded(counter.ProgramUsage);
        AddPowerMgtStatusIfNeeded(counter.PowerMgtStatus);
        AddSensorFusedAudiologyIfNeeded(counter.SensorFusedAudiology);
        AddPrimaryAppVersionIfNeeded(counter.PrimaryAppVersion);
        AddOfbmAttenuationInsertionIfNeeded(counter.OfbmAttenuation);
        AddMainTableInsertion(counter);
        
        // Several semicolon-separated statements go into one text command, and
        // Microsoft.Data.Sqlite runs them in sequence when the command is executed.
        _baseCommand.CommandType = CommandType.Text;
        _baseCommand.CommandText = _commandTextBuilder.ToString();
        
        // Returns the same command object that was passed to the constructor, now holding both the
        // text and every parameter that the text names.
        return _baseCommand;
    }

    /// <summary>
    /// Writes one INSERT for the own-voice table with nine value cells: three signal-noise values
    /// for each of three levels.
    /// </summary>
    private void AddOwnVoiceInsertionIfNeeded(OwnVoice? ownVoice)
    {
        // A null part adds no statement and no parameter, and leaves _ownVoiceId null.
        if (ownVoice is null) return;
        
        // The key parameter is named before the values. With nothing added yet it would be $p0,
        // and the nine values would be $p1 to $p9 when all are present.
        var id = CreateNextParameterName();
        // A fresh Guid per call serves as this row's key. The main insertion reuses it as the
        // reference value.
        _ownVoiceId = Guid.NewGuid();
        
        _baseCommand.Parameters.AddWithValue(id, _ownVoiceId);
        // Table and column names go into the text itself because SQLite parameters bind only
        // values. The column list is left open so that more columns can be appended, each with a
        // leading comma.
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.OwnVoice, CounterStorageColumnNames.Id);
        // The value list starts with the key parameter and is also left open. Keys and values grow
        // in step, so each column lines up with its value.
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        // The null-conditional access turns a missing level into null, so all three columns of
        // that level get the literal NULL instead of causing an exception.
        AddParameterWhenValueExists(ownVoice.LevelLow?.SignalNoiseLow, CounterStorageColumnNames.LevelLowSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelLow?.SignalNoiseMedium, CounterStorageColumnNames.LevelLowSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelLow?.SignalNoiseHigh, CounterStorageColumnNames.LevelLowSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(ownVoice.LevelMedium?.SignalNoiseLow, CounterStorageColumnNames.LevelMediumSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelMedium?.SignalNoiseMedium, CounterStorageColumnNames.LevelMediumSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelMedium?.SignalNoiseHigh, CounterStorageColumnNames.LevelMediumSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(ownVoice.LevelHigh?.SignalNoiseLow, CounterStorageColumnNames.LevelHighSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelHigh?.SignalNoiseMedium, CounterStorageColumnNames.LevelHighSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ownVoice.LevelHigh?.SignalNoiseHigh, CounterStorageColumnNames.LevelHighSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        // Closes both lists. The value list also ends the statement with a semicolon, so the next
        // statement can follow on its own line.
        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        // The column part and the value part go on separate lines, giving text of the form INSERT
        // INTO table (key, a, b) followed by VALUES ($p0, $p1, NULL);.
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Same pattern as the own-voice insertion, with the same nine level and signal-noise columns
    /// written to the environment table.
    /// </summary>
    private void AddEnvironmentInsertionIfNeeded(Contracts.Counter.Environment? environment)
    {
        if (environment is null) return;
        
        var id = CreateNextParameterName();
        _environmentId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _environmentId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.Environment, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        // A null LevelLow, LevelMedium or LevelHigh yields NULL for all three of its columns.
        AddParameterWhenValueExists(environment.LevelLow?.SignalNoiseLow, CounterStorageColumnNames.LevelLowSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelLow?.SignalNoiseMedium, CounterStorageColumnNames.LevelLowSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelLow?.SignalNoiseHigh, CounterStorageColumnNames.LevelLowSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(environment.LevelMedium?.SignalNoiseLow, CounterStorageColumnNames.LevelMediumSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelMedium?.SignalNoiseMedium, CounterStorageColumnNames.LevelMediumSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelMedium?.SignalNoiseHigh, CounterStorageColumnNames.LevelMediumSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(environment.LevelHigh?.SignalNoiseLow, CounterStorageColumnNames.LevelHighSnrLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelHigh?.SignalNoiseMedium, CounterStorageColumnNames.LevelHighSnrMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(environment.LevelHigh?.SignalNoiseHigh, CounterStorageColumnNames.LevelHighSnrHigh, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes the usage-duration buckets as seven flat columns. There is no nested object, so each
    /// property goes straight to its column, and only null properties become NULL.
    /// </summary>
    private void AddUsageDurationsInsertionIfNeeded(UsageDurations? usageDurations)
    {
        if (usageDurations is null) return;
        
        var id = CreateNextParameterName();
        _usageDurationsId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _usageDurationsId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.UsageDurations, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);
        
        AddParameterWhenValueExists(usageDurations.LessThan05Hours, CounterStorageColumnNames.LessThan05Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.From05To2Hours, CounterStorageColumnNames.From05To2Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.From2To4Hours, CounterStorageColumnNames.From2To4Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.From4To8Hours, CounterStorageColumnNames.From4To8Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.From8To12Hours, CounterStorageColumnNames.From8To12Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.From12To20Hours, CounterStorageColumnNames.From12To20Hours, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(usageDurations.MoreThan20Hours, CounterStorageColumnNames.MoreThan20Hours, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");

        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes three level columns for each of four programs into the volume offset table, which is
    /// twelve value cells besides the key.
    /// </summary>
    private void AddVolumeOffsetInsertionIfNeeded(VolumeOffset? volumeOffset)
    {
        if (volumeOffset is null) return;
        
        var id = CreateNextParameterName();
        _volumeOffsetId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _volumeOffsetId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.VolumeOffset, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);
        
        // If Program1 is null, all three of its columns become NULL. The other programs are
        // handled on their own.
        AddParameterWhenValueExists(volumeOffset.Program1?.LevelLow, CounterStorageColumnNames.Program1LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program1?.LevelMedium, CounterStorageColumnNames.Program1LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program1?.LevelHigh, CounterStorageColumnNames.Program1LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(volumeOffset.Program2?.LevelLow, CounterStorageColumnNames.Program2LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program2?.LevelMedium, CounterStorageColumnNames.Program2LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program2?.LevelHigh, CounterStorageColumnNames.Program2LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(volumeOffset.Program3?.LevelLow, CounterStorageColumnNames.Program3LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program3?.LevelMedium, CounterStorageColumnNames.Program3LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program3?.LevelHigh, CounterStorageColumnNames.Program3LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(volumeOffset.Program4?.LevelLow, CounterStorageColumnNames.Program4LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program4?.LevelMedium, CounterStorageColumnNames.Program4LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(volumeOffset.Program4?.LevelHigh, CounterStorageColumnNames.Program4LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");

        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes nine streaming-usage columns, each taken directly from one property of the streaming
    /// usage object.
    /// </summary>
    private void AddStreamingUsageInsertionIfNeeded(StreamingUsage? streamingUsage)
    {
        if (streamingUsage is null) return;
        
        var id = CreateNextParameterName();
        _streamingUsageId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _streamingUsageId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.StreamingUsage, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(streamingUsage.ObleAnalog, CounterStorageColumnNames.ObleAnalog, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.ObleMicPartner, CounterStorageColumnNames.ObleMicPartner, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.ObleMicTable, CounterStorageColumnNames.ObleMicTable, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.ObleTv, CounterStorageColumnNames.ObleTv, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.ObleBtPhone, CounterStorageColumnNames.ObleBtPhone, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.ObleBtMusic, CounterStorageColumnNames.ObleBtMusic, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.AbleOneWay, CounterStorageColumnNames.AbleOneWay, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.AbleTwoWay, CounterStorageColumnNames.AbleTwoWay, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(streamingUsage.AshaOneWay, CounterStorageColumnNames.AshaOneWay, ref keysBuilder, ref valuesBuilder);

        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Mirrors the volume offset insertion: the same twelve program-and-level columns, but read
    /// from the program usage object and written to its own table.
    /// </summary>
    private void AddProgramUsageInsertionIfNeeded(ProgramUsage? programUsage)
    {
        if (programUsage is null) return;
        
        var id = CreateNextParameterName();
        _programUsageId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _programUsageId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.ProgramUsage, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(programUsage.Program1?.LevelLow, CounterStorageColumnNames.Program1LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program1?.LevelMedium, CounterStorageColumnNames.Program1LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program1?.LevelHigh, CounterStorageColumnNames.Program1LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(programUsage.Program2?.LevelLow, CounterStorageColumnNames.Program2LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program2?.LevelMedium, CounterStorageColumnNames.Program2LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program2?.LevelHigh, CounterStorageColumnNames.Program2LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(programUsage.Program3?.LevelLow, CounterStorageColumnNames.Program3LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program3?.LevelMedium, CounterStorageColumnNames.Program3LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program3?.LevelHigh, CounterStorageColumnNames.Program3LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        AddParameterWhenValueExists(programUsage.Program4?.LevelLow, CounterStorageColumnNames.Program4LevelLow, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program4?.LevelMedium, CounterStorageColumnNames.Program4LevelMedium, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(programUsage.Program4?.LevelHigh, CounterStorageColumnNames.Program4LevelHigh, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");

        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes three attenuation range columns. It is the last nested part called in Build, so its
    /// parameter numbers come after those of the app version.
    /// </summary>
    private void AddOfbmAttenuationInsertionIfNeeded(OfbmAttenuation? ofbmAttenuation)
    {
        if (ofbmAttenuation is null) return;
        
        var id = CreateNextParameterName();
        _ofbmAttenuationId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _ofbmAttenuationId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.OfbmAttenuation, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(ofbmAttenuation.From01To03dB, CounterStorageColumnNames.From01To03dB, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ofbmAttenuation.From03To06dB, CounterStorageColumnNames.From03To06dB, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(ofbmAttenuation.MoreThan06dB, CounterStorageColumnNames.MoreThan06dB, ref keysBuilder, ref valuesBuilder);

        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes the battery, power and charging status columns of the power management table.
    /// </summary>
    private void AddPowerMgtStatusIfNeeded(PowerMgtStatus? powerMgtStatus)
    {
        if (powerMgtStatus is null) return;
        
        var id = CreateNextParameterName();
        _powerMgtStatusId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _powerMgtStatusId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.PowerMgtStatus, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(powerMgtStatus.BatteryStatus, CounterStorageColumnNames.BatteryStatus, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(powerMgtStatus.PowerStatus, CounterStorageColumnNames.PowerStatus, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(powerMgtStatus.ChargingStatus, CounterStorageColumnNames.ChargingStatus, ref keysBuilder, ref valuesBuilder);

        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes the two mode columns of the sensor-fused-audiology table.
    /// </summary>
    private void AddSensorFusedAudiologyIfNeeded(SensorFusedAudiology? sensorFusedAudiology)
    {
        if (sensorFusedAudiology is null) return;
        
        var id = CreateNextParameterName();
        _sensorFusedAudiologyId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _sensorFusedAudiologyId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.SensorFusedAudiology, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(sensorFusedAudiology.FocusMode, CounterStorageColumnNames.FocusMode, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(sensorFusedAudiology.AwarenessMode, CounterStorageColumnNames.AwarenessMode, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }
    
    /// <summary>
    /// Writes the major, minor and revision columns of the app version table. The main insertion
    /// later writes the key set here under a column name given as a literal.
    /// </summary>
    private void AddPrimaryAppVersionIfNeeded(PrimaryAppVersion? version)
    {
        if (version is null) return;
        
        var id = CreateNextParameterName();
        _primaryAppVersionId = Guid.NewGuid();
        _baseCommand.Parameters.AddWithValue(id, _primaryAppVersionId);
        
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}", CounterStorageTableNames.PrimaryAppVersion, CounterStorageColumnNames.Id);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}", id);

        AddParameterWhenValueExists(version.Major, CounterStorageColumnNames.Major, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(version.Minor, CounterStorageColumnNames.Minor, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(version.Revision, CounterStorageColumnNames.Revision, ref keysBuilder, ref valuesBuilder);
        
        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder)
            .AppendLine();
    }

    /// <summary>
    /// Writes the counter row last, after all nested keys are known. Four columns are bound as
    /// parameters with no null check. The rest go through AddParameterWhenValueExists and may
    /// become NULL.
    /// </summary>
    private void AddMainTableInsertion(Contracts.Counter.Counter counter)
    {
        // Naming these four first fixes their place in the numbering. For example, if only the
        // own-voice part was present with all nine values, it used $p0 to $p9. These four then
        // become $p10 to $p13, and the optional columns continue from $p14.
        var id = CreateNextParameterName();
        var serialNumber = CreateNextParameterName();
        var retrievalDate = CreateNextParameterName();
        var samplingType = CreateNextParameterName();
        
        _baseCommand.Parameters.AddWithValue(id, counter.Id);
        _baseCommand.Parameters.AddWithValue(serialNumber, counter.SerialNumber);
        _baseCommand.Parameters.AddWithValue(retrievalDate, counter.RetrievalDate);
        _baseCommand.Parameters.AddWithValue(samplingType, counter.SamplingType);

        // The value list opens with the four parameter names in the same order as the four
        // columns, so each column takes its matching value.
        var keysBuilder =
            new StringBuilder().AppendFormat("INSERT INTO {0} ({1}, {2}, {3}, {4}", CounterStorageTableNames.Counter, CounterStorageColumnNames.Id, CounterStorageColumnNames.SerialNumber, CounterStorageColumnNames.RetrievalDate, CounterStorageColumnNames.SamplingType);
        var valuesBuilder = new StringBuilder().AppendFormat("VALUES ({0}, {1}, {2}, {3}", id, serialNumber, retrievalDate, samplingType);
        
        // Each optional column is always listed, and only its value cell changes between a
        // parameter and NULL. The column count is therefore the same for every counter.
        AddParameterWhenValueExists(counter.SessionIncrementalId, CounterStorageColumnNames.SessionIncrementalId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.ChargeTime, CounterStorageColumnNames.ChargeTime, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.ChargeTimeRecovery, CounterStorageColumnNames.ChargeTimeRecovery, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.PowerOffCounter, CounterStorageColumnNames.PowerOffCounter, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.OnTime, CounterStorageColumnNames.OnTime, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.ChargeTimeIdle, CounterStorageColumnNames.ChargeTimeIdle, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.SessionTimestamp, CounterStorageColumnNames.SessionTimestamp, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.WearTime, CounterStorageColumnNames.WearTime, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.NativeSessionEnd, CounterStorageColumnNames.NativeSessionEnd, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.CalculatedSessionEnd, CounterStorageColumnNames.CalculatedSessionEnd, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.MaxReadTimeError, CounterStorageColumnNames.MaxReadTimeError, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.ReadTimeErrorRestriction, CounterStorageColumnNames.ReadTimeErrorRestriction, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.OffsetCounterId, CounterStorageColumnNames.OffsetCounterId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.OffsetApplied, CounterStorageColumnNames.OffsetApplied, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(counter.InterruptedByFittingSession, CounterStorageColumnNames.InterruptedByFittingSession, ref keysBuilder, ref valuesBuilder);
        // A key field is null when its part of the counter was null, and then this reference
        // column gets NULL. Otherwise a new parameter carries the same Guid that the nested row
        // received as its key.
        AddParameterWhenValueExists(_ownVoiceId, CounterStorageColumnNames.OwnVoiceId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_environmentId, CounterStorageColumnNames.EnvironmentId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_usageDurationsId, CounterStorageColumnNames.UsageDurationsId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_volumeOffsetId, CounterStorageColumnNames.VolumeOffsetId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_streamingUsageId, CounterStorageColumnNames.StreamingUsageId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_programUsageId, CounterStorageColumnNames.ProgramUsageId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_ofbmAttenuationId, CounterStorageColumnNames.OfbmAttenuationId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_powerMgtStatusId, CounterStorageColumnNames.PowerMgtStatusId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_sensorFusedAudiologyId, CounterStorageColumnNames.SensorFusedAudiologyId, ref keysBuilder, ref valuesBuilder);
        AddParameterWhenValueExists(_primaryAppVersionId, "primary_app_version_id", ref keysBuilder, ref valuesBuilder);

        // Closes the main statement. Unlike the nested statements, no line break follows, so the
        // command text ends with this statement's semicolon.
        keysBuilder.Append(")");
        valuesBuilder.Append(");");
        
        // Appended after every nested statement, so in the text the counter row always comes after
        // the rows it refers to.
        _commandTextBuilder
            .Append(keysBuilder)
            .AppendLine()
            .Append(valuesBuilder);
    }
    
    /// <summary>
    /// Adds one column and its value cell to the statement being built. Taking the value as object
    /// boxes nullable values, so an empty Nullable arrives as null and is treated like a null
    /// reference.
    /// </summary>
    private void AddParameterWhenValueExists(object? value, string columnName, ref StringBuilder keysBuilder, ref StringBuilder valuesBuilder)
    {
        // The column is appended before the null check, so the key and value lists stay the same
        // length whatever the value is.
        keysBuilder.AppendFormat(", {0}", columnName);
        // Null values use no parameter number. For example, after $p4 the values non-null, null,
        // non-null get $p5, NULL and $p6.
        if (value == null)
        {
            valuesBuilder.Append(", NULL");
            return;
        }
        
        // The parameter is added to the shared command, so its name must be unique across all
        // statements. The shared counter ensures this.
        var parameterName = CreateNextParameterName();
        _baseCommand.Parameters.AddWithValue(parameterName, value);
        valuesBuilder.AppendFormat(", {0}", parameterName);
    }
    
    /// <summary>
    /// Post-increment returns the current count and then advances it, so the first call yields $p0
    /// and the next $p1. The dollar prefix is one of the parameter forms SQLite accepts.
    /// </summary>
    private string CreateNextParameterName() => $"$p{_parameterCount++}";
}
