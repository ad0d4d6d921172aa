using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Reads and writes rows of the Fitting table. Data is stored compressed and is decompressed on
    /// read.
    /// </summary>
    internal class FittingDAO : BaseDAO
    {
        public FittingDAO(
            DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
            : base(connection, transaction, compressionHandler)
        {
            this.tableName = "Fitting";
            this.columns.Add(new IntColumn("FittingId"));
            this.columns.Add(new TextColumn("Data"));
            this.columns.Add(new DateTimeColumn("DateCreated"));
            this.columns.Add(new TextColumn("Description", 64));
            this.columns.Add(new IntColumn("DataFormatVersion"));
        }

        /// <summary>
        /// Retrieves the specified record from database
        /// </summary>
        /// <param name="fittingId">Selects a record based on id</param>
        /// <param name="fittingData">Out: Serialized contents</param>
        /// <param name="dateCreated">Out: Date and time when the record is created</param>
        /// <param name="description">Out: Description of the record</param>
        /// <param name="dataFormatVersion">Out: Data format version</param>
        public void RetrieveRecord(int fittingId, out string fittingData, out DateTime dateCreated, out string description, out int? dataFormatVersion)
        {
            // Ids start at 1, so zero or negative ids are rejected before any query runs.
            if (fittingId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter fittingId has the illegal value of {0}",
                    fittingId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.transaction;

                command.CommandText = "SELECT * FROM Fitting WHERE FittingId=@fittingId";
                command.AddParameter("@fittingId", fittingId);

                using (var dataReader = command.ExecuteReader())
                {
                    // A missing id is treated as a broken table and throws, rather than being
                    // reported as an absent record.
                    if (!dataReader.Read())
                    {
                        throw new InvalidOperationException(string.Format(
                            CultureInfo.InvariantCulture,
                            "fittings table invalid"));
                    }

                    // The Data column holds compressed text; reading it raw would return the
                    // stored form rather than the fitting content.
                    fittingData = this.compressionHandler.Decompress(
                        dataReader.GetString(dataReader.GetOrdinal("Data")));
                    dateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated"));
                    description = GetNullableString(dataReader, "Description");
                    dataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion");
                }
            }
        }

        /// <summary>
        /// Retrieve all dates for the fittings of the selected client
        /// </summary>
        /// <param name="clientId">The id of the selected client</param>
        /// <returns>list of DateTime objects</returns>
        public List<DateTime> RetrieveFittingDates(int clientId, StrictSide ear)
        {
            List<DateTime> result = new List<DateTime>();
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Value of parameter 'clientId' must be larger than 0"));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.transaction;

                // The ear name picks the column, e.g. Left gives FittingLEFTId. Only the enum name
                // is formatted into the SQL; the client id is passed as a parameter.
                command.CommandText = string.Format(
                    CultureInfo.InvariantCulture,
                    "SELECT DateCreated FROM Fitting WHERE FittingId IN " +
                    "(SELECT DISTINCT Fitting{0}Id from Session WHERE ClientId = @clientId)", 
                    ear.ToString().ToUpperInvariant());
                command.AddParameter("@clientId", clientId);

                // A fitting shared by several sessions is listed once, because the subquery only
                // feeds an IN filter.
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetDateTime(reader.GetOrdinal("DateCreated")));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Get the data of the fitting, made at the selected time, and for the selected client and ear
        /// </summary>
        /// <param name="clientId">The id of the client to get the fitting for</param>
        /// <param name="earSide">The side of the fitting to retrieve</param>
        /// <param name="date">The date and time of the fitting to retrieve</param>
        /// <param name="data">Out: String to hold the data of the fitting</param>
        /// <param name="description">Out: String to hold the description of the fitting</param>
        /// <param name="dataFormatVersion">Out: set to the data format version of the fitting</param>
        public void RetrieveSpecificFitting(int clientId, StrictSide earSide, DateTime date, out string data, out string description, out int? dataFormatVersion)
        {
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Value of parameter 'clientId' must be larger than 0"));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.transaction;

                // The match is to the minute, so seconds are ignored. Among fittings made in the
                // same minute, the one with the highest id is chosen.
                command.CommandText = string.Format(CultureInfo.InvariantCulture, 
                    @"SELECT TOP(1) Data, Description, DataFormatVersion FROM Session" +
                    @" INNER JOIN Fitting ON Session.Fitting{0}Id = Fitting.FittingId" +
                    @" WHERE ClientId=@clientId" +
                    @" AND DATEPART(dd, Fitting.DateCreated)=@day" +
                    @" AND DATEPART(MM, Fitting.DateCreated)=@month" +
                    @" AND DATEPART(YYYY, Fitting.DateCreated)=@year" +
                    @" AND DATEPART(Hh, Fitting.DateCreated)=@hour" +
                    @" AND DATEPART(Mi, Fitting.DateCreated)=@minute" +
                    @" ORDER BY Fitting.FittingId DESC",
                    earSide.ToString().ToUpperInvariant());
                // Date parts are passed as integers, e.g. 14:05:37 on 3 March 2021 gives day 3,
                // month 3, year 2021, hour 14, minute 5.
                command.AddParameter("@clientId", clientId);
                command.AddParameter("@day", date.Day);
                command.AddParameter("@month", date.Month);
                command.AddParameter("@year", date.Year);
                command.AddParameter("@hour", date.Hour);
                command.AddParameter("@minute", date.Minute);

                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        data = this.compressionHandler.Decompress(reader.GetString(reader.GetOrdinal("Data")));
                        description = GetNullableString(reader, "Description");
                        dataFormatVersion = GetNullableInt32Value(reader, "DataFormatVersion");
                    }
                    else
                    {
                        // No match is reported as empty strings and a null version rather than as
                        // an exception.
                        data = string.Empty;
                        description = string.Empty;
                        dataFormatVersion = null;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new fitting record and inserts it into the database
        /// </summary>
        /// <param name="fittingData">String containing the fitting data</param>
        /// <param name="dateCreated">The creation date of the fitting</param>
        /// <param name="dataFormatVersion">The data format version. Set to null for the current version.</param>
        /// <returns>The unique database key for the fitting that was created</returns>
        public int CreateRecord(string fittingData, DateTime dateCreated, string description, int? dataFormatVersion = null)
        {
            // A record is only skipped when both the data and the description are null or empty; 0
            // then means nothing was inserted.
            if (string.IsNullOrEmpty(fittingData) && string.IsNullOrEmpty(description))
            {
                // Nothing to insert in database
                return 0;
            }

            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO Fitting (Data, Description, DateCreated, DataFormatVersion) \n" +
                    "VALUES (@Data, @Description, @date_created, @DataFormatVersion)";
                // Null data is stored as compressed empty text, so later reads always find a
                // string to decompress.
                command.AddParameter("@Data", this.compressionHandler.Compress(fittingData ?? string.Empty));
                command.AddParameter("@Description", description ?? string.Empty);
                command.AddParameter("@date_created", dateCreated);
                // A null version is written as a database NULL, which reads back as null through
                // GetNullableInt32Value.
                command.AddParameter("@DataFormatVersion", dataFormatVersion ?? (object)DBNull.Value);
                command.Transaction = this.transaction;

                if (command.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException(string.Format(
                       CultureInfo.InvariantCulture,
                       "No matching record found in table."));
                }

                // The new row's id is read back on the same connection straight after the insert.
                return GetLastInsertedID();
            }
        }
    }
}
