/*
 * Reads and writes Session rows. Each row links one client to optional left and right fitting,
 * audiogram, selection and instrument logging records, plus optional client private and remote
 * control records; a missing link is 0 in memory and NULL in the table. InsertRecord stores only
 * the link ids, and RemoveSessionRecords also deletes linked records that no remaining session
 * uses. RetrieveRecord reads the ids from one row, closes that reader, then fills each part
 * through the Retrieve helpers, which call the other DAOs on the same connection and transaction.
 * RetrieveClientsAndLastSessionSummary builds temporary tables through static batches and refills
 * the static lookup behind HasLastFittingSession.
 */
using Galmeria.Office.DataProvider;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Data access object for Session.
    /// </summary>
    internal class SessionDAO : BaseDAO
    {
        /// <summary>
        /// Initializes a new instance of the SessionDAO class.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        /// <param name="transaction">Database transaction.</param>
        /// <param name="compressionHandler">Transparent compression handler</param>
        public SessionDAO(DbConnection connection, DbTransaction transaction, CompressionHandler compressionHandler)
            : base(connection, transaction, compressionHandler)
        {
            // Registers the Session table name and fifteen column descriptors with the base class.
            // DateCreated is declared as a DateTimeColumn and every other column as an IntColumn.
            this.tableName = "Session";
            this.columns.Add(new IntColumn("SessionId"));
            this.columns.Add(new IntColumn("UserSettingId"));
            this.columns.Add(new IntColumn("ClientId"));
            this.columns.Add(new IntColumn("ClientPrivateId"));
            this.columns.Add(new IntColumn("FittingLeftId"));
            this.columns.Add(new IntColumn("FittingRightId"));
            this.columns.Add(new IntColumn("AudiogramLeftId"));
            this.columns.Add(new IntColumn("AudiogramRightId"));
            this.columns.Add(new IntColumn("SelectionLeftId"));
            this.columns.Add(new IntColumn("SelectionRightId"));
            this.columns.Add(new IntColumn("RemoteControlId"));
            this.columns.Add(new IntColumn("InstrumentLoggingLeftId"));
            this.columns.Add(new IntColumn("InstrumentLoggingRightId"));
            this.columns.Add(new DateTimeColumn("DateCreated"));
            this.columns.Add(new IntColumn("ModuleId"));
        }

        #region ISession methods
        /// <summary>
        /// Prepare a new Session record.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <param name="moduleId">Module ID to be referenced.</param>
        /// <returns>New record.</returns>
        public ISession PrepareNewRecord(int clientId, int moduleId)
        {
            // Ids below 1 are rejected before any query runs, so callers get an ArgumentException
            // rather than an empty or missing session.
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }

            // Retrieve clients last session or create a new.
            ISession lastSession = this.RetrieveLastRecord(clientId);
            // The object from RetrieveLastRecord keeps the previous session's Id and every linked
            // part id and payload, so the prepared record carries that last session forward. Only
            // the creation time, taken as local time from DateTime.Now, and the module id are
            // replaced. When the client has no session yet, it is an empty Session carrying only
            // the ClientId.
            lastSession.CreationDate = DateTime.Now;
            lastSession.ModuleId = moduleId;
            return lastSession;
        }

        /// <summary>
        /// Insert a new Session record.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <param name="userSettingsId">User settings id.</param>
        /// <param name="moduleId">Module ID to be referenced.</param>
        /// <returns>New Session</returns>
        public ISession CreateRecord(int clientId, int userSettingsId, int moduleId)
        {
            // userSettingsId is checked before PrepareNewRecord, so an invalid value fails before
            // any database read. InsertRecord repeats the same check because it can also be called
            // on its own.
            if (userSettingsId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter userSettingsId has the illegal value of {0}", userSettingsId));
            }

            // Prepare, then insert: the insert writes the carried-forward part ids as a new row
            // and overwrites session.Id with the new key. The returned object therefore refers to
            // the new row, not to the previous session.
            ISession session = this.PrepareNewRecord(clientId, moduleId);
            this.InsertRecord(session, userSettingsId);
            return session;
        }

        /// <summary>
        /// Insert a new Session record.
        /// </summary>
        /// <param name="session">Session.</param>
        /// <param name="userSettingsId">User settings id.</param>
        public void InsertRecord(ISession session, int userSettingsId)
        {
            if (userSettingsId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter userSettingsId has the illegal value of {0}", userSettingsId));
            }

            // Create record.
            using (DbCommand command = this.connection.CreateCommand())
            {
                // Only the link ids, the user setting, the date and the module are written. The
                // linked Fitting, Audiogram, Selection and other records must already exist under
                // those ids, because nothing here stores their data.
                command.CommandText = 
@"INSERT INTO Session(ClientId, RemoteControlId, ClientPrivateId, FittingLeftId, FittingRightId,
                    AudiogramLeftId, AudiogramRightId, SelectionLeftId, SelectionRightId,
                    InstrumentLoggingLeftId, InstrumentLoggingRightId,
                    UserSettingId, DateCreated, ModuleId) VALUES (@client_id, @remoteControlId, @client_privates_id, @fitting_left_id, @fitting_right_id, 
        @audiogram_left_id, @audiogram_right_id, @selection_left_id, @selection_right_id, 
        @instrumentLogging_left_id, @instrumentLogging_right_id, 
        @UserSetting_id, @date_created, @ModuleId)";

                // ClientId is written as it is, unlike the optional links below, so it is never
                // turned into NULL.
                command.AddParameter("@client_id", session.ClientId);

                // Each optional link follows the same rule: an in-memory id of 0 means no link and
                // is stored as DBNull, and any other value is stored unchanged. RetrieveRecord
                // applies the reverse mapping, reading NULL back as 0, so a round trip keeps 0 as
                // the no-link marker. For example, FittingId.Left = 0 and FittingId.Right = 17 are
                // stored as NULL and 17.
                if  (session.RemoteControlId == 0)
                    command.AddParameter("@remoteControlId", DBNull.Value);
                else
                    command.AddParameter("@remoteControlId", session.RemoteControlId);
                
                if (session.ClientPrivateId == 0)
                    command.AddParameter("@client_privates_id", DBNull.Value);
                else
                    command.AddParameter("@client_privates_id", session.ClientPrivateId);

                // The left and right members of each paired id are mapped independently, so one
                // side can be linked while the other side is stored as NULL.
                if (session.FittingId.Left == 0)
                    command.AddParameter("@fitting_left_id", DBNull.Value);
                else
                    command.AddParameter("@fitting_left_id", session.FittingId.Left);

                if (session.FittingId.Right == 0)
                    command.AddParameter("@fitting_right_id", DBNull.Value);
                else
                    command.AddParameter("@fitting_right_id", session.FittingId.Right);
                
                if (session.AudiogramId.Left == 0)
                    command.AddParameter("@audiogram_left_id", DBNull.Value);
                else
                    command.AddParameter("@audiogram_left_id", session.AudiogramId.Left);

                if (session.AudiogramId.Right == 0)
                    command.AddParameter("@audiogram_right_id", DBNull.Value);
                else
                    command.AddParameter("@audiogram_right_id", session.AudiogramId.Right);

                if (session.SelectionId.Left == 0)
                    command.AddParameter("@selection_left_id", DBNull.Value);
                else
                    command.AddParameter("@selection_left_id", session.SelectionId.Left);

                if (session.SelectionId.Right == 0)
                    command.AddParameter("@selection_right_id", DBNull.Value);
                else
                    command.AddParameter("@selection_right_id", session.SelectionId.Right);

                if (session.InstrumentLoggingId.Left == 0)
                    command.AddParameter("@instrumentLogging_left_id", DBNull.Value);
                else
                    command.AddParameter("@instrumentLogging_left_id", session.InstrumentLoggingId.Left);

                if (session.InstrumentLoggingId.Right == 0)
                    command.AddParameter("@instrumentLogging_right_id", DBNull.Value);
                else
                    command.AddParameter("@instrumentLogging_right_id", session.InstrumentLoggingId.Right);
                
                // userSettingsId, ModuleId and CreationDate are always bound directly, so a
                // ModuleId of 0 is written as 0 rather than as NULL.
                command.AddParameter("@UserSetting_id", userSettingsId);
                command.AddParameter("@ModuleId", session.ModuleId);
                command.AddParameter("@date_created", session.CreationDate);
                // Binding the DAO's transaction keeps the insert in the same transaction as the
                // GetLastInsertedID read that follows and as the other DAO calls on this
                // connection.
                command.Transaction = this.transaction;

                // Any affected-row count other than exactly one throws InvalidOperationException
                // before the session's Id or dirty flags are touched. A rejected insert therefore
                // leaves the in-memory object as it was.
                int numRows = command.ExecuteNonQuery();
                if (numRows != 1)
                {
                    throw new System.InvalidOperationException("No matching record found in table.");
                }

                // Retrieve record id
                session.Id = this.GetLastInsertedID();
                // Runs only after the row count check passed and the new id was stored. Clearing
                // every dirty flag marks the whole object as matching the database.
                session.SetAllDirty(false);
            }
        }

        /// <summary>
        /// Retrieve last Session record for the client.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <returns>Session</returns>
        public ISession RetrieveLastRecord(int clientId)
        {
            // Here, "last" means the highest SessionId, not the latest DateCreated.
            // RetrieveLastSessionSummary orders by date instead.
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }

            // Retrieve record id.
            int recordId = this.RetrieveLastRecordId(clientId);

            // Check for no record
            if (recordId == 0)
            {
                // With no stored session, a fresh unsaved Session with only ClientId set is
                // returned instead of null. Callers such as PrepareNewRecord can therefore always
                // use the result.
                ISession result = new Session();
                result.ClientId = clientId;
                return result;
            }

            // Retrieve and return session.
            return this.RetrieveRecord(recordId);
        }

        /// <summary>
        /// Retrieve the last Session with Selections for the client, skip non-fitting sessions. Never returns null - returns new Session if no records available.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <param name="manufacturerId"> Pass a valid manufactuerer or -1 (default) to ignore manufacturer</param>
        /// <returns>Session</returns>
        public ISession RetrieveLastFittingRecord(int clientId, int manufacturerId = -1)
        {
            // Uses the same rule as RetrieveLastRecord, but the session must have at least one
            // selection side set. With a manufacturerId of 0 or more, only sessions whose ModuleId
            // is in that manufacturer's supported module list qualify.
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }

            // Retrieve record id.
            int recordId = this.RetrieveLastFittingRecordId(clientId, manufacturerId);

            // Check for no record
            if (recordId == 0)
            {
                // No qualifying session gives a new Session with only ClientId set, never null,
                // matching RetrieveLastRecord.
                ISession result = new Session();
                result.ClientId = clientId;
                return result;
            }

            // Retrieve and return session.
            return this.RetrieveRecord(recordId);
        }

        /// <summary>
        /// Builds a SQL fragment that narrows a query to the module ids supported by the given
        /// manufacturer. The fragment begins with AND, so callers append it directly after an
        /// existing WHERE condition.
        /// </summary>
        static string GetModuleIdListForQuery(int manufacturerId)
        {
            // The supported module ids come from OasDataProviderUtility for the given
            // manufacturer; this method only formats them into SQL text.
            var supportedModuleIds = Galmeria.Office.DataProvider.OasDataProviderUtility.GetSupportedModuleIds(manufacturerId);
            // A null or empty module list yields an empty string, which removes the filter
            // entirely. A manufacturer with no supported modules therefore matches sessions of
            // every module rather than none.
            if (supportedModuleIds == null || !supportedModuleIds.Any())
            {
                return "";
            }
            // For supported ids 3 and 7, the result is " AND ModuleId IN (3,7) ". The leading and
            // trailing spaces let the fragment sit between other clauses without running into
            // them.
            string result = " AND ModuleId IN (" + string.Join(",", supportedModuleIds) + ") ";
            return result;
        }

        /// <summary>
        /// Client is the driving table of the LEFT OUTER JOINs, so every client produces at least
        /// one row. A client without sessions gets a row whose Session, Selection and RemoteControl
        /// columns are all NULL. The left and right instrument names come from two aliases of the
        /// Selection table.
        /// </summary>
        private const string QueryGetAllSessionSummaries =
@"SELECT Client.ClientId, Client.ClientNo, Client.FirstName, Client.LastName, Client.DateBirth,        Session.SessionId, Session.DateCreated AS SessionDate, Session.ModuleId,        SelectionLeft.InstrumentName AS LeftInstrumentName, SelectionLeft.InstrumentSerialNumber AS LeftInstrumentSerialNumber,        RemoteControl.Name AS RemoteControlName, RemoteControl.SerialNumber AS RemoteControlSerialNumber,        SelectionRight.InstrumentName AS RightInstrumentName, SelectionRight.InstrumentSerialNumber AS RightInstrumentSerialNumber 
FROM   Client LEFT OUTER JOIN 
       Session ON Client.ClientId = Session.ClientId LEFT OUTER JOIN 
       RemoteControl ON RemoteControl.RemoteControlId = Session.RemoteControlId LEFT OUTER JOIN 
       Selection AS SelectionLeft ON SelectionLeft.SelectionId = Session.SelectionLeftId LEFT OUTER JOIN 
       Selection AS SelectionRight ON SelectionRight.SelectionId = Session.SelectionRightId 
";

        private const string QueryGetAllSessionSummariesForClient =
@"SELECT Client.ClientId, Client.ClientNo, Client.FirstName, Client.LastName, Client.DateBirth,        Session.SessionId, Session.DateCreated AS SessionDate, Session.ModuleId,        SelectionLeft.InstrumentName AS LeftInstrumentName, SelectionLeft.InstrumentSerialNumber AS LeftInstrumentSerialNumber,        RemoteControl.Name AS RemoteControlName, RemoteControl.SerialNumber AS RemoteControlSerialNumber,        SelectionRight.InstrumentName AS RightInstrumentName, SelectionRight.InstrumentSerialNumber AS RightInstrumentSerialNumber 
FROM   Client LEFT OUTER JOIN 
       Session ON Client.ClientId = Session.ClientId LEFT OUTER JOIN 
       RemoteControl ON RemoteControl.RemoteControlId = Session.RemoteControlId LEFT OUTER JOIN 
       Selection AS SelectionLeft ON SelectionLeft.SelectionId = Session.SelectionLeftId LEFT OUTER JOIN 
       Selection AS SelectionRight ON SelectionRight.SelectionId = Session.SelectionRightId 
WHERE Client.ClientId = @client_id 
";

        /// <summary>
        /// Selects this client's sessions. The caller appends an ordering so that the latest
        /// session by DateCreated comes first.
        /// </summary>
        private const string QueryGetLastSessionSummaryForClient =
@"SELECT Client.ClientId, Client.ClientNo, Client.FirstName, Client.LastName, Client.DateBirth,        Session.SessionId, Session.DateCreated AS SessionDate, Session.ModuleId,        SelectionLeft.InstrumentName AS LeftInstrumentName, SelectionLeft.InstrumentSerialNumber AS LeftInstrumentSerialNumber,        RemoteControl.Name AS RemoteControlName, RemoteControl.SerialNumber AS RemoteControlSerialNumber,        SelectionRight.InstrumentName AS RightInstrumentName, SelectionRight.InstrumentSerialNumber AS RightInstrumentSerialNumber 
FROM   Client LEFT OUTER JOIN 
       Session ON Client.ClientId = Session.ClientId LEFT OUTER JOIN 
       RemoteControl ON RemoteControl.RemoteControlId = Session.RemoteControlId LEFT OUTER JOIN 
       Selection AS SelectionLeft ON SelectionLeft.SelectionId = Session.SelectionLeftId LEFT OUTER JOIN 
       Selection AS SelectionRight ON SelectionRight.SelectionId = Session.SelectionRightId 
WHERE  (Session.DateCreated IS NOT NULL) 
        AND 
       (Session.ClientId = @client_id) ";

        /// <summary>
        /// Shared by every SessionDAO instance. It holds the setup batch that builds the two
        /// temporary tables; the next two fields hold the batch that drops them and the
        /// manufacturer id the setup batch's SQL text was built for.
        /// </summary>
        private static Batch retrieveClientsAndLastSessionSummarySetup;
        private static Batch retrieveClientsAndLastSessionSummaryCleanup;
        private static int retrieveClientsAndLastSessionSummaryManufacturerId;

        /// <summary>
        /// Both batches are stored in static fields. The module filter text is fixed into the
        /// setup batch from the manufacturerId it is built for, so the setup batch is rebuilt
        /// whenever a different manufacturerId is passed.
        /// </summary>
        private static void EnsureLastSessionSummaryBatchesAreInitialized(int manufacturerId = -1)
        {
            // Worked case: calls with -1, then 5, then 5 build the setup batch twice, and the
            // third call reuses the manufacturer 5 text unchanged.
            if (retrieveClientsAndLastSessionSummarySetup == null || retrieveClientsAndLastSessionSummaryManufacturerId != manufacturerId)
            {
                // Recorded together with the batch, so the next call can tell whether the module
                // filter baked into the SQL text still matches.
                retrieveClientsAndLastSessionSummaryManufacturerId = manufacturerId;
                // ClientsWithSelectionsTemp receives, for each client, the row with the highest
                // SessionId that has a left or right selection. When manufacturerId is 0 or more,
                // the module filter limits that choice. AllClientsWithSelectionsTemp applies the
                // same per-client rule without any module filter. This lets HasLastFittingSession
                // answer regardless of the manufacturer used for the first table.
                retrieveClientsAndLastSessionSummarySetup = new Batch
                {
                    Commands = new List<BatchCommand>
                       {
                           new BatchCommand(@"CREATE TABLE [ClientsWithSelectionsTemp] (
      [ClientId] int,
      [SessionId] int,
      [SelectionLeftId] int,
      [SelectionRightId] int,
      [RemoteControlId] int,
      [ModuleId] int,
      [DateCreated] datetime
 ) "),
                           new BatchCommand(@"CREATE INDEX [IX__ClientId] ON [ClientsWithSelectionsTemp] ([ClientId] ASC) "),
                           new BatchCommand(@"CREATE INDEX [IX__SessionId] ON [ClientsWithSelectionsTemp] ([SessionId] ASC) "),
                           new BatchCommand(@"INSERT INTO ClientsWithSelectionsTemp SELECT ClientId, SessionId, SelectionLeftId, SelectionRightId, RemoteControlId, ModuleId, DateCreated FROM Session
WHERE SessionId IN
      (SELECT MAX(SessionId) AS SessionId
        FROM   Session
        WHERE ((SelectionLeftId IS NOT NULL) OR
               (SelectionRightId IS NOT NULL)) " + (manufacturerId < 0 ? "" : GetModuleIdListForQuery(manufacturerId)) +
                       @"       GROUP BY ClientId) "),
                           new BatchCommand(@"CREATE TABLE [AllClientsWithSelectionsTemp] (
      [ClientId] int,
      [SessionId] int
 ) "),
                           new BatchCommand(@"CREATE INDEX [IX__ClientId_All] ON [AllClientsWithSelectionsTemp] ([ClientId] ASC) "),
                           new BatchCommand(@"CREATE INDEX [IX__SessionId_All] ON [AllClientsWithSelectionsTemp] ([SessionId] ASC) "),
                           new BatchCommand(@"INSERT INTO AllClientsWithSelectionsTemp SELECT ClientId, SessionId FROM Session
WHERE SessionId IN
      (SELECT MAX(SessionId) AS SessionId
        FROM   Session
        WHERE ((SelectionLeftId IS NOT NULL) OR
               (SelectionRightId IS NOT NULL))
        GROUP BY ClientId) "),
                       }
                };
            }
            // The cleanup batch does not depend on the manufacturer, so it is built once and
            // reused for every call.
            if (retrieveClientsAndLastSessionSummaryCleanup == null)
            {
                retrieveClientsAndLastSessionSummaryCleanup = new Batch
                {
                    Commands = new List<BatchCommand>
                        {
                            new BatchCommand("DROP TABLE [ClientsWithSelectionsTemp]"),
                            new BatchCommand("DROP TABLE [AllClientsWithSelectionsTemp]"),
                        }
                };
            }
        }

        /// <summary>
        /// Returns one entry per client, keyed by client id. Each entry pairs a client summary with
        /// the summary of that client's last session that has a selection. The second item is null
        /// when there is no such session or when its selections carry no instrument name or serial.
        /// </summary>
        public IDictionary<int, System.Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> RetrieveClientsAndLastSessionSummary(int manufacturerId = -1)
        {
            // The batches must exist before execution. This call also rebuilds the setup batch
            // when manufacturerId differs from the one it was last built for.
            EnsureLastSessionSummaryBatchesAreInitialized(manufacturerId);

            // Setup, read and cleanup must run in this order on the same transaction. The read
            // joins both temporary tables, and because setup creates tables with fixed names, they
            // must be dropped before the next setup can create them again.
            retrieveClientsAndLastSessionSummarySetup.Execute(this.Transaction);

            var results = new Dictionary<int, System.Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>>();
            // Besides filling results, the read replaces the static clientSessions lookup used by
            // HasLastFittingSession.
            this.ReadClientsWithFittingSessions(results);
            retrieveClientsAndLastSessionSummaryCleanup.Execute(this.Transaction);
            return results;
        }

        /// <summary>
        /// Runs one joined query over Client and the two temporary tables, so it only works between
        /// the setup and cleanup batches.
        /// </summary>
        private void ReadClientsWithFittingSessions(Dictionary<int, System.Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> clients)
        {

#region LookupHashtable creation
            // A new dictionary replaces the previous one on every call. HasLastFittingSession
            // therefore answers from the most recent read only and knows nothing of clients added
            // afterwards.
            clientSessions = new Dictionary<int, bool>();
#endregion
            using (DbCommand command = connection.CreateCommand())
            {
                // Client again drives the LEFT OUTER JOINs, so each client appears even without a
                // qualifying session. RemoteControl and both Selection aliases join to the
                // manufacturer-filtered temporary table. The unfiltered table contributes only
                // AllSessionId.
                command.CommandText =
@"SELECT Client.ClientId, Client.ClientNo, Client.FirstName, Client.LastName, Client.DateBirth,
        AllClientsWithSelectionsTemp.SessionId AS AllSessionId,
        ClientsWithSelectionsTemp.SessionId, ClientsWithSelectionsTemp.DateCreated AS SessionDate, ClientsWithSelectionsTemp.ModuleId,
        SelectionLeft.InstrumentName AS LeftInstrumentName, SelectionLeft.InstrumentSerialNumber AS LeftInstrumentSerialNumber,
        RemoteControl.Name AS RemoteControlName, RemoteControl.SerialNumber AS RemoteControlSerialNumber, 
        SelectionRight.InstrumentName AS RightInstrumentName, SelectionRight.InstrumentSerialNumber AS RightInstrumentSerialNumber
FROM   Client LEFT OUTER JOIN
        ClientsWithSelectionsTemp ON Client.ClientId = ClientsWithSelectionsTemp.ClientId LEFT OUTER JOIN
        AllClientsWithSelectionsTemp ON Client.ClientId = AllClientsWithSelectionsTemp.ClientId LEFT OUTER JOIN
        RemoteControl ON RemoteControl.RemoteControlId = ClientsWithSelectionsTemp.RemoteControlId LEFT OUTER JOIN
        Selection AS SelectionLeft ON SelectionLeft.SelectionId = ClientsWithSelectionsTemp.SelectionLeftId LEFT OUTER JOIN
        Selection AS SelectionRight ON SelectionRight.SelectionId = ClientsWithSelectionsTemp.SelectionRightId ";
                command.Transaction = this.transaction;

                using (DbDataReader reader = command.ExecuteReader())
                {
                    // Column ordinals are resolved once before the loop and reused for every row.
                    int ordinalClientId = reader.GetOrdinal("ClientId");
                    int ordinalClientNo = reader.GetOrdinal("ClientNo");
                    int ordinalFirstName = reader.GetOrdinal("FirstName");
                    int ordinalLastName = reader.GetOrdinal("LastName");
                    int ordinalBirthDate = reader.GetOrdinal("DateBirth");

                    int ordinalSessionId = reader.GetOrdinal("SessionId");
                    int ordinalSessionDate = reader.GetOrdinal("SessionDate");
                    int ordinalModuleId = reader.GetOrdinal("ModuleId");
                    int ordinalLeftInstrumentName = reader.GetOrdinal("LeftInstrumentName");
                    int ordinalLeftInstrumentSerial = reader.GetOrdinal("LeftInstrumentSerialNumber");
                    int ordinalRightInstrumentName = reader.GetOrdinal("RightInstrumentName");
                    int ordinalRightInstrumentSerial = reader.GetOrdinal("RightInstrumentSerialNumber");
                    int ordinalRemoteControlName = reader.GetOrdinal("RemoteControlName");
                    int ordinalRemoteControlSerial = reader.GetOrdinal("RemoteControlSerialNumber");

                    // AllSessionId comes from the unfiltered temporary table. It feeds only the
                    // lookup, never the session summary.
                    int ordinalAllSessionId = reader.GetOrdinal("AllSessionId");

                    while (reader.Read())
                    {
                        // Stays null unless the row carries instrument data; it becomes the second
                        // item of the client's tuple.
                        StandaloneSessionSummary lastSessionSummary = null;
                        // ClientNo, the names and DateBirth are read with non-nullable getters, so
                        // each client row must have these columns filled; a NULL there throws from
                        // the reader.
                        var client =
                            new StandAloneClient
                            {
                                Id = reader.GetInt32(ordinalClientId),
                                ClientNo = reader.GetString(ordinalClientNo),
                                LastName = reader.GetString(ordinalLastName),
                                FirstName = reader.GetString(ordinalFirstName),
                                DateBirth = reader.GetDateTime(ordinalBirthDate),
                            };
                        
                        // The instrument fields come from the selections joined to the filtered
                        // last session. For a client without such a session, all four are null.
                        var instrumentNameLeft = GetNullableString(reader, ordinalLeftInstrumentName);
                        var instrumentSerialLeft = GetNullableString(reader, ordinalLeftInstrumentSerial);
                        var instrumentNameRight = GetNullableString(reader, ordinalRightInstrumentName);
                        var instrumentSerialRight = GetNullableString(reader, ordinalRightInstrumentSerial);
                        
                        // A session summary is created only if at least one of the four instrument
                        // strings is non-empty. For example, a client whose last selection session
                        // has only a right serial number still gets a summary. A client whose
                        // selections have all four values null or empty gets null, even though a
                        // session exists.
                        if (!String.IsNullOrEmpty(instrumentNameLeft) ||
                            !String.IsNullOrEmpty(instrumentSerialLeft) ||
                            !String.IsNullOrEmpty(instrumentNameRight) ||
                            !String.IsNullOrEmpty(instrumentSerialRight))
                        {
                            // The other session columns may be NULL through the outer join. They
                            // fall back to 0 for the ids and to DateTime.MinValue for the date
                            // instead of throwing.
                            lastSessionSummary = new StandaloneSessionSummary
                            {
                                ClientId = client.Id,
                                ModuleId = GetNullableInt32Value(reader, ordinalModuleId) ?? 0,
                                Id = GetNullableInt32Value(reader, ordinalSessionId) ?? 0,
                                CreationDate = GetNullableDateTime(reader, ordinalSessionDate) ?? DateTime.MinValue,
                                RemoteControlName = GetNullableString(reader, ordinalRemoteControlName),
                                RemoteControlSerialNumber = GetNullableString(reader, ordinalRemoteControlSerial),
                            };
                            // Instrument values are stored per side through the StrictSide
                            // indexers after the summary object is built.
                            lastSessionSummary.InstrumentName[StrictSide.Left] = instrumentNameLeft;
                            lastSessionSummary.InstrumentSerialNumber[StrictSide.Left] = instrumentSerialLeft;
                            lastSessionSummary.InstrumentName[StrictSide.Right] = instrumentNameRight;
                            lastSessionSummary.InstrumentSerialNumber[StrictSide.Right] = instrumentSerialRight;
                        }
                        // put in tuple
                        clients[client.Id] = new Tuple<IStandAloneClientSummary,IStandaloneSessionSummary>(client, lastSessionSummary);

#region Populate LookupHashtable
                        // A null AllSessionId makes the lifted > comparison false, so a client
                        // with no selection session of any manufacturer maps to false, while a
                        // positive id such as 12 maps to true. The indexer overwrites existing
                        // keys, so a repeated client id keeps the value from its last row, as the
                        // tuple assignment above does.
                        clientSessions[client.Id] = GetNullableInt32Value(reader, ordinalAllSessionId) > 0;
#endregion
                    }                    
                }
            }
        }
        #endregion

        /// <summary>
        /// Retrieves a summary of the last client session. 
        /// Also to be used for the menu.
        /// </summary>
        /// <param name="clientId">The Client ID</param>
        /// <param name="manufacturerId"> Pass a valid manufactuerer or -1 (default) to ignore manufacturer</param>
        /// <returns>The session summary</returns>
        public IStandaloneSessionSummary RetrieveLastSessionSummary(int clientId, int manufacturerId = -1)
        {
            // Null is returned when the client has no dated session that passes the filter. Unlike
            // RetrieveLastRecord, no empty Session is created.
            StandaloneSessionSummary result = null;

            using (DbCommand command = this.connection.CreateCommand())
            {
                // Here, "last" is the latest DateCreated, with the higher SessionId breaking ties
                // between equal dates. This can pick a different session than the MAX(SessionId)
                // rule used by RetrieveLastRecordId.
                if (manufacturerId < 0)
                {
                    //No OAS specific sessions need to be excluded
                    command.CommandText = QueryGetLastSessionSummaryForClient + " ORDER BY Session.DateCreated DESC, Session.SessionId DESC";
                }
                else
                {
                    // The module fragment starts with AND, so it extends the WHERE clause of the
                    // base query and must come before ORDER BY. If the manufacturer has no
                    // supported modules, the fragment is empty and this text equals the unfiltered
                    // branch.
                    command.CommandText =  QueryGetLastSessionSummaryForClient + GetModuleIdListForQuery(manufacturerId) + " ORDER BY Session.DateCreated DESC, Session.SessionId DESC";
                }
            
                // The client id is bound as a parameter, while the module ids are part of the SQL
                // text. The client id is not range-checked here, so an id without sessions simply
                // yields null.
                command.AddParameter("@client_id", clientId);
                command.Transaction = this.transaction;
            

                using (DbDataReader reader = command.ExecuteReader())
                {
                    int ordinalClientId = reader.GetOrdinal("ClientId");
                    int ordinalSessionId = reader.GetOrdinal("SessionId");
                    int ordinalModuleId = reader.GetOrdinal("ModuleId");
                    int ordinalSessionDate = reader.GetOrdinal("SessionDate");
                    int ordinalLeftInstrumentName = reader.GetOrdinal("LeftInstrumentName");
                    int ordinalLeftInstrumentSerial = reader.GetOrdinal("LeftInstrumentSerialNumber");
                    int ordinalRightInstrumentName = reader.GetOrdinal("RightInstrumentName");
                    int ordinalRightInstrumentSerial = reader.GetOrdinal("RightInstrumentSerialNumber");
                    int ordinalRemoteControlName = reader.GetOrdinal("RemoteControlName");
                    int ordinalRemoteControlSerial = reader.GetOrdinal("RemoteControlSerialNumber");

                    // Only the first row is read; the ordering makes it the latest session, and
                    // later rows are ignored.
                    if (reader.Read())
                    {
                        result = new StandaloneSessionSummary();
                        result.ClientId = reader.GetInt32(ordinalClientId);
                        // ModuleId, SessionId and SessionDate use non-nullable getters. The WHERE
                        // clause keeps only rows that have a session with a non-null DateCreated,
                        // but ModuleId must also be filled for the read to succeed.
                        result.ModuleId = reader.GetInt32(ordinalModuleId);
                        result.Id = reader.GetInt32(ordinalSessionId);
                        result.CreationDate = reader.GetDateTime(ordinalSessionDate);
                        result.InstrumentName[StrictSide.Left] = GetNullableString(reader, ordinalLeftInstrumentName);
                        result.InstrumentSerialNumber[StrictSide.Left] = GetNullableString(reader, ordinalLeftInstrumentSerial);
                        result.InstrumentName[StrictSide.Right] = GetNullableString(reader, ordinalRightInstrumentName);
                        result.InstrumentSerialNumber[StrictSide.Right] = GetNullableString(reader, ordinalRightInstrumentSerial);
                        result.RemoteControlName = GetNullableString(reader, ordinalRemoteControlName);
                        result.RemoteControlSerialNumber = GetNullableString(reader, ordinalRemoteControlSerial);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Retrieves summaries of all sessions of the client.
        /// </summary>
        /// <param name="clientId">The Client ID</param>
        /// <returns>The session summaries by session id</returns>
        public IDictionary<int, IStandaloneSessionSummary> RetrieveAllSessionSummaries(int clientId)
        {
            // Keyed by session id. An unknown client id, or a client with no sessions, gives an
            // empty dictionary.
            var result = new Dictionary<int, IStandaloneSessionSummary>();

            using (DbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = QueryGetAllSessionSummariesForClient;
                command.AddParameter("@client_id", clientId);
                command.Transaction = this.transaction;

                using (DbDataReader reader = command.ExecuteReader())
                {
                    int ordinalClientId = reader.GetOrdinal("ClientId");
                    int ordinalSessionId = reader.GetOrdinal("SessionId");
                    int ordinalModuleId = reader.GetOrdinal("ModuleId");
                    int ordinalSessionDate = reader.GetOrdinal("SessionDate");
                    int ordinalLeftInstrumentName = reader.GetOrdinal("LeftInstrumentName");
                    int ordinalLeftInstrumentSerial = reader.GetOrdinal("LeftInstrumentSerialNumber");
                    int ordinalRightInstrumentName = reader.GetOrdinal("RightInstrumentName");
                    int ordinalRightInstrumentSerial = reader.GetOrdinal("RightInstrumentSerialNumber");
                    int ordinalRemoteControlName = reader.GetOrdinal("RemoteControlName");
                    int ordinalRemoteControlSerial = reader.GetOrdinal("RemoteControlSerialNumber");

                    while (reader.Read())
                    {
                        // Rows with a NULL SessionId come from clients without sessions under the
                        // LEFT OUTER JOIN. They are skipped, so such a client yields an empty
                        // result rather than a placeholder entry.
                        if (reader.IsDBNull(ordinalSessionId))
                        {
                            continue;
                        }
                        StandaloneSessionSummary sessionSummary = new StandaloneSessionSummary();
                        sessionSummary.ClientId = reader.GetInt32(ordinalClientId);
                        sessionSummary.ModuleId = reader.GetInt32(ordinalModuleId);
                        sessionSummary.Id = reader.GetInt32(ordinalSessionId);
                        sessionSummary.CreationDate = reader.GetDateTime(ordinalSessionDate);
                        sessionSummary.InstrumentName[StrictSide.Left] = GetNullableString(reader, ordinalLeftInstrumentName);
                        sessionSummary.InstrumentSerialNumber[StrictSide.Left] = GetNullableString(reader, ordinalLeftInstrumentSerial);
                        sessionSummary.InstrumentName[StrictSide.Right] = GetNullableString(reader, ordinalRightInstrumentName);
                        sessionSummary.InstrumentSerialNumber[StrictSide.Right] = GetNullableString(reader, ordinalRightInstrumentSerial);
                        sessionSummary.RemoteControlName = GetNullableString(reader, ordinalRemoteControlName);
                        sessionSummary.RemoteControlSerialNumber = GetNullableString(reader, ordinalRemoteControlSerial);
                        // The indexer stores each summary under its own session id, so a repeated
                        // id replaces the earlier entry rather than throwing.
                        result[sessionSummary.Id] = sessionSummary;
                    }
                }
                
                return result;
            }
        }

        /// <summary>
        /// Retrieves the last fitting sessions for all clients. 
        /// </summary>
        /// <param name="manufacturerId">optional: filter for manufacturer specific fittings</param>
        /// <returns>A dictionary from clientId to sessions.</returns>
        public IDictionary<int, ISession> RetrieveClientsLastFittingRecords(int manufacturerId = -1)
        {
            // Keyed by client id. Each value is a partly filled Session: ClientId, ModuleId,
            // CreationDate and both selections are set, while its Id and all other parts keep the
            // defaults of a new Session.
            var result = new Dictionary<int, ISession>();

            using (DbCommand command = this.connection.CreateCommand())
            {
                // The inner query takes, for each client, the highest SessionId with at least one
                // selection side set, and joining it back to Session yields that row's columns.
                // With a manufacturerId of 0 or more, the module filter sits inside the inner
                // query, before MAX. The chosen session is therefore the highest one within the
                // supported modules, not the overall highest one filtered afterwards.
                if (manufacturerId < 0)
                {
                    command.CommandText = @"SELECT ClientId, ModuleId, DateCreated, SelectionLeftId, SelectionRightId FROM Session JOIN (SELECT MAX(SessionId) AS MaxSessionId FROM Session WHERE ((SelectionLeftId IS NOT NULL) OR (SelectionRightId IS NOT NULL))  GROUP BY ClientId) MaxSessionTable ON Session.SessionId = MaxSessionTable.MaxSessionId";
                }
                else
                {
                    command.CommandText = @"SELECT ClientId, ModuleId, DateCreated, SelectionLeftId, SelectionRightId FROM Session JOIN (SELECT MAX(SessionId) AS MaxSessionId FROM Session WHERE ((SelectionLeftId IS NOT NULL) OR (SelectionRightId IS NOT NULL)) " + GetModuleIdListForQuery(manufacturerId) + " GROUP BY ClientId) MaxSessionTable ON Session.SessionId = MaxSessionTable.MaxSessionId";
                }
                command.Transaction = this.transaction;

                using (DbDataReader reader = command.ExecuteReader())
                {
                    int ordinalClientId = reader.GetOrdinal("ClientId");
                    int ordinalModuleId = reader.GetOrdinal("ModuleId");
                    int ordinalCreationDate = reader.GetOrdinal("DateCreated");
                       
                    while (reader.Read())
                    {
                        ISession session = new Session();
                        session.ClientId = reader.GetInt32(ordinalClientId);
                        session.ModuleId = reader.GetInt32(ordinalModuleId);
                        session.CreationDate = reader.GetDateTime(ordinalCreationDate);
                        // The selection columns are nullable. NULL becomes 0, which
                        // RetrieveSelection later treats as no selection for that side.
                        session.SelectionId[StrictSide.Left] = GetNullableInt32Value(reader, "SelectionLeftId") ?? 0;
                        session.SelectionId[StrictSide.Right] = GetNullableInt32Value(reader, "SelectionRightId") ?? 0;
                        // The result indexer keeps one session per client id.
                        result[session.ClientId] = session;
                    }
                }
                // Each selection is loaded once the reader is closed. A selection id of 0 only
                // clears that side's fields.
                foreach (ISession fittingSession in result.Values)
                {
                    // RetrieveSelection calls SelectionDAO.RetrieveRecord once for each non-zero
                    // side, so N clients need at most 2N such calls. It also clears each side's
                    // selection dirty flag.
                    this.RetrieveSelection(fittingSession, fittingSession.SelectionId[StrictSide.Left], StrictSide.Left);
                    this.RetrieveSelection(fittingSession, fittingSession.SelectionId[StrictSide.Right], StrictSide.Right);
                }
                return result;
            }
        }
        #region ISession methods

        /// <summary>
        /// Retrieve a Session record.
        /// </summary>
        /// <param name="sessionId">Session ID to be retrieved.</param>
        /// <returns>Session</returns>
        public ISession RetrieveRecord(int sessionId)
        {
            // Ids below 1 are rejected before any query. A positive id that matches no row throws
            // InvalidOperationException from the read below.
            if (sessionId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter sessionId has the illegal value of {0}", sessionId));
            }

            // Retrieve record.
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM Session WHERE SessionId=@sessionId";
                command.AddParameter("@sessionId", sessionId);
                command.Transaction = this.transaction;

                // Created before the read, so the Session row's scalar columns can be copied into
                // it while the reader is open. The linked parts are filled only after the reader
                // is closed.
                ISession result = new Session();

                // Record not found or SQL failure.
                int clientPrivateId, remoteControlId, fittingLeftId, fittingRightId, 
                    audiogramLeftId, audiogramRightId, selectionLeftId, selectionRightId,
                    instrumentLoggingLeftId, instrumentLoggingRightId;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new InvalidOperationException(
                            string.Format(CultureInfo.InvariantCulture, "Invalid session id"));
                    }

                    // Retrieve values
                    result.Id = reader.GetInt32(reader.GetOrdinal("SessionId"));
                    // ClientId, ModuleId and DateCreated are read with non-nullable getters, so a
                    // session row must have them set. The link columns below are nullable.
                    result.ClientId = reader.GetInt32(reader.GetOrdinal("ClientId"));
                    result.ModuleId = reader.GetInt32(reader.GetOrdinal("ModuleId"));
                    result.CreationDate = reader.GetDateTime(reader.GetOrdinal("DateCreated"));
                    // Each NULL link becomes 0, the no-link marker that the Retrieve helpers and
                    // InsertRecord both use. These locals carry the ids past the reader's using
                    // block.
                    clientPrivateId = GetNullableInt32Value(reader, "ClientPrivateId") ?? 0;
                    remoteControlId = GetNullableInt32Value(reader, "RemoteControlId") ?? 0;
                    fittingLeftId = GetNullableInt32Value(reader, "FittingLeftId") ?? 0;
                    fittingRightId = GetNullableInt32Value(reader, "FittingRightId") ?? 0;
                    audiogramLeftId = GetNullableInt32Value(reader, "AudiogramLeftId") ?? 0;
                    audiogramRightId = GetNullableInt32Value(reader, "AudiogramRightId") ?? 0;
                    selectionLeftId = GetNullableInt32Value(reader, "SelectionLeftId") ?? 0;
                    selectionRightId = GetNullableInt32Value(reader, "SelectionRightId") ?? 0;
                    instrumentLoggingLeftId = GetNullableInt32Value(reader, "InstrumentLoggingLeftId") ?? 0;
                    instrumentLoggingRightId = GetNullableInt32Value(reader, "InstrumentLoggingRightId") ?? 0;
                }

                // Retrieve in separate functions to avoid "Multiple simultaneous reader".
                this.RetrieveClientPrivate(result, clientPrivateId);
                // Each helper either loads the linked record through its own DAO or, for id 0,
                // resets the fields to their empty defaults. In both cases it clears the matching
                // dirty flag, so the returned session starts with no dirty parts.
                this.RetrieveRemoteControl(result, remoteControlId);
                this.RetrieveFitting(result, fittingLeftId, StrictSide.Left);
                this.RetrieveFitting(result, fittingRightId, StrictSide.Right);
                // The audiogram helper writes AudibleContrastThreshold for the whole session, not
                // per side. Because the right side runs second, its value is what remains when it
                // has an audiogram; otherwise the left side's value is kept.
                this.RetrieveAudiogram(result, audiogramLeftId, StrictSide.Left);
                this.RetrieveAudiogram(result, audiogramRightId, StrictSide.Right);
                // Loading a selection also fills InstrumentName and InstrumentSerialNumber for
                // that side from the selection record.
                this.RetrieveSelection(result, selectionLeftId, StrictSide.Left);
                this.RetrieveSelection(result, selectionRightId, StrictSide.Right);
                this.RetrieveInstrumentLogging(result, instrumentLoggingLeftId, StrictSide.Left);
                this.RetrieveInstrumentLogging(result, instrumentLoggingRightId, StrictSide.Right);

                return result;
            }
        }

        /// <summary>
        /// Read all sessions for a client.
        /// </summary>
        /// <param name="clientId">The client's Id</param>
        /// <returns>ISessionList with all sessions for the client, empty list if no sessions are found.</returns>
        public IList<ISession> ReadAllSessions(int clientId)
        {
            // Loads every session fully, in ascending SessionId order: one id query, then one
            // RetrieveRecord per id, each with its own part lookups. A client without sessions
            // gives an empty list.
            return RetrieveSessionIds(clientId).Select(RetrieveRecord).ToList();
        }

        /// <summary>
        /// Retrieve all session IDs.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <returns>List of all session ids.</returns>
        public IList<int> RetrieveSessionIds(int clientId)
        {
            using (DbCommand command = this.connection.CreateCommand())
            {
                // ORDER BY SessionId fixes the ascending order that ReadAllSessions passes on to
                // its callers.
                command.CommandText = "SELECT SessionId FROM Session WHERE ClientId = @clientId ORDER BY SessionId";
                // The client id is bound as its invariant-culture text, so 42 becomes "42"
                // whatever the current culture's number formatting is.
                command.AddParameter("@clientId", clientId.ToString(CultureInfo.InvariantCulture));
                command.Transaction = this.transaction;

                List<int> result = new List<int>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Ordinal 0 is the only selected column, SessionId.
                        result.Add(reader.GetInt32(0));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Retrieve the latest audiogram session for clientId
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <returns>ISession with filled Audiogram data and filled id's</returns>
        public ISession RetrieveLatestAudiogramSession(int clientId)
        {
            // Candidates are sessions that hold an audiogram on either side and have no fitting
            // and no selection on either side; the highest SessionId among them is chosen.
            using (DbCommand command = this.connection.CreateCommand())
            {
                // the narrowing to sessions with no fittings or selection
                // is dubious, 
                command.CommandText = "SELECT MAX(SessionId) " + 
                                      "FROM Session " + 
                                      "WHERE ClientId=@clientId " +
                                      "AND ((AudiogramLeftId IS NOT NULL) OR (AudiogramRightId IS NOT NULL)) " +
                                      "AND FittingLeftId IS NULL " +
                                      "AND FittingRightId IS NULL " +
                                      "AND SelectionLeftId IS NULL " +
                                      "AND SelectionRightId IS NULL";
                command.AddParameter("@clientId", clientId);
                command.Transaction = this.transaction;

                // MAX over no rows still returns one row holding NULL, which arrives as
                // DBNull.Value. That case returns null instead of an empty Session.
                object sessionIdObject = command.ExecuteScalar();

                return sessionIdObject == DBNull.Value ? null 
                    : this.RetrieveRecord(Convert.ToInt32(sessionIdObject));
            }
        }

        /// <summary>
        /// Retrieve all audiograms for clientId
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <returns>ISessions with filled Audiogram data and filled id's</returns>
        public ISession[] RetrieveAllAudiograms(int clientId)
        {
            using (DbCommand command = this.connection.CreateCommand())
            {
                // The inner DISTINCT yields each different pair of left and right audiogram ids
                // across the client's sessions, and each side is then joined to Audiogram. Pairs
                // where neither side resolves to an audiogram are dropped. For example, sessions
                // with pairs (5,6), (5,6) and (5,NULL) give two rows, (5,6) and (5,NULL), so the
                // same audiogram can appear in several results.
                command.CommandText =
                    "SELECT L.AudiogramId, L.Data, L.DateCreated, L.ModuleId, L.AudibleContrastThreshold, " +
                    "       R.AudiogramId, R.Data, R.DateCreated, R.ModuleId, R.AudibleContrastThreshold " +
                    "FROM " +
                    "(SELECT DISTINCT AudiogramLeftId, AudiogramRightId FROM Session WHERE Session.ClientId=@clientId) AS S " +
                    "LEFT OUTER JOIN Audiogram AS L ON L.AudiogramId=S.AudiogramLeftId " +
                    "LEFT OUTER JOIN Audiogram AS R ON R.AudiogramId=S.AudiogramRightId " +
                    "WHERE L.AudiogramId IS NOT NULL OR R.AudiogramId IS NOT NULL";
                command.AddParameter("@clientId", clientId);
                command.Transaction = this.transaction;
                List<ISession> result = new List<ISession>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each result is a new Session that holds only audiogram fields; its Id
                        // and ClientId are left unset.
                        var session = new Session();
                        // Columns are read by position: 0 to 4 are the left audiogram and 5 to 9
                        // the right, in the order of the SELECT list, so that list and these
                        // indexes must change together. A missing side gives id 0, null data,
                        // DateTime.MinValue and module 0.
                        session.AudiogramId.Left = GetNullableInt32Value(reader, 0) ?? 0;
                        session.AudiogramData.Left = GetNullableString(reader, 1);
                        session.AudiogramCreationDate.Left = GetNullableDateTime(reader, 2) ?? DateTime.MinValue;
                        session.AudiogramModuleId.Left = GetNullableInt32Value(reader, 3) ?? 0;
                        session.AudiogramId.Right = GetNullableInt32Value(reader, 5) ?? 0;
                        session.AudiogramData.Right = GetNullableString(reader, 6);
                        session.AudiogramCreationDate.Right = GetNullableDateTime(reader, 7) ?? DateTime.MinValue;
                        session.AudiogramModuleId.Right = GetNullableInt32Value(reader, 8) ?? 0;
                        // The session holds a single threshold: the left audiogram's value when
                        // present, otherwise the right's, otherwise null.
                        session.AudibleContrastThreshold =
                            GetNullableDouble(reader, 4) ?? GetNullableDouble(reader, 9);
                        result.Add(session);
                    }
                }

                // An empty array is returned when no session of the client references an existing
                // audiogram.
                return result.ToArray();
            }
        }

        /// <summary>
        /// Retrieve the latest sessions for a client profile
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <param name="formatVersion">Format version the chosen session must match (optional)</param>
        /// <returns>ISession</returns>
        public ISession RetrieveLatestClientProfileSession(int clientId, int? formatVersion = null)
        {
            using (DbCommand command = this.connection.CreateCommand())
            {
                // Without a format version, the highest SessionId linked to any client private
                // record is chosen. With one, only sessions whose ClientPrivate row has
                // DATAFORMATVERSION equal to it qualify, so a newer session with another format is
                // skipped.
                command.CommandText = formatVersion == null ?
                    "SELECT MAX(SessionId) FROM Session WHERE ClientId=@clientId AND ClientPrivateId IS NOT NULL" :
                    "SELECT MAX(SessionId) FROM Session WHERE ClientId=@clientId AND (ClientPrivateId IN (SELECT ClientPrivateId FROM ClientPrivate WHERE DATAFORMATVERSION = @format))";
                command.AddParameter("@clientId", clientId);
                // @format is bound only when the second query text, which references it, is in
                // use.
                if (formatVersion != null)
                {
                    command.AddParameter("@format", formatVersion);
                }
                command.Transaction = this.transaction;

                object sessionIdObject = command.ExecuteScalar();

                // A NULL from MAX means no qualifying session and returns null. Otherwise the full
                // session is loaded with all its parts.
                return sessionIdObject == DBNull.Value ? null : this.RetrieveRecord(Convert.ToInt32(sessionIdObject));
            }
        }
        #endregion

        /// <summary>
        /// Retrieve last Session record id for the client.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <returns>Session record ID, 0 if none available.</returns>
        private int RetrieveLastRecordId(int clientId)
        {
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                // MAX(SessionId) returns one row even when the client has no sessions.
                command.CommandText = "SELECT MAX(SessionId) FROM Session WHERE ClientId=@clientId";
                command.AddParameter("@clientId", clientId);
                command.Transaction = this.transaction;

                object sessionIdObject = command.ExecuteScalar();

                // The NULL from an empty MAX is turned into 0, which callers treat as no session,
                // since ids below 1 are rejected everywhere else in this class.
                return (sessionIdObject == DBNull.Value) ? 0 : Convert.ToInt32(sessionIdObject);
            }
        }

        /// <summary>
        /// Retrieve last Session with Selections for the client. Returns 0 if none available.
        /// </summary>
        /// <param name="clientId">Client ID to be referenced.</param>
        /// <param name="manufacturerId"> Pass a valid manufactuerer or -1 (default) to ignore manufacturer</param>
        /// <returns>Last session record with selection, 0 if none available</returns>
        public int RetrieveLastFittingRecordId(int clientId, int manufacturerId = -1)
        {
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }

            using (DbCommand command = this.connection.CreateCommand())
            {
                if (manufacturerId < 0)
                {
                    //No OAS specific sessions need to be excluded
                    command.CommandText = "SELECT MAX(SessionId) FROM Session WHERE ClientId=@clientId  AND ((SelectionLeftId IS NOT NULL) OR (SelectionRightId IS NOT NULL))";
                }
                else
                {
                    // The module fragment begins with AND, so it fits between the ClientId
                    // condition and the selection condition. For supported ids 2 and 4, the WHERE
                    // reads ClientId=@clientId AND ModuleId IN (2,4) AND the selection condition.
                    command.CommandText = "SELECT MAX(SessionId) FROM Session WHERE ClientId=@clientId " + GetModuleIdListForQuery(manufacturerId) + " AND ((SelectionLeftId IS NOT NULL) OR (SelectionRightId IS NOT NULL))";
                }

                command.AddParameter("@clientId", clientId);
                command.Transaction = this.transaction;

                object sessionIdObject = command.ExecuteScalar();

                // As with RetrieveLastRecordId, a NULL MAX becomes 0, which
                // RetrieveLastFittingRecord turns into a new Session carrying only ClientId.
                return (sessionIdObject == DBNull.Value) ? 0 : Convert.ToInt32(sessionIdObject);
            }
        }

        /// <summary>
        /// Retrieve fitting and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">Fitting ID.</param>
        /// <param name="side">The side this applies to.</param>
        private void RetrieveFitting(ISession result, int id, StrictSide side)
        {
            // A non-zero id loads the data, creation date, description and format version for this
            // side from FittingDAO. An id of 0 resets them to null and DateTime.MinValue, so no
            // earlier value survives on that side.
            if (id != 0)
            {
                // Each call creates a new FittingDAO on the shared connection, transaction and
                // compression handler, so the read joins the same transaction.
                FittingDAO fittingDao = new FittingDAO(this.connection, this.transaction, this.compressionHandler);
                string fittingData;
                DateTime fittingDate;
                string description;
                int? dataFormatVersion;
                fittingDao.RetrieveRecord(id, out fittingData, out fittingDate, out description, out dataFormatVersion);
                result.FittingId[side] = id;
                result.FittingData[side] = fittingData;
                result.FittingCreationDate[side] = fittingDate;
                result.FittingDescription[side] = description;
                result.FittingDataFormatVersion[side] = dataFormatVersion;
            }
            else
            {
                result.FittingId[side] = 0;
                result.FittingData[side] = null;
                result.FittingCreationDate[side] = DateTime.MinValue;
                result.FittingDescription[side] = null;
                result.FittingDataFormatVersion[side] = null;
            }
            // Cleared in both branches, because the loaded or emptied side now matches the stored
            // state.
            result.IsFittingDirty[side] = false;
        }

        /// <summary>
        /// Retrieve audiogram and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">Audiogram ID.</param>
        /// <param name="side">The side this applies to.</param>
        private void RetrieveAudiogram(ISession result, int id, StrictSide side)
        {
            if (id != 0)
            {
                result.AudiogramId[side] = id;
                // The AudiogramDAO is built from the connection and transaction only.
                AudiogramDAO audiogramDao = new AudiogramDAO(this.connection, this.transaction);
                string data;
                DateTime desc;
                int? dataFormatVersion;
                int moduleId;
                double? audibleContrastThreshold;
                audiogramDao.RetrieveRecord(id, out data, out desc, out moduleId, out dataFormatVersion, out audibleContrastThreshold);
                result.AudiogramData[side] = data;
                result.AudiogramDataFormatVersion[side] = dataFormatVersion;
                result.AudiogramCreationDate[side] = desc;
                result.AudiogramModuleId[side] = moduleId;
                // The shared threshold is overwritten by whichever side with an audiogram loads
                // last. Worked case from RetrieveRecord: a left audiogram with 12.5 and a right
                // audiogram with a null threshold leave null, because the right side runs second.
                result.AudibleContrastThreshold = audibleContrastThreshold;
            }
            else
            {
                result.AudiogramId[side] = 0;
                result.AudiogramData[side] = null;
                result.AudiogramDataFormatVersion[side] = null;
                result.AudiogramCreationDate[side] = DateTime.MinValue;
                result.AudiogramModuleId[side] = 0;
                // Loading a side with no audiogram clears the shared threshold only when the
                // other side has no audiogram either.
                if (result.AudiogramId[side == StrictSide.Left ? StrictSide.Right : StrictSide.Left] == 0)
                {
                    // Worked cases: left id 4 with threshold 12.5 and right id 0 keeps 12.5 when
                    // the right side is processed; both ids 0 set the threshold to null.
                    result.AudibleContrastThreshold = null;
                }
            }
            result.IsAudiogramDirty[side] = false;
        }

        /// <summary>
        /// Retrieve selection and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">Selection ID.</param>
        /// <param name="side">The side this applies to.</param>
        private void RetrieveSelection(ISession result, int id, StrictSide side)
        {
            // For a non-zero id, the selection's data, date, description and format version, plus
            // the instrument name and serial number, are copied for this side.
            if (id != 0)
            {
                result.SelectionId[side] = id;
                SelectionDAO fittingDao = new SelectionDAO(this.connection, this.transaction, this.compressionHandler);
                string data;
                DateTime date;
                string description;
                int? dataFormatVersion;
                string instrumentName, instrumentSerialNumber;
                fittingDao.RetrieveRecord(id, out data, out date, out description, out dataFormatVersion, out instrumentName, out instrumentSerialNumber);
                result.SelectionData[side] = data;
                result.SelectionCreationDate[side] = date;
                result.SelectionDescription[side] = description;
                result.SelectionDataFormatVersion[side] = dataFormatVersion;
                result.InstrumentName[side] = instrumentName;
                result.InstrumentSerialNumber[side] = instrumentSerialNumber;
            }
            else
            {
                // An id of 0 clears the instrument name and serial as well, so a side without a
                // selection shows no instrument.
                result.SelectionId[side] = 0;
                result.SelectionData[side] = null;
                result.SelectionCreationDate[side] = DateTime.MinValue;
                result.SelectionDescription[side] = null;
                result.SelectionDataFormatVersion[side] = null;
                result.InstrumentName[side] = null;
                result.InstrumentSerialNumber[side] = null;
            }
            // Cleared in both branches, so the side counts as unchanged after loading.
            result.IsSelectionDirty[side] = false;
        }

        /// <summary>
        /// Retrieve instrument logging for one side and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">Instrument logging ID.</param>
        /// <param name="side">The side this applies to.</param>
        private void RetrieveInstrumentLogging(ISession result, int id, StrictSide side)
        {
            if (id != 0)
            {
                result.InstrumentLoggingId[side] = id;
                InstrumentLoggingDAO instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, this.transaction, this.compressionHandler);
                // InstrumentLoggingDAO returns a record object instead of out parameters; its
                // Data, DateCreated, Description and DataFormatVersion are copied for this side.
                IInstrumentLogging record = instrumentLoggingDao.RetrieveRecord(id);
                result.InstrumentLoggingData[side] = record.Data;
                result.InstrumentLoggingCreationDate[side] = record.DateCreated;
                result.InstrumentLoggingDescription[side] = record.Description;
                result.InstrumentLoggingDataFormatVersion[side] = record.DataFormatVersion;
            }
            else
            {
                result.InstrumentLoggingId[side] = 0;
                result.InstrumentLoggingData[side] = null;
                result.InstrumentLoggingCreationDate[side] = DateTime.MinValue;
                result.InstrumentLoggingDescription[side] = null;
                result.InstrumentLoggingDataFormatVersion[side] = null;
            }
            // Cleared in both branches, like the other per-side dirty flags.
            result.IsInstrumentLoggingDirty[side] = false;
        }

        /// <summary>
        /// Retrieve ClientPrivate and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">ClientPrivate ID.</param>
        private void RetrieveClientPrivate(ISession result, int id)
        {
            // ClientPrivate and RemoteControl are single links per session, not per side, so these
            // helpers write non-indexed properties.
            if (id != 0)
            {
                result.ClientPrivateId = id;
                ClientPrivateDAO clientPrivateDao = new ClientPrivateDAO(this.connection, this.transaction, this.compressionHandler);
                string data;
                DateTime date;
                string description;
                int? dataFormatVersion;
                // The id just stored on result is the one passed to the DAO.
                clientPrivateDao.RetrieveRecord(result.ClientPrivateId, out data, out date, out description, out dataFormatVersion);
                result.ClientPrivateData = data;
                result.ClientPrivateCreationDate = date;
                result.ClientPrivateDescription = description;
                result.ClientPrivateDataFormatVersion = dataFormatVersion;
            }
            else
            {
                result.ClientPrivateId = 0;
                result.ClientPrivateData = null;
                result.ClientPrivateCreationDate = DateTime.MinValue;
                result.ClientPrivateDescription = null;
                result.ClientPrivateDataFormatVersion = null;
            }
            // Cleared in both branches, so the client private part counts as unchanged after
            // loading.
            result.IsClientPrivateDirty = false;
        }

        /// <summary>
        /// Retrieve RemoteControl and store result in class instance.
        /// </summary>
        /// <param name="result">result to store</param>
        /// <param name="id">clientRemoteControlId ID.</param>
        private void RetrieveRemoteControl(ISession result, int id)
        {
            if (id != 0)
            {
                result.RemoteControlId = id;
                RemoteControlDAO remoteControlDao = new RemoteControlDAO(this.connection, this.transaction, this.compressionHandler);
                string data, name, serialNumber;
                DateTime date;
                string description;
                int? dataFormatVersion;
                remoteControlDao.RetrieveRecord(result.RemoteControlId, out data, out date, out description, out dataFormatVersion, out name, out serialNumber);
                result.RemoteControlData = data;
                result.RemoteControlCreationDate = date;
                result.RemoteControlDescription = description;
                result.RemoteControlDataFormatVersion = dataFormatVersion;
                // The name and serial number from the remote control record fill the same
                // properties that the session summaries read from the RemoteControl join.
                result.RemoteControlName = name;
                result.RemoteControlSerialNumber = serialNumber;
            }
            else
            {
                result.RemoteControlId = 0;
                result.RemoteControlData = null;
                result.RemoteControlCreationDate = DateTime.MinValue;
                result.RemoteControlDescription = null;
                result.RemoteControlDataFormatVersion = null;
                result.RemoteControlName = null;
                result.RemoteControlSerialNumber = null;
            }
            // Cleared in both branches, like the other part dirty flags.
            result.IsRemoteControlDirty = false;
        }

        /// <summary>
        /// Remove Session record.
        /// </summary>
        /// <param name="sessionId">Session Id to be removed.</param>
        public void RemoveSessionRecords(int sessionId)
        {
            // A positive id with no matching session is not an error: the temporary table stays
            // empty and every delete affects nothing.
            if (sessionId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter sessionId has the illegal value of {0}", sessionId), "sessionId");
            }

            // Runs as one batch on the DAO's transaction. The session row is copied into a
            // temporary table and deleted from Session. Each linked record is then deleted only if
            // no remaining session still references it, and finally the temporary table is
            // dropped.
            new Batch
            {
                // The part deletes run after the Session delete, so their NOT EXISTS checks no
                // longer see the session being removed; run first, every part would still look
                // referenced and none would be deleted. SELECT * fills columns by position, so the
                // temporary table's column list must follow the Session table's column order. A
                // NULL link in the copy matches no part, so that part type is left alone.
                Commands = new List<BatchCommand>
                {
                    new BatchCommand("CREATE TABLE [SessionToDeleteTemp] (" +
                        "[SessionId] int NOT NULL, " +
                        "[UserSettingId] int NULL, " +
                        "[ClientId] int NOT NULL, " +
                        "[ClientPrivateId] int NULL, " +
                        "[FittingLeftId] int NULL, " +
                        "[FittingRightId] int NULL, " +
                        "[AudiogramLeftId] int NULL, " +
                        "[AudiogramRightId] int NULL, " +
                        "[SelectionLeftId] int NULL, " +
                        "[SelectionRightId] int NULL, " +
                        "[RemoteControlId] int NULL, " +
                        "[DateCreated] datetime NULL, " +
                        "[ModuleId] int NULL, " +
                        "[InstrumentLoggingLeftId] int NULL, " +
                        "[InstrumentLoggingRightId] int NULL)"),
                    new BatchCommand("INSERT INTO SessionToDeleteTemp SELECT * FROM Session WHERE SessionId = @sessionId")
                        .AddParameter("@sessionId", sessionId),
                    new BatchCommand("DELETE FROM Session WHERE SessionId IN (SELECT SessionId FROM SessionToDeleteTemp)"),
                    new BatchCommand("DELETE FROM ClientPrivate WHERE ClientPrivateId IN (SELECT ClientPrivateId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE ClientPrivateId IN (SELECT ClientPrivateId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DELETE FROM Fitting WHERE FittingId IN (SELECT FittingLeftId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE FittingLeftId IN (SELECT FittingLeftId FROM SessionToDeleteTemp) )"), 
                    new BatchCommand("DELETE FROM Fitting WHERE FittingId IN (SELECT FittingRightId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE FittingRightId IN (SELECT FittingRightId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DELETE FROM Audiogram WHERE AudiogramId IN (SELECT AudiogramLeftId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE AudiogramLeftId IN (SELECT AudiogramLeftId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DELETE FROM Audiogram WHERE AudiogramId IN (SELECT AudiogramRightId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE AudiogramRightId IN (SELECT AudiogramRightId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DELETE FROM Selection WHERE SelectionId IN (SELECT SelectionLeftId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE SelectionLeftId IN (SELECT SelectionLeftId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DELETE FROM Selection WHERE SelectionId IN (SELECT SelectionRightId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE SelectionRightId IN (SELECT SelectionRightId FROM SessionToDeleteTemp) )"),
                    new BatchCommand(@"DELETE FROM InstrumentLogging WHERE InstrumentLoggingId IN (SELECT InstrumentLoggingLeftId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE InstrumentLoggingLeftId IN (SELECT InstrumentLoggingLeftId FROM SessionToDeleteTemp) )"),
                    new BatchCommand(@"DELETE FROM InstrumentLogging WHERE InstrumentLoggingId IN (SELECT InstrumentLoggingRightId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE InstrumentLoggingRightId IN (SELECT InstrumentLoggingRightId FROM SessionToDeleteTemp) )"),
                    new BatchCommand(@"DELETE FROM RemoteControl WHERE RemoteControlId IN (SELECT RemoteControlId FROM SessionToDeleteTemp) AND NOT EXISTS( SELECT * FROM SESSION WHERE RemoteControlId IN (SELECT RemoteControlId FROM SessionToDeleteTemp) )"),
                    new BatchCommand("DROP TABLE SessionToDeleteTemp")
                }
            }.Execute(this.Transaction);
        }

        #region LookupHashtable


        /// <summary>
        /// Static and shared by all instances. It is null until the first
        /// RetrieveClientsAndLastSessionSummary call and is replaced by each later one. It maps a
        /// client id to whether that client had any selection session of any manufacturer.
        /// </summary>
        private static Dictionary<int, bool> clientSessions;

        /// <summary>
        /// Returns a bool for the selected clientId indicating that the client has at least one session with selections on record,
        /// regardless of the manufacturer.
        /// Note: This uses a special cache that will throw if you try to use it outside of RetrieveClientsAndLastSessionSummary.
        /// </summary>
        public static bool HasLastFittingSession(int clientId)
        {
            if (clientId < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter clientId has the illegal value of {0}", clientId));
            }
            // A client id absent from the last read, such as one created afterwards, makes the
            // dictionary indexer throw KeyNotFoundException. Calling this before any read
            // dereferences a null dictionary and throws NullReferenceException.
            return clientSessions[clientId];
        }

        #endregion LookupHashtable
    }
}
