/*
 * Builds parameterized SQLite commands for the hf_counterreset table, with one builder for
 * deleting by id, one for inserting a row, and one for selecting rows with optional filters,
 * ordering and a limit. Each builder fills in the SqliteCommand passed to its constructor: it adds
 * the parameters, sets the text and returns that same command for the caller to execute. Each
 * builder numbers its own parameters from a counter, as $p0, $p1 and so on, so the names are
 * unique only within the command that builder fills.
 */
using Microsoft.Data.Sqlite;
using System.Data;
using System.Text;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset
{
    /// <summary>
    /// Builds a delete of one row, chosen by id. It creates only one parameter, so that parameter
    /// is always named $p0.
    /// </summary>
    internal class CounterResetDeleteCommandBuilder
    {
        private readonly SqliteCommand _baseCommand;
        private readonly StringBuilder _commandTextBuilder;

        /// <summary>
        /// Holds the suffix for the next generated parameter name and goes up by one each time a
        /// name is used.
        /// </summary>
        private int _parameterCount;

        public CounterResetDeleteCommandBuilder(SqliteCommand baseCommand)
        {
            _baseCommand = baseCommand;
            _commandTextBuilder = new StringBuilder();
        }

        public SqliteCommand Build(Guid id)
        {
            var idParameter = CreateNextParameterName();

            _commandTextBuilder.Append($@"
DELETE
FROM hf_counterreset
WHERE hf_counterreset.id = {idParameter};");

            _baseCommand.Parameters.AddWithValue(idParameter, id);
            _baseCommand.CommandType = CommandType.Text;
            _baseCommand.CommandText = _commandTextBuilder.ToString();
            return _baseCommand;
        }

        private string CreateNextParameterName() => $"$p{_parameterCount++}";
    }

    /// <summary>
    /// Builds an INSERT that writes all six columns. The id, serial number and reset date are
    /// always bound as parameters, while each of the three last-counter columns becomes either a
    /// parameter or a literal NULL.
    /// </summary>
    internal class CounterResetInsertCommandBuilder
    {
        private readonly SqliteCommand _baseCommand;
        private readonly StringBuilder _commandTextBuilder;

        private int _parameterCount;

        public CounterResetInsertCommandBuilder(SqliteCommand baseCommand)
        {
            _baseCommand = baseCommand;
            _commandTextBuilder = new StringBuilder();
        }

        public SqliteCommand Build(Contracts.CounterReset.CounterReset value)
        {
            var valueId = CreateNextParameterName();
            var serialNumber = CreateNextParameterName();
            var resetDate = CreateNextParameterName();

            _baseCommand.Parameters.AddWithValue(valueId, value.Id);
            _baseCommand.Parameters.AddWithValue(serialNumber, value.SerialNumber);
            _baseCommand.Parameters.AddWithValue(resetDate, value.ResetDate);

            _commandTextBuilder.AppendFormat(
                "INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6})",
                "hf_counterreset",
                "id",
                "serial_number",
                "reset_date",
                "last_daily",
                "last_monthly",
                "last_fitting");
            _commandTextBuilder.AppendLine();

            // The three required values take $p0 to $p2, and a nullable value gets a name only
            // when it is present. For example, with LastDaily null, LastMonthly set and
            // LastFitting null, the text ends VALUES ($p0, $p1, $p2, NULL, $p3, NULL);. The three
            // calls below must stay in the same order as the column list above.
            _commandTextBuilder.AppendFormat("VALUES ({0}, {1}, {2}", valueId, serialNumber, resetDate);
            AddNullableParameter(value.LastDailyCounterIdBeforeReset);
            AddNullableParameter(value.LastMonthlyCounterIdBeforeReset);
            AddNullableParameter(value.LastFittingCounterIdBeforeReset);
            _commandTextBuilder.Append(");");

            _baseCommand.CommandType = CommandType.Text;
            _baseCommand.CommandText = _commandTextBuilder.ToString();

            return _baseCommand;
        }

        /// <summary>
        /// When the value is null, this writes a literal NULL and binds no parameter, so it uses up
        /// no parameter name.
        /// </summary>
        private void AddNullableParameter(object value)
        {
            if (value == null)
            {
                _commandTextBuilder.Append(", NULL");
                return;
            }

            var parameterName = CreateNextParameterName();
            _baseCommand.Parameters.AddWithValue(parameterName, value);
            _commandTextBuilder.AppendFormat(", {0}", parameterName);
        }

        private string CreateNextParameterName() => $"$p{_parameterCount++}";
    }

    /// <summary>
    /// Appends the optional clauses in the order they are called and adds SELECT and FROM only in
    /// Build. Callers must therefore call the filters first, then OrderByResetDate, then Limit, and
    /// all of them before Build.
    /// </summary>
    internal class CounterResetQueryCommandBuilder
    {
        private readonly SqliteCommand _baseCommand;
        private readonly IAliasProvider _aliasProvider;
        private readonly StringBuilder _commandTextBuilder;

        /// <summary>
        /// Set by the first filter, so that later filters join with AND instead of starting a
        /// second WHERE.
        /// </summary>
        private bool _whereClauseExists;
        private int _parameterCount;

        public CounterResetQueryCommandBuilder(SqliteCommand baseCommand, IAliasProvider aliasProvider)
        {
            _baseCommand = baseCommand;
            _aliasProvider = aliasProvider;
            _commandTextBuilder = new StringBuilder();
            _whereClauseExists = false;
        }

        public CounterResetQueryCommandBuilder WithId(Guid id)
        {
            var whereClause = _whereClauseExists ? "AND" : "WHERE";
            var idParameter = CreateNextParameterName();

            _baseCommand.Parameters.AddWithValue(idParameter, id);
            _commandTextBuilder.Append($@"
{whereClause} hf_counterreset.id = {idParameter}
");
            _whereClauseExists = true;
            return this;
        }

        public CounterResetQueryCommandBuilder WithSerialNumber(string serialNumber)
        {
            var whereClause = _whereClauseExists ? "AND" : "WHERE";
            var serialNumberParameter = CreateNextParameterName();

            _baseCommand.Parameters.AddWithValue(serialNumberParameter, serialNumber);
            _commandTextBuilder.Append($@"
{whereClause} hf_counterreset.serial_number = {serialNumberParameter}
");
            _whereClauseExists = true;
            return this;
        }

        public CounterResetQueryCommandBuilder WithResetDate(DateTimeOffset resetDate)
        {
            var whereClause = _whereClauseExists ? "AND" : "WHERE";
            var resetDateParameter = CreateNextParameterName();

            _baseCommand.Parameters.AddWithValue(resetDateParameter, resetDate);
            _commandTextBuilder.Append($@"
{whereClause} hf_counterreset.reset_date = {resetDateParameter}
");
            _whereClauseExists = true;
            return this;
        }

        /// <summary>
        /// The order is ascending by default, so calling Limit(1) after this returns the earliest
        /// reset.
        /// </summary>
        public CounterResetQueryCommandBuilder OrderByResetDate(bool descending = false)
        {
            var descOrAsc = descending ? "DESC" : "ASC";
            _commandTextBuilder.Append($@"
ORDER BY hf_counterreset.reset_date {descOrAsc}
");
            return this;
        }

        /// <summary>
        /// The limit is bound as a parameter rather than written into the text. For example,
        /// WithSerialNumber, then OrderByResetDate, then Limit(1) produces WHERE ... serial_number
        /// = $p0 ORDER BY ... ASC LIMIT $p1.
        /// </summary>
        public CounterResetQueryCommandBuilder Limit(int limit)
        {
            var limitParameter = CreateNextParameterName();
            _baseCommand.Parameters.AddWithValue(limitParameter, limit);
            _commandTextBuilder.Append($@"
LIMIT {limitParameter}
");
            return this;
        }

        /// <summary>
        /// Inserts the SELECT list at position 0 and appends the closing semicolon. Calling Build a
        /// second time on the same builder would add another SELECT in front and another semicolon
        /// at the end.
        /// </summary>
        public SqliteCommand Build()
        {
            _commandTextBuilder.Insert(
                0,
                $@"
SELECT
    {AliasColumn("id")},
    {AliasColumn("serial_number")},
    {AliasColumn("reset_date")},
    {AliasColumn("last_daily")},
    {AliasColumn("last_monthly")},
    {AliasColumn("last_fitting")}
FROM hf_counterreset
");
            _commandTextBuilder.Append(";");

            _baseCommand.CommandType = CommandType.Text;
            _baseCommand.CommandText = _commandTextBuilder.ToString();
            return _baseCommand;
        }

        private string CreateNextParameterName() => $"$p{_parameterCount++}";

        /// <summary>
        /// Takes the column syntax from the alias provider, the same provider the repository passes
        /// to ReadCounterReset when it reads the rows back.
        /// </summary>
        private string AliasColumn(string columnName) =>
            _aliasProvider.AliasColumnSyntax("hf_counterreset", columnName);
    }
}
