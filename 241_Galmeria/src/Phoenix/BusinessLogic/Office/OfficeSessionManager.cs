/*
 * Reads and changes the fitting sessions of office clients through the provider of each client's
 * connection, converting ids and data between office and provider types with a shared converter.
 * Each call resolves the connection, client manager and session manager anew from the client id,
 * so no provider objects are kept between calls. Changes are reported through a lazily resolved
 * system callback. Adding a session raises SessionAdded and then ClientChanged; removing raises
 * SessionRemoved and then ClientChanged for each affected client; setting or clearing the active
 * session raises ClientChanged. The async methods do their work synchronously and return an
 * already completed task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("ErrorHandledImplementation", typeof(IOfficeSessionManager), IsSingleton = true)]
    class OfficeSessionManager : IOfficeSessionManager, ILoggable
    {
        private readonly IOasConnectionManager oasConnectionManager;
        /// <summary>
        /// Lazy, so the callback target is only resolved when the first change notification is
        /// sent.
        /// </summary>
        private readonly Lazy<IOfficeSystemCallback> callbacks;
        private readonly OfficeConvert officeConvert;
        public ILogging Logging => logging?.Value;
        private readonly Lazy<ILogging<OfficeSessionManager>> logging;

        [ImportingConstructor]
        public OfficeSessionManager(IOasConnectionManager oasConnectionManager, Lazy<IOfficeSystemCallback> callbacks, IOasDataProviderFactory oasDataProviderFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeSessionManager>> logging = null)
        {
            this.oasConnectionManager = oasConnectionManager;
            this.callbacks = callbacks;
            this.logging = logging;
            officeConvert = new OfficeConvert(oasDataProviderFactory, this.Log().CreateLogging<OfficeConvert>());
        }

        public OfficeClientSessionSummary LoadClientSessionSummary(OfficeClientId clientId)
        {
            var officeSystem = oasConnectionManager.GetConnection(clientId.ConnectionKey);
            // Only provider errors from the session lookups are caught and turned into null; a
            // failing connection lookup above still throws.
            try
            {
                ISessionManager sessionManager = officeSystem.DataProvider.GetClientManager().GetSessionManager(officeConvert.ToClientId(clientId));
                // The active session id is read twice: once to convert it, and once to set
                // HasActiveSession from whether it is null.
                return new OfficeClientSessionSummary
                {
                    ClientId = clientId,
                    NumberOfSessions = sessionManager.GetSessionIds().Count,
                    ActiveSessionId = officeConvert.ToSessionId(clientId, sessionManager.GetActiveSessionId()),
                    HasActiveSession = sessionManager.GetActiveSessionId() != null
                };
            }
            catch (OasDataProviderException)
            {
                return null;
            }
        }

        public Task<OfficeClientSessionSummary> LoadClientSessionSummaryAsync(OfficeClientId clientId)
        {
            // Task.FromResult runs the load on the calling thread, so any exception is thrown
            // directly rather than through the task.
            return Task.FromResult(LoadClientSessionSummary(clientId));
        }

        public OfficeSessionSummary[] LoadSessionSummary(OfficeClientId clientId, int startIndex, int count)
        {
            List<OfficeSessionSummary> result = new List<OfficeSessionSummary>();
            ISessionManager sessionManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager().GetSessionManager(officeConvert.ToClientId(clientId));
            // Every session of the client is summarised, in the order GetSessionIds returns them.
            foreach (var sessionId in sessionManager.GetSessionIds())
            {
                IDataProviderSessionSummary dataProviderSessionSummary = sessionManager.LoadSessionSummary(sessionId);
                OfficeSessionSummary sessionSummary = OfficeConvert.ToSessionSummary(officeConvert.ToSessionId(clientId, sessionId), dataProviderSessionSummary);
                result.Add(sessionSummary);
            }

            return result.ToArray();
        }

        public OfficeSessionData[] LoadSessions(OfficeClientId clientId, int startIndex, int count)
        {
            List<OfficeSessionData> result = new List<OfficeSessionData>();
            ISessionManager sessionManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager().GetSessionManager(officeConvert.ToClientId(clientId));
            foreach (var sessionId in sessionManager.GetSessionIds())
            {
                IDataProviderSessionSummary dataProviderSessionSummary = sessionManager.LoadSessionSummary(sessionId);
                OfficeSessionSummary sessionSummary = OfficeConvert.ToSessionSummary(officeConvert.ToSessionId(clientId, sessionId), dataProviderSessionSummary);
                // Each session needs both a summary load and a data load; the summary is converted
                // first because ToSessionData builds on it.
                ISessionData dataProviderSessionData = sessionManager.LoadSessionData(sessionId);
                OfficeSessionData sessionData = officeConvert.ToSessionData(sessionSummary, dataProviderSessionData);
                result.Add(sessionData);
            }

            return result.ToArray();
        }

        public OfficeSessionSummary LoadSessionSummary(OfficeSessionId sessionId)
        {
            var sessionManager = oasConnectionManager.GetConnection(sessionId.ClientId.ConnectionKey).DataProvider.GetClientManager().GetSessionManager(officeConvert.ToClientId(sessionId.ClientId));
            var oasSessionSummary = sessionManager.LoadSessionSummary(officeConvert.ToSessionId(sessionId));

            return OfficeConvert.ToSessionSummary(sessionId, oasSessionSummary);
        }

        public OfficeSessionData LoadSession(OfficeSessionId sessionId)
        {
            ISessionManager sessionManager = oasConnectionManager.GetConnection(sessionId.ClientId.ConnectionKey).DataProvider.GetClientManager().GetSessionManager(officeConvert.ToClientId(sessionId.ClientId));
            var oasSessionId = officeConvert.ToSessionId(sessionId);
            var sessionSummary = OfficeConvert.ToSessionSummary(sessionId, sessionManager.LoadSessionSummary(oasSessionId));
            var sessionData = sessionManager.LoadSessionData(oasSessionId);
            // Missing session data returns null, even though the summary has already been loaded
            // and converted above.
            if (sessionData == null) { return null;}
            return officeConvert.ToSessionData(sessionSummary, sessionData);
        }

        public Task<OfficeSessionData> LoadSessionAsync(OfficeSessionId sessionId)
        {
            return Task.FromResult(LoadSession(sessionId));
        }

        public void SetActiveSession(OfficeSessionId sessionId)
        {
            var sessionManager = oasConnectionManager.GetConnection(sessionId.ClientId.ConnectionKey).DataProvider.GetClientManager()
                .GetSessionManager(officeConvert.ToClientId(sessionId.ClientId));
            sessionManager.SetActiveSession(officeConvert.ToSessionId(sessionId));

            // ClientChanged is raised only after the provider accepts the new active session; if
            // SetActiveSession throws, no callback is sent.
            OnClientChanged(sessionId.ClientId);
        }

        public void ClearActiveSession(OfficeClientId clientId)
        {
            IClientManager clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
            try
            {
                var sessionManager = clientManager.GetSessionManager(officeConvert.ToClientId(clientId));
                // Passing null clears the client's active session.
                sessionManager.SetActiveSession(null);
                OnClientChanged(clientId);
            }
            catch (OasDataProviderException ex)
            {
                // Provider errors are logged at debug level and swallowed, and no ClientChanged is
                // raised in that case.
                this.Log().Debug("ClearActiveSession tolerates exception {0}", ex);
            }
        }

        public Task<OfficeSessionData> AddSessionAsync(OfficeClientId clientId, OfficeSessionData newSessionData)
        {
            return Task.FromResult(AddSession(clientId, newSessionData));
        }

        private OfficeSessionData AddSession(OfficeClientId clientId, OfficeSessionData newSessionData)
        {
            // The sensor is null when no logging is present, which a using declaration accepts. It
            // is disposed at method end, so it times validation, saving and reloading.
            using var sensor = Logging?.CreatePerformanceSensor("BL:Office:AddSession");
            // Invalid data is logged as a warning and rejected with InvalidDataException before
            // any provider state is touched.
            var result = Validation.ValidateSession(newSessionData);
            if (!result.IsValid)
            {
                this.Log().Warn(result.Message);
                throw new InvalidDataException(result.Message);
            }

            OfficeSessionId officeSessionId = null;
            OfficeSessionData retSessionData = null;
            var officeSystem = oasConnectionManager.GetConnection(clientId.ConnectionKey);
            IClientManager clientManager = officeSystem.DataProvider.GetClientManager();

            // The client is made active first and then read back through GetActiveClient, whose
            // active fitting session receives the new data.
            clientManager.SetActiveClient(officeConvert.ToClientId(clientId));
            IClient client = officeSystem.DataProvider.GetActiveClient();

            ISessionManager sessionManager = clientManager.GetSessionManager(officeConvert.ToClientId(clientId));

            IFittingSession fittingSession = client.GetActiveFittingSession();
            fittingSession.LoadActiveSession();

            // The office data is written into the provider's active session and stamped with the
            // connection's module id; SaveActiveSession comes after both steps so the save
            // includes them.
            ISessionData oasSession = officeConvert.ToSessionData(fittingSession, newSessionData);
            oasSession.SessionSummary.ModuleId = clientId.ConnectionKey.ModuleId;
            fittingSession.SaveActiveSession();

            // The saved session is reloaded through the session manager, so the returned data
            // reflects what the provider stored rather than the caller's input.
            ISessionData dataProviderSessionData = sessionManager.LoadSessionData(oasSession.SessionSummary.SessionId);
            var oasSessionId = oasSession.SessionSummary.SessionId;
            officeSessionId = officeConvert.ToSessionId(clientId, oasSessionId);
            OfficeSessionSummary sessionSummary = OfficeConvert.ToSessionSummary(officeSessionId, sessionManager.LoadSessionSummary(oasSessionId));
            retSessionData = officeConvert.ToSessionData(sessionSummary, dataProviderSessionData);

            // Callbacks fire only after a successful save, SessionAdded before ClientChanged.
            OnNewSession(new[] { officeSessionId });

            OnClientChanged(clientId);
                
            return retSessionData;
        }

        public Task RemoveSessionsAsync(OfficeSessionId[] sessionIds)
        {
            // An empty array throws IndexOutOfRangeException here, before any removal or callback.
            // The first session's client decides which session manager is used.
            var clientId = sessionIds[0].ClientId;
            List<OfficeSessionId> deletedSessions = new List<OfficeSessionId>();
            HashSet<OfficeClientId> changedClients = new HashSet<OfficeClientId>();
            try
            {
                var sessionManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager()
                    .GetSessionManager(officeConvert.ToClientId(clientId));
                foreach (var officeSessionId in sessionIds)
                {
                    changedClients.Add(officeSessionId.ClientId);


                    // Only sessions whose client compares equal (==) to the first session's client
                    // are removed; the clients of all other ids are still recorded as changed.
                    if (officeSessionId.ClientId == clientId)
                    {
                        sessionManager.RemoveSession(officeConvert.ToSessionId(officeSessionId));
                        deletedSessions.Add(officeSessionId);
                    }
                }
            }
            finally
            {
                // The finally block reports the sessions actually deleted even when a removal
                // throws partway through, passing the first requested id as the reference session.
                // It then raises ClientChanged once for each distinct client recorded so far.
                OnRemoveSession(sessionIds.First(), deletedSessions.ToArray());
                foreach (var changedClientId in changedClients)
                {
                    OnClientChanged(changedClientId);
                }
            }

            return Task.CompletedTask;
        }

        private void OnNewSession(OfficeSessionId[] sessionIds)
        {
            callbacks.Value.SessionAdded(sessionIds);
        }

        private void OnRemoveSession(OfficeSessionId sessionId, OfficeSessionId[] sessionIds)
        {
            callbacks.Value.SessionRemoved(sessionId, sessionIds);
        }

        private void OnClientChanged(OfficeClientId clientId)
        {
            callbacks.Value.ClientChanged(clientId);
        }
    }
}
