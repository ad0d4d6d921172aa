/*
 * Reads and writes rows of the Client table through the connection and transaction held by the
 * base class, mapping each row to an IStandAloneClient or StandAloneClient. Inserts and updates
 * bind every value as a command parameter and pass text fields through TrimValue with their column
 * name. Afterwards they reread the three date columns from the database, so the object matches
 * what was stored. Reads return a full row by id, a short summary of every row, or just the ids,
 * and DeleteClients removes clients together with their sessions and the rows those sessions point
 * to. Most commands join the shared transaction, and no method here commits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
	/// <summary>
	/// Class to access the 'clients' table.
	/// </summary>
	internal class ClientDAO : BaseDAO
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ClientDAO(DbConnection connection, DbTransaction transaction)
			:base(connection, transaction)
		{
			// tableName is set on the base class, and the registrations below pair each column
			// name with its kind and, for text, a length.
			tableName = "Client";

			// Register puts each column both in the list and in the name lookup, so the text
			// lengths given here are the ones tied to those names. Comments is registered without
			// a length.
			columns.Register(new IntColumn    (ColName_Id));
			columns.Register(new TextColumn   (ColName_ClientNo, 20));
			columns.Register(new DateTimeColumn(ColName_DateCreated));
			columns.Register(new TextColumn   (ColName_FirstName, 30));
			columns.Register(new TextColumn   (ColName_LastName, 30));
			columns.Register(new IntColumn    (ColName_Gender));
			columns.Register(new DateTimeColumn(ColName_Birthday));
			columns.Register(new TextColumn   (ColName_Address1, 30));
			columns.Register(new TextColumn   (ColName_Address2, 30));
			columns.Register(new TextColumn   (ColName_Address3, 30));
			columns.Register(new TextColumn   (ColName_City, 30));
			columns.Register(new TextColumn   (ColName_Zip, 20));
			columns.Register(new TextColumn   (ColName_State, 30));
			columns.Register(new TextColumn   (ColName_Phone, 20));
			columns.Register(new TextColumn   (ColName_PhoneCell, 20));
			columns.Register(new TextColumn   (ColName_PhoneWork, 20));
			columns.Register(new TextColumn   (ColName_Fax, 20));
			columns.Register(new TextColumn   (ColName_Email, 50));
			columns.Register(new TextColumn   (ColName_Occupation, 30));
			columns.Register(new TextColumn   (ColName_DispenserName, 30));
			columns.Register(new DateTimeColumn    (ColName_DateModified));
			columns.Register(new TextColumn   (ColName_ModifiedBy, 30));
			columns.Register(new TextColumn   (ColName_SocialSecurity, 20));
			columns.Register(new TextColumn   (ColName_Referral, 30));
			columns.Register(new TextColumn   (ColName_Physician, 30));
			columns.Register(new TextColumn   (ColName_Insurance1, 30));
			columns.Register(new TextColumn(ColName_Insurance1No, 30));
			columns.Register(new TextColumn(ColName_Insurance2, 30));
			columns.Register(new TextColumn(ColName_Insurance2No, 30));
			columns.Register(new TextColumn(ColName_Selection, 80));
			columns.Register(new TextColumn   (ColName_Comments));
			columns.Register(new TextColumn(ColName_Other, 200));
			columns.Register(new IntColumn    (ColName_MajorVersion));
			columns.Register(new IntColumn    (ColName_MinorVersion));
		}

		/// <summary>
		/// These are the column names as they appear in the Client table. Several differ from the
		/// matching property names: ColName_Id is ClientId and ColName_Birthday is DateBirth, so
		/// SQL and reader lookups must go through the constants.
		/// </summary>
		private const string ColName_Address2 = "Address2";
		private const string ColName_State = "State";
		private const string ColName_Phone = "Phone";
		private const string ColName_PhoneCell = "PhoneCell";
		private const string ColName_Email = "Email";
		private const string ColName_ModifiedBy = "ModifiedBy";
		private const string ColName_SocialSecurity = "SocialSecurity";
		private const string ColName_Referral = "Referral";

		private const string ColName_Id = "ClientId";
		private const string ColName_ClientNo = "ClientNo";
		private const string ColName_DateCreated = "DateCreated";
		private const string ColName_FirstName = "FirstName";
		private const string ColName_LastName = "LastName";
		private const string ColName_Gender = "Gender";
		private const string ColName_Birthday = "DateBirth";
		private const string ColName_Address1 = "Address1";
		private const string ColName_Address3 = "Address3";
		private const string ColName_City = "City";
		private const string ColName_Zip = "Zip";
		private const string ColName_PhoneWork = "PhoneWork";
		private const string ColName_Fax = "Fax";
		private const string ColName_Occupation = "Occupation";
		private const string ColName_DispenserName = "DispenserName";
		private const string ColName_DateModified = "DateModified";
		private const string ColName_Physician = "Physician";
		private const string ColName_Insurance1 = "Insurance1";
		private const string ColName_Insurance1No = "Insurance1No";
		private const string ColName_Insurance2 = "Insurance2";
		private const string ColName_Insurance2No = "Insurance2No";
		private const string ColName_Selection = "Selection";
		private const string ColName_Comments = "Comments";
		private const string ColName_Other = "Other";
		private const string ColName_MajorVersion = "MajorVersion";
		private const string ColName_MinorVersion = "MinorVersion";

		/// <summary>
		/// Creates a new table row holding the contents of a StandAloneClient object.
		/// If the new record is successfully created the id give to the new record is
		/// recorded in the client parameter.
		/// </summary>
		public void CreateRecord(IStandAloneClient client)
		{
			// The insert lists every column except ClientId, which is read back from the database
			// after the row exists.
			using (DbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText =
					"INSERT INTO Client (ClientNo, DateCreated, FirstName, LastName, Gender, DateBirth, \n" +
					"Address1, Address2, Address3, City, Zip, State, Phone, PhoneCell, PhoneWork, Fax, \n" +
					"Email, Occupation, DispenserName, DateModified, ModifiedBy, SocialSecurity, Referral, \n" +
					"Physician, Insurance1, Insurance1No, Insurance2, Insurance2No, Selection, Comments, Other, \n" +
					"MajorVersion, MinorVersion) \n" +
					"VALUES (@client_no, @date_created, @first_name, @last_name, @gender, @date_birth, \n" +
					"@address1, @address2, @address3, @city, @zip, @state, @phone, @phone_cell, @phone_work, @fax, \n" +
					"@email, @occupation, @dispenser_name, @date_modified, @modified_by, @social_security, @referral, \n" +
					"@physician, @insurance1, @insurance1_no, @insurance2, @insurance2_no, @selection, @comments, @other, \n" +
					"@major_version, @minor_version)";

				// ClientNo, the dates, Gender and the version numbers are bound as given. Each
				// text field goes through TrimValue together with its column name, and the Address
				// property feeds the Address1 column.
				cmd.AddParameter("@client_no", client.ClientNo);
				cmd.AddParameter("@date_created", client.DateCreated);
				cmd.AddParameter("@first_name", TrimValue(ColName_FirstName, client.FirstName));
				cmd.AddParameter("@last_name", TrimValue(ColName_LastName, client.LastName));
				cmd.AddParameter("@gender", client.Gender);
				cmd.AddParameter("@date_birth", client.DateBirth);
				cmd.AddParameter("@address1", TrimValue(ColName_Address1, client.Address));
				cmd.AddParameter("@address2", TrimValue(ColName_Address2, client.Address2));
				cmd.AddParameter("@address3", TrimValue(ColName_Address3, client.Address3));
				cmd.AddParameter("@city", TrimValue(ColName_City, client.City));
				cmd.AddParameter("@zip", TrimValue(ColName_Zip, client.Zip));
				cmd.AddParameter("@state", TrimValue(ColName_State, client.State));
				cmd.AddParameter("@phone", TrimValue(ColName_Phone, client.Phone));
				cmd.AddParameter("@phone_cell", TrimValue(ColName_PhoneCell, client.CellPhone));
				cmd.AddParameter("@phone_work", TrimValue(ColName_PhoneWork, client.PhoneWork));
				cmd.AddParameter("@fax", TrimValue(ColName_Fax, client.Fax));
				cmd.AddParameter("@email", TrimValue(ColName_Email, client.Email));
				cmd.AddParameter("@occupation", TrimValue(ColName_Occupation, client.Occupation));
				cmd.AddParameter("@dispenser_name", TrimValue(ColName_DispenserName, client.DispenserName));
				cmd.AddParameter("@date_modified", client.DateModified);
				cmd.AddParameter("@modified_by", TrimValue(ColName_ModifiedBy, client.ModifiedBy));
				cmd.AddParameter("@social_security", TrimValue(ColName_SocialSecurity, client.SocialSecurity));
				cmd.AddParameter("@referral", TrimValue(ColName_Referral, client.Referral));
				cmd.AddParameter("@physician", TrimValue(ColName_Physician, client.Physician));
				cmd.AddParameter("@insurance1", TrimValue(ColName_Insurance1, client.Insurance1));
				cmd.AddParameter("@insurance1_no", TrimValue(ColName_Insurance1No, client.Insurance1No));
				cmd.AddParameter("@insurance2", TrimValue(ColName_Insurance2, client.Insurance2));
				cmd.AddParameter("@insurance2_no", TrimValue(ColName_Insurance2No, client.Insurance2No));
				cmd.AddParameter("@selection", TrimValue(ColName_Selection, client.Selection));
				cmd.AddParameter("@comments", client.Comment); // Note: TrimValue is not used for memo field. So far no need.
				cmd.AddParameter("@other", TrimValue(ColName_Other, client.Other));
				cmd.AddParameter("@major_version", client.MajorVersion);
				cmd.AddParameter("@minor_version", client.MinorVersion);
				// Attaching the shared transaction keeps this insert in the same unit of work as
				// the id and date reads that follow.
				cmd.Transaction = transaction;
				int rowsInserted = cmd.ExecuteNonQuery();
				// Any count other than exactly one inserted row throws before the client's Id is
				// touched.
				if (rowsInserted != 1)
				{
					throw new InvalidOperationException("Client not saved.");
				}

				// This is read right after the insert on the same connection. The new id must be
				// on the client before SyncronizeDateTimes runs, because that method looks the row
				// up by client.Id.
				client.Id = GetLastInsertedID();

				// This replaces DateCreated, DateModified and DateBirth on the object with the
				// values the database now holds for the new row.
				SyncronizeDateTimes(client);
			}
		}


		/// <summary>
		/// Updates the values of a table row from the contents of a StandAloneClient object.
		/// </summary>
		public void UpdateRecord(IStandAloneClient client)
		{
			// Only ids of 1 or more are accepted, so a client still holding Id 0 is refused before
			// any SQL runs.
			if (client.Id < 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter client.Id has the illegal value of {0}", client.Id));
			}

			using (DbCommand cmd = connection.CreateCommand())
			{
				// DateCreated is not in the SET list, so the creation date never changes on
				// update. DateModified comes from @current_date rather than from the client
				// object.
				cmd.CommandText =
					"UPDATE Client\n" +
					"SET ClientNo=@client_no, FirstName=@first_name, LastName=@last_name,\n" +
					"Gender=@gender, DateBirth=@date_birth, Address1=@address1, Address2=@address2,\n" +
					"Address3=@address3, City=@city, Zip=@zip, State=@state, Phone=@phone, PhoneCell=@phone_cell,\n" +
					"PhoneWork=@phone_work, Fax=@fax, Email=@email, Occupation=@occupation, DispenserName=@dispenser_name,\n" +
					"DateModified=@current_date, ModifiedBy=@modified_by, SocialSecurity=@social_security,\n" +
					"Referral=@referral, Physician=@physician, Insurance1=@insurance1, Insurance1No=@insurance1_no,\n" +
					"Insurance2=@insurance2, Insurance2No=@insurance2_no, Selection=@selection, Comments=@comments,\n" +
					"Other=@other, MajorVersion=@major_version, MinorVersion=@minor_version\n" +
					"WHERE ClientId = @id";

				// The local clock at the moment of the call becomes DateModified, and
				// SyncronizeDateTimes later copies the stored value back onto the client.
				cmd.AddParameter("@current_date", DateTime.Now);
				cmd.AddParameter("@id", client.Id);
				cmd.AddParameter("@client_no", client.ClientNo);
				cmd.AddParameter("@first_name", TrimValue(ColName_FirstName, client.FirstName));
				cmd.AddParameter("@last_name", TrimValue(ColName_LastName, client.LastName));
				cmd.AddParameter("@gender", client.Gender);
				cmd.AddParameter("@date_birth", client.DateBirth);
				cmd.AddParameter("@address1", TrimValue(ColName_Address1, client.Address));
				cmd.AddParameter("@address2", TrimValue(ColName_Address2, client.Address2));
				cmd.AddParameter("@address3", TrimValue(ColName_Address3, client.Address3));
				cmd.AddParameter("@city", TrimValue(ColName_City, client.City));
				cmd.AddParameter("@zip", TrimValue(ColName_Zip, client.Zip));
				cmd.AddParameter("@state", TrimValue(ColName_State, client.State));
				cmd.AddParameter("@phone", TrimValue(ColName_Phone, client.Phone));
				cmd.AddParameter("@phone_cell", TrimValue(ColName_PhoneCell, client.CellPhone));
				cmd.AddParameter("@phone_work", TrimValue(ColName_PhoneWork, client.PhoneWork));
				cmd.AddParameter("@fax", TrimValue(ColName_Fax, client.Fax));
				cmd.AddParameter("@email", TrimValue(ColName_Email, client.Email));
				cmd.AddParameter("@occupation", TrimValue(ColName_Occupation, client.Occupation));
				cmd.AddParameter("@dispenser_name", TrimValue(ColName_DispenserName, client.DispenserName));
				cmd.AddParameter("@modified_by", TrimValue(ColName_ModifiedBy, client.ModifiedBy));
				cmd.AddParameter("@social_security", TrimValue(ColName_SocialSecurity, client.SocialSecurity));
				cmd.AddParameter("@referral", TrimValue(ColName_Referral, client.Referral));
				cmd.AddParameter("@physician", TrimValue(ColName_Physician, client.Physician));
				cmd.AddParameter("@insurance1", TrimValue(ColName_Insurance1, client.Insurance1));
				cmd.AddParameter("@insurance1_no", TrimValue(ColName_Insurance1No, client.Insurance1No));
				cmd.AddParameter("@insurance2", TrimValue(ColName_Insurance2, client.Insurance2));
				cmd.AddParameter("@insurance2_no", TrimValue(ColName_Insurance2No, client.Insurance2No));
				cmd.AddParameter("@selection", TrimValue(ColName_Selection, client.Selection));
				cmd.AddParameter("@comments", client.Comment); // Note: TrimValue is not used for memo field. So far no need.
				cmd.AddParameter("@other", TrimValue(ColName_Other, client.Other));
				cmd.AddParameter("@major_version", client.MajorVersion);
				cmd.AddParameter("@minor_version", client.MinorVersion);
				cmd.Transaction = transaction;
				int rowsUpdated = cmd.ExecuteNonQuery();
				// Any count other than one throws. Zero rows means no client has this id.
				if (rowsUpdated != 1)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,"No matching record found in table.", Array.Empty<object>()));
				}

				// After the update, the object's DateModified is replaced with the time written
				// above, and the other two dates are refreshed from the row.
				SyncronizeDateTimes(client);
			}
		}


		/// <summary>
		/// Updates the version values of a client. Sets its MajorVersion and MinorVersion
		/// to this application's version values.
		/// </summary>
		public void UpdateVersion(int clientId)
		{
			// This applies the same id rule as UpdateRecord: values below 1 are refused.
			if (clientId < 1)
			{
				throw new ArgumentException("Parameter ClientId has the illegal value of " + clientId);
			}

			// All major and minor version numbers in all applications MUST stay synchronized.
			// If, during development, anyone increases one of these numbers they MUST ensure that all other applications get the same new number.

			using (DbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandText =
					"UPDATE Client\n" +
					"SET MajorVersion=@major_version, MinorVersion=@minor_version WHERE ClientId = @id";

				// The version numbers come from ApplicationVersion and not from a client object,
				// so the row is stamped with this application's major and minor values regardless
				// of what the client held.
				cmd.AddParameter("@major_version", ApplicationVersion.Major);
				cmd.AddParameter("@minor_version", ApplicationVersion.Minor);
				cmd.AddParameter("@id", clientId);
				cmd.Transaction = transaction;
				int rowsUpdated = cmd.ExecuteNonQuery();
				// Zero rows means no client has this id, and that throws.
				if (rowsUpdated != 1)
				{
					throw new InvalidOperationException("No matching record found in table.");
				}
			}
		}


		/// <summary>
		/// Retrieves all the client ids presently in the table 'client'.
		/// </summary>
		public List<int> RetrieveAllClientIds()
		{
			using (DbCommand cmd = connection.CreateCommand())
			{
				// Ids come back in ascending order, and an empty table yields an empty list.
				cmd.CommandText = "SELECT ClientId FROM Client ORDER BY ClientId";
				List<int> result = new List<int>();

				using (DbDataReader r = cmd.ExecuteReader())
				{
					// The ordinal is resolved once before the loop instead of once per row.
					int ordinalClientId = r.GetOrdinal(ColName_Id);

					while (r.Read())
					{
						result.Add(r.GetInt32(ordinalClientId));
					}
				}

				return result;
			}
		}


		/// <summary>
		/// Retrieves all the client records presently in the table 'client'.
		/// When a record is partially read out (firstname, lastname, birthdate and selection) an IClient object is
		/// constructed and appended to the result list.
		/// </summary>
		public List<IStandAloneClient> RetrieveAllRecords()
		{
			using (DbCommand cmd = connection.CreateCommand())
			{
				// Every column is selected, but only seven are copied into each StandAloneClient
				// and the rest keep their default values. These objects are therefore summaries,
				// and RetrieveRecord is needed to get a full client.
				cmd.CommandText = "SELECT * FROM Client";
				List<IStandAloneClient> result = new List<IStandAloneClient>();

				using (DbDataReader r = cmd.ExecuteReader())
				{
					// Ordinals are looked up once from the reader's schema, before the first Read.
					int ordinalId           = r.GetOrdinal(ColName_Id);
					int ordinalClientNo     = r.GetOrdinal(ColName_ClientNo);
					int ordinalLastName     = r.GetOrdinal(ColName_LastName);
					int ordinalFirstName    = r.GetOrdinal(ColName_FirstName);
					int ordinalBirthDate    = r.GetOrdinal(ColName_Birthday);
					int ordinalDateModified = r.GetOrdinal(ColName_DateModified);
					int ordinalSelection    = r.GetOrdinal(ColName_Selection);

					while (r.Read())
					{
						StandAloneClient client = new StandAloneClient
						{
							Id = r.GetInt32(ordinalId),
							ClientNo = r.GetString(ordinalClientNo),
							LastName = r.GetString(ordinalLastName),
							FirstName = r.GetString(ordinalFirstName),
							DateBirth = r.GetDateTime(ordinalBirthDate),
							DateModified = r.GetDateTime(ordinalDateModified),
							Selection = r.GetString(ordinalSelection)
						};

						result.Add(client);
					}
				}

				return result;
			}
		}


		/// <summary>
		/// Retrieves the record from the 'clients' table with the unique id matching the clientId parameter.
		/// </summary>
		/// <exception cref="ArgumentException">If clientId has an illegal value.</exception>
		public StandAloneClient RetrieveRecord(int clientId)
		{
			if (clientId < 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
			}

			using (DbCommand cmd = connection.CreateCommand())
			{
				// Only the first row the reader returns is used.
				cmd.CommandText = "SELECT * FROM Client WHERE ClientId=@clientId";
				cmd.AddParameter("@clientId", clientId);
				cmd.Transaction = transaction;

				StandAloneClient client = new StandAloneClient();
				using (DbDataReader r = cmd.ExecuteReader())
				{
					// A missing row raises InvalidOperationException, which is separate from the
					// ArgumentException thrown for ids below 1.
					if (!r.Read())
					{
						throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "No record found in 'clients' table with id = {0}", clientId));
					}

					// Every registered column is copied onto the client. Address1 lands in
					// Address, PhoneCell in CellPhone, and Comments in Comment.
					client.Id = r.GetInt32(r.GetOrdinal(ColName_Id));
					client.ClientNo = r.GetString(r.GetOrdinal(ColName_ClientNo));
					client.DateCreated = r.GetDateTime(r.GetOrdinal(ColName_DateCreated));
					client.FirstName = r.GetString(r.GetOrdinal(ColName_FirstName));
					client.LastName = r.GetString(r.GetOrdinal(ColName_LastName));
					client.Gender = r.GetInt32(r.GetOrdinal(ColName_Gender));
					client.DateBirth = r.GetDateTime(r.GetOrdinal(ColName_Birthday));
					client.Address = r.GetString(r.GetOrdinal(ColName_Address1));
					client.Address2 = r.GetString(r.GetOrdinal(ColName_Address2));
					client.Address3 = r.GetString(r.GetOrdinal(ColName_Address3));
					client.City = r.GetString(r.GetOrdinal(ColName_City));
					client.Zip = r.GetString(r.GetOrdinal(ColName_Zip));
					client.State = r.GetString(r.GetOrdinal(ColName_State));
					client.Phone = r.GetString(r.GetOrdinal(ColName_Phone));
					client.CellPhone = r.GetString(r.GetOrdinal(ColName_PhoneCell));
					client.PhoneWork = r.GetString(r.GetOrdinal(ColName_PhoneWork));
					client.Fax = r.GetString(r.GetOrdinal(ColName_Fax));
					client.Email = r.GetString(r.GetOrdinal(ColName_Email));
					client.Occupation = r.GetString(r.GetOrdinal(ColName_Occupation));
					client.DispenserName = r.GetString(r.GetOrdinal(ColName_DispenserName));
					client.DateModified = r.GetDateTime(r.GetOrdinal(ColName_DateModified));
					client.ModifiedBy = r.GetString(r.GetOrdinal(ColName_ModifiedBy));
					client.SocialSecurity = r.GetString(r.GetOrdinal(ColName_SocialSecurity));
					client.Referral = r.GetString(r.GetOrdinal(ColName_Referral));
					client.Physician = r.GetString(r.GetOrdinal(ColName_Physician));
					client.Insurance1 = r.GetString(r.GetOrdinal(ColName_Insurance1));
					client.Insurance1No = r.GetString(r.GetOrdinal(ColName_Insurance1No));
					client.Insurance2 = r.GetString(r.GetOrdinal(ColName_Insurance2));
					client.Insurance2No = r.GetString(r.GetOrdinal(ColName_Insurance2No));
					client.Selection = r.GetString(r.GetOrdinal(ColName_Selection));
					client.Comment = r.GetString(r.GetOrdinal(ColName_Comments));
					client.Other = r.GetString(r.GetOrdinal(ColName_Other));
					client.MajorVersion = r.GetInt32(r.GetOrdinal(ColName_MajorVersion));
					client.MinorVersion = r.GetInt32(r.GetOrdinal(ColName_MinorVersion));

					// This is cleared after all assignments, so the freshly loaded object reports
					// no pending changes.
					client.IsDirty = false;
				}

				return client;
			}
		}


		/// <summary>
		/// Finds the next available (not used in any client number) in the
		/// series of Noah prefixes; "N1-", "N2-", "N3-", ... , "N9999-".
		/// </summary>
		public string FindNextNoahPrefix()
		{
			// Index 0 uses the bare prefix "N", and each later index produces "N" followed by the
			// index and a dash.
			int index = 0;
			string prefix = "N";

			// The loop tries at most 10000 prefixes: "N" first, then "N1-" through "N9999-".
			while (index < 10000)
			{
				using (DbCommand cmd = connection.CreateCommand())
				{
					// LIKE with a trailing percent sign matches any client number that starts with
					// the prefix.
					cmd.CommandText = "SELECT ClientId FROM Client WHERE ClientNo LIKE @1";

					// For example, the first pass uses the pattern "N%". If any client number
					// starts with N, the loop moves on and tries "N1-%".
					cmd.AddParameter("@1", prefix + "%");

					using (DbDataReader r = cmd.ExecuteReader())
					{
						// Only whether a first row exists matters; no column value is read.
						if (!r.Read())
						{
							// No client with this prefix, let's use it!
							return prefix;
						}
					}

					index++;
					// For index 2 this produces "N2-".
					prefix = string.Format(CultureInfo.InvariantCulture, "N{0}-", index.ToString(CultureInfo.InvariantCulture));
				}
			}

			// Must give up finding a prefix since there are already more than 9999 clients in the database
			throw new StandAloneDaoException("Cannot import client; unable to generate unique client number");
		}


		/// <summary>
		/// Retrieves the datetime values from the database for the given client id,
		/// and update the client object state to reflect the datetime values.
		/// </summary>
		/// <param name="client"></param>
		private void SyncronizeDateTimes(IStandAloneClient client)
		{
			// Three separate single-value queries run, one per date column, and all are keyed by
			// client.Id, which must already be set.
			client.DateCreated = GetDateTime("Client", client.Id, ColName_DateCreated);
			client.DateModified = GetDateTime("Client", client.Id, ColName_DateModified);
			client.DateBirth = GetDateTime("Client", client.Id, ColName_Birthday);

			DateTime GetDateTime(string tablesName, int id, string datetimeColumnName)
			{
				using (DbCommand cmd = connection.CreateCommand())
				{
					// The query text is built directly rather than with parameters. For table
					// "Client", id 5 and column DateCreated it becomes SELECT DateCreated FROM
					// Client WHERE ClientId=5, with the key column name formed from the table name
					// plus "Id".
					cmd.CommandText = string.Format(CultureInfo.CurrentCulture, "SELECT {0} FROM {1} WHERE  {1}Id={2}", datetimeColumnName, tablesName, id);
					cmd.Transaction = transaction;

					// ExecuteScalar returns the first column of the first row, which is then
					// converted to DateTime.
					return Convert.ToDateTime(cmd.ExecuteScalar());
				}
			}
		}


		/// <summary>
		/// Deletes all sessions and related data connected to the given client ids.
		/// </summary>
		public void DeleteClients(ICollection<int> clientIds)
		{
			// A null collection is refused before any SQL is built.
			if (clientIds == null)
			{
				throw new ArgumentNullException("clientIds");
			}

			// For example, the ids {3, 7} become "(3,7)", which serves as the IN list for every
			// statement below that filters by client.
			string clientIdsTxt = "(" + string.Join(",", clientIds) + ")";

			// The clients' sessions are first copied into a temporary table, because the Session
			// rows are deleted next and the later statements still need the audiogram, selection,
			// fitting, logging, remote control and private ids those sessions referenced. INSERT
			// ... SELECT * copies by position, so these columns must stay in the same order as
			// Session's.
			List<string> statements = new List<string>
			{
				"CREATE TABLE [SessionsToDeleteTemp] ( "
					+ " [SessionId] int NOT NULL,"
					+ " [UserSettingId] int NULL,"
					+ " [ClientId] int NOT NULL,"
					+ " [ClientPrivateId] int NULL,"
					+ " [FittingLeftId] int NULL,"
					+ " [FittingRightId] int NULL,"
					+ " [AudiogramLeftId] int NULL,"
					+ " [AudiogramRightId] int NULL,"
					+ " [SelectionLeftId] int NULL,"
					+ " [SelectionRightId] int NULL,"
					+ " [RemoteControlId] int NULL,"
					+ " [DateCreated] datetime NULL,"
					+ " [ModuleId] int NULL,"
					+ " [InstrumentLoggingLeftId] int NULL,"
					+ " [InstrumentLoggingRightId] int NULL)",
				"INSERT INTO SessionsToDeleteTemp SELECT * FROM Session WHERE ClientId IN " + clientIdsTxt,
				"DELETE FROM Session WHERE SessionId IN ( SELECT DISTINCT SessionId from SessionsToDeleteTemp )",
				// Audiogram
				"DELETE FROM Audiogram WHERE AudiogramId IN ( SELECT DISTINCT AudiogramLeftId from SessionsToDeleteTemp )",
				"DELETE FROM Audiogram WHERE AudiogramId IN ( SELECT DISTINCT AudiogramRightId from SessionsToDeleteTemp )",
				// Selection
				"DELETE FROM Selection WHERE SelectionId IN ( SELECT DISTINCT SelectionLeftId from SessionsToDeleteTemp )",
				"DELETE FROM Selection WHERE SelectionId IN ( SELECT DISTINCT SelectionRightId from SessionsToDeleteTemp )",
				// Fitting
				"DELETE FROM Fitting WHERE FittingId IN ( SELECT DISTINCT FittingLeftId from SessionsToDeleteTemp )",
				"DELETE FROM Fitting WHERE FittingId IN ( SELECT DISTINCT FittingRightId from SessionsToDeleteTemp )",
				// InstrumentLogging pertaining to sessions which are to be deleted in the above delete statements
				"DELETE FROM InstrumentLogging WHERE InstrumentLoggingId IN ( SELECT DISTINCT InstrumentLoggingLeftId from SessionsToDeleteTemp )",
				"DELETE FROM InstrumentLogging WHERE InstrumentLoggingId IN ( SELECT DISTINCT InstrumentLoggingRightId from SessionsToDeleteTemp )",
				// InstrumentLogging of the clients
				"DELETE FROM InstrumentLogging WHERE ClientId IN " + clientIdsTxt,
				"DELETE FROM InSituRECDMeasurement WHERE ClientId IN " + clientIdsTxt,
				// RemoteControl
				"DELETE FROM RemoteControl WHERE RemoteControlId IN ( SELECT DISTINCT RemoteControlId from SessionsToDeleteTemp )",
				// ClientPrivate
				"DELETE FROM ClientPrivate WHERE ClientPrivateId IN ( SELECT DISTINCT ClientPrivateId from SessionsToDeleteTemp )",
				"DROP TABLE [SessionsToDeleteTemp]"
			};

			// Statements run in list order, each on its own command in the shared transaction. The
			// temporary table is created first and dropped last, and an exception stops the
			// remaining statements.
			foreach (string statement in statements)
			{
				using (DbCommand cmd = connection.CreateCommand())
				{
					cmd.CommandText = statement;
					cmd.Transaction = transaction;
					cmd.ExecuteNonQuery();
				}
			}

			// The Client rows are deleted last, after everything their sessions referenced is
			// gone.
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "DELETE FROM Client WHERE ClientId IN " + clientIdsTxt;
				command.Transaction = transaction;

				int rowsDeleted = command.ExecuteNonQuery();
				// The deleted count must equal the number of ids passed in. For example, ids {3,
				// 7} with only 3 in the table delete one row and throw, after the related rows
				// have already been removed within the transaction.
				if (rowsDeleted != clientIds.Count)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "No matching record found in table for one of these clients: {0}.", clientIdsTxt));
				}
			}
		}
	}
}
