/*
 * Gives the table access classes their shared plumbing. It holds a connection and a transaction
 * that every command is enlisted in, plus a table name and a column list that the subclass
 * constructor fills. SQLite catalog queries check the real table against that list. Static helpers
 * turn possibly NULL column values into nullable .NET values, and AddParameter turns null into
 * DBNull. BatchCommand and Batch hold statements with their parameters and run them later, in list
 * order, inside a transaction the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Base of the table access classes: the connection and transaction the commands run in, the
    /// table name and the registered columns the table must have.
    /// </summary>
    internal abstract class BaseDAO
    {
        protected readonly DbConnection connection;
        protected readonly DbTransaction transaction;
        /// <summary>
        /// The subclass constructor sets this. TableExist and TableValid query with it, so they
        /// need it set first.
        /// </summary>
        protected string tableName;
        protected readonly ColumnInfoList columns = new ColumnInfoList();
        /// <summary>
        /// Only the three-argument constructor sets this; otherwise it stays null.
        /// </summary>
        protected readonly CompressionHandler compressionHandler;

        protected BaseDAO(DbConnection connection, DbTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        protected BaseDAO(DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
            : this(connection, transaction)
        {
            this.compressionHandler = compressionHandler;
        }

        protected DbConnection Connection { get { return connection; } }

        protected DbTransaction Transaction { get { return transaction; } }

        /// <summary>
        /// True when the database holds a table with this DAO's table name.
        /// </summary>
        public virtual bool TableExist()
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @table_name";
                command.AddParameter("@table_name", tableName);
                // An unset tableName goes in as DBNull, and name = NULL matches no row, so the
                // result is false.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// True when every registered column is in the table with a comparable type.
        /// </summary>
        public virtual bool TableValid()
        {
            var tableColumns = new List<TableColumnInfo>();
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT name, type FROM pragma_table_info(@table_name)";
                command.AddParameter("@table_name", tableName);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var column = TableColumnInfo.GetComparableTableColumnInfo(reader.GetString(0), reader.GetString(1));
                        // Columns for which GetComparableTableColumnInfo returns null take no part
                        // in the comparison.
                        if (column != null)
                        {
                            tableColumns.Add(column);
                        }
                    }
                }
            }

            // Extra table columns are ignored, and an empty registered list gives true. For
            // example, a table with A, B and C passes for registered A and B but fails once D is
            // registered.
            return columns.All(tableColumns.Contains);
        }

        /// <summary>
        /// The value cut to the width registered for the text column.
        /// </summary>
        protected string TrimValue(string columnName, string value)
        {
            return columns.GetTextColumnInfo(columnName).TrimValue(value);
        }

        /// <summary>
        /// The text cut to at most maxLength characters; null stays null.
        /// </summary>
        protected static string Truncate(string value, int maxLength)
        {
            // For example, "abcdef" with maxLength 4 gives "abcd", and shorter text comes back as
            // is. A negative maxLength makes Substring throw.
            return value != null && value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        /// <summary>
        /// The row id of the last row inserted on this connection.
        /// </summary>
        protected int GetLastInsertedID()
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT last_insert_rowid()";
                // SQLite keeps this value per connection, so it reflects the last insert of any
                // DAO sharing the connection, and it is 0 before any insert. A row id above
                // int.MaxValue makes Convert.ToInt32 throw OverflowException.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public static int? GetNullableInt32Value(IDataRecord reader, string columnName)
        {
            return GetNullableInt32Value(reader, reader.GetOrdinal(columnName));
        }

        public static int? GetNullableInt32Value(IDataRecord reader, int ordinal)
        {
            // Converting GetValue lets an integer the provider returns as a 64-bit value still be
            // read. A value outside the int range throws OverflowException.
            return reader.IsDBNull(ordinal) ? (int?)null : Convert.ToInt32(reader.GetValue(ordinal));
        }

        protected static string GetNullableString(IDataRecord reader, string columnName)
        {
            return GetNullableString(reader, reader.GetOrdinal(columnName));
        }

        protected static string GetNullableString(IDataRecord reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? null : Convert.ToString(reader.GetValue(ordinal));
        }

        protected static double? GetNullableDouble(IDataRecord reader, string columnName)
        {
            int ordinal = reader.GetOrdinal(columnName);
            return reader.IsDBNull(ordinal) ? (double?)null : Convert.ToDouble(reader.GetValue(ordinal));
        }

        protected static DateTime? GetNullableDateTime(IDataRecord reader, string columnName)
        {
            return GetNullableDateTime(reader, reader.GetOrdinal(columnName));
        }

        protected static DateTime? GetNullableDateTime(IDataRecord reader, int ordinal)
        {
            // A stored text value is parsed by Convert.ToDateTime. NULL gives null instead of
            // throwing.
            return reader.IsDBNull(ordinal) ? (DateTime?)null : Convert.ToDateTime(reader.GetValue(ordinal));
        }

        protected static double? GetNullableDouble(IDataRecord reader, int ordinal)
        {
            return reader.IsDBNull(ordinal) ? (double?)null : Convert.ToDouble(reader.GetValue(ordinal));
        }
    }

    /// <summary>
    /// Adds named parameters to commands.
    /// </summary>
    internal static class DbCommandExtensions
    {
        public static DbCommand AddParameter(this DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null value is sent as DBNull.Value, so the statement writes SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return command;
        }
    }

    /// <summary>
    /// One statement of a batch with its named parameters.
    /// </summary>
    internal class BatchCommand
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public BatchCommand(string commandText)
        {
            CommandText = commandText;
        }

        public string CommandText { get; private set; }

        public BatchCommand AddParameter(string name, object value)
        {
            // Adding the same name again replaces its earlier value rather than adding a second
            // parameter.
            parameters[name] = value;
            return this;
        }

        public void Execute(DbTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = CommandText;
                foreach (var parameter in parameters)
                {
                    command.AddParameter(parameter.Key, parameter.Value);
                }

                // The affected row count is not checked, so a statement that changes no row
                // completes without error.
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Statements run in order in one transaction.
    /// </summary>
    internal class Batch
    {
        public Batch()
        {
            Commands = new List<BatchCommand>();
        }

        public List<BatchCommand> Commands { get; set; }

        public void Execute(DbTransaction transaction)
        {
            // Statements run in list order, and the first one that throws stops the rest. Undoing
            // those that already ran depends on what the caller does with the transaction.
            foreach (var command in Commands)
            {
                command.Execute(transaction);
            }
        }
    }
}
