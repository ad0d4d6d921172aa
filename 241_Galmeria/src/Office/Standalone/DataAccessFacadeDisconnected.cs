/*
 * Implements IDataAccess without any database, so callers get fixed in-memory answers instead of
 * stored data. Initialize builds one session with ClientId 1 and one StandAloneClient, and the
 * session and client readers hand back exactly those objects whatever ids are passed. The fitting
 * and selection readers read from that shared session, so Initialize or the ActiveSession setter
 * must run before them. Write and delete methods do nothing, three methods throw
 * NotSupportedException, and the other reads return null, zero, false or a new empty collection.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// This class is a dummy to use for development. It is not connected to any database and simply matches
    /// the IDataAccess contract to make it be used instead of the regular data access facade.
    /// </summary>
    public class DataAccessFacadeDisconnected : IDataAccess
    {
        /// <summary>
        /// The one session returned by every session reader and read by the fitting and selection
        /// lookups; null until Initialize or the setter assigns it.
        /// </summary>
        private ISession activeSession;
        
        /// <summary>
        /// Returned by ReadClient for any id; assigned only in Initialize.
        /// </summary>
        private StandAloneClient client;

        /// <summary>
        /// Replacing the session here also changes what PrepareNewSession, CreateSession and the
        /// fitting and selection readers return.
        /// </summary>
        public ISession ActiveSession
        {
            get
            {
                return this.activeSession;
            }
            set
            {
                this.activeSession = value;
            }
        }

        /// <summary>
        /// Fixed at 0; CreateUser is not supported here, so no other user id can come into being.
        /// </summary>
        public int ActiveUserId
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Ignores every argument and reports ModuleConnected; calling it again replaces both the
        /// session and the client with new objects, so references taken earlier no longer match
        /// ActiveSession.
        /// </summary>
        public Galmeria.Office.DataProvider.OasConnectionStatus Initialize(string databaseConnectionInfo, string userName, int majorAppVersion, int minorAppVersion, int moduleId, bool doCompress = true)
        {
            this.activeSession = new Session { ClientId = 1 };
            this.client = new StandAloneClient();

            return DataProvider.OasConnectionStatus.ModuleConnected;
        }

        public int NumberOfLoggedActivities()
        {
            return 0;
        }

        public void LogActivity(ActivityLoggingRecord activityLoggingRecord)
        {
            return;
        }

        public IEnumerable<ActivityLoggingRecord> RetrieveActivityLog()
        {
            return new List<ActivityLoggingRecord>();
        }

        public IEnumerable<ActivityLoggingRecord> RetrieveActivityLog(int clientId)
        {
            return new List<ActivityLoggingRecord>();
        }

        /// <summary>
        /// Null rather than an empty list, so a caller that enumerates the result must check for
        /// null first.
        /// </summary>
        public IList<int> RetrieveAllClientIds()
        {
            return null;
        }

        public IList<IStandAloneClient> RetrieveAllClients()
        {
            return null;
        }

        /// <summary>
        /// Returns the same client for every id, and null if Initialize has not run.
        /// </summary>
        public IStandAloneClient ReadClient(int clientId)
        {
            return this.client;
        }

        public void SaveClient(IStandAloneClient standaloneClient)
        {
            return;
        }

        /// <summary>
        /// Both session factories ignore their arguments and return the shared session rather than
        /// a new one, so changes made to a supposedly new session show up in the active one.
        /// </summary>
        public ISession PrepareNewSession(int clientId, int moduleId)
        {
            return this.activeSession;
        }

        public ISession CreateSession(int clientId, int moduleId)
        {
            return this.activeSession;
        }

        /// <summary>
        /// User management throws instead of returning a value, so callers must not reach it while
        /// this class is in use.
        /// </summary>
        public int CreateUser(string userName, int moduleId)
        {
            throw new NotSupportedException();
        }

        public IList<int> ReadAllUserIds(int moduleId)
        {
            throw new NotSupportedException();
        }

        public bool WriteUserPreferences(int userId, string data)
        {
            return false;
        }

        public IDictionary<int, ISession> LoadClientsLastFittingSessions()
        {
            return new Dictionary<int, ISession>();
        }

        public ISession LoadSession(int sessionId)
        {
            return null;
        }

        public void SaveSession()
        {
            return;
        }

        public void UpdateClientVersion()
        {
            return;
        }

        public void DeleteClients(ICollection<int> clientIds)
        {
            return;
        }

        public ISession LoadLastSession(int clientId)
        {
            return null;
        }

        public IStandaloneSessionSummary RetrieveLastSessionSummary(int clientId)
        {
            throw new NotSupportedException();
        }

        public bool HasFittingSessions(int clientId)
        {
            return false;
        }

        public IDictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> RetrieveClientsAndLastSessionSummary()
        {
            return new Dictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>>();
        }

        public IDictionary<int, IStandaloneSessionSummary> RetrieveAllSessionSummaries(int clientId)
        {
            return new Dictionary<int, IStandaloneSessionSummary>();
        }

        public ISession LoadLastFittingSession(int clientId)
        {
            return null;
        }

        public IStandaloneUser ReadUserData()
        {   
            return null;
        }

        public IStandaloneUser ReadUserData(int userId)
        {
            return null;
        }

        public IList<ISession> ReadAllSessions(int clientId)
        {
            return null;
        }

        /// <summary>
        /// Builds a one-element list holding the active session's creation date for the given side;
        /// clientId is ignored, and with no active session the call throws.
        /// </summary>
        public IList<DateTime> RetrieveAllFittingDates(int clientId, DataProvider.StrictSide earSide)
        {
            List<DateTime> result = new List<DateTime>();
            result.Add(this.activeSession.FittingCreationDate[earSide]);
            return result;
        }

        /// <summary>
        /// clientId and fittingDate are ignored: the data comes from the active session for the
        /// given side, and the selection reader below follows the same rule.
        /// </summary>
        public string RetrieveSpecificFitting(int clientId, DataProvider.StrictSide earSide, DateTime fittingDate)
        {
            return this.activeSession.FittingData[earSide];
        }
        
        public string RetrieveSpecificSelection(int clientId, DataProvider.StrictSide earSide, DateTime selectionDate)
        {
            return this.activeSession.SelectionData[earSide];
        }

        public IList<int> RetrieveSessionIds(int clientId)
        {
            return null;
        }

        public ISession RetrieveLatestAudiogramSession(int clientId)
        {
            return null;
        }

        public void RemoveSession(int sessionId)
        {
        }

        public IList<IInstrumentLogging> RetrieveAllInstrumentLoggingData(int clientId)
        {
            return new List<IInstrumentLogging>();
        }

        public IList<IInstrumentLogging> RetrieveAllSessionlessInstrumentLoggingData(int clientId)
        {
            return new List<IInstrumentLogging>();
        }

        public IInstrumentLogging RetrieveSpecificInstrumentLoggingData(int id)
        {
            return null;
        }

        /// <summary>
        /// Returns 0 without storing anything, the same value the DAO CreateRecord methods use when
        /// nothing was inserted.
        /// </summary>
        public int CreateInstrumentLogging(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion)
        {
            return 0;
        }

        public IList<IInSituRECDMeasurement> RetrieveAllInSituRECDMeasurementData(int clientId)
        {
            return new List<IInSituRECDMeasurement>();
        }

        /// <summary>
        /// Returns a new measurement with default values (Id 0, null Data) rather than null, unlike
        /// RetrieveSpecificInstrumentLoggingData.
        /// </summary>
        public IInSituRECDMeasurement RetrieveSpecificInSituRECDMeasurementData(int id)
        {
            return new InSituRECDMeasurement();
        }

        public int CreateInSituRECDMeasurement(int clientId, string data, DateTime creationDate, string description, int? dataFormatVersion)
        {
            return 0;
        }

        public string FindNextNoahPrefix()
        {
            return null;
        }
    }
}
