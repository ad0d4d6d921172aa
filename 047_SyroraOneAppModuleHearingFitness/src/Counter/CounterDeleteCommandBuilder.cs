/*
 * Builds one SQLite text command that deletes an hf_counter row and the rows it points to in ten
 * child tables. Build binds the Guid once, appends one delete per child table, then the delete of
 * the counter row itself, and writes the text into the command passed to the constructor. The
 * command and the text buffer persist on the instance.
 */
using System.Text;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter
{
    public class CounterDeleteCommandBuilder
    {
        private readonly SqliteCommand _baseCommand;
        private readonly StringBuilder _commandTextBuilder;

        /// <summary>
        /// Never reset, so a second Build on the same instance appends to the earlier text and
        /// binds a new $p1 parameter.
        /// </summary>
        private int _parameterCount;

        public CounterDeleteCommandBuilder(SqliteCommand baseCommand)
        {
            _baseCommand = baseCommand;
            _commandTextBuilder = new StringBuilder();
        }

        public SqliteCommand Build(Guid id)
        {
            // On a fresh instance this is "$p0", and every statement below reuses it, so one bound
            // value serves all eleven deletes.
            var idParameterName = CreateNextParameterName();

            _baseCommand.Parameters.AddWithValue(idParameterName, id);

            AddJoinedDelete("own_voice_id", "id", "hf_counter_own_voice", idParameterName);
            AddJoinedDelete("environment_id", "id", "hf_counter_environment", idParameterName);
            AddJoinedDelete("usage_durations_id", "id", "hf_counter_usage_durations", idParameterName);
            AddJoinedDelete("volume_offset_id", "id", "hf_counter_volume_offset", idParameterName);
            AddJoinedDelete("streaming_usage_id", "id", "hf_counter_streaming_usage", idParameterName);
            AddJoinedDelete("program_usage_id", "id", "hf_counter_program_usage", idParameterName);
            AddJoinedDelete("ofbm_attenuation_id", "id", "hf_counter_ofbm_attenuation", idParameterName);
            AddJoinedDelete("power_mgt_status_id", "id", "hf_counter_power_mgt_status", idParameterName);
            AddJoinedDelete("sensor_fused_audiology_id", "id", "hf_counter_sensor_fused_audiology", idParameterName);
            AddJoinedDelete("primary_app_version_id", "id", "hf_counter_primary_app_version", idParameterName);

            // Runs last because each child delete finds its target through the hf_counter row;
            // deleting that row first would leave every subquery empty.
            AddMainDelete(idParameterName);

            _baseCommand.CommandType = System.Data.CommandType.Text;
            _baseCommand.CommandText = _commandTextBuilder.ToString();

            return _baseCommand;
        }

        private void AddMainDelete(string idParameterName)
        {
            _commandTextBuilder.Append($@"
DELETE
FROM hf_counter
WHERE hf_counter.id = {idParameterName};");
        }

        private void AddJoinedDelete(
            string foreignKeyColumn,
            string joinedTableIdColumn,
            string joinedTableName,
            string idParameterName
        )
        {
            // The LEFT JOIN keeps the counter row whether a child matches or not, so the IN list
            // holds just that row's foreign key value; a NULL key matches nothing.
            _commandTextBuilder.Append($@"
DELETE
FROM {joinedTableName}
WHERE {joinedTableIdColumn} in (
    SELECT {foreignKeyColumn}
    from hf_counter
            LEFT JOIN {joinedTableName}
                ON hf_counter.{foreignKeyColumn}
                = {joinedTableName}.{joinedTableIdColumn}
    WHERE hf_counter.id = {idParameterName}
);")
                .AppendLine();
        }

        private string CreateNextParameterName()
        {
            return $"$p{_parameterCount++}";
        }
    }
}
