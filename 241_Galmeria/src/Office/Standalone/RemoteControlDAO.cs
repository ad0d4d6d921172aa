/*
 * Maps records of the RemoteControl table: compressed Data text plus a creation date, an optional
 * description, a format version, a name and a serial number. CreateRecord compresses the data with
 * the handler given to the constructor, inserts it inside the shared transaction and returns the
 * new id. RetrieveRecord reads one row back by that id and decompresses Data, so the stored text
 * comes back only through the matching Decompress.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
// using Galmeria.Office.ApplicationService.Services;
// using Galmeria.Office.BusinessLogic;
// using Galmeria.Office.BusinessLogic.Common;
// using Galmeria.Office.BusinessLogic.Standalone;
// using Galmeria.Office.DataCollections;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.Standalone
{
	internal class RemoteControlDAO : BaseDAO
	{
		public RemoteControlDAO ( DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler )
			: base ( connection, transaction, compressionHandler )
		{
			tableName = "RemoteControl";

			columns.Add ( new IntColumn ( "RemoteControlId" ) );
			columns.Add ( new TextColumn ( "Data" ) );
			columns.Add ( new DateTimeColumn ( "DateCreated" ) );
			columns.Add ( new TextColumn ( "Description", 64 ) );
			columns.Add ( new IntColumn ( "DataFormatVersion" ) );
			columns.Add ( new TextColumn ( "Name", 64 ) );
			columns.Add ( new TextColumn ( "SerialNumber", 64 ) );
		}

		public void RetrieveRecord ( int remoteControlId, out String data, out DateTime creationDate, out String description, out int? dataFormatVersion, out String name, out String serialNumber )
		{
			// Ids below 1 are rejected before any query. A valid id with no stored row fails
			// later, at the Read check, with InvalidOperationException.
			if ( remoteControlId < 1 )
			{
				throw new ArgumentException ( String.Format ( CultureInfo.InvariantCulture, "Parameter remoteControlsId has the illegal value of {0}", remoteControlId ) );
			}

			using ( var commandRetrieveCalculationSetup = connection.CreateCommand () )
			{
				commandRetrieveCalculationSetup.CommandText = "SELECT * FROM RemoteControl WHERE RemoteControlId=@remoteControlId";
				commandRetrieveCalculationSetup.AddParameter ( "@remoteControlId", remoteControlId );
				commandRetrieveCalculationSetup.Transaction = transaction;

				using ( var dataReader = commandRetrieveCalculationSetup.ExecuteReader () )
				{
					if ( !dataReader.Read () )
					{
						throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "Remote control table is invalid" ) );
					}

					data = compressionHandler.Decompress ( dataReader.GetString ( dataReader.GetOrdinal ( "Data" ) ) );
					creationDate = dataReader.GetDateTime ( dataReader.GetOrdinal ( "DateCreated" ) );
					// Description, format version, name and serial number go through the nullable
					// helpers, while Data and DateCreated are read directly.
					description = GetNullableString ( dataReader, "Description" );
					dataFormatVersion = GetNullableInt32Value ( dataReader, "DataFormatVersion" );
					name = GetNullableString ( dataReader, "Name" );
					serialNumber = GetNullableString ( dataReader, "SerialNumber" );
				}
			}
		}

		public int CreateRecord ( String remoteControlData, DateTime creationDate, String description, String name, String serialNumber, int? dataFormatVersion = null )
		{
			// Nothing is inserted and 0 is returned only when both data and description are null
			// or empty. If just one is given, for example data null with description "x", a row is
			// still written with the compressed empty string as Data.
			if ( string.IsNullOrEmpty ( remoteControlData ) && string.IsNullOrEmpty ( description ) )
			{
				return 0;
			}

			using ( var command = connection.CreateCommand () )
			{
				command.CommandText = "INSERT INTO RemoteControl (Data, DateCreated, Description, DataFormatVersion, Name, SerialNumber) VALUES (@Data, @DateCreated, @Description, @DataFormatVersion, @Name, @SerialNumber)";
				command.AddParameter ( "@Data", compressionHandler.Compress ( remoteControlData ?? string.Empty ) );
				command.AddParameter ( "@DateCreated", creationDate );
				command.AddParameter ( "@Description", description ?? string.Empty );
				command.AddParameter ( "@Name", name ?? string.Empty );
				command.AddParameter ( "@SerialNumber", serialNumber ?? string.Empty );
				// The cast to object lets ?? fall back to DBNull.Value, so a null version is
				// stored as SQL NULL rather than an empty value.
				command.AddParameter ( "@DataFormatVersion", ( object ) dataFormatVersion ?? DBNull.Value );
				command.Transaction = transaction;

				int rowsAffected = command.ExecuteNonQuery ();
				if ( rowsAffected != 1 )
				{
					throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "No matching record found in table." ) );
				}

				// The id is fetched right after the single-row insert, on the same connection.
				return GetLastInsertedID ();
			}
		}
	}
}
