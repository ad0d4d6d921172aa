/*
 * Stores and reads string settings as key/value rows in the MetaInformation table, running one SQL
 * command per call on the connection passed to the constructor. TableValid adds a content check on
 * top of the base check. GetValueFromKey wraps TryGetValueFromKey and throws when the key is
 * missing. New keys go in through AddKeyWithValue, and existing ones change through SetValueOnKey.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
// using Galmeria.Office.ApplicationService.Services;
// using Galmeria.Office.BusinessLogic;
// using Galmeria.Office.BusinessLogic.Common;
// using Galmeria.Office.BusinessLogic.Standalone;
// using Galmeria.Office.DataCollections;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.Standalone
{
	internal class MetaInformationDAO : BaseDAO
	{
		public MetaInformationDAO ( DbConnection connection, DbTransaction transaction )
			: base ( connection, transaction )
		{
			tableName = "MetaInformation";

			columns.Add ( new IntColumn ( "MetaInformationId" ) );
			columns.Add ( new TextColumn ( "MetaKey", 60 ) );
			columns.Add ( new TextColumn ( "MetaValue", 60 ) );
		}

		public override bool TableValid ()
		{
			if ( !base.TableValid () )
			{
				return false;
			}

			// The check counts the rows that match these four keys and compares that count with
			// four. If only three of the keys are stored, the count is 3 and the table is reported
			// invalid.
			var requiredEntries = new List<string> { "next_value", "prefix", "min_digits", "version" };

			using ( var command = connection.CreateCommand () )
			{
				var requiredKeys = String.Join ( ",", requiredEntries.Select ( key => "'" + key + "'" ) );
				command.CommandText = "SELECT COUNT(*) FROM MetaInformation WHERE MetaKey IN (" + requiredKeys + ")";
				return Convert.ToInt32 ( command.ExecuteScalar () ) == requiredEntries.Count;
			}
		}

		public string GetValueFromKey ( string metakey )
		{
			string value;

			if ( !TryGetValueFromKey ( metakey, out value ) )
			{
				throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "Value not found in table Meta information" ) );
			}

			return value;
		}

		public bool TryGetValueFromKey ( string metakey, out string value )
		{
			using ( var cmd = connection.CreateCommand () )
			{
				cmd.CommandText = "SELECT MetaValue FROM MetaInformation WHERE MetaKey=@metakey";
				cmd.AddParameter ( "@metakey", metakey );

				object retVal = cmd.ExecuteScalar ();
				// ExecuteScalar returns null only when no row matches. A row whose MetaValue is
				// NULL yields DBNull instead, and DBNull.ToString gives an empty string, so that
				// case returns true with "".
				if ( retVal == null )
				{
					value = null;
					return false;
				}

				value = retVal.ToString ();
				return true;
			}
		}

		public void AddKeyWithValue ( string metakey, string metavalue )
		{
			using ( var cmd = connection.CreateCommand () )
			{
				// No existence check is made, so this method is for keys not yet stored; existing
				// keys are changed through SetValueOnKey.
				cmd.CommandText = "INSERT INTO MetaInformation (MetaKey,MetaValue) VALUES (@metakey, @metavalue)";
				cmd.AddParameter ( "@metakey", metakey );
				cmd.AddParameter ( "@metavalue", metavalue );

				cmd.ExecuteNonQuery ();
			}
		}

		public void SetValueOnKey ( string metakey, string metavalue )
		{
			using ( var cmd = connection.CreateCommand () )
			{
				cmd.CommandText = "UPDATE MetaInformation SET MetaValue=@metavalue WHERE MetaKey=@metakey";
				cmd.AddParameter ( "@metakey", metakey );
				cmd.AddParameter ( "@metavalue", metavalue );

				var rowsAffected = cmd.ExecuteNonQuery ();
				// Zero affected rows means the key is absent, and the update never inserts it.
				if ( rowsAffected == 0 )
				{
					throw new InvalidOperationException ( String.Format ( CultureInfo.InvariantCulture, "Key not found in table Meta information" ) );
				}
			}
		}
	}
}
