using System;
using System.Collections.Generic;
using Galmeria.Office.DataProvider;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Data access interface for stand alone dao.
    /// </summary>
    public interface IDataAccess
    {
        /// <summary>
        /// Gets and sets the active session.
        /// </summary>
        ISession ActiveSession { get; set; }

        /// <summary>
        /// Returns the id of the current user.
        /// </summary>
        int ActiveUserId { get; }

        #region Initialization

        /// <summary>
        /// Initializes this instance.
        ///  Loads User id from user preference XML file. If no user preference XML file exists all current
        ///  clients and instrument loggings will be set to user id 1.
        /// </summary>
        /// <param name="databaseConnectionInfo">Database connection information. If this is a SQLite database the connection info is expected to be the full path to the database file</param>
        /// <param name="userName">User name</param>
        /// <param name="majorAppVersion">Application major version</param>
        /// <param name="minorAppVersion">Application minor version</param>
        /// <param name="moduleId">id of module that is connecting</param>
        /// <param name="doCompress">Whether to use compression or not</param>
        OasConnectionStatus Initialize(string databaseConnectionInfo, string userName, int majorAppVersion,
                                       int minorAppVersion, int moduleId, bool doCompress = true);

        /// <summary>
        /// Creates a user.
        /// </summary>
        /// <param name="userName">Name of user.</param>
        /// <param name="moduleId">Module id of the module creating the client.</param>
        /// <returns>ID of newly created user.</returns>
        int CreateUser(string userName, int moduleId);

        /// <summary>
        /// Retrieves the ids of the users for a particular module id.
        /// </summary>
        /// <param name="moduleId">The id of the module.</param>
        /// <returns>List of user identifiers.</returns>
        IList<int> ReadAllUserIds(int moduleId);

        /// <summary>
        /// Reads user data without changing the users preference.
        /// </summary>
        /// <returns>Session entity.</returns>
        /// <exception cref="NotSupportedException">The current version of the database schema does not support users.</exception>
        IStandaloneUser ReadUserData();

        /// <summary>
        /// Reads user data from a particular user without changing the current users preference.
        /// </summary>
        /// <param name="userId">The id of the user for which to read data.</param>
        /// <returns>Session entity.</returns>
        /// <exception cref="NotSupportedException">The current version of the database schema does not support users.</exception>
        IStandaloneUser ReadUserData(int userId);

        /// <summary>
        /// Saves the user preferences to user settings XML file.
        /// </summary>
        /// <param name="userId">Id of user preferences that should be changed.</param>
        /// <param name="data">Data like user name and user id.</param>
        /// <returns>true if successful false if not</returns>
        /// <exception cref="NotSupportedException">The operation is not supported by the database version specified in the constructor.</exception>
        bool WriteUserPreferences(int userId, string data);
        #endregion

        #region Client methods

        /// <summary>
        /// Retrieves the ids of all standalone clients.
        /// Only returns clients which belong to the current user.
        /// </summary>
        /// <returns>List of client ids</returns>
        IList<int> RetrieveAllClientIds();

        /// <summary>
        /// Retrieves a list of all existing clients.
        /// Only returns clients which belong to the current user.
        /// </summary>
        /// <returns>List of clients</returns>
        IList<IStandAloneClient> RetrieveAllClients();

        /// <summary>
        /// Reads a client from the database.
        /// </summary>
        /// <param name="clientId">id of client</param>
        /// <returns>client structure containing the client data</returns>
        IStandAloneClient ReadClient(int clientId);

        /// <summary>
        /// Deletes the specified clients including every related session.
        /// </summary>
        /// <param name="clientIds">id of the client to delete.</param>
        void DeleteClients(ICollection<int> clientIds);

        /// <summary>
        /// Save the specified client.
        /// </summary>
        /// <param name="standaloneClient">client structure, containing all data and the id of the client to save.</param>
        void SaveClient(IStandAloneClient standaloneClient);

        #endregion

        #region Activity logging methods

        /// <summary>
        /// Gets the number of logged activity entries.
        /// </summary>
        /// <returns>The number of logged activity entries</returns>
        int NumberOfLoggedActivities();

        /// <summary>
        /// Logs the specified activity.
        /// </summary>
        /// <param name="activityLoggingRecord">used to create a loggitem.</param>
        void LogActivity(ActivityLoggingRecord activityLoggingRecord);

        /// <summary>
        /// Retrieves all logged activities.
        /// </summary>
        /// <returns>A list of logged activities.</returns>
        IEnumerable<ActivityLoggingRecord> RetrieveActivityLog();

        /// <summary>
        /// Retrieves all logged activities of a given client.
        /// </summary>
        /// <param name="clientId">The id of the client.</param>
        /// <returns>A list of logged activities.</returns>
        /// <exception cref="NotSupportedException">The operation is not supported by the database version that was specified in the constructor</exception>
        IEnumerable<ActivityLoggingRecord> RetrieveActivityLog(int clientId);

        #endregion

        #region Session methods

        /// <summary>
        /// Does nearly the same as the CreateSession method, but does not write the session to the database.
        /// This is only mandatory for specific modules UCL project 2013 so other modules should use CreateSession instead.
        /// Prepare a new session. A new session entity will be created and the opened session (if there is one)
        /// will be closed.
        /// </summary>
        /// <param name="clientId">id of client.</param>
        /// <param name="moduleId">Module id of the session.</param>
        /// <returns>Session entity.</returns>
        ISession PrepareNewSession(int clientId, int moduleId);

        /// <summary>
        /// Creates a new session. A new session entity will be created and the opened session (if there is one)
        /// will be closed. If the given client has never had a session, a new session and client will be saved in the database.
        /// </summary>
        /// <param name="clientId">id of client.</param>
        /// <param name="moduleId">Module id of the session.</param>
        /// <returns>Session entity.</returns>
        /// <exception cref="NotSupportedException">The operation is not supported with the database version specified in the constructor.</exception>
        ISession CreateSession(int clientId, int moduleId);

        /// <summary>
        /// Load the most recent session of a client.
        /// </summary>
        /// <param name="clientId">Id of the client to load the most recent session from.</param>
        /// <returns>Session entity.</returns>
        ISession LoadLastSession(int clientId);

        /// <summary>
        /// Load the most recent session of a client.
        /// </summary>
        /// <param name="clientId">Id of the client to load the most recent session from.</param>
        /// <returns>summary of the session.</returns>
        IStandaloneSessionSummary RetrieveLastSessionSummary(int clientId);

        /// <summary>
        /// Determines whether a specific client has any fitting sessions.
        /// </summary>
        /// <param name="clientId">Id of the client.</param>
        /// <returns>True if the client has fitting sessions, false otherwise.</returns>
        bool HasFittingSessions(int clientId);

        /// <summary>
        /// Used by fitting software to get client's summaries in one SQL call.
        /// </summary>
        /// <returns>Dictionary of all clients in the database using client ID as key.</returns>
        IDictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> RetrieveClientsAndLastSessionSummary();

        /// <summary>
        /// Retrieves all session summaries for a specific client ordered by creation date. 
        /// </summary>
        /// <param name="clientId">The client to retrieve the session summaries for.</param>
        /// <returns>The session summaries.</returns>
        IDictionary<int, IStandaloneSessionSummary> RetrieveAllSessionSummaries(int clientId);

        /// <summary>
        /// Load the last hearing aid fitting session of a client (Fitting.Left or Fitting.Right not null).
        /// </summary>
        /// <param name="clientId">Id of the client to load the most recent session from.</param>
        /// <returns>Session entity.</returns>
        ISession LoadLastFittingSession(int clientId);

        /// <summary>
        /// Loads the most recent fitting session of all existing clients.
        /// If there is no fitting session of a client this client won't appear in the list.
        /// </summary>
        /// <returns>Dictionary of sessions. Key is client Id.</returns>
        IDictionary<int, ISession> LoadClientsLastFittingSessions();

        /// <summary>
        /// Load session from databases.
        /// </summary>
        /// <param name="sessionId">id of the session to load.</param>
        /// <returns>session structure, containing all session data.</returns>
        ISession LoadSession(int sessionId);

        /// <summary>
        /// Adds / Updates session to the database according to the setting of the IsDirty flags.
        /// </summary>
        void SaveSession();

        /// <summary>
        /// Updates the MajorVersion and MinorVersion in the user xml for the currently active client.
        /// </summary>
        /// <exception cref="NotSupportedException">The operation is not supported with the database version that was specified in the constructor.</exception>
        void UpdateClientVersion();
        #endregion

        /// <summary>
        /// Finds the next available prefix for an Oasis DOS database.
        /// </summary>
        /// <returns>
        /// The next available Oasis DOS prefix or null if we can't get anything.
        /// </returns>
        string FindNextNoahPrefix();

        /// <summary>
        /// Reads all sessions associated with client plus the fields that are not child properties of sessions.
        /// </summary>
        /// <param name="clientId">Reads all sessions associated with this client.</param>
        /// <exception cref="ArgumentException"> if no session could be found for that client</exception>
        IList<ISession> ReadAllSessions(int clientId);

        /// <summary>
        /// Gets the latest audiogram from all sessions of all available clients.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>
        /// Session entity with latest audiogram.
        /// </returns>
        ISession RetrieveLatestAudiogramSession(int clientId);

        /// <summary>
        /// Retrieves all session ids from the database which belong specific client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>
        /// List of the session ids.
        /// </returns>
        IList<int> RetrieveSessionIds(int clientId);

        /// <summary>
        /// Retrieves the dates of each fitting.
        /// </summary>
        /// <param name="clientId">The client to retrieve the fitting dates from.</param>
        /// <param name="earSide">The ear side for which to retrieve the fitting dates from</param>
        /// <returns>The list of date information for all fittings done on this client and ear side.</returns>
        IList<DateTime> RetrieveAllFittingDates(int clientId, StrictSide earSide);

        /// <summary>
        /// Retrieves a specific fitting information.
        /// </summary>
        /// <param name="clientId">The client to retrieve the fitting from.</param>
        /// <param name="earSide">The ear side for which to retrieve the fitting from</param>
        /// <param name="fittingDate">The date of the fitting to retrieve.</param>
        /// <returns>The fitting data for the specified fitting.</returns>
        string RetrieveSpecificFitting(int clientId, StrictSide earSide, DateTime fittingDate);

        /// <summary>
        /// Retrieves a specific selection information.
        /// </summary>
        /// <param name="clientId">The client to retrieve the selection from.</param>
        /// <param name="earSide">The ear side for which to retrieve the selection from</param>
        /// <param name="selectionDate">The date of the selection to retrieve.</param>
        /// <returns>The selection information</returns>
        string RetrieveSpecificSelection(int clientId, StrictSide earSide, DateTime selectionDate);

        /// <summary>
        ///  Removes a session from the database. Can be a session with active fitting data or an orphaned session (session without fitting data but only selection or fit test results for example).
        /// </summary>
        /// <param name="sessionId">The id of the session to remove.</param>
        void RemoveSession(int sessionId);

        /// <summary>
        /// Retrieves all instrument loggings. Only returns instrument loggings that belong to sessions which were created on the current module
        /// </summary>
        /// <param name="clientId">The id of the client.</param>
        /// <returns>A list of instrument loggings</returns>
        IList<IInstrumentLogging> RetrieveAllInstrumentLoggingData(int clientId);

        /// <summary>
        /// Retrieves all sessionless instrument loggings. 
        /// </summary>
        /// <param name="clientId">The id of the client.</param>
        /// <returns>A list of sessionless instrument loggings</returns>
        IList<IInstrumentLogging> RetrieveAllSessionlessInstrumentLoggingData(int clientId);

        /// <summary>
        /// Retrieves a specific instrument logging information.
        /// </summary>
        /// <param name="id">The id of the instrument logging to retrieve.</param>
        /// <returns>The instrument logging.</returns>
        IInstrumentLogging RetrieveSpecificInstrumentLoggingData(int id);

        /// <summary>
        /// Creates a new session logging.
        /// </summary>
        /// <param name="clientId">Id of the client.</param>
        /// <param name="data">data from session logging.</param>
        /// <param name="creationDate">Creation date of session logging.</param>
        /// <param name="description">The description of the instrument logging.</param>
        /// <param name="dataFormatVersion">The data format version of the instrument logging.</param>
        /// <returns>Id of the newly created instrument logging.</returns>
        int CreateInstrumentLogging(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion);

        /// <summary>
        /// Retrieves all in-situ REM measurements. 
        /// </summary>
        /// <param name="clientId">The id of the client.</param>
        /// <returns>A list of in-situ REM measurements</returns>
        IList<IInSituRECDMeasurement> RetrieveAllInSituRECDMeasurementData(int clientId);

        /// <summary>
        /// Retrieves a specific in-situ REM measurement.
        /// </summary>
        /// <param name="id">The id of the REM measurement to retrieve.</param>
        IInSituRECDMeasurement RetrieveSpecificInSituRECDMeasurementData(int id);

        /// <summary>
        /// Creates a new In-Situ REM measurement.
        /// </summary>
        /// <param name="clientId">Id of the client.</param>
        /// <param name="data">data from session logging.</param>
        /// <param name="creationDate">Creation date of session logging.</param>
        /// <param name="description">The description of the In-Situ measurement logging.</param>
        /// <param name="dataFormatVersion">The data format version of the In-Situ measurement.</param>
        /// <returns>Id of the newly created In-Situ measurement.</returns>
        int CreateInSituRECDMeasurement(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion);
    }
}
