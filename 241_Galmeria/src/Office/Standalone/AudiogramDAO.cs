/*
 * Stores and loads audiogram rows. Each row holds the audiogram text, its creation date, a module
 * id, an optional format version and an optional contrast threshold. CreateRecord returns the new
 * row id, which is what RetrieveRecord takes. CreateRecord gives 0 when it stores nothing, and
 * RetrieveRecord refuses any id below 1, so an id of 0 is never looked up in the table.
 */
using System;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Reads and writes rows of the Audiogram table. The audiogram data is stored as given.
    /// </summary>
    internal class AudiogramDAO : BaseDAO
    {
        public AudiogramDAO(DbConnection connection, DbTransaction transaction)
            : base(connection, transaction)
        {
            this.tableName = "Audiogram";
            this.columns.Add(new IntColumn("AudiogramId"));
            this.columns.Add(new TextColumn("Data"));
            this.columns.Add(new DateTimeColumn("DateCreated"));
            this.columns.Add(new IntColumn("ModuleId"));
            this.columns.Add(new IntColumn("DataFormatVersion"));
            this.columns.Add(new DoubleColumn("AudibleContrastThreshold"));
        }

        /// <summary>
        /// Reads the audiogram with the given id; a missing row throws.
        /// </summary>
        public void RetrieveRecord(int audiogramId, out string audiogramData, out DateTime dateCreated, out int moduleId, out int? dataFormatVersion, out double? audibleContrastThreshold)
        {
            // Row ids start at 1, so 0 and negative ids are refused before any query runs.
            if (audiogramId < 1)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Parameter audiogramId has the illegal value of {0}",
                    audiogramId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                // SELECT * works here because every value below is read by column name, not by
                // position.
                command.CommandText = "SELECT * FROM Audiogram WHERE AudiogramId=@audiogramId";
                command.AddParameter("@audiogramId", audiogramId);

                using (var dataReader = command.ExecuteReader())
                {
                    // Only the first row is read. No row means the id is unknown, and that throws.
                    if (!dataReader.Read())
                    {
                        throw new InvalidOperationException(string.Format(
                            CultureInfo.InvariantCulture,
                            "audiogram table invalid"));
                    }

                    // NULL Data becomes an empty string and NULL ModuleId becomes 0. The version
                    // and threshold stay null, so callers can tell an unset value from 0.
                    audiogramData = GetNullableString(dataReader, "Data") ?? string.Empty;
                    dateCreated = dataReader.GetDateTime(dataReader.GetOrdinal("DateCreated"));
                    moduleId = GetNullableInt32Value(dataReader, "ModuleId") ?? 0;
                    dataFormatVersion = GetNullableInt32Value(dataReader, "DataFormatVersion");
                    audibleContrastThreshold = GetNullableDouble(dataReader, "AudibleContrastThreshold");
                }
            }
        }

        /// <summary>
        /// Inserts an audiogram and returns its id; empty data inserts nothing and gives 0.
        /// </summary>
        public int CreateRecord(string audiogramData, DateTime dateCreated, int moduleId, int? dataFormatVersion, double? audibleContrastThreshold)
        {
            // Null data is treated like empty data: no command is created and nothing reaches the
            // database.
            if (string.IsNullOrEmpty(audiogramData))
            {
                return 0;
            }

            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO Audiogram (Data, DateCreated, ModuleId, DataFormatVersion, AudibleContrastThreshold) \n" +
                    "VALUES (@Data, @date_created, @ModuleId, @DataFormatVersion, @AudibleContrastThreshold)";
                command.AddParameter("@Data", audiogramData);
                command.AddParameter("@date_created", dateCreated);
                command.AddParameter("@ModuleId", moduleId);
                // A missing version or threshold is written as SQL NULL. The cast to object lets
                // ?? choose between the boxed number and DBNull.
                command.AddParameter("@DataFormatVersion", dataFormatVersion ?? (object)DBNull.Value);
                command.AddParameter("@AudibleContrastThreshold", audibleContrastThreshold ?? (object)DBNull.Value);
                command.Transaction = this.transaction;

                if (command.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException(string.Format(
                       CultureInfo.InvariantCulture,
                       "No matching record found in table."));
                }

                // The id comes from last_insert_rowid on this connection, read right after the
                // one-row insert succeeded.
                return GetLastInsertedID();
            }
        }
    }
}
