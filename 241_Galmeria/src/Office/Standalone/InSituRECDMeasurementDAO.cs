/*
 * Reads and writes rows of the InSituRECDMeasurement table through the connection and transaction
 * handed to the base class. Each command is enlisted in that transaction, Data is compressed on
 * insert and decompressed on read with the shared compression handler, and rows become
 * InSituRECDMeasurement objects. Lookups reject ids below 1 before touching the database, a
 * missing single record throws, and CreateRecord returns the new key or 0 when there is nothing to
 * store.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
    internal class InSituRECDMeasurementDao : BaseDAO
    {
        public InSituRECDMeasurementDao(
            DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
            : base(connection, transaction, compressionHandler)
        {
            // Table name and column list are stored on the base class; these column names must
            // match the ones used in the SQL below.
            this.tableName = "InSituRECDMeasurement";
            this.columns.Add(new IntColumn("InSituRECDMeasurementId"));
            this.columns.Add(new IntColumn("ClientId"));
            this.columns.Add(new TextColumn("Data"));
            this.columns.Add(new DateTimeColumn("DateCreated"));
            this.columns.Add(new TextColumn("Description", 64));
            this.columns.Add(new IntColumn("DataFormatVersion"));
        }

        /// <summary>
        /// Retrieves the specified record from database
        /// </summary>
        /// <param name="inSituRECDMeasurementId">Selects a record based on id</param>
        public IInSituRECDMeasurement RetrieveRecord(int inSituRECDMeasurementId)
        {
            // Ids start at 1, so 0 or a negative value is rejected with ArgumentException before
            // any query runs.
            if (inSituRECDMeasurementId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter inSituRECDMeasurementId has the illegal value of {0}",
                    inSituRECDMeasurementId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM InSituRECDMeasurement WHERE InSituRECDMeasurementId=@inSituRECDMeasurement_Id";
                command.AddParameter("@inSituRECDMeasurement_Id", inSituRECDMeasurementId);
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
                            "No entries for id " + inSituRECDMeasurementId));
                    }

                    // Id is taken from the argument rather than read from the row, and Data is
                    // decompressed before it is returned.
                    return new InSituRECDMeasurement
                    {
                        Id = inSituRECDMeasurementId,
                        DateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated")),
                        Data = this.compressionHandler.Decompress(dataReader.GetString(dataReader.GetOrdinal("Data"))),
                        Description = GetNullableString(dataReader, "Description"),
                        DataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion"),
                    };
                }
            }
        }

        /// <summary>
        /// Retrieves the all records matching the selected client.
        /// </summary>
        /// <param name="clientId">The client ID to load the information for</param>
        /// <returns>Enumerable including all matching entries</returns>
        public IList<IInSituRECDMeasurement> RetrieveAllRecords(int clientId)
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
                // Ascending by creation date, so the oldest measurement comes first; a client
                // without rows yields an empty list, not null.
                command.CommandText = "SELECT * FROM InSituRECDMeasurement WHERE ClientId=@client_id ORDER BY DateCreated";
                command.AddParameter("@client_id", clientId);
                command.Transaction = this.transaction;

                var result = new List<IInSituRECDMeasurement>();

                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Each row is mapped the same way as in RetrieveRecord, except that Id is
                        // read from the InSituRECDMeasurementId column.
                        InSituRECDMeasurement record = new InSituRECDMeasurement
                        {
                            Id = dataReader.GetInt32(dataReader.GetOrdinal("InSituRECDMeasurementId")),
                            DateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated")),
                            Data = this.compressionHandler.Decompress(dataReader.GetString(dataReader.GetOrdinal("Data"))),
                            Description = GetNullableString(dataReader, "Description"),
                            DataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion"),
                        };

                        result.Add(record);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a new in-situ RECD measurement record and inserts it into the database
        /// </summary>
        /// <param name="clientId">The client ID to store the information for</param>
        /// <param name="inSituRECDMeasurementData">String containing the measurement data</param>
        /// <param name="creationDate">The creation date of the measurement</param>
        /// <param name="description">The user input description</param>
        /// <param name="dataFormatVersion">The data format version. Set to null for the current version.</param>
        /// <returns>The unique database key for the measurement that was created</returns>
        public int CreateRecord(int clientId, string inSituRECDMeasurementData, DateTime creationDate, string description, int? dataFormatVersion = null)
        {
            // Skips the insert only when both data and description are null or empty; for example,
            // null data with description "left" still inserts a row whose Data is the compressed
            // empty string.
            if (string.IsNullOrEmpty(inSituRECDMeasurementData) && string.IsNullOrEmpty(description))
            {
                // Nothing to insert in database
                return 0;
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO InSituRECDMeasurement (ClientId, DateCreated, Description, Data, DataFormatVersion) VALUES (@client_id, @date_created, @description, @xml_data, @DataFormatVersion)";
                command.AddParameter("@client_id", clientId);
                command.AddParameter("@date_created", creationDate);
                // Null data becomes an empty string before compression, so the Data column is
                // never given a null.
                command.AddParameter("@xml_data", this.compressionHandler.Compress(inSituRECDMeasurementData ?? string.Empty));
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
