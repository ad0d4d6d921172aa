/*
 * Maps ActivityLogging rows to ActivityLoggingRecord objects and back, inside the connection and
 * transaction passed to the constructor. The constructor names the table and registers its seven
 * columns. BaseDAO uses that list to check the schema, and TrimValue uses it to cut text before
 * writing. CreateRecord and UpdateRecord share AddRecordParameters, so both statements must keep
 * the same parameter names. The two retrieve methods share SelectColumns and ReadRecords, which
 * read each row by position.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Reads and writes rows of the ActivityLogging table.
    /// </summary>
    internal class ActivityLoggingDAO : BaseDAO
    {
        private const string SelectColumns = "SELECT ActivityLoggingId, LogUserId, LogUserName, ClientId, ClientNumber, LogDate, Operation FROM ActivityLogging";

        public ActivityLoggingDAO(DbConnection connection, DbTransaction transaction)
            : base(connection, transaction)
        {
            this.tableName = "ActivityLogging";
            this.columns.Register(new IntColumn("ActivityLoggingId"));
            this.columns.Register(new IntColumn("LogUserId"));
            // The lengths given to the text columns here (30, 20 and 200) are the widths
            // AddRecordParameters cuts values to on every write.
            this.columns.Register(new TextColumn("LogUserName", 30));
            this.columns.Register(new IntColumn("ClientId"));
            this.columns.Register(new TextColumn("ClientNumber", 20));
            this.columns.Register(new DateTimeColumn("LogDate"));
            this.columns.Register(new TextColumn("Operation", 200));
        }

        public int GetNumberOfRecords()
        {
            using (DbCommand command = connection.CreateCommand())
            {
                // The command runs inside the same transaction as every other read and write of
                // this DAO.
                command.Transaction = this.transaction;
                command.CommandText = "SELECT COUNT(*) FROM ActivityLogging";
                // Convert.ToInt32 accepts whatever numeric type the provider returns for COUNT(*);
                // an empty table gives 0.
                return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Inserts the record and sets its Id to the new row's id.
        /// </summary>
        public void CreateRecord(ActivityLoggingRecord record)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                command.CommandText = "INSERT INTO ActivityLogging (LogUserId, LogUserName, ClientId, ClientNumber, LogDate, Operation) \n" +
                    "VALUES (@log_user_id, @log_user_name, @client_id, @client_number, @log_date, @operation)";
                AddRecordParameters(command, record);
                command.ExecuteNonQuery();
                // The row id is read on the same connection right after the insert, so no other
                // insert may run in between. For example, a new row with row id 42 sets record.Id
                // to 42.
                record.Id = GetLastInsertedID();
            }
        }

        /// <summary>
        /// Writes the record over the row with its Id; a missing row throws.
        /// </summary>
        public void UpdateRecord(ActivityLoggingRecord record)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                command.CommandText = "UPDATE ActivityLogging SET LogUserId=@log_user_id, LogUserName=@log_user_name, ClientId=@client_id, " +
                    "ClientNumber=@client_number, LogDate=@log_date, Operation=@operation WHERE ActivityLoggingId=@id";
                AddRecordParameters(command, record);
                // @id picks the row to overwrite. A record whose Id matches no row, such as a
                // negative one not stored yet, changes 0 rows and throws below.
                command.AddParameter("@id", record.Id);
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException(string.Format(
                       CultureInfo.InvariantCulture,
                       "No matching record found in table."));
                }
            }
        }

        public IEnumerable<ActivityLoggingRecord> RetrieveAllLoggings()
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                command.CommandText = SelectColumns + " ORDER BY ActivityLoggingId";
                // ReadRecords builds the whole list before returning, so the reader is finished
                // before the using block disposes the command. A lazily enumerated result would be
                // read only after that disposal.
                return ReadRecords(command);
            }
        }

        public IEnumerable<ActivityLoggingRecord> RetrieveLoggingsForClientID(int clientId)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                command.CommandText = SelectColumns + " WHERE ClientId=@client_id ORDER BY ActivityLoggingId";
                // Rows come back in id order, as in RetrieveAllLoggings, but only those of the
                // given client.
                command.AddParameter("@client_id", clientId);
                return ReadRecords(command);
            }
        }

        private void AddRecordParameters(DbCommand command, ActivityLoggingRecord record)
        {
            command.AddParameter("@log_user_id", record.LogUserId);
            // For example, a 45-character user name is stored as its first 30 characters.
            command.AddParameter("@log_user_name", TrimValue("LogUserName", record.LogUserName));
            command.AddParameter("@client_id", record.ClientId);
            command.AddParameter("@client_number", TrimValue("ClientNumber", record.ClientNumber));
            command.AddParameter("@log_date", record.LogDate);
            command.AddParameter("@operation", TrimValue("Operation", record.Operation));
        }

        private static List<ActivityLoggingRecord> ReadRecords(DbCommand command)
        {
            var records = new List<ActivityLoggingRecord>();
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Ordinals 0 to 6 follow the column order of SelectColumns, so that string and
                    // these indexes must change together. NULL user and client ids read as 0 and
                    // NULL texts as null, while Id and LogDate are read with no null check.
                    records.Add(new ActivityLoggingRecord
                    {
                        Id = reader.GetInt32(0),
                        LogUserId = GetNullableInt32Value(reader, 1) ?? 0,
                        LogUserName = GetNullableString(reader, 2),
                        ClientId = GetNullableInt32Value(reader, 3) ?? 0,
                        ClientNumber = GetNullableString(reader, 4),
                        LogDate = reader.GetDateTime(5),
                        Operation = GetNullableString(reader, 6)
                    });
                }
            }

            return records;
        }
    }
}
