/*
 * Reads and writes the HIPAA activity log of an office connection's data provider. Each operation
 * first resolves the provider through the connection manager and checks that it has an activity
 * logger and that the logger is enabled. Reads return null when any of these checks fails or when
 * the log has no entries. Writes build a readable action text from the activity type, optionally
 * adding the client's name or writing one entry per session id, and reads parse that text back
 * into an activity type. The write format and the read parsing therefore have to stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using System.Text.RegularExpressions;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("Implementation", typeof(IOfficeLoggingDataManager), IsSingleton = true)]
    internal class OfficeLoggingDataManager : IOfficeLoggingDataManager, ILoggable
    {
        public ILogging Logging { get; private set; }
        private readonly IOasConnectionManager oasConnectionManager;
        private readonly IOasDataProviderFactory oasDataProviderFactory;
        private OfficeConvert officeConvert;

        [ImportingConstructor]
        public OfficeLoggingDataManager(IOasConnectionManager oasConnectionManager, IOasDataProviderFactory oasDataProviderFactory,
            [Instance(IsOptional = true)] ILogging<OfficeLoggingDataManager> logging = null)
        {
            this.oasConnectionManager = oasConnectionManager;
            this.oasDataProviderFactory = oasDataProviderFactory;
            // This converter turns office client and session ids into provider ids for the lookups
            // and log entries below.
            this.officeConvert = new OfficeConvert(this.oasDataProviderFactory, this.Log());
            this.Logging = logging;
        }

        #region Hipaa
        public void SetHipaaActivityLogEnabled(OfficeConnectionKey connection, bool isEnabled)
        {
            var dataProvider = OasDataProvider(connection);

            // Switching logging on or off is a no-op when the connection is unknown or its
            // provider has no activity logger.
            if (dataProvider != null && dataProvider.HasActivityLogger())
            {
                dataProvider.GetActivityLogger().Enabled = isEnabled;
            }
        }

        public bool GetHipaaActivityLogEnabled(OfficeConnectionKey connection)
        {
            var dataProvider = OasDataProvider(connection);

            // Short-circuits, so GetActivityLogger is only called when the provider reports having
            // one; a missing connection reads as disabled.
            return dataProvider != null && dataProvider.HasActivityLogger() && dataProvider.GetActivityLogger().Enabled;
        }

        public OfficeHipaaActivityLog[] GetHipaaActivityLogForAllClients(OfficeConnectionKey connection)
        {
            // Null, not an empty array, is returned for a disabled log, an unknown connection or a
            // log without entries.
            if (!GetHipaaActivityLogEnabled(connection))
            {
                return null;
            }

            var dataProvider = OasDataProvider(connection);
            if (dataProvider == null || !dataProvider.HasActivityLogger())
            {
                return null;
            }

            var activityLogger = dataProvider.GetActivityLogger();
            if(!activityLogger.HasLogEntries)
            {
                return null;
            }

            return MapOfficeOasActivityLogs(activityLogger.LogEntries()).ToArray();
        }

        public OfficeHipaaActivityLog[] GetHipaaActivityLogForSelectedClients(OfficeClientId[] clientIdsSelection)
        {
            // An empty selection returns null; a null selection throws ArgumentNullException from
            // Any().
            if (!clientIdsSelection.Any())
            {
                return null;
            }

            // Only the first client's connection is consulted, so entries are read only from that
            // connection's logger.
            var connection = clientIdsSelection.First().ConnectionKey;
            if (!GetHipaaActivityLogEnabled(connection))
            {
                return null;
            }

            var dataProvider = OasDataProvider(connection);
            if (dataProvider == null || !dataProvider.HasActivityLogger())
            {
                return null;
            }

            var activityLogger = dataProvider.GetActivityLogger();
            if (!activityLogger.HasLogEntries)
            {
                return null;
            }
            IEnumerable<IActivityLogEntry> logEntries = activityLogger.LogEntries();
            var actLogEntries = new List<IActivityLogEntry>();
            if (logEntries != null && clientIdsSelection != null)
            {
                foreach (var activityLogEntry in logEntries)
                {
                    // An entry is added once for each selected client it matches, so a client
                    // listed twice yields its entries twice. The result follows the logger's entry
                    // order, not the order of the selection.
                    foreach (var client in clientIdsSelection)
                    {
                        // The conversion is repeated for every entry, and the converted id is
                        // compared with Equals against the entry's client id.
                        var clientId = officeConvert.ToClientId(client);
                        if (activityLogEntry.ClientId.Equals(clientId))
                        {
                            actLogEntries.Add(activityLogEntry);
                        }
                    }
                }
            }

            return MapOfficeOasActivityLogs(actLogEntries).ToArray();
        }

        public void AddHipaaActivityLog(OfficeClientId officeClientId, OfficeHipaaActivityType activityType)
        {
            AddActivityLog(officeClientId, activityType, null);
        }

        public void AddHipaaActivityLog(OfficeClientId officeClientId, OfficeSessionId[] sessionId, OfficeHipaaActivityType activityType)
        {
            AddActivityLog(officeClientId, activityType, sessionId);
        }

        /// <summary>
        /// Shared by both public overloads; a null or empty session array writes a single entry
        /// with no session suffix.
        /// </summary>
        private void AddActivityLog(OfficeClientId officeClientId, OfficeHipaaActivityType activityType, OfficeSessionId[] sessionIds = null)
        {
            // A null client, a disabled or missing log, or an unresolvable connection makes the
            // call a silent no-op.
            if (officeClientId == null)
            {
                return;
            }

            if (!GetHipaaActivityLogEnabled(officeClientId.ConnectionKey))
            {
                return;
            }

            var dataProvider = OasDataProvider(officeClientId.ConnectionKey);
            if (dataProvider == null)
            {
                return;
            }

            var clientManager = dataProvider.GetClientManager();

            var clientId = officeConvert.ToClientId(officeClientId);
            IClientData clientData;
            try{
                // Client data is loaded before writing because each entry is prepared from it and
                // NewClient entries quote its names.
                clientData = clientManager.LoadClientData(clientId);
            }
            catch (OasDataProviderException e)
            {
                // The provider exception is replaced by a new one whose message embeds the
                // original exception text, so callers still catch OasDataProviderException.
                throw new OasDataProviderException("The given client Id is not available anymore. Did you call Add Activity Log ( ...delete) before removing the client? Exception: " + e);
            }

            if (dataProvider.HasActivityLogger())
            {
                var activityLogger = dataProvider.GetActivityLogger();
                // Inserts a space at each lowercase-to-uppercase boundary, e.g. NewClient becomes
                // "New Client"; MapOfficeOasActivityLogs removes these spaces again when reading.
                string readableActivityType = Regex.Replace(activityType.ToString(), "([a-z])([A-Z])", "$1 $2");
                

                if (activityType.Equals(OfficeHipaaActivityType.NewClient))
                {
                    // For a client with last name Last and first name First this gives "New Client
                    // (Last First)".
                    readableActivityType += " ("+clientData.LastName + " "+ clientData.FirstName+")";
                }
                if (sessionIds != null && sessionIds.Length > 0)
                {
                    // Writes one entry per session; an action text A with provider session id 42
                    // becomes "A - session id = 42".
                    foreach (var sessionId in sessionIds)
                    {
                        var adpClientSessionId = officeConvert.ToSessionId(sessionId);
                        var action = readableActivityType + " - session id = " + adpClientSessionId.Id.ToString();
                        IActivityLogEntry logEntry = activityLogger.PrepareNewLogEntry(clientData, action);
                        activityLogger.WriteLogEntry(logEntry);
                    }
                }
                else
                {
                    IActivityLogEntry logEntry = activityLogger.PrepareNewLogEntry(clientData, readableActivityType);
                    activityLogger.WriteLogEntry(logEntry);  
                }

            }
        }

        /// <summary>
        /// Every entry is kept. The original action text is always copied to
        /// BackwardCompatibleActivityType, and only ActivityType depends on the parse result.
        /// </summary>
        private static List<OfficeHipaaActivityLog> MapOfficeOasActivityLogs(IEnumerable<IActivityLogEntry> logEntries)
        {
            List<OfficeHipaaActivityLog> activityList = new List<OfficeHipaaActivityLog>();
            foreach (var logEntry in logEntries)
            {
                //remove whitespace to make parsing easier (e.g.: "Client deleted" to "Clientdeleted")
                var action = Regex.Replace(Regex.Replace(logEntry.Action, " - session id = .*$", ""), "([a-z])( )([A-Z])", "$1$3");
                // The action first loses any session suffix, then the space between a lowercase
                // and an uppercase letter, so "New Client - session id = 42" becomes "NewClient"
                // and parses case-insensitively. "New Client (Last First)" becomes "NewClient
                // (LastFirst)", which matches no enum name and is mapped to Unknown.
                if(!Enum.TryParse(action, true, out OfficeHipaaActivityType type))
                {
                    var officeLog = new OfficeHipaaActivityLog
                    {
                        Id = logEntry.Id,
                        Timestamp = logEntry.CreationDate,                        
                        ClientNumber = logEntry.ClientNumber,
                        WindowsUserName = logEntry.UserName,
                        ClientId = logEntry.ClientId.Id,
                        UserId = logEntry.UserId.Id,
                        ActivityType = OfficeHipaaActivityType.Unknown,
                        BackwardCompatibleActivityType = logEntry.Action
                    };
                    activityList.Add(officeLog);
                }
                else
                {
                    var officeLog = new OfficeHipaaActivityLog
                    {
                        Id = logEntry.Id,
                        Timestamp = logEntry.CreationDate,
                        ClientNumber = logEntry.ClientNumber,
                        WindowsUserName = logEntry.UserName,
                        ClientId = logEntry.ClientId.Id,
                        UserId = logEntry.UserId.Id,
                        ActivityType = type,
                        BackwardCompatibleActivityType = logEntry.Action
                    };
                    activityList.Add(officeLog);
                }
                

            }

            return activityList;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns null for a null key or when the connection manager returns no connection;
        /// callers treat either case as a disabled log.
        /// </summary>
        private IOasDataProvider OasDataProvider(OfficeConnectionKey connection)
        {
            if (connection == null)
            {
                return null;
            }
            var oasConnection = oasConnectionManager.GetConnection(connection);
            return oasConnection?.DataProvider;
        }
        #endregion
    }
}
