/*
 * Maps records of the Selection table, which mirror the remote-control records but carry an
 * instrument name and serial number limited to 40 characters. CreateRecord writes selections with
 * compressed Data inside the shared transaction. They are read back by id through RetrieveRecord,
 * which throws when the row is missing. RetrieveSpecificSelection instead finds a client's
 * selection for one side through the Session and Fitting tables and falls back to empty values
 * when nothing matches.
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
	internal class SelectionDAO : BaseDAO
	{
		public SelectionDAO ( DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler )
			: base ( connection, transaction, compressionHandler )
		{
			tableName = "Selection";

			columns.Add ( new IntColumn ( "SelectionId" ) );
			columns.Add ( new TextColumn ( "Data" ) );
			columns.Add ( new DateTimeColumn ( "DateCreated" ) );
			columns.Add ( new TextColumn ( "Description", 64 ) );
			columns.Add ( new IntColumn ( "DataFormatVersion" ) );
			columns.Add ( new TextColumn ( "InstrumentName", 40 ) );
			columns.Add ( new TextColumn ( "InstrumentSerialNumber", 40 ) );
		}

		public void RetrieveRecord ( int selectionId, out String data, out DateTime creationDate, out String description, out int? dataFormatVersion, out String instrumentName, out String instrumentSerialNumber )
		{
			// Ids below 1 throw ArgumentException without touching the database. An id of 1 or
			// more with no stored row throws InvalidOperationException from the Read check.
			if ( selectionId < 1 )
			{
				throw new ArgumentException ( String.Format ( CultureInfo.InvariantCulture, "Parameter selectionId has the illegal value of {0}", selectionId ) );
			}

			using ( var commandRetrieveSelection = connection.CreateCommand () )
			{
				commandRetrieveSelection.CommandText = "SELECT * FROM Selection WHERE SelectionId=@selectionId";
				commandRetrieveSelection.AddParameter ( "@selectionId", selectionId );
				commandRetrieveSelection.Transaction = transaction;

				using ( var dataReader = commandRetrieveSelection.ExecuteReader () )
				{
					if ( !dataReader.Read () )
					{
						throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "selections table invalid" ) );
					}
					// Data was compressed on insert, so it is decompressed with the same handler
					// before being handed out.
					data = compressionHandler.Decompress ( dataReader.GetString ( dataReader.GetOrdinal ( "Data" ) ) );
					creationDate = dataReader.GetDateTime ( dataReader.GetOrdinal ( "DateCreated" ) );
					description = GetNullableString ( dataReader, "Description" );
					dataFormatVersion = GetNullableInt32Value ( dataReader, "DataFormatVersion" );
					instrumentName = GetNullableString ( dataReader, "InstrumentName" );
					instrumentSerialNumber = GetNullableString ( dataReader, "InstrumentSerialNumber" );
				}
			}
		}

		public void RetrieveSpecificSelection ( int clientId, StrictSide earSide, DateTime date, out string data, out string description,
												out int? dataFormatVersion, out string instrumentName, out string instrumentSerialNumber )
		{
			// Only the client id is validated; the side and the date are used as given.
			if ( clientId < 1 )
			{
				throw new ArgumentException ( String.Format ( CultureInfo.InvariantCulture, "Value of parameter 'clientId' must be larger than 0" ) );
			}

			using ( var commandRetrieveSelection = connection.CreateCommand () )
			{
				// The side's name, lower-cased, is formatted into the column names, because column
				// names cannot be parameters; the side value therefore chooses which Selection and
				// Fitting id columns of Session are joined. The client and the date parts are
				// passed as parameters. When several selections match, ORDER BY SelectionId DESC
				// with TOP(1) returns the one with the highest id.
				commandRetrieveSelection.CommandText = string.Format ( CultureInfo.InvariantCulture,
																	   "SELECT TOP(1) Selection.Data, Selection.DateCreated, Selection.Description, Selection.DataFormatVersion, Selection.InstrumentName, Selection.InstrumentSerialNumber " +
																	   "FROM Session " +
																	   "INNER JOIN Selection ON Session.Selection{0}Id = Selection.SelectionId " +
																	   "INNER JOIN Fitting ON Session.Fitting{0}Id = Fitting.FittingId " +
																	   "WHERE ClientId=@clientId " +
																	   "AND DATEPART(dd, Fitting.DateCreated)=@day " +
																	   "AND DATEPART(MM, Fitting.DateCreated)=@month " +
																	   "AND DATEPART(YYYY, Fitting.DateCreated)=@year " +
																	   "AND DATEPART(Hh, Fitting.DateCreated)=@hour " +
																	   "AND DATEPART(Mi, Fitting.DateCreated)=@minute " +
																	   "ORDER BY Selection.SelectionId DESC", earSide.ToString ().ToLowerInvariant () );
				commandRetrieveSelection.AddParameter ( "@clientId", clientId );
				// The fitting time is matched by day, month, year, hour and minute, so seconds and
				// smaller parts are ignored. For example, a date of 10:15:42 matches a fitting
				// created at 10:15:05 on the same day.
				commandRetrieveSelection.AddParameter ( "@day", date.Day );
				commandRetrieveSelection.AddParameter ( "@month", date.Month );
				commandRetrieveSelection.AddParameter ( "@year", date.Year );
				commandRetrieveSelection.AddParameter ( "@hour", date.Hour );
				commandRetrieveSelection.AddParameter ( "@minute", date.Minute );
				commandRetrieveSelection.Transaction = transaction;

				using ( var dataReader = commandRetrieveSelection.ExecuteReader () )
				{
					if ( dataReader.Read () )
					{
						data = compressionHandler.Decompress ( dataReader.GetString ( dataReader.GetOrdinal ( "Data" ) ) );
						description = dataReader.GetString ( dataReader.GetOrdinal ( "Description" ) );
						dataFormatVersion = GetNullableInt32Value ( dataReader, "DataFormatVersion" );
						instrumentName = GetNullableString ( dataReader, "InstrumentName" );
						instrumentSerialNumber = GetNullableString ( dataReader, "InstrumentSerialNumber" );
					}
					else
					{
						// No match is not an error here: every string output is set to an empty
						// string and the version to null, so callers have to check for empty data.
						data = string.Empty;
						description = string.Empty;
						dataFormatVersion = null;
						instrumentName = string.Empty;
						instrumentSerialNumber = string.Empty;
					}
				}
			}
		}

		public int CreateRecord ( string selectionData, DateTime creationDate, string description, string instrumentName, string instrumentSerialNumber, int? dataFormatVersion = null )
		{
			// As in the remote-control table, the insert is skipped and 0 is returned only when
			// data and description are both null or empty.
			if ( string.IsNullOrEmpty ( selectionData ) && string.IsNullOrEmpty ( description ) )
			{
				return 0;
			}

			// The limit of 40 matches the InstrumentName column width declared in the constructor.
			instrumentName = Truncate ( instrumentName, 40 );

			using ( var command = connection.CreateCommand () )
			{
				command.CommandText = "INSERT INTO Selection (Data, DateCreated, Description, DataFormatVersion, InstrumentName, InstrumentSerialNumber) VALUES (@Data, @DateCreated, @Description, @DataFormatVersion, @InstrumentName, @InstrumentSerialNumber)";
				command.AddParameter ( "@Data", compressionHandler.Compress ( selectionData ?? string.Empty ) );
				command.AddParameter ( "@DateCreated", creationDate );
				command.AddParameter ( "@Description", description ?? string.Empty );
				command.AddParameter ( "@InstrumentName", instrumentName ?? string.Empty );
				command.AddParameter ( "@InstrumentSerialNumber", instrumentSerialNumber ?? string.Empty );
				// Casting to object lets a null version fall back to DBNull.Value, which is stored
				// as SQL NULL.
				command.AddParameter ( "@DataFormatVersion", ( object ) dataFormatVersion ?? DBNull.Value );
				command.Transaction = transaction;

				int rowsAffected = command.ExecuteNonQuery ();
				// Anything other than exactly one inserted row aborts before GetLastInsertedID, so
				// no id is read after a failed insert.
				if ( rowsAffected != 1 )
				{
					throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "No matching record found in table." ) );
				}

				return GetLastInsertedID ();
			}
		}
	}
}
