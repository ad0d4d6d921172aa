/*
 * Stores and loads ClientPrivate rows, whose Data text is compressed through the
 * CompressionHandler on the way in and decompressed on the way out. CreateRecord returns the new
 * row id, or 0 without writing anything when both data and description are empty, and
 * RetrieveRecord reads a row back by id inside the shared transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
	/// <summary>
	/// Class to access the 'clientPrivates' table.
	/// </summary>
	internal class ClientPrivateDAO : BaseDAO
	{
		/// <summary>
		/// columns.Add only appends to the list. Unlike Register, it does not fill the name lookup
		/// that GetTextColumnInfo searches.
		/// </summary>
		public ClientPrivateDAO(DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
			: base(connection, transaction, compressionHandler)
		{
			tableName = "ClientPrivate";
			columns.Add(new IntColumn("ClientPrivateId"));
			columns.Add(new TextColumn("Data"));
			columns.Add(new DateTimeColumn("DateCreated"));
			columns.Add(new TextColumn("Description", 64));
			columns.Add(new IntColumn("DataFormatVersion"));
		}


		/// <summary>
		/// Retrieves the client private data from the 'clientPrivates' table
		/// with the unique id matching the clientPrivatesId parameter.
		/// </summary>
		/// <exception cref="ArgumentException">If clientPrivatesId has an illegal value.</exception>
		public void RetrieveRecord(int clientPrivatesId, out string data, out DateTime creationDate, out string description, out int? dataFormatVersion)
		{
			// An id of 0, which CreateRecord returns when nothing was stored, is refused here.
			if (clientPrivatesId < 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientPrivatesId has the illegal value of {0}", clientPrivatesId));
			}

			using (DbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = "SELECT * FROM ClientPrivate WHERE ClientPrivateId=@clientPrivatesId";
				cmd.AddParameter("@clientPrivatesId", clientPrivatesId);
				cmd.Transaction = transaction;

				using (DbDataReader r = cmd.ExecuteReader())
				{
					if (!r.Read())
					{
						throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Client private table invalid", Array.Empty<object>()));
					}

					// Data is stored with a compression header, so Decompress chooses the method
					// named in that header. Description and DataFormatVersion may be NULL in the
					// row.
					data = compressionHandler.Decompress(r.GetString(r.GetOrdinal("Data")));
					creationDate = r.GetDateTime(r.GetOrdinal("DateCreated"));
					description = GetNullableString(r, "Description");
					dataFormatVersion = GetNullableInt32Value(r, "DataFormatVersion");
				}
			}
		}


		/// <summary>
		/// Creates a new record in the 'clientPrivates' table.  If the new record is successfully
		/// created the id given to the new record is returned.
		/// </summary>
		public int CreateRecord(string clientPrivateData, DateTime creationDate, string description, int? dataFormatVersion = null)
		{
			// When there is nothing to store, for example null data and an empty description, no
			// row is written and 0 is returned as the id.
			if (string.IsNullOrEmpty(clientPrivateData) && string.IsNullOrEmpty(description))
			{
				return 0;
			}

			using (DbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText = "INSERT INTO ClientPrivate (Data, DateCreated, Description, DataFormatVersion) VALUES (@Data, @DateCreated, @Description, @DataFormatVersion)";
				// Null data is stored as the compressed form of an empty string, and a null
				// description is stored as an empty string.
				cmd.AddParameter("@Data", compressionHandler.Compress(clientPrivateData ?? string.Empty));
				cmd.AddParameter("@DateCreated", creationDate);
				cmd.AddParameter("@Description", description ?? string.Empty);
				// A missing format version is written as database NULL. The cast to object lets ??
				// combine an int? with DBNull.
				cmd.AddParameter("@DataFormatVersion", (object)dataFormatVersion ?? DBNull.Value);
				cmd.Transaction = transaction;
				int rowsInserted = cmd.ExecuteNonQuery();
				if (rowsInserted != 1)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,"No matching record found in table.", Array.Empty<object>()));
				}

				// The new id is read right after the insert on the same connection.
				return GetLastInsertedID();
			}
		}
	}
}
