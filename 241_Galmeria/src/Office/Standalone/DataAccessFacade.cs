namespace Galmeria.Office.Standalone
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using System.Globalization;
    // using Galmeria.Office.DataProvider.Interfaces;
    using Galmeria.Phoenix.ApplicationService.LoggingService;

    using OasConnectionStatus = Galmeria.Office.DataProvider.OasConnectionStatus;
    using StrictSide = Galmeria.Office.DataProvider.StrictSide;

    /// <summary>
    /// The data access facade.
    /// </summary>
    public sealed class DataAccessFacade : IDataAccess, IDisposable
    {
        // The logging.
        private readonly ILogging logging;

        // The connection.
        private DbConnection connection;

        // The active session.
        private ISession activeSession;

        // Version number for the database required by the current OAP.
        private int supportedDatabaseVersionMajor;
        private int supportedDatabaseVersionMinor;

        // Compression handler
        private CompressionHandler compressionHandler;

        private int manufacturerId;

        /// <summary>
        /// Gets the key name of the identifier entry in the meta information table.
        /// </summary>
        private static string DatabaseKeyName => "database_id";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAccessFacade"/> class.
        /// </summary>
        /// <param name="log">
        /// The logging.
        /// </param>
        public DataAccessFacade(ILogging log)
        {
            this.logging = log;
            // The supported version is read from the embedded resource at construction. A missing
            // resource or a missing attribute throws from the constructor, outside Initialize's
            // catch.
            this.GetSupportedVersion();
        }

        /// <summary>
        /// Gets or sets the active session.
        /// </summary>
        public ISession ActiveSession
        {
            get => this.activeSession;

            set => this.activeSession = value;
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        public DbConnection Connection => connection;

        /// <summary>
        /// Gets the active user id.
        /// </summary>
        public int ActiveUserId { get; private set; }

        /// <summary>
        /// Initializes database.
        /// </summary>
        /// <param name="databaseConnectionInfo">
        /// The database connection info.
        /// </param>
        /// <param name="userName">
        /// Name of the user.
        /// </param>
        /// <param name="majorAppVersion"> Major value for the version of the application </param>
        /// <param name="minorAppVersion"> Minor value for the version of the application </param>
        /// <param name="moduleId"> Identifier for the type of hypercom module used </param>
        /// <param name="doCompress">
        /// The do compress.
        /// </param>
        /// <returns>
        /// The <see cref="OasConnectionStatus"/>.
        /// </returns>
        public OasConnectionStatus Initialize(string databaseConnectionInfo, string userName, int majorAppVersion, int minorAppVersion, int moduleId, bool doCompress = true)
        {
            var connectionString = this.GetConnectionString(databaseConnectionInfo);

            try
            {
                // The application version is set before the database is opened. SaveClient later
                // stamps it on every client it writes.
                ApplicationVersion.Initialize(majorAppVersion, minorAppVersion);

                // The manufacturer id is the upper 16 bits of the module id. For example,
                // 0x00030005 >> 16 gives 3. It is passed to the session queries that look up last
                // fittings and summaries.
                this.manufacturerId = moduleId >> 16;

                // Any exception from opening, validating or upgrading ends up in the catch below.
                // Initialize reports a failure as a status value and never throws it.
                this.DoInitialize(connectionString, userName, moduleId, doCompress);
                return OasConnectionStatus.ModuleConnected;
            }
            catch (Exception exception)
            {
                // Only closes the connection and keeps the object. A later Initialize disposes it
                // in DoInitialize before it opens a new one.
                this.connection?.Close();

                this.logging.Error("Error connecting to database ", exception.Message);
                return OasConnectionStatus.ConnectionFailed;
            }
        }

        private string GetConnectionString(string dataSource)
        {
            // The builder formats the data source as a proper connection-string value, so paths
            // containing separators or quotes are escaped.
            var builder = new SQLiteConnectionStringBuilder()
            {
                DataSource = dataSource,
            };
            return builder.ToString();
        }

        /// <summary>
        /// The is supported database version.
        /// </summary>
        /// <param name="version">
        /// The version being checked.
        /// </param>
        /// <param name="supportedVersion">
        /// The supported version.
        /// </param>
        /// <returns>
        /// True if it is the supported database version; False otherwise.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If the version number is in an incorrect format (from GetSupportedVersion).
        /// </exception>
        private static bool IsSupportedDatabaseVersion(string version, string supportedVersion)
        {
            // Is provided version number in a correct format?
            if (version.Split('.').Length != 2)
            {
                // The stored version must contain exactly one dot. For example "3" or "3.1.2"
                // throws before any upgrade is attempted.
                throw new InvalidOperationException("Database version number in incorrect format");
            }

            // This is an exact string comparison. Any difference at all, including an older or a
            // newer stored version, leads to DoUpgrade.
            return supportedVersion.Equals(version);
        }

        /// <summary>
        /// The get supported version.
        /// </summary>
        /// <exception cref="StandAloneDaoException">
        /// If resource DBVersion.xml or the version number was not found in file.
        /// </exception>
        private void GetSupportedVersion()
        {
            // Takes the first manifest resource whose name contains "DBVersion.xml". The match is
            // ordinal and case-sensitive, so a resource with different casing is not found.
            var resourceName = typeof(DataAccessFacade).Assembly.GetManifestResourceNames().FirstOrDefault(name => name.Contains("DBVersion.xml"));

            if (resourceName == null)
            {
                throw new StandAloneDaoException("Resource DBVersion.xml not found");
            }

            string minorVersion = null;
            string majorVersion = null;

            using (var stream = typeof(DataAccessFacade).Assembly.GetManifestResourceStream(resourceName))
            {
                var document = XDocument.Load(stream);
                if (document != null)
                {
                    var element = document.Element("DBVersion");
                    if (element != null)
                    {
                        var attribute = element.Attribute("minorVersion");
                        minorVersion = attribute != null ? attribute.Value : null;

                        attribute = element.Attribute("majorVersion");
                        majorVersion = attribute?.Value;
                    }
                }
            }

            // Both attributes must be present. A DBVersion element with only one of them is
            // rejected the same way as a missing file.
            if (minorVersion == null || majorVersion == null)
            {
                throw new StandAloneDaoException("Database version number not found in DBVersion.xml");
            }

            // Convert.ToInt32 throws FormatException for non-numeric attribute text, so a
            // malformed resource also fails the constructor.
            this.supportedDatabaseVersionMajor = Convert.ToInt32(majorVersion, NumberFormatInfo.InvariantInfo);
            this.supportedDatabaseVersionMinor = Convert.ToInt32(minorVersion, NumberFormatInfo.InvariantInfo);
        }

        private void DoInitialize(string databaseConnectionInfo, string userName, int moduleId, bool doCompress)
        {
            try
            {
                // Releases any connection left over from an earlier Initialize before it is
                // replaced, so repeated calls do not keep the old handle open.
                this.connection?.Dispose();
                this.connection = new SQLiteConnection(databaseConnectionInfo);
                this.connection.Open();

                // Initialize and Validate meta information table
                var metaDao = new MetaInformationDAO(this.connection, null);
                // The meta information table is validated first because the version and the client
                // number counters are read from it.
                ValidateDao(metaDao);

                // Check if database version number is supported
                var version = metaDao.GetValueFromKey("version");
                // The supported version is built as "major.minor". With 3 and 12 this gives
                // "3.12". It is compared as text, so a stored "03.12" would not count as equal and
                // would go down the upgrade path.
                var supportedDatabaseVersion = this.supportedDatabaseVersionMajor + "." + this.supportedDatabaseVersionMinor;

                // Upgrade db if needed
                if (!IsSupportedDatabaseVersion(version, supportedDatabaseVersion))
                {
                    // The upgrade runs before the data tables are validated, so ValidateDao checks
                    // the upgraded schema and not the old one.
                    var upgradeManager = new DbUpgradeManager(this.logging);
                    upgradeManager.DoUpgrade(version, supportedDatabaseVersion, this.connection);
                }

                // Init CompressionHandler!
                if (doCompress)
                {
                    // The same handler instance is shared by every DAO created later. Whether
                    // stored data is compressed therefore depends on the doCompress value of the
                    // last Initialize.
                    this.compressionHandler = new CompressionHandler(CompressionFormat.GZip);
                }
                else
                {
                    this.compressionHandler = new CompressionHandler(CompressionFormat.None);
                }

                // Initialize and Validate data tables
                var settingsDao = new UserSettingsDAO(this.connection, null);
                var daoList = new List<BaseDAO>
                                  {
                                      new FittingDAO(this.connection, null, this.compressionHandler),
                                      new AudiogramDAO(this.connection, null),
                                      new SelectionDAO(this.connection, null, this.compressionHandler),
                                      new InstrumentLoggingDAO(this.connection, null, this.compressionHandler),
                                      new ClientDAO(this.connection, null),
                                      new ClientPrivateDAO(this.connection, null, this.compressionHandler),
                                      settingsDao,
                                      new ActivityLoggingDAO(this.connection, null),
                                      new SessionDAO(this.connection, null, this.compressionHandler),
                                      new InSituRECDMeasurementDao(this.connection, null, this.compressionHandler),
                                      new RemoteControlDAO(this.connection, null, this.compressionHandler)
                                  };
                // Each DAO's table must exist and be valid. The first failure throws
                // StandAloneDaoException, and Initialize turns that into ConnectionFailed.
                daoList.ForEach(ValidateDao);

                // ActiveUserId is set only after all tables passed validation. The value comes
                // from the user settings record created for this user and module.
                this.ActiveUserId = settingsDao.CreateRecord(userName, moduleId);
            }
            catch (DbException exception)
            {
                this.logging.Error("Exception thrown in DataAccessFacade in DoInitialize: " + exception.Message);
                // Only DbException is logged and wrapped here. Other exceptions, such as the
                // version format error, reach Initialize unchanged.
                throw new StandAloneDaoException(exception.Message, exception);
            }
        }

        private void EnsureDatabaseIdIsPresent(MetaInformationDAO metaDao)
        {
            string existingIdAsString;
            if (metaDao.TryGetValueFromKey(DatabaseKeyName, out existingIdAsString))
            {
                return;
            }

            var id = Guid.NewGuid();
            var idAsString = id.ToString();
            metaDao.AddKeyWithValue(DatabaseKeyName, idAsString);
        }

        /// <summary>
        /// A table is first checked for existence and then for validity. Each failure carries the
        /// DAO type name in its message.
        /// </summary>
        private static void ValidateDao(BaseDAO dao)
        {
            if (!dao.TableExist())
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Table doesn't exist in database: {0}", dao.GetType().Name),
                    StandAloneErrorType.Failed);
            }

            if (!dao.TableValid())
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Invalid table detected: {0}", dao.GetType().Name),
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Finds the next Noah Prefix to be used for the database
        /// </summary>
        /// <returns>
        /// A prefix to be used by the next database
        /// <returns/>
        public string FindNextNoahPrefix()
        {
            CheckConnection();
            var clientDao = new ClientDAO(this.connection, null);
            return clientDao.FindNextNoahPrefix();
        }

        /// <summary>
        /// Save data into database
        /// </summary>
        /// <param name="userName">
        /// </param>
        /// <param name="moduleId"></param>
        /// <returns>
        /// The <see cref="int"/> id that has been created for the user.
        /// </returns>
        public int CreateUser(string userName, int moduleId)
        {
            this.CheckConnection();
            var settingsDao = new UserSettingsDAO(this.connection, null);
            return settingsDao.CreateRecord(userName, moduleId);
        }

        /// <summary>
        /// Reads all user ids
        /// </summary>
        /// <param name="moduleId"> </param>
        /// <returns>
        /// IEnumerable of user ids
        /// </returns>
        public IList<int> ReadAllUserIds(int moduleId)
        {
            this.CheckConnection();
            var settingsDao = new UserSettingsDAO(this.connection, null);
            return settingsDao.RetrieveUserIds(moduleId);
        }

        /// <summary>
        /// Number of logged activities.
        /// </summary>
        /// <returns>
        /// The number of logged activities
        /// </returns>
        public int NumberOfLoggedActivities()
        {
            try
            {
                this.CheckConnection();
                var activityDao = new ActivityLoggingDAO(this.connection, null);
                return activityDao.GetNumberOfRecords();
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading number of records on the activity log table for userId '{0}'.", this.ActiveUserId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        public void LogActivity(ActivityLoggingRecord activityLoggingRecord)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var activityLoggingDAO = new ActivityLoggingDAO(this.connection, transaction);
                    // A negative Id marks a new activity record. Any other Id updates the existing
                    // row.
                    if (activityLoggingRecord.Id < 0)
                    {
                        activityLoggingDAO.CreateRecord(activityLoggingRecord);
                    }
                    else
                    {
                        activityLoggingDAO.UpdateRecord(activityLoggingRecord);
                    }

                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error writing Activity Log for userId '{0}'.", this.ActiveUserId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the entire activity log
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/> of the activity log records.
        /// </returns>
        public IEnumerable<ActivityLoggingRecord> RetrieveActivityLog()
        {
            try
            {
                this.CheckConnection();
                var activityLoggingDAO = new ActivityLoggingDAO(this.connection, null);
                return activityLoggingDAO.RetrieveAllLoggings();
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading Activity Log for userId '{0}'.", this.ActiveUserId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves all of the activity log for a given clientID
        /// </summary>
        /// <param name="clientId"> The User Id used when the log was created </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IEnumerable<ActivityLoggingRecord> RetrieveActivityLog(int clientId)
        {
            try
            {
                this.CheckConnection();
                var activityLoggingDAO = new ActivityLoggingDAO(this.connection, null);
                return activityLoggingDAO.RetrieveLoggingsForClientID(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading Activity Log for userId '{0}'.", this.ActiveUserId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Reads user data for the active user.
        /// </summary>
        /// <returns>
        /// The <see cref="IStandaloneUser"/>.
        /// </returns>
        public IStandaloneUser ReadUserData()
        {
            return this.ReadUserData(this.ActiveUserId);
        }

        /// <summary>
        /// Reads user data.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <returns>
        /// The <see cref="IStandaloneUser"/>.
        /// </returns>
        public IStandaloneUser ReadUserData(int userId)
        {
            try
            {
                this.CheckConnection();
                var settingsDao = new UserSettingsDAO(this.connection, null);
                return settingsDao.RetrieveUserUser(userId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading Usersettings for userId '{0}'.", userId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Writes user preferences.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// Returns {@code true} if saving the preferences was successful. Otherwise {@code false}.
        /// </returns>
        public bool WriteUserPreferences(int userId, string data)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var settingsDao = new UserSettingsDAO(this.connection, transaction);
                    settingsDao.UpdateRecord(userId, data, null);
                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error writing Userinfo for userId '{0}'.", userId),
                    exception,
                    StandAloneErrorType.Failed);
            }

            // Reaching this line means the commit succeeded. Any failure throws instead of
            // returning false.
            return true;
        }

        /// <summary>
        /// Retrieves the fitting dates for all past fittings for a certain client and ear side
        /// </summary>
        /// <param name="clientId">
        /// The client ID
        /// </param>
        /// <param name="earSide">
        /// The ear side of the fittings.
        /// </param>
        /// <returns>
        /// The dates of the previous fittings.
        /// </returns>
        public IList<DateTime> RetrieveAllFittingDates(int clientId, StrictSide earSide)
        {
            try
            {
                this.CheckConnection();
                var fittingDao = new FittingDAO(this.connection, null, this.compressionHandler);
                return fittingDao.RetrieveFittingDates(clientId, earSide);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading {0} fitting dates for clientId '{1}'.", earSide, clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the fitting data for a specific date
        /// </summary>
        /// <param name="clientId">
        /// The client id for fittingdata.
        /// </param>
        /// <param name="earSide">
        /// The ear side of the requested fitting.
        /// </param>
        /// <param name="fittingDate">
        /// The date of the fitting.
        /// </param>
        /// <returns>
        /// The previously compressed fitting data.
        /// </returns>
        public string RetrieveSpecificFitting(int clientId, StrictSide earSide, DateTime fittingDate)
        {
            // StrictSide is a reference type here, so a null side is rejected before any query is
            // made.
            if (earSide == null)
            {
                throw new ArgumentNullException("earSide");
            }

            try
            {
                this.CheckConnection();
                var fittingDao = new FittingDAO(this.connection, null, this.compressionHandler);
                string data;
                string description;
                int? formatVersion;
                fittingDao.RetrieveSpecificFitting(clientId, earSide, fittingDate, out data, out description, out formatVersion);
                return data;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Error reading {0} fitting of date {1} for clientId '{2}'",
                        earSide,
                        fittingDate.ToString(CultureInfo.InvariantCulture),
                        clientId), 
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the selection data for a specific date
        /// </summary>
        /// <param name="clientId">
        /// The client id for selectiondata.
        /// </param>
        /// <param name="earSide">
        /// The ear side of the requested selection.
        /// </param>
        /// <param name="selectionDate">
        /// The date of the selection.
        /// </param>
        /// <returns>
        /// The previously compressed selection data.
        /// </returns>
        public string RetrieveSpecificSelection(int clientId, StrictSide earSide, DateTime selectionDate)
        {
            if (earSide == null)
            {
                throw new ArgumentNullException("earSide");
            }

            try
            {
                this.CheckConnection();
                var selectionDao = new SelectionDAO(this.connection, null, this.compressionHandler);
                string data;
                string description;
                int? formatVersion;
                string instrumentName;
                string instrumentSerialNumber;
                selectionDao.RetrieveSpecificSelection(clientId, earSide, selectionDate, out data, out description, out formatVersion, out instrumentName, out instrumentSerialNumber);
                return data;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Error reading {0} selection of date {1} for clientId '{2}'",
                        earSide,
                        selectionDate.ToString(CultureInfo.InvariantCulture),
                        clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Removes all data associated with a session. 
        /// </summary>
        /// <param name="sessionId">ID of the session to be removed</param>
        public void RemoveSession(int sessionId)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var sessionDao = new SessionDAO(this.connection, transaction, this.compressionHandler);
                    sessionDao.RemoveSessionRecords(sessionId);

                    transaction.Commit();

                    // The active session is cleared only after the commit succeeded, and only if
                    // it is the session that was removed.
                    if (this.activeSession != null && this.activeSession.Id == sessionId)
                    {
                        this.activeSession = null;
                    }
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error removing session with Id '{0}'.", sessionId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieve last session summary for a specific client.
        /// </summary>
        /// <param name="clientId">Client id</param>
        /// <returns>Session summary for last session, if client has any session otherwise null.</returns>
        public IStandaloneSessionSummary RetrieveLastSessionSummary(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                return sessionDao.RetrieveLastSessionSummary(clientId, this.manufacturerId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error retrieving all client ids", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves all clients from the database
        /// </summary>
        /// <returns>
        /// List of all client ids on success.
        /// </returns>
        public IList<IStandAloneClient> RetrieveAllClients()
        {
            try
            {
                this.CheckConnection();
                var clientDao = new ClientDAO(this.connection, null);
                return clientDao.RetrieveAllRecords();
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error retrieving all client records", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the ids of all clients in the database.
        /// </summary>
        public IList<int> RetrieveAllClientIds()
        {
            try
            {
                this.CheckConnection();
                var clientDao = new ClientDAO(this.connection, null);
                return clientDao.RetrieveAllClientIds();
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error retrieving all client ids", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Reads client data for a specific client.
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// The <see cref="IStandAloneClient"/> for the client.
        /// </returns>
        /// <exception cref="StandAloneDaoException"> If the client ID was not found</exception>
        public IStandAloneClient ReadClient(int clientId)
        {
            try
            {
                this.CheckConnection();
                var clientDao = new ClientDAO(this.connection, null);
                return clientDao.RetrieveRecord(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading client with clientId '{0}'.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Deletes a collection of clients.
        /// </summary>
        /// <param name="clientIds">
        /// The clients.
        /// </param>
        public void DeleteClients(ICollection<int> clientIds)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var clientDao = new ClientDAO(this.connection, transaction);
                    clientDao.DeleteClients(clientIds);
                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error deleting clients.", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Save client for OAP
        /// </summary>
        /// <param name="standaloneClient">
        /// The standalone client: <see cref="IStandAloneClient"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">If client is Null</exception>
        public void SaveClient(IStandAloneClient standaloneClient)
        {
            if (standaloneClient == null)
            {
                throw new ArgumentNullException("standaloneClient");
            }

            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    this.SaveClient(standaloneClient, transaction);
                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error saving client with clientID '{0}'.", standaloneClient.Id),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Prepare a new session and make it the active session without creating any entry in database
        /// </summary>
        /// <param name="clientId">
        /// The client Id.
        /// </param>
        /// <param name="moduleId"> </param>
        /// <returns>
        /// The new session.
        /// </returns>
        public ISession PrepareNewSession(int clientId, int moduleId)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var sessionDao = new SessionDAO(this.connection, transaction, this.compressionHandler);
                    var session = sessionDao.PrepareNewRecord(clientId, moduleId);
                    transaction.Commit();
                    // The prepared session becomes active only after the transaction committed. On
                    // failure the previous active session stays.
                    this.activeSession = session;
                    return session;
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error preparing new session for clientId '{0}'.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Create new session for the selected client and activate it
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <param name="moduleId"> </param>
        /// <exception cref="StandAloneDaoException"> If failed to create a session in the database </exception>
        /// <returns>
        /// The created session
        /// </returns>
        public ISession CreateSession(int clientId, int moduleId)
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var sessionDao = new SessionDAO(this.connection, transaction, this.compressionHandler);
                    var session = sessionDao.CreateRecord(clientId, this.ActiveUserId, moduleId);
                    transaction.Commit();
                    // The new session becomes active only after its insert committed.
                    this.activeSession = session;
                    return session;
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error creating session for clientId '{0}'.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Loads last session for selected client.
        /// </summary>
        /// <param name="clientId">
        /// The client ID.
        /// </param>
        /// <returns>
        /// The last session.
        /// </returns>
        /// <exception cref="StandAloneDaoException">
        /// If Session was not found
        /// </exception>
        public ISession LoadLastSession(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var session = sessionDao.RetrieveLastRecord(clientId);
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error opening last session for client Id '{0}'.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Loads last fitting session for selected client.
        /// </summary>
        /// <param name="clientId">
        /// The client ID.
        /// </param>
        /// <returns>
        /// The last fitting session.
        /// </returns>
        public ISession LoadLastFittingSession(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var session = sessionDao.RetrieveLastFittingRecord(clientId, this.manufacturerId);
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error opening last fitting session for client Id '{0}'.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Loads last fitting session for all clients.
        /// </summary>
        /// <returns>
        /// The last fitting session.
        /// </returns>
        public IDictionary<int, ISession> LoadClientsLastFittingSessions()
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var sessions = sessionDao.RetrieveClientsLastFittingRecords(this.manufacturerId);
                return sessions;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error opening last session for clients."),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Check if a client has any fitting sessions
        /// </summary>
        /// <param name="clientId">
        /// The client ID.
        /// </param>
        /// <returns>Yes/No</returns>
        public bool HasFittingSessions(int clientId)
        {
            try
            {
                this.CheckConnection();

                return SessionDAO.HasLastFittingSession(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error retrieving last session summaries ", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the client's last session summary for all clients consecutively. 
        /// </summary>
        /// <returns>An enumerable collection of last summaries corresponding to each client</returns>
        public IDictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> RetrieveClientsAndLastSessionSummary()
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var sessionDao = new SessionDAO(this.connection, transaction, this.compressionHandler);
                    var enumerableCollection = sessionDao.RetrieveClientsAndLastSessionSummary(this.manufacturerId);
                    // The read runs inside a transaction, so all clients and their summaries come
                    // from one consistent snapshot.
                    transaction.Commit();

                    return enumerableCollection;
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error retrieving last session summaries for all clients."),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieve session summaries for all sessions for a specific client.
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// List of session summaries if the client has any, otherwise it returns an empty list.
        /// </returns>
        public IDictionary<int, IStandaloneSessionSummary> RetrieveAllSessionSummaries(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var sessions = sessionDao.RetrieveAllSessionSummaries(clientId);
                return sessions;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error getting session summaries for client."),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Loads a specific session.
        /// </summary>
        /// <param name="sessionId">
        /// The session id.
        /// </param>
        /// <returns>
        /// The session.
        /// </returns>
        /// <exception cref="StandAloneDaoException">If Session was not found.</exception>
        public ISession LoadSession(int sessionId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var session = sessionDao.RetrieveRecord(sessionId);
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error loading session '{0}'.", sessionId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Saves session data.
        /// </summary>
        public void SaveSession()
        {
            if (this.activeSession == null)
            {
                // Saving needs an active session, which is set by PrepareNewSession, CreateSession
                // or the ActiveSession setter.
                throw new StandAloneDaoException("Session is null - cannot save it");
            }
            
            // A session can only be saved for a stored client, which always has an Id of 1 or
            // more.
            if (this.activeSession.ClientId < 1)
            {
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Invalid clientId: {0}", this.activeSession.ClientId));
            }

            var shouldSave = false;

            // The save goes ahead if any client-private, remote-control, fitting, audiogram or
            // selection part is dirty. Instrument logging flags are not part of this check.
            shouldSave = shouldSave || this.activeSession.IsClientPrivateDirty;
            shouldSave = shouldSave || this.activeSession.IsRemoteControlDirty;

            foreach (var side in StrictSide.Sides)
            {
                shouldSave = shouldSave || this.activeSession.IsFittingDirty[side];
                shouldSave = shouldSave || this.activeSession.IsAudiogramDirty[side];
                shouldSave = shouldSave || this.activeSession.IsSelectionDirty[side];
            }

            if (!shouldSave)
            {
                // When nothing is dirty, no connection check is made and no transaction is opened.
                return;
            }

            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    this.SaveSession(this.activeSession, transaction);
                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error saving session with sessionId '{0}'", this.activeSession.Id),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Update version information for the active clients
        /// </summary>
        public void UpdateClientVersion()
        {
            try
            {
                this.CheckConnection();
                using (var transaction = this.connection.BeginTransaction())
                {
                    var date_dao = new ClientDAO(this.connection, transaction);
                    date_dao.UpdateVersion(this.activeSession.ClientId);
                    transaction.Commit();
                }
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Could not update version information for client with id: " + this.activeSession.ClientId, exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Reads all sessions for selected client.
        /// </summary>
        /// <param name="clientId">
        /// The client ID.
        /// </param>
        /// <returns>
        /// The sessions.
        /// </returns>
        public IList<ISession> ReadAllSessions(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var sessions = sessionDao.ReadAllSessions(clientId);
                return sessions;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading all sessions for clientId {0}.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Reads all session IDs for selected client.
        /// </summary>
        /// <param name="clientId">
        /// The client ID.
        /// </param>
        /// <returns>
        /// The session ids.
        /// </returns>
        public IList<int> RetrieveSessionIds(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var sessionIds = sessionDao.RetrieveSessionIds(clientId);
                return sessionIds;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading all session ids for clientId {0}.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        public ISession RetrieveLatestAudiogramSession(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var session = sessionDao.RetrieveLatestAudiogramSession(clientId);
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading latest session with audiogram for clientId {0}.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        public ISession[] RetrieveAllAudiograms(int clientId)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var sessions = sessionDao.RetrieveAllAudiograms(clientId);
                return sessions;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading audiogram sessions for clientId {0}.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        public ISession RetrieveAudiogram(int leftAudiogramId, int rightAudiogramId)
        {
            try
            {
                this.CheckConnection();
                // The nested initializer assigns into the AudiogramId object that Session already
                // holds, so it does not create a new one.
                var session = new Session()
                {
                    AudiogramId =
                    {
                        Left = leftAudiogramId,
                        Right = rightAudiogramId
                    }
                };
                var audiogramDao = new AudiogramDAO(this.connection, null);
                double? leftContrast;
                double? rightContrast;
                string audiogramData;
                DateTime audiogramCreationDate;
                int audiogramModuleId;
                int? audiogramDataFormatVersion;
                // The same out variables are reused for both sides. Each value is copied onto the
                // session before the right-hand call overwrites it.
                audiogramDao.RetrieveRecord(leftAudiogramId, out audiogramData, out audiogramCreationDate, out audiogramModuleId, out audiogramDataFormatVersion, out leftContrast);
                session.AudiogramData.Left = audiogramData;
                session.AudiogramCreationDate.Left = audiogramCreationDate;
                session.AudiogramModuleId.Left = audiogramModuleId;
                session.AudiogramDataFormatVersion.Left = audiogramDataFormatVersion;

                audiogramDao.RetrieveRecord(rightAudiogramId, out audiogramData, out audiogramCreationDate, out audiogramModuleId, out audiogramDataFormatVersion, out rightContrast);
                session.AudiogramData.Right = audiogramData;
                session.AudiogramCreationDate.Right = audiogramCreationDate;
                session.AudiogramModuleId.Right = audiogramModuleId;
                session.AudiogramDataFormatVersion.Right = audiogramDataFormatVersion;
                // The left threshold is preferred. The right one is used only when the left one is
                // null.
                session.AudibleContrastThreshold = leftContrast ?? rightContrast; // Use the left contrast threshold, but use right if left is null
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error retrieving audiograms with IDs {0} and {1}.", leftAudiogramId, rightAudiogramId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves a session containing the latest telecare profile and filler values for other data
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// A session object
        /// </returns>
        /// <exception cref="StandAloneDaoException">If Session was not found.</exception>
        public ISession RetrieveLatestClientProfileSession(int clientId, int? formatVersion = null)
        {
            try
            {
                this.CheckConnection();
                var sessionDao = new SessionDAO(this.connection, null, this.compressionHandler);
                var session = sessionDao.RetrieveLatestClientProfileSession(clientId, formatVersion);
                return session;
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException(
                    string.Format(CultureInfo.InvariantCulture, "Error reading latest session with client profile for clientId {0}.", clientId),
                    exception,
                    StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the latest instrument logging data.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>
        /// All instrument logging data.
        /// </returns>
        public IList<IInstrumentLogging> RetrieveAllInstrumentLoggingData(int clientId)
        {
            try
            {
                this.CheckConnection();
                var instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, null, this.compressionHandler);
                return instrumentLoggingDao.RetrieveAllRecords(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading instrument logging data.", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves all sessionless instrument logging data. 
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>
        /// All instrument logging data.
        /// </returns>
        public IList<IInstrumentLogging> RetrieveAllSessionlessInstrumentLoggingData(int clientId)
        {
            try
            {
                this.CheckConnection();
                var instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, null, this.compressionHandler);
                return instrumentLoggingDao.RetrieveAllSessionlessRecords(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading instrument logging data.", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Retrieves the instrument logging data.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// All instrument logging data.
        /// </returns>
        public IInstrumentLogging RetrieveSpecificInstrumentLoggingData(int id)
        {
            try
            {
                this.CheckConnection();
                var instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, null, this.compressionHandler);
                return instrumentLoggingDao.RetrieveRecord(id);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading specific instrument logging data.", exception, StandAloneErrorType.Failed);
            }
        }

        /// <summary>
        /// Creates an instrument logging record.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="data">The data.</param>
        /// <param name="creationDate">The creation date.</param>
        /// <param name="description">The description.</param>
        /// <param name="dataFormatVersion">The data format version.</param>
        /// <returns>The primary key of the record. -1 if no record was added.</returns>
        public int CreateInstrumentLogging(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion)
        {
            try
            {
                this.CheckConnection();
                var instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, null, this.compressionHandler);
                // Here the record is written without a transaction. Instrument logging saved as
                // part of a session goes through SaveSession instead.
                return instrumentLoggingDao.CreateRecord(clientId, data, creationDate, description, dataFormatVersion);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading last instrument logging data.", exception, StandAloneErrorType.Failed);
            }
        }

        public IList<IInSituRECDMeasurement> RetrieveAllInSituRECDMeasurementData(int clientId)
        {
            try
            {
                this.CheckConnection();
                var inSituDao = new InSituRECDMeasurementDao(this.connection, null, this.compressionHandler);

                return inSituDao.RetrieveAllRecords(clientId);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading InSituRECDMeasurement data.", exception, StandAloneErrorType.Failed);
            }
        }

        public IInSituRECDMeasurement RetrieveSpecificInSituRECDMeasurementData(int id)
        {
            try
            {
                this.CheckConnection();
                var inSituMeasurementDao = new InSituRECDMeasurementDao(this.connection, null, this.compressionHandler);

                return inSituMeasurementDao.RetrieveRecord(id);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading specific InSituRECDMeasurement data.", exception, StandAloneErrorType.Failed);
            }
        }

        public int CreateInSituRECDMeasurement(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion)
        {
            try
            {
                this.CheckConnection();
                var inSituMeasurementDao = new InSituRECDMeasurementDao(this.connection, null, this.compressionHandler);
                return inSituMeasurementDao.CreateRecord(clientId, data, creationDate, description, dataFormatVersion);
            }
            catch (Exception exception)
            {
                throw new StandAloneDaoException("Error reading last InSituRECDMeasurement data.", exception, StandAloneErrorType.Failed);
            }
        }

        private void SaveClient(IStandAloneClient client, DbTransaction transaction)
        {
            this.CheckConnection();
            var clientDao = new ClientDAO(this.connection, transaction);

            // Every save stamps the current application version on the client, whether it is a
            // create or an update.
            client.MajorVersion = ApplicationVersion.Major;
            client.MinorVersion = ApplicationVersion.Minor;

            // An Id below 1 marks a client that is not yet stored. Such a client gets a new
            // record, and any other client is updated in place.
            if (client.Id < 1)
            {
                // Client does not exist.
                if (string.IsNullOrEmpty(client.ClientNo))
                {
                    // A client number is generated only when the caller supplied none. A supplied
                    // ClientNo is kept as it is.
                    client.ClientNo = this.CreateClientNo();
                }

                clientDao.CreateRecord(client);
            }
            else
            {
                clientDao.UpdateRecord(client);
            }

            // The dirty flag is cleared only after the create or update call returned without
            // throwing.
            client.IsDirty = false;
        }

        /// <summary>
        /// Make a ClientNo based on the metainformation
        /// </summary>
        /// <returns> Next Client Number </returns>
        public string CreateClientNo()
        {
            this.CheckConnection();

            var metaDao = new MetaInformationDAO(this.connection, null);
            // The counter is stored as text in the meta table. Text that is not numeric throws
            // FormatException here.
            var number = Convert.ToInt32(metaDao.GetValueFromKey("next_value"), CultureInfo.InvariantCulture);
            var prefix = metaDao.GetValueFromKey("prefix");
            var minDigits = Convert.ToInt32(metaDao.GetValueFromKey("min_digits"), CultureInfo.InvariantCulture);

            // The counter is padded with zeros to at least min_digits digits. For example, prefix
            // "AB", next_value 42 and min_digits 5 give "AB00042". PadLeft never truncates, so
            // 123456 with 5 digits stays "AB123456".
            var newClientNo = prefix + number.ToString(CultureInfo.InvariantCulture).PadLeft(minDigits, '0');

            // The counter is advanced right after the number is built, so the next call produces
            // the following number.
            metaDao.SetValueOnKey("next_value", (number + 1).ToString(CultureInfo.InvariantCulture));

            return newClientNo;
        }

        /// <summary>
        /// The save session.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <param name="transaction">
        /// The transaction.
        /// </param>
        private void SaveSession(ISession session, DbTransaction transaction)
        {
            // One timestamp is taken for the whole save, so every part without a creation date
            // gets the same time.
            var dateNow = DateTime.Now;
            this.CheckConnection();

            if (session.IsClientPrivateDirty)
            {
                // DateTime.MinValue means no creation date was set. Dates set by the caller are
                // kept.
                if (session.ClientPrivateCreationDate.Equals(DateTime.MinValue))
                {
                    session.ClientPrivateCreationDate = dateNow;
                }

                var clientPrivateDao = new ClientPrivateDAO(this.connection, transaction, this.compressionHandler);
                // Every dirty part is written as a new record. The returned id is stored back on
                // the session so the session row below refers to it.
                session.ClientPrivateId = clientPrivateDao.CreateRecord(
                    session.ClientPrivateData,
                    session.ClientPrivateCreationDate,
                    session.ClientPrivateDescription,
                    session.ClientPrivateDataFormatVersion);
            }

            if (session.IsRemoteControlDirty)
            {
                if (session.RemoteControlCreationDate.Equals(DateTime.MinValue))
                {
                    session.RemoteControlCreationDate = dateNow;
                }

                var remoteControlDao = new RemoteControlDAO(this.connection, transaction, this.compressionHandler);
                session.RemoteControlId = remoteControlDao.CreateRecord(
                    session.RemoteControlData,
                    session.RemoteControlCreationDate,
                    session.RemoteControlDescription,
                    session.RemoteControlName,
                    session.RemoteControlSerialNumber,
                    session.RemoteControlDataFormatVersion);
            }

            foreach (StrictSide side in StrictSide.Sides)
            {
                if (session.IsAudiogramDirty[side])
                {
                    var audiogramDao = new AudiogramDAO(this.connection, transaction);
                    // The audiogram keeps the creation date it was given. Unlike the other parts,
                    // no default date is filled in here.
                    session.AudiogramId[side] = audiogramDao.CreateRecord(
                        session.AudiogramData[side],
                        session.AudiogramCreationDate[side],
                        session.AudiogramModuleId[side],
                        session.AudiogramDataFormatVersion[side],
                        session.AudibleContrastThreshold);
                }

                if (session.IsSelectionDirty[side])
                {
                    if (session.SelectionCreationDate[side].Equals(DateTime.MinValue))
                    {
                        session.SelectionCreationDate[side] = dateNow;
                    }

                    var selectionDao = new SelectionDAO(this.connection, transaction, this.compressionHandler);
                    session.SelectionId[side] = selectionDao.CreateRecord(
                        session.SelectionData[side],
                        session.SelectionCreationDate[side],
                        session.SelectionDescription[side],
                        session.InstrumentName[side],
                        session.InstrumentSerialNumber[side],
                        session.SelectionDataFormatVersion[side]);
                }

                if (session.IsFittingDirty[side])
                {
                    if (session.FittingCreationDate[side].Equals(DateTime.MinValue))
                    {
                        session.FittingCreationDate[side] = dateNow;
                    }

                    var fittingDao = new FittingDAO(this.connection, transaction, this.compressionHandler);
                    session.FittingId[side] = fittingDao.CreateRecord(
                        session.FittingData[side],
                        session.FittingCreationDate[side],
                        session.FittingDescription[side],
                        session.FittingDataFormatVersion[side]);
                }

                if (session.IsInstrumentLoggingDirty[side])
                {
                    if (session.InstrumentLoggingCreationDate[side].Equals(DateTime.MinValue))
                    {
                        session.InstrumentLoggingCreationDate[side] = dateNow;
                    }

                    var instrumentLoggingDao = new InstrumentLoggingDAO(this.connection, transaction, this.compressionHandler);
                    session.InstrumentLoggingId[side] = instrumentLoggingDao.CreateRecord(
                        session.ClientId,
                        session.InstrumentLoggingData[side],
                        session.InstrumentLoggingCreationDate[side],
                        session.InstrumentLoggingDescription[side],
                        session.InstrumentLoggingDataFormatVersion[side]);
                }
            }

            // The session row is inserted last because it refers to the ids assigned above.
            // Everything runs in the caller's transaction, so a failure rolls back all the parts
            // together.
            var sessionDao = new SessionDAO(this.connection, transaction, this.compressionHandler);
            sessionDao.InsertRecord(session, this.ActiveUserId);
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        public void Dispose()
        {
            // The field is set to null below, so a second Dispose does nothing.
            if (this.connection != null)
            {
                this.connection.Close();
                this.connection.Dispose();
                this.connection = null;
            }
        }

        private void CheckConnection()
        {
            // A null connection is skipped, and so is one that is already open. Otherwise the
            // connection is reopened so that a dropped connection is recovered before each call.
            if (this.connection != null && this.connection.State != ConnectionState.Open)
            {
                // if connection is closed we need to open it
                try
                {
                    // Close can throw on a connection that was already torn down. That error is
                    // swallowed so that Open is still attempted.
                    this.connection.Close();
                }
                catch
                {
                    // for some reason the connection was closed without informing the db layer
                    // and we cannot close it without getting another exception
                }

                // If Open throws, the public callers wrap the error in StandAloneDaoException.
                this.connection.Open();
            }
        }
    }
}
