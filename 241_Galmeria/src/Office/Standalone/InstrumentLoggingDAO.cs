/*
 * Reads and writes rows of the InstrumentLogging table through the connection and transaction
 * handed to the base class. Every command is enlisted in that transaction, Data is compressed on
 * insert and decompressed on read, and rows become InstrumentLogging objects. Besides lookup by id
 * and by client, it can list a client's records that no Session row links to on either side. Ids
 * below 1 are rejected before any query, a missing single record throws, and CreateRecord returns
 * the new key or 0 when there is nothing to store.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
    internal class InstrumentLoggingDAO : BaseDAO
    {
        public InstrumentLoggingDAO(
            DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
            : base(connection, transaction, compressionHandler)
        {
            // Table name and column list are stored on the base class; these column names must
            // match the ones used in the SQL below.
            this.tableName = "InstrumentLogging";
            this.columns.Add(new IntColumn("InstrumentLoggingId"));
            this.columns.Add(new IntColumn("ClientId"));
            this.columns.Add(new TextColumn("Data"));
            this.columns.Add(new DateTimeColumn("DateCreated"));
            this.columns.Add(new TextColumn("Description", 64));
            this.columns.Add(new IntColumn("DataFormatVersion"));
        }

        /// <summary>
        /// Retrieves the specified record from database
        /// </summary>
        /// <param name="instrumentLoggingId">Selects a record based on id</param>
        public IInstrumentLogging RetrieveRecord(int instrumentLoggingId)
        {
            // Ids start at 1, so 0 or a negative value is rejected with ArgumentException before
            // any query runs.
            if (instrumentLoggingId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter instrumentLoggingId has the illegal value of {0}",
                    instrumentLoggingId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM InstrumentLogging WHERE InstrumentLoggingId=@instrument_logging_id";
                command.AddParameter("@instrument_logging_id", instrumentLoggingId);
                // Enlists the command in the DAO's transaction so it runs inside the same unit of
                // work as other commands on that transaction.
                command.Transaction = this.transaction;

                using (var dataReader = command.ExecuteReader())
                {
                    // A missing row is reported as an exception, never as a null result.
                    if (!dataReader.Read())
                    {
                        throw new InvalidOperationException(string.Format(
                            CultureInfo.InvariantCulture,
                            "No entries for id " + instrumentLoggingId));
                    }

                    // Id is taken from the argument rather than read from the row, and Data is
                    // decompressed before it is returned.
                    return new InstrumentLogging
                    {
                        Id = instrumentLoggingId,
                        DateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated")),
                        Data = this.compressionHandler.Decompress(dataReader.GetString(dataReader.GetOrdinal("Data"))),
                        Description = GetNullableString(dataReader, "Description"),
                        DataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion")
                    };
                }
            }
        }

        /// <summary>
        /// Retrieves the all records matching the selected client.
        /// </summary>
        /// <param name="clientId">The client ID to load the information for</param>
        /// <returns>Enumerable including all matching entries</returns>
        public IList<IInstrumentLogging> RetrieveAllRecords(int clientId)
        {
            // Client ids below 1 are rejected before any query runs.
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter clientId has the illegal value of {0}",
                    clientId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                // Ascending by creation date, so the oldest record comes first; a client without
                // rows yields an empty list, not null.
                command.CommandText = "SELECT * FROM InstrumentLogging WHERE ClientId=@client_id ORDER BY DateCreated";
                command.AddParameter("@client_id", clientId);
                command.Transaction = this.transaction;

                var result = new List<IInstrumentLogging>();

                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Each row is mapped the same way as in RetrieveRecord, except that Id is
                        // read from the InstrumentLoggingId column.
                        InstrumentLogging record = new InstrumentLogging
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("InstrumentLoggingId")),
                            DateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated")),
                            Data = this.compressionHandler.Decompress(dataReader.GetString(dataReader.GetOrdinal("Data"))),
                            Description = GetNullableString(dataReader, "Description"),
                            DataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion")
                        };

                        result.Add(record);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Retrieves the all instrument logging records that are not linked to
        /// sessions.
        /// </summary>
        /// <param name="clientId">The client ID to load the information for</param>
        /// <returns>Enumerable including all matching entries</returns>
        public IList<IInstrumentLogging> RetrieveAllSessionlessRecords(int clientId)
        {
            // Client ids below 1 are rejected before any query runs.
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter clientId has the illegal value of {0}",
                    clientId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                // Keeps the client's records whose id appears in neither the left nor the right
                // logging column of that client's sessions; for example, records 5, 6 and 7 with
                // one session linking left 5 and right NULL return 6 and 7. The IS NOT NULL
                // filters matter because in SQL a NOT IN list that contains NULL matches no rows,
                // which would make the result always empty.
                command.CommandText = "SELECT * FROM InstrumentLogging" +
                    " WHERE ClientId=@client_id" +
                    " AND InstrumentLoggingId NOT IN (" +
                    "  SELECT InstrumentLoggingLeftId FROM Session" +
                    " WHERE ClientId=@client_id" +
                    " AND InstrumentLoggingLeftId IS NOT NULL)" +
                    " AND InstrumentLoggingId NOT IN (" +
                    "  SELECT InstrumentLoggingRightId FROM Session" +
                    " WHERE ClientId=@client_id" +
                    " AND InstrumentLoggingRightId IS NOT NULL)" +
                    " ORDER BY DateCreated";

                // The SQL uses @client_id three times, and the single parameter added here
                // supplies all three.
                command.AddParameter("@client_id", clientId);
                command.Transaction = this.transaction;

                var result = new List<IInstrumentLogging>();

                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Rows are mapped exactly as in RetrieveAllRecords.
                        InstrumentLogging record = new InstrumentLogging
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("InstrumentLoggingId")),
                            DateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated")),
                            Data = this.compressionHandler.Decompress(dataReader.GetString(dataReader.GetOrdinal("Data"))),
                            Description = GetNullableString(dataReader, "Description"),
                            DataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion")
                        };

                        result.Add(record);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a new instrument logging record and inserts it into the database
        /// </summary>
        /// <param name="clientId">The client ID to store the information for</param>
        /// <param name="instrumentLoggingData">String containing the instrument logging data</param>
        /// <param name="creationDate">The creation date of the instrument logging</param>
        /// <param name="description">The user input description</param>
        /// <param name="dataFormatVersion">The data format version. Set to null for the current version.</param>
        /// <returns>The unique database key for the instrument logging that was created</returns>
        public int CreateRecord(int clientId, string instrumentLoggingData, DateTime creationDate, string description, int? dataFormatVersion = null)
        {
            // Skips the insert only when both data and description are null or empty; for example,
            // empty data with description "right" still inserts a row whose Data is the compressed
            // empty string.
            if (string.IsNullOrEmpty(instrumentLoggingData) && string.IsNullOrEmpty(description))
            {
                // Nothing to insert in database
                return 0;
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO InstrumentLogging (ClientId, DateCreated, Description, Data, DataFormatVersion) VALUES (@client_id, @date_created, @description, @xml_data, @DataFormatVersion)";
                command.AddParameter("@client_id", clientId);
                command.AddParameter("@date_created", creationDate);
                // Null data becomes an empty string before compression, so the Data column is
                // never given a null.
                command.AddParameter("@xml_data", this.compressionHandler.Compress(instrumentLoggingData ?? string.Empty));
                command.AddParameter("@description", description ?? string.Empty);
                // A null version is sent as DBNull so the column holds SQL NULL, which the readers
                // turn back into null through GetNullableInt32Value.
                command.AddParameter("@DataFormatVersion", dataFormatVersion ?? (object)DBNull.Value);
                command.Transaction = this.transaction;

                // A single-row INSERT must report exactly one affected row; any other count
                // throws.
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException(string.Format(
                       CultureInfo.InvariantCulture,
                       "No matching record found in table."));
                }

                // Returns the key that the base class's GetLastInsertedID reports for this insert.
                return this.GetLastInsertedID();
            }
        }
    }
}
