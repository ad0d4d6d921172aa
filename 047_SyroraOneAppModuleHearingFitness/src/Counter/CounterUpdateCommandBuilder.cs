/*
 * Turns one Counter object into a single SQLite text command holding several UPDATE statements,
 * each ended by a semicolon. Build first writes the update for the counter's own hf_counter row,
 * then one UPDATE per non-null child object. Each child update targets the child table row found
 * through the matching foreign key column of that counter row. Every non-null value becomes a
 * positional parameter named $p0, $p1 and so on, while null values are written as a literal NULL.
 * All statements share the single @counterId parameter bound at the end, and text and parameter
 * count live in the instance without being reset between Build calls.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Data.Sqlite;
using System.Data.Common;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter
{
    using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

    public sealed class CounterUpdateCommandBuilder
    {
        /// <summary>
        /// Command supplied by the caller. Parameters are added straight into its collection and
        /// Build hands back this same object, so any parameters already on it stay in place.
        /// </summary>
        private SqliteCommand _sqlCommand;

        /// <summary>
        /// Collects each finished UPDATE statement in the order Build calls the helpers; Build
        /// copies the whole text into CommandText at the end.
        /// </summary>
        private readonly StringBuilder _commandTextBuilder;
        /// <summary>
        /// Name used in the WHERE clause of every statement in the batch; its value is bound only
        /// once, at the end of Build.
        /// </summary>
        private readonly string _counterIdParameterName;

        /// <summary>
        /// Suffix for the next positional parameter name. It only grows, so names stay unique
        /// across all statements of one command.
        /// </summary>
        private int _parameterCount;

        public CounterUpdateCommandBuilder(SqliteCommand baseCommand)
        {
            _sqlCommand = baseCommand;
            _commandTextBuilder = new StringBuilder();
            _counterIdParameterName = "@counterId";
        }

        /// <summary>
        /// Builds a new update command 
        /// </summary>
        public SqliteCommand Build(Counter counter)
        {
            // The main table goes first. None of the columns it sets are the *_id foreign keys
            // that the later child subqueries read, so those lookups see the keys unchanged.
            AddMainTableUpdate(counter);
            // Each child update returns early when its object is null, leaving that child row
            // untouched rather than writing NULLs into it.
            AddOwnVoiceUpdateIfNeeded(counter.OwnVoice);
            AddEnvironmentUpdateIfNeeded(counter.Environment);
            AddUsageDurationsUpdateIfNeeded(counter.UsageDurations);
            AddVolumeOffsetUpdateIfNeeded(counter.VolumeOffset);
            AddStreamingUsageUpdateIfNeeded(counter.StreamingUsage);
            AddProgramUsageUpdateIfNeeded(counter.ProgramUsage);
            AddPowerMgtStatusUpdateIfNeeded(counter.PowerMgtStatus);
            AddSensorFusedAudiologyUpdateIfNeeded(counter.SensorFusedAudiology);
            AddPrimaryAppVersionUpdateIfNeeded(counter.PrimaryAppVersion);
            AddOfbmAttenuationUpdateIfNeeded(counter.OfbmAttenuation);

            _sqlCommand.CommandType = CommandType.Text;
            _sqlCommand.CommandText = _commandTextBuilder.ToString();
            // Added after the text is built because every statement refers to this one name. For
            // example, a counter with only OwnVoice set yields two statements, and both are
            // filtered by this single binding.
            _sqlCommand.Parameters.AddWithValue(_counterIdParameterName, counter.Id);
            return _sqlCommand;
        }

        /// <summary>
        /// Writes nine columns, a grid of three levels by three signal-noise buckets. The
        /// null-conditional access means a missing LevelLow sets its three columns to NULL, while
        /// the other six columns still get parameters.
        /// </summary>
        private void AddOwnVoiceUpdateIfNeeded(OwnVoice ownVoice)
        {
            if (ownVoice is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_own_voice");
            keysBuilder.AppendLine();                        

            // Only the first column passes true, so it is written without a leading comma; every
            // later column is prefixed with one.
            AddParameter(ownVoice.LevelLow?.SignalNoiseLow, "level_low_snr_low", ref keysBuilder, true);
            AddParameter(ownVoice.LevelLow?.SignalNoiseMedium, "level_low_snr_medium", ref keysBuilder);
            AddParameter(ownVoice.LevelLow?.SignalNoiseHigh, "level_low_snr_high", ref keysBuilder);

            AddParameter(ownVoice.LevelMedium?.SignalNoiseLow, "level_medium_snr_low", ref keysBuilder);
            AddParameter(ownVoice.LevelMedium?.SignalNoiseMedium, "level_medium_snr_medium", ref keysBuilder);
            AddParameter(ownVoice.LevelMedium?.SignalNoiseHigh, "level_medium_snr_high", ref keysBuilder);

            AddParameter(ownVoice.LevelHigh?.SignalNoiseLow, "level_high_snr_low", ref keysBuilder);
            AddParameter(ownVoice.LevelHigh?.SignalNoiseMedium, "level_high_snr_medium", ref keysBuilder);
            AddParameter(ownVoice.LevelHigh?.SignalNoiseHigh, "level_high_snr_high", ref keysBuilder);

            // The subquery yields the own_voice_id stored on this counter's hf_counter row. If
            // that key is NULL, the IN list matches nothing and no child row changes.
            keysBuilder.Append(AddJoinedUpdateWhereClause("own_voice_id", "id", "hf_counter_own_voice"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Same nine-column layout as the own-voice update, aimed at the environment row linked
        /// through environment_id.
        /// </summary>
        private void AddEnvironmentUpdateIfNeeded(Environment environment)
        {
            if (environment is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_environment");
            keysBuilder.AppendLine();

            AddParameter(environment.LevelLow?.SignalNoiseLow, "level_low_snr_low", ref keysBuilder, true);
            AddParameter(environment.LevelLow?.SignalNoiseMedium, "level_low_snr_medium", ref keysBuilder);
            AddParameter(environment.LevelLow?.SignalNoiseHigh, "level_low_snr_high", ref keysBuilder);

            AddParameter(environment.LevelMedium?.SignalNoiseLow, "level_medium_snr_low", ref keysBuilder);
            AddParameter(environment.LevelMedium?.SignalNoiseMedium, "level_medium_snr_medium", ref keysBuilder);
            AddParameter(environment.LevelMedium?.SignalNoiseHigh, "level_medium_snr_high", ref keysBuilder);

            AddParameter(environment.LevelHigh?.SignalNoiseLow, "level_high_snr_low", ref keysBuilder);
            AddParameter(environment.LevelHigh?.SignalNoiseMedium, "level_high_snr_medium", ref keysBuilder);
            AddParameter(environment.LevelHigh?.SignalNoiseHigh, "level_high_snr_high", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("environment_id", "id", "hf_counter_environment"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Seven duration buckets are read directly from the object with no nested levels, so a
        /// null bucket becomes NULL in its column.
        /// </summary>
        private void AddUsageDurationsUpdateIfNeeded(UsageDurations usageDurations)
        {
            if (usageDurations is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_usage_durations");
            keysBuilder.AppendLine();

            AddParameter(usageDurations.LessThan05Hours, "less_than_05_hours", ref keysBuilder, true);
            AddParameter(usageDurations.From05To2Hours, "from_05_to_2_hours", ref keysBuilder);
            AddParameter(usageDurations.From2To4Hours, "from_2_to_4_hours", ref keysBuilder);
            AddParameter(usageDurations.From4To8Hours, "from_4_to_8_hours", ref keysBuilder);
            AddParameter(usageDurations.From8To12Hours, "from_8_to_12_hours", ref keysBuilder);
            AddParameter(usageDurations.From12To20Hours, "from_12_to_20_hours", ref keysBuilder);           
            AddParameter(usageDurations.MoreThan20Hours, "more_than_20_hours", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("usage_durations_id", "id", "hf_counter_usage_durations"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Twelve columns, three levels for each of four programs. A null program writes NULL for
        /// all three of its levels without consuming any parameter names.
        /// </summary>
        private void AddVolumeOffsetUpdateIfNeeded(VolumeOffset volumeOffset)
        {
            if (volumeOffset is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_volume_offset");
            keysBuilder.AppendLine();

            AddParameter(volumeOffset.Program1?.LevelLow, "program_1_level_low", ref keysBuilder, true);
            AddParameter(volumeOffset.Program1?.LevelMedium, "program_1_level_medium", ref keysBuilder);
            AddParameter(volumeOffset.Program1?.LevelHigh, "program_1_level_high", ref keysBuilder);

            AddParameter(volumeOffset.Program2?.LevelLow, "program_2_level_low", ref keysBuilder);
            AddParameter(volumeOffset.Program2?.LevelMedium, "program_2_level_medium", ref keysBuilder);
            AddParameter(volumeOffset.Program2?.LevelHigh, "program_2_level_high", ref keysBuilder);

            AddParameter(volumeOffset.Program3?.LevelLow, "program_3_level_low", ref keysBuilder);
            AddParameter(volumeOffset.Program3?.LevelMedium, "program_3_level_medium", ref keysBuilder);
            AddParameter(volumeOffset.Program3?.LevelHigh, "program_3_level_high", ref keysBuilder);

            AddParameter(volumeOffset.Program4?.LevelLow, "program_4_level_low", ref keysBuilder);
            AddParameter(volumeOffset.Program4?.LevelMedium, "program_4_level_medium", ref keysBuilder);
            AddParameter(volumeOffset.Program4?.LevelHigh, "program_4_level_high", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("volume_offset_id", "id", "hf_counter_volume_offset"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Nine columns read directly from the object: six for the oble fields, two for the able
        /// fields and one for the asha field.
        /// </summary>
        private void AddStreamingUsageUpdateIfNeeded(StreamingUsage streamingUsage)
        {
            if (streamingUsage is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_streaming_usage");
            keysBuilder.AppendLine();

            AddParameter(streamingUsage.ObleAnalog, "oble_analog", ref keysBuilder, true);
            AddParameter(streamingUsage.ObleMicPartner, "oble_mic_partner", ref keysBuilder);
            AddParameter(streamingUsage.ObleMicTable, "oble_mic_table", ref keysBuilder);
            AddParameter(streamingUsage.ObleTv, "oble_tv", ref keysBuilder);
            AddParameter(streamingUsage.ObleBtPhone, "oble_bt_phone", ref keysBuilder);
            AddParameter(streamingUsage.ObleBtMusic, "oble_bt_music", ref keysBuilder);

            AddParameter(streamingUsage.AbleOneWay, "able_one_way", ref keysBuilder);
            AddParameter(streamingUsage.AbleTwoWay, "able_two_way", ref keysBuilder);

            AddParameter(streamingUsage.AshaOneWay, "asha_one_way", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("streaming_usage_id", "id", "hf_counter_streaming_usage"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Same four-program by three-level layout as the volume offset update, written to the
        /// program usage table through program_usage_id.
        /// </summary>
        private void AddProgramUsageUpdateIfNeeded(ProgramUsage programUsage)
        {
            if (programUsage is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_program_usage");
            keysBuilder.AppendLine();

            AddParameter(programUsage.Program1?.LevelLow, "program_1_level_low", ref keysBuilder, true);
            AddParameter(programUsage.Program1?.LevelMedium, "program_1_level_medium", ref keysBuilder);
            AddParameter(programUsage.Program1?.LevelHigh, "program_1_level_high", ref keysBuilder);

            AddParameter(programUsage.Program2?.LevelLow, "program_2_level_low", ref keysBuilder);
            AddParameter(programUsage.Program2?.LevelMedium, "program_2_level_medium", ref keysBuilder);
            AddParameter(programUsage.Program2?.LevelHigh, "program_2_level_high", ref keysBuilder);

            AddParameter(programUsage.Program3?.LevelLow, "program_3_level_low", ref keysBuilder);
            AddParameter(programUsage.Program3?.LevelMedium, "program_3_level_medium", ref keysBuilder);
            AddParameter(programUsage.Program3?.LevelHigh, "program_3_level_high", ref keysBuilder);

            AddParameter(programUsage.Program4?.LevelLow, "program_4_level_low", ref keysBuilder);
            AddParameter(programUsage.Program4?.LevelMedium, "program_4_level_medium", ref keysBuilder);
            AddParameter(programUsage.Program4?.LevelHigh, "program_4_level_high", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("program_usage_id", "id", "hf_counter_program_usage"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Three attenuation buckets, each read directly from the object.
        /// </summary>
        private void AddOfbmAttenuationUpdateIfNeeded(OfbmAttenuation ofbmAttenuation)
        {
            if (ofbmAttenuation is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_ofbm_attenuation");
            keysBuilder.AppendLine();

            AddParameter(ofbmAttenuation.From01To03dB, "from_01_to_03_db", ref keysBuilder, true);
            AddParameter(ofbmAttenuation.From03To06dB, "from_03_to_06_db", ref keysBuilder);
            AddParameter(ofbmAttenuation.MoreThan06dB, "more_than_06_db", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("ofbm_attenuation_id", "id", "hf_counter_ofbm_attenuation"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Three status columns, linked to the counter through power_mgt_status_id.
        /// </summary>
        private void AddPowerMgtStatusUpdateIfNeeded(PowerMgtStatus powerMgtStatus)
        {
            if (powerMgtStatus is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_power_mgt_status");
            keysBuilder.AppendLine();

            AddParameter(powerMgtStatus.BatteryStatus, "battery_status", ref keysBuilder, true);
            AddParameter(powerMgtStatus.PowerStatus, "power_status", ref keysBuilder);
            AddParameter(powerMgtStatus.ChargingStatus, "charging_status", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("power_mgt_status_id", "id", "hf_counter_power_mgt_status"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Two mode columns, linked to the counter through sensor_fused_audiology_id.
        /// </summary>
        private void AddSensorFusedAudiologyUpdateIfNeeded(SensorFusedAudiology sensorFusedAudiology)
        {
            if (sensorFusedAudiology is null)
	        {
                return;
	        }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_sensor_fused_audiology");
            keysBuilder.AppendLine();

            AddParameter(sensorFusedAudiology.FocusMode, "focus_mode", ref keysBuilder, true);
            AddParameter(sensorFusedAudiology.AwarenessMode, "awareness_mode", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("sensor_fused_audiology_id", "id", "hf_counter_sensor_fused_audiology"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Three version parts, each stored in its own column and linked through
        /// primary_app_version_id.
        /// </summary>
        private void AddPrimaryAppVersionUpdateIfNeeded(PrimaryAppVersion version)
        {
            if (version is null)
            {
                return;
            }

            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter_primary_app_version");
            keysBuilder.AppendLine();

            AddParameter(version.Major, "major", ref keysBuilder, true);
            AddParameter(version.Minor, "minor", ref keysBuilder);
            AddParameter(version.Revision, "revision", ref keysBuilder);

            keysBuilder.Append(AddJoinedUpdateWhereClause("primary_app_version_id", "id", "hf_counter_primary_app_version"));
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Unlike the child updates, this runs on every Build call, with no null check on its
        /// argument. It sets eighteen columns of the hf_counter row itself.
        /// </summary>
        private void AddMainTableUpdate(Counter counter)
        {
            var keysBuilder = new StringBuilder()
                .AppendFormat("UPDATE {0} SET ", "hf_counter");
            keysBuilder.AppendLine();

            AddParameter(counter.SessionIncrementalId, "session_incremental_id", ref keysBuilder, true);
            AddParameter(counter.SerialNumber, "serial_number", ref keysBuilder);
            AddParameter(counter.RetrievalDate, "retrieval_date", ref keysBuilder);
            AddParameter(counter.SamplingType, "sampling_type", ref keysBuilder);
            AddParameter(counter.ChargeTime, "charge_time", ref keysBuilder);
            AddParameter(counter.ChargeTimeRecovery, "charge_time_recovery", ref keysBuilder);
            AddParameter(counter.PowerOffCounter, "power_off_counter", ref keysBuilder);
            AddParameter(counter.OnTime, "on_time", ref keysBuilder);
            AddParameter(counter.ChargeTimeIdle, "charge_time_idle", ref keysBuilder);
            AddParameter(counter.SessionTimestamp, "session_timestamp", ref keysBuilder);
            AddParameter(counter.WearTime, "wear_time", ref keysBuilder);
            AddParameter(counter.NativeSessionEnd, "native_session_end", ref keysBuilder);
            AddParameter(counter.CalculatedSessionEnd, "calculated_session_end", ref keysBuilder);
            AddParameter(counter.MaxReadTimeError, "max_read_time_error", ref keysBuilder);
            AddParameter(counter.ReadTimeErrorRestriction, "read_time_error_restriction", ref keysBuilder);
            AddParameter(counter.OffsetCounterId, "offset_counter_id", ref keysBuilder);
            AddParameter(counter.OffsetApplied, "offset_applied", ref keysBuilder);
            AddParameter(counter.InterruptedByFittingSession, "interrupted_by_fitting_session", ref keysBuilder);

           // Filters directly on the counter's own id instead of using the subquery that the child
           // tables need. The semicolon ends this statement within the batch.
           keysBuilder.Append($"WHERE id = {_counterIdParameterName};");
            _commandTextBuilder.Append(keysBuilder).AppendLine();
        }

        /// <summary>
        /// Appends one assignment line, such as "    ,serial_number = $p1", and binds its value. A
        /// null value writes NULL into the text and takes no parameter name, so numbering has no
        /// gaps. For example, with a null SessionIncrementalId and a non-null SerialNumber at the
        /// start of Build, serial_number gets $p0.
        /// </summary>
        private void AddParameter(object value, string columnName, ref StringBuilder keysBuilder, bool isFirstValueParameter = false)
        {
            keysBuilder.Append($"    {(isFirstValueParameter ? string.Empty : ",")}{columnName} = ");

            // Checked before a name is created, so a null value never adds an entry to the
            // command's parameter collection.
            if (value is null)
            {
                keysBuilder.Append($" NULL");
                keysBuilder.Append(System.Environment.NewLine);
                return;
            }

            var parameterName = CreateNextParameterName();
            _sqlCommand.Parameters.AddWithValue(parameterName, value);
            // Ends the line with the platform newline, while the child WHERE clause uses "\n";
            // SQLite treats both as whitespace.
            keysBuilder.Append($"{parameterName}{System.Environment.NewLine}");
        }

        /// <summary>
        /// Builds a WHERE clause that picks the child row whose id equals the foreign key held on
        /// this counter's hf_counter row. The selected key comes from hf_counter, so the LEFT JOIN
        /// does not filter the subquery's result. The subquery returns the key stored on the
        /// counter with that id.
        /// </summary>
        private string AddJoinedUpdateWhereClause(string foreignKeyColumn, string joinedTableIdColumn, string joinedTableName)
        {
            return $"WHERE {joinedTableIdColumn} in (\n" +
                   $"                SELECT {foreignKeyColumn}\n" +
                   $"                from hf_counter\n" +
                   $"                        LEFT JOIN {joinedTableName}\n" +
                   $"                            ON hf_counter.{foreignKeyColumn} = {joinedTableName}.{joinedTableIdColumn}\n" +
                   $"                WHERE hf_counter.id = {_counterIdParameterName}\n" +
                   $"            ); ";
        }

        /// <summary>
        /// Post-increment returns the current count before raising it, so the first call yields $p0
        /// and the next yields $p1.
        /// </summary>
        private string CreateNextParameterName()
        {
            return $"$p{_parameterCount++}";
        }
    }
}
