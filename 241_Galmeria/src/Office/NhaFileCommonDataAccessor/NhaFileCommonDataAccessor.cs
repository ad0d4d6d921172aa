/*
 * Keeps an in-memory model of the clients, sessions and data items of an NHA file and serves it
 * through IDataAccessor, while an access strategy created in Init reads, writes and saves the
 * file. Configure must run before Init, and most public members then check IsInitialized. Reset
 * saves pending changes only when something was modified and no write failed, and then disposes
 * the strategy and clears the state. The IAccessStrategyFacade members turn file directory entries
 * into client summaries and full details, splitting each file session into one session per action
 * group. They also turn sessions back into INoahSession objects, one per calendar day. Counters
 * for client ids, client numbers, session ids and data item ids are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Derived classes supply the format reader and writer and the INoahClient, INoahSession and
    /// INoahAction objects used for export. The export path reads NoahSession once for each new day
    /// group and NoahAction once for each converted item, so each read must yield a new object;
    /// otherwise day groups and actions would share one instance.
    /// </summary>
    public abstract class NhaFileCommonDataAccessor : IDataAccessor, IAccessStrategyFacade, ILoggable
    {
        private readonly ILogging logging; // common log to find all logs of this accessor in logfile
        private bool writeFailed;

        public ILogging Logging => logging;

        /// <summary>
        /// ActiveUser, which Init builds, gets this value as its Id.
        /// </summary>
        private const int FakeUserId = 111; // value 111 is in the database already when installable is created

        #region Events

        /// <summary>
        /// Each event starts with an empty handler, so invoking it never finds null.
        /// </summary>
        public event EventHandler NewAudiogram = (s, a) => { };

        public event EventHandler<SessionEventArgs> SessionRemoved = (s, a) => { };

        public event EventHandler<ClientEventArgs> ClientUpdated = (s, a) => { };

        public event EventHandler<ConnectionKeyEventArgs> DisconnectRequest = (s, a) => { };

        public event EventHandler<ConnectionKeyEventArgs> SwitchPatientRequest = (s, a) => { };

        public event EventHandler<bool> SwitchPatientComplete = (s, a) => { };

        #endregion

        #region Data Accessor Instance Id

        /// <summary>
        /// clientIdCount is post-incremented, so the first client id is 0; sessionIdCount and
        /// clientNumber are pre-incremented, so the first session id is 1 and the first client
        /// number is 0000001. Configure sets all three to zero.
        /// </summary>
        private int clientIdCount;
        private int sessionIdCount;
        private int clientNumber;

        /// <summary>
        /// Stores the NoahFile in the MemoryStrategy.
        /// </summary>
        private IAccessStrategy accessStrategy;

        /// <summary>
        /// Null means no active client. RemoveClient moves it to the first remaining key, or to
        /// null when no clients are left.
        /// </summary>
        private IClientId activeClientId;
        /// <summary>
        /// Set by each successful change to clients, sessions or data items; Reset calls Save only
        /// while this is true.
        /// </summary>
        private bool dataModified;
        /// <summary>
        /// Last data item id handed out. GetNewDataItemId pre-increments it, and SetNewDataItemId
        /// raises it to the highest id already known for a loaded client, so new ids stay above the
        /// imported ones.
        /// </summary>
        private int newDataItemId;
        private readonly IAccessStrategyFactory accessStrategyFactory;

        public abstract INativeFormatReader NativeFormatReader { get; }
        public abstract INativeFormatWriter NativeFormatWriter { get; }

        /// <summary>
        /// Read only by the export path, ProcessOutgoingOasSessions and the methods it calls.
        /// </summary>
        protected abstract INoahClient NoahClient { get; }
        protected abstract INoahSession NoahSession { get; }
        protected abstract INoahAction NoahAction { get; }

        #endregion

        #region Data Access specific

        /// <summary>
        /// Keyed by client id. An entry's Details can be null after CleanUpAfterClient, so methods
        /// that read sessions or client data call accessStrategy.PrepareRead first.
        /// </summary>
        internal IDictionary<IClientId, ClientInformation> clients = new Dictionary<IClientId, ClientInformation>();

        internal IDictionary<IClientId, ClientInformation> Clients => clients;

        /// <summary>
        /// Only stores the dependencies; the strategy itself is created in Init, because it needs
        /// the connection string passed to Configure.
        /// </summary>
        protected NhaFileCommonDataAccessor(IAccessStrategyFactory accessStrategyFactory, ILogging logging)
        {
            this.logging = logging;
            this.accessStrategyFactory = accessStrategyFactory;
        }

        /// <summary>
        /// This property and all fast view related code of this accessor will be removed soon.
        /// </summary>
        public bool CanProcessFastView => false;

        public string GetServerMachineName()
        {
            return null;
        }

        #endregion

        #region IDataAccessor

        // LauncherToFittingExt 113.3
        public ConnectionHandle ConnectionHandle { get; private set; }

        // LauncherToFittingExt 113.3
        public ConnectionKey ConnectionKey { get; private set; }

        public bool IsClientReadOnly => false;

        /// <summary>
        /// LauncherToFittingExt 126.2
        /// </summary>
        public bool IsInitialized { get; private set; }

        // LauncherToFittingExt 113.3
        public void Configure(ConnectionKey connectionKey, ConnectionHandle connectionHandle)
        {
            // The user name is checked before the already-configured guard, so a repeated call
            // with a bad key reports an argument error. A null connectionKey throws
            // NullReferenceException here.
            if (string.IsNullOrEmpty(connectionKey.UserName))
            {
                throw new ArgumentException("User name missing in connection key.");
            }
            // ConnectionKey also serves as the configured flag. Nothing in this class clears it,
            // so Configure succeeds once per instance, and Reset does not allow a second
            // Configure.
            if (ConnectionKey != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Data accessor already configured."));
            }
            ConnectionKey = connectionKey;
            ConnectionHandle = connectionHandle;

            // With these values reset, GetNewClientId yields 0, GetNewSessionId yields 1 and
            // GetNewClientNumberAsString yields 0000001 on their first calls.
            clientIdCount = 0;
            sessionIdCount = 0;
            clientNumber = 0;
        }

        /// <summary>
        /// Initializes the accessor.<br/>
        /// On the hook/agent side this method is sent right after the <see cref="PassRemProvider"/> but before
        /// <see cref="DisconnectRequestReply"/> and <see cref="SwitchPatientRequestReply"/>.<br/>
        /// On the workspace side this method is sent right after the <see cref="Configure"/>.<br/>
        /// </summary>

        // LauncherToFittingExt 113.3
        public OasConnectionStatus Init()
        {
            // Because this runs before the checks below, even the early returns leave Clients
            // empty, including the ModuleAlreadyRunning case.
            Clients.Clear(); // OAS data must not cross session border <=> this must be done before IsInitialized is set to true !!!

            
            // ConnectionHandle is null when Configure has not run or was given a null handle.
            if (ConnectionHandle == null)
            {
                return OasConnectionStatus.InvalidConnectionKey;
            }

            if (IsInitialized)
            {
                return OasConnectionStatus.ModuleAlreadyRunning;
            }

            // The single user comes from the connection key, with an empty string as the third
            // argument and the fixed id. LoadUser and LoadUserIds only ever return this user.
            ActiveUser = new User(ConnectionHandle, ConnectionKey.UserName, string.Empty, ConnectionKey.ModuleId){Id=FakeUserId};

            // here is the entry point for opening the nha file
            var connectionString = NoahFileConnectionString.DeserializeFrom(ConnectionKey.ConnectionString);
            // The factory receives this accessor as its facade, plus the access mode parsed from
            // the connection string. If Create or Initialize throws, IsInitialized stays false
            // while ActiveUser and possibly accessStrategy are already set.
            this.accessStrategy = this.accessStrategyFactory.Create(this, connectionString.AccessMode);
            this.accessStrategy.Initialize(connectionString);

            IsInitialized = true;
            return OasConnectionStatus.ModuleConnected;
        }
        

        // LauncherToFittingExt 113.3
        public void Reset()
        {
            // The finally block clears state even when Save throws, so the caller gets the
            // exception with the accessor already uninitialized and dataModified still true. Reset
            // relies on Init having created a strategy: with accessStrategy null, the Dispose call
            // throws.
            try
            {
                // save possibly modified data to disk
                if (dataModified && !writeFailed)
                {
                    // Skipped once writeFailed is set, so changes made before a failed write are
                    // not saved either. Nothing in this class sets writeFailed back to false.
                    accessStrategy.Save();
                    dataModified = false;
                }
            }
            finally
            {
                accessStrategy.Dispose();
                accessStrategy = null;
                Clients.Clear();
                ActiveUser = null;
                IsInitialized = false;
            }
        }

        // LauncherToFittingExt 113.3
        public void DisconnectRequestReply(bool accept)
        {
            // accessor has no message box open for a dialog.
        }

        // LauncherToFittingExt 213.3
        public void SwitchPatientRequestReply(bool accept)
        {
            // accessor has no message box open for a dialog.
        }

        // LauncherToFittingExt 113.3
        public void PassRemProvider(string remSessionId)
        {
            // accessor can not handle client side nearly real time monitoring.
        }

        // LauncherToFittingExt 213.3
        public object RetrieveOasBackdoor()
        {
            return null;
        }

        public bool IsModuleManagementSupported => false;

        // LauncherToFittingExt 113.3
        public IOasModuleManager ModuleManager => throw new NotSupportedException();

        #endregion

        #region Data import/export

        // Fitting/UIDetails 201.7 Fitting/DAHP 334.11
        /// <returns>An empty list if no data errors are available.</returns>
        public IList<MigrationDataError> GetClientDataErrors(IClientId clientId)
        {
            // The errors are copied into a new list, so changing the returned list does not change
            // the client's stored errors.
            IList<MigrationDataError> dataErrors = new List<MigrationDataError>();

            // A null or unknown id yields the empty list, whereas most lookups here throw. No
            // PrepareRead is called, so Details must already be loaded for a known id.
            if (clientId == null || !Clients.Keys.Contains(clientId))
            {
                return dataErrors;
            }

            foreach (MigrationDataError error in Clients[clientId].Details.DataErrors)
            {
                dataErrors.Add(error);
            }

            return dataErrors;
        }

        #endregion

        #region User

        // LauncherToFittingExt 113.3
        public IUser ActiveUser { get; private set; }

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IUser LoadUser(IUserId userId)
        {
            ThrowIfNotInitialized();

            // Any IUserId that is not a UserId makes this cast throw InvalidCastException.
            var userIdExtended = (UserId)userId;
            // Uses the != operator of ConnectionHandle, which is reference inequality unless that
            // type overloads it.
            if (ConnectionHandle != userIdExtended.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a user from a different db connection");
            }

            // Static Equals accepts null on either side before delegating to the instance Equals.
            if (!Equals(userIdExtended, ActiveUser.UserId))
            {
                throw new ArgumentOutOfRangeException("userId");
            }

            return ActiveUser;
        }

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IList<IUserId> LoadUserIds()
        {
            ThrowIfNotInitialized();

            // Always a list with exactly one element, the id of ActiveUser.
            return new List<IUserId> { ActiveUser.UserId };
        }

        // Fitting/UIConnectionInit 266.13 Fitting/UIConnectionInitDispenserDelegate 216.13
        public IUser SaveUser(IUser user)
        {
            throw new NotSupportedException("The data accessor does not provide the possibility to save users.");
        }

        #endregion

        #region Client

        public bool IsClientManagementSupported => true;

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IClientData CreateClient()
        {
            ThrowIfNotInitialized();
            // The id comes from the shared client counter by post-increment, like GetNewClientId
            // and GetClientSummaryFromNoahFile. The client number counter advances here even if
            // the client is never saved.
            var clientData = new ClientData(this, ConnectionHandle) { Id = clientIdCount++, ClientNumber = GetNewClientNumberAsString() };
            // not added to clients yet because no summary and no sessions exist yet

            return clientData;
        }

        // LauncherToFittingExt 113.3
        public IClientId GetActiveClientId()
        {
            ThrowIfNotInitialized();

            return activeClientId;
        }

        // LauncherToFittingExt 113.3
        public void SetActiveClientId(IClientId clientId)
        {
            ThrowIfNotInitialized();

            // Null clears the active client without any further checks and without calling the
            // strategy.
            if (clientId == null)
            {
                activeClientId = null;
                return;
            }

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            // PrepareRead runs before the id is stored, so if it throws, the previous active
            // client stays.
            accessStrategy.PrepareRead(clientId);

            activeClientId = clientId;
        }

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IList<IClientId> LoadClientIds()
        {
            ThrowIfNotInitialized();

            // Returns a snapshot of the keys; clients added or removed later do not change the
            // returned list.
            return Clients.Keys.ToList();
        }

        // LauncherToFittingExt 113.3 LauncherToDBAEAssociation 188.8 Fitting/DAHP 334.11
        public IClientData LoadClientData(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            var data = Clients[clientId].Details.ClientData;
            // ValidateClient gets null when the stored object is not the concrete ClientData type.
            DataToolbox.ValidateClient(data as ClientData);
            return data;
        }

        /// <summary>
        /// This method will be removed as soon as the module side does not call it anymore.
        /// </summary>
        public void CleanUpAfterClient(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            // The strategy is informed first. Then only Details is dropped, while the summary and
            // directory entry stay in Clients, so the id is still listed and later reads depend on
            // PrepareRead supplying Details again.
            accessStrategy.PrepareCleanUp(clientId);

            // this is different to database implementations which release the complete graph of objects
            Clients[clientId].Details = null;
        }

        public void RemoveClient(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            // PrepareRemove runs while the entry still exists; if it throws, nothing is removed
            // and dataModified keeps its value.
            accessStrategy.PrepareRemove(clientId);

            Clients.Remove(clientId);

            // The active client becomes whichever key the dictionary enumerates first, even when
            // another client was active, or null when Clients is empty.
            activeClientId = Clients.Keys.FirstOrDefault();

            dataModified = true;
        }

        /// <summary>
        /// There is no batch method in the used DB
        /// </summary>
        public void RemoveClients(IList<IClientId> clientIds)
        {
            // Removes in list order and stops at the first unknown id with
            // ArgumentOutOfRangeException; clients removed before that id stay removed.
            foreach (IClientId clientId in clientIds)
            {
                RemoveClient(clientId);
            }
        }

        // LauncherToFittingExt 266.13 Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public IClientData SaveClientData(IClientData clientData)
        {
            ThrowIfNotInitialized();

            // Only the concrete ClientData type is accepted. For any other type, the error message
            // reads FirstName and LastName through the interface, and a null argument throws
            // NullReferenceException while this message is built.
            var clientDataImpl = clientData as ClientData;
            if (clientDataImpl == null)
            {
                throw new OasDataProviderException("Invalid Client Data for client " + clientData.FirstName + " " + clientData.LastName);
            }

            if (!(clientDataImpl.ClientId is ClientId clientIdImpl))
            {
                throw new OasDataProviderException("Invalid client id for client " + clientDataImpl.ClientId.Id);
            }

            ClientData clientDataToReturn;

            // A handle from another connection gets a deep copy with this handle, a fresh id and a
            // fresh client number. Example: with clientIdCount 5 and clientNumber 3, the copy gets
            // id 5 and number 0000004, and the counters move on to 6 and 4.
            if (clientIdImpl.ConnectionHandle != ConnectionHandle)
            {
                // this is no HL7 import but really must be a copy
                clientDataToReturn = clientDataImpl.DeepCopy();
                var clientIdOfCopy = clientDataToReturn.ClientId as ClientId;
                if (clientIdOfCopy == null)
                {
                    throw new OasDataProviderException("Invalid client id for client " + clientDataToReturn.ClientId.Id);
                }
                clientIdOfCopy.ConnectionHandle = ConnectionHandle;
                clientIdOfCopy.Id = GetNewClientId();
                clientDataToReturn.ClientNumber = GetNewClientNumberAsString(); // new ID => new Client number
            }
            else
            {
                // Same connection: the given object is stored as it is, and only its modification
                // date is set to the current local time.
                clientDataToReturn = clientDataImpl;
                clientDataToReturn.ModificationDate = DateTime.Now;
            }

            try
            {
                // Any exception from PrepareWrite sets writeFailed, which blocks the save in Reset
                // for good, and is rethrown wrapped in OasDataProviderException.
                accessStrategy.PrepareWrite(clientDataToReturn.ClientId);
            }
            catch (Exception e)
            {
                writeFailed = true;
                throw new OasDataProviderException(e);
            }

            // The indexer throws KeyNotFoundException unless an entry for this id exists by now,
            // and Details must be non-null. This matters for a copied client, whose id is new.
            Clients[clientDataToReturn.ClientId].Details.ClientData = clientDataToReturn;
            // The summary is rebuilt on each save, so its birth date, number and names always
            // match the ClientData just stored.
            Clients[clientDataToReturn.ClientId].ClientSummary = new ClientSummary(this, clientDataToReturn.ClientId.Id, ConnectionHandle)
                {
                    BirthDate = clientDataToReturn.BirthDate,
                    ClientNumber = clientDataToReturn.ClientNumber,
                    LastName = clientDataToReturn.LastName,
                    FirstName = clientDataToReturn.FirstName
                };

            dataModified = true;
            return clientDataToReturn;
        }

        // CLIP 53.13 Fitting/UIDetails 25.13
        public bool HasFittingSessions(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            // search for last stored session with a compatible fitting module
            KeyValuePair<ISessionId, SessionInformation> fittingSession = Clients[clientId].Details.Sessions.LastOrDefault(s => s.Value.SessionData.SessionSummary.SelectedInstruments.Any());

            // Only sessions whose summary lists at least one selected instrument count, and every
            // stored session needs SessionData and a summary or the lambda throws. When nothing
            // matches, LastOrDefault returns a default KeyValuePair whose Value is null.
            return fittingSession.Value != null; // Empty session has been created but not yet stored
        }

        public ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null)
        {
            this.Log().Warn("LoadLatestClientProfile is not implemented");
            return null;
        }

        // UILoadOverview_10 Fitting/UILoadClientOverview 266.9 Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public IClientSummary LoadClientSummary(IClientId clientId)
        {
            // An unknown id throws KeyNotFoundException from the indexer. ValidateClientSummary
            // gets null when the stored summary is not the concrete ClientSummary type.
            IClientSummary summary = Clients[clientId].ClientSummary;

            DataToolbox.ValidateClientSummary(summary as ClientSummary);

            return summary;
        }

        #endregion

        #region Session

        public bool IsSessionManagementSupported => true;

        // LauncherToFittingExt 113.3 LauncherToDBAEAssociation 188.8 Fitting/DAHP 334.11
        public ISessionData CreateSessionData(IClientId clientId, ISessionData baseSession)
        {
            ThrowIfNotInitialized();
            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId", string.Format(CultureInfo.InvariantCulture, "Client data with this id does not exist."));
            }

            // Treat the session date as the record date
            var summary = new DataProviderSessionSummary
                {
                    CreationDate = DateTime.Now,
                    Description = string.Empty,
                    ModuleId = ConnectionKey.ModuleId,
                };

            // The new session gets the next session id and the given base session, but it is not
            // stored; it enters Clients only through SaveSessionData. Only the client key is
            // checked here, so Details is not needed.
            var newSession = new SessionData(ConnectionHandle, summary) { Id = GetNewSessionId(), BaseSessionData = baseSession };

            return newSession;
        }

        // Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public ISessionId GetActiveSessionId(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            // Null when the client has no active session.
            return Clients[clientId].Details.ActiveSession;
        }

        // Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public void SetActiveSessionId(IClientId clientId, ISessionId sessionId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            // A null sessionId passes this check and clears the active session below.
            if (sessionId != null && !Clients[clientId].Details.Sessions.Keys.Contains(sessionId))
            {
                throw new ArgumentOutOfRangeException("sessionId");
            }
            ClientInformation clientInfo = Clients[clientId];
            Clients[clientId] = null; // => immediate forced update of underlying dictionary

            clientInfo.Details.ActiveSession = sessionId;
            Clients[clientId] = clientInfo;
        }

        // Fitting/DAHP 334.11
        public IList<ISessionId> LoadSessionIds(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            // Returns a snapshot of the session ids for this client.
            return Clients[clientId].Details.Sessions.Keys.ToList();
        }

        // LauncherToFittingExt 113.3 LauncherToDBAEAssociation 188.8 Fitting/DAHP 334.11
        public ISessionData LoadSessionData(IClientId clientId, ISessionId sessionId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            // PrepareRead has to come before the session check, because that check reads Details.
            accessStrategy.PrepareRead(clientId);

            if (!Clients[clientId].Details.Sessions.Keys.Contains(sessionId))
            {
                throw new ArgumentOutOfRangeException("sessionId");
            }

            return Clients[clientId].Details.Sessions[sessionId].SessionData;
        }

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IDataProviderSessionSummary LoadSessionSummary(IClientId clientId, ISessionId sessionId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            if (!Clients[clientId].Details.Sessions.Keys.Contains(sessionId))
            {
                throw new ArgumentOutOfRangeException("sessionId");
            }
            
            return Clients[clientId].Details.Sessions[sessionId].SessionData.SessionSummary;
        }

        public IDataProviderSessionSummary LoadLastFittingSessionSummary(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!this.Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            this.accessStrategy.PrepareRead(clientId);

            // Uses the same test as HasFittingSessions and returns the summary of the last
            // matching session in dictionary enumeration order, or null.
            var clientSessionsWithAtLeastOneInstrumentSelected = this.Clients[clientId].Details.Sessions.LastOrDefault(s => s.Value.SessionData.SessionSummary.SelectedInstruments.Any());
            if (clientSessionsWithAtLeastOneInstrumentSelected.Value == null)
            {
                return null; // Empty session has been created but not yet stored
            }

            return clientSessionsWithAtLeastOneInstrumentSelected.Value.SessionData.SessionSummary;
        }

        // Fitting/UIDetails 201.7
        public void RemoveSessionData(IClientId clientId, ISessionId sessionId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            accessStrategy.PrepareRead(clientId);

            if (!Clients[clientId].Details.Sessions.Keys.Contains(sessionId))
            {
                throw new ArgumentOutOfRangeException("sessionId");
            }
            // Both strategy calls run before anything changes, so if either throws, the session
            // stays in place.
            accessStrategy.PrepareRemove(clientId);

            ClientInformation clientInfo = Clients[clientId];
            clientInfo.Details.Sessions.Remove(sessionId);
            // The active session moves to the first remaining session even when another one was
            // active, or to null when the client has no sessions left.
            clientInfo.Details.ActiveSession = clientInfo.Details.Sessions.Keys.FirstOrDefault();
            Clients[clientId] = clientInfo;

            dataModified = true;
        }

        // LauncherToFittingExt 113.3 UIConnectionInit158.18 UIDispenserDelegate 205.8 Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public ISessionData SaveSessionData(IClientId clientId, ISessionData sessionData)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            // With Details null, the overwrite test is skipped, and a null sessionData throws
            // NullReferenceException here. Example: saving a session obtained from LoadSessionData
            // for the same client fails, because its id is already a key.
            if (Clients.ContainsKey(clientId) && Clients[clientId].Details != null 
                && Clients[clientId].Details.Sessions.Keys.Contains(sessionData.SessionSummary.SessionId))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Overwriting session with id {0} is not allowed.", sessionData.SessionSummary.SessionId.Id));
            }

            try
            {
                accessStrategy.PrepareWrite(clientId);
            }
            catch (Exception e)
            {
                writeFailed = true;
                throw new OasDataProviderException(e);
            }

            // Set before the session is added, so it stays true even if
            // AddSessionToClientInformation throws.
            dataModified = true;

            // Anything that is not the concrete SessionData type arrives as null, and
            // AddSessionToClientInformation then stores a new empty session instead. The saved
            // session does not become the active session.
            return AddSessionToClientInformation(Clients[clientId], false, sessionData as SessionData);
        }

        public bool IsSessionPreselectedByOfficeSystem => false;

        #endregion

        #region Data Logging

        // UI 199.12 Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public void AddInstrumentLogging(IClientId clientId, IDataProviderItem instrumentLoggingData)
        {
            ThrowIfNotInitialized();

            // Null items and items without Data are ignored before the client check, so an unknown
            // client id goes unreported for them.
            if (instrumentLoggingData == null || instrumentLoggingData.Data == null)
            {
                return;
            }

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            try
            {
                accessStrategy.PrepareWrite(clientId);
            }
            catch (Exception e)
            {
                writeFailed = true;
                throw new OasDataProviderException(e);
            }

            // The data id is checked only after PrepareWrite has succeeded, so a wrong id still
            // leaves the strategy prepared for writing.
            if (instrumentLoggingData.DataId != DataItemId.DataLogging)
            {
                throw new ArgumentOutOfRangeException("instrumentLoggingData", instrumentLoggingData.DataId, "The data id is not correct.");
            }

            AddInstrumentLoggingToClientInformation(Clients[clientId], instrumentLoggingData);
            dataModified = true;
        }

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            // Neither PrepareRead nor a null check on Details is done here, so the client's
            // details must already be loaded.
            return Clients[clientId].Details.LoggingData;
        }

        #endregion

        #region Audiogram

        // LauncherToFittingExt 113.3 Fitting/UIConnectionInit 266.13 Fitting/DAHP 334.11
        public IAudiogramData LoadLatestAudiogram(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            // Sessions without an audiogram are skipped, and the newest audiogram by CreationDate
            // wins. OrderByDescending is stable, so on equal dates the session enumerated first is
            // taken.
            KeyValuePair<ISessionId, SessionInformation> session = 
                Clients[clientId].Details.Sessions.Where(session => session.Value.SessionData.AudiogramData != null)
                .OrderByDescending(session => session.Value.SessionData.AudiogramData.CreationDate).FirstOrDefault();

            if (session.Value == null)
            {
                return null;
            }

            return session.Value.SessionData.AudiogramData;
        }

        public IAudiogramData GetAudiogram(int officeAudiogramId)
        {
            throw new NotSupportedException("Not needed for Nha files.");
        }

        public IAudiogramData[] GetAllAudiograms(IClientId clientId)
        {
            throw new NotSupportedException("Not needed for Nha files.");
        }

        #endregion

        #region REM

        public IRemData LoadLatestRemData(IClientId clientId)
        {
            ThrowIfNotInitialized();

            return null;
        }

        public IRemData LoadLatestRemDataByModuleId(IClientId clientId, int moduleId)
        {
            ThrowIfNotInitialized();

            return null; // no implementation needed: this method is a weird DB specific workaround
        }

        #endregion

        #region Activity Log

        // Fitting/UIConnectionInit 266.13
        public bool IsActivityLoggingSupported => false;

        // Fitting/UIConnectionInit 266.13
        private bool activityLoggingEnabled;

        /// <summary>
        /// <see cref="IDataAccessor.IsActivityLoggingEnabled"/>
        /// </summary>
        public bool IsActivityLoggingEnabled
        {
            // Always false while IsActivityLoggingSupported is false; the setter still stores the
            // value.
            get { return activityLoggingEnabled && IsActivityLoggingSupported; }
            set { activityLoggingEnabled = value; }
        }

        public int GetNumberOfLogEntries => 0;

        // LauncherToFittingExt 113.3 Fitting/DAHP 334.11
        public IEnumerable<IActivityLogEntry> LogEntries()
        {
            return new List<IActivityLogEntry>();
        }

        public IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId)
        {
            return new List<IActivityLogEntry>();
        }

        public IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry)
        {
            return null;
        }

        #endregion

        #region In Situ RECD Measurement Data

        // Fitting/DAHP 341.14
        public IList<IDataProviderItem> LoadAllInSituRECDMeasurementData(IClientId clientId)
        {
            ThrowIfNotInitialized();

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }

            // As with the logging data, Details must already be loaded, because no PrepareRead is
            // called.
            return Clients[clientId].Details.RecdMeasurementData;
        }

        // UI 207.5 Fitting/DAHP 341.14
        public void AddInSituRECDMeasurementData(IClientId clientId, IDataProviderItem measurementData)
        {
            ThrowIfNotInitialized();

            // Only a non-null item with null Data returns early. A null item continues and ends up
            // stored as a new empty DataProviderItem through
            // AddRecdMeasurementToClientInformation.
            if (measurementData != null && measurementData.Data == null)
            {
                return;
            }

            if (!Clients.Keys.Contains(clientId))
            {
                throw new ArgumentOutOfRangeException("clientId");
            }
            try
            {
                accessStrategy.PrepareWrite(clientId);
            }
            catch (Exception e)
            {
                writeFailed = true;
                throw new OasDataProviderException(e);
            }

            AddRecdMeasurementToClientInformation(Clients[clientId], measurementData);

            dataModified = true;
        }

        #endregion

        #region Provision of Extended Interface(s)

        // !!! If you create new extensions don't forget to create a new interface.
        // The methods in LauncherToFittingExt belong to interface "OasLauncherInterfaceExt".
        // The methods in LauncherToDBAEAssociation belong to interface "OasLauncherInterfaceExt,DbaeClientInfo

        public IOfficeImcAccessor ImcAccessor => throw new NotSupportedException("Imc accessor is not supported for NHA file");

        #endregion

        #region IAccessStrategyFacade

        /// <summary>
        /// Registers one client found in the file's directory. It takes the next client id and a
        /// newly generated client number from the shared counters, copies the name and birthday,
        /// and stores the entry with Details still null. GetClientDataFromNha later puts the file's
        /// ClientNo into ClientData, while the summary keeps the generated number.
        /// </summary>
        ClientInformation IAccessStrategyFacade.GetClientSummaryFromNoahFile(IClientDirectoryEntry clientDirectoryEntry)
        {
            var clientSummary = new ClientSummary(this, clientIdCount++, ConnectionHandle)
            {
                BirthDate = clientDirectoryEntry.Birthday,
                ClientNumber = GetNewClientNumberAsString(),
                LastName = clientDirectoryEntry.LastName,
                FirstName = clientDirectoryEntry.FirstName
            };
            var clientInformation = new ClientInformation
            {
                ClientSummary = clientSummary,
                ClientDirectoryEntry = clientDirectoryEntry
            };

            Clients[clientSummary.ClientId] = clientInformation;

            return clientInformation;
        }

        /// <summary>
        /// The order of steps matters. Details must exist before GetClientDataFromNha stores
        /// ClientData; ClientData must exist before session processing logs the last name; and data
        /// item ids are final only after the sessions are processed. The client id must already be
        /// a key.
        /// </summary>
        public void InitializeClientDetailsFromNoahFile(IClientId clientId, IClientDirectoryEntry clientDirectoryEntry)
        {
            ClientInformation clientInfo = Clients[clientId];
            // Any previous Details are replaced, so a repeated call rebuilds the client from the
            // directory entry.
            clientInfo.Details = new ClientDetails();

            // Set on the first load only, so sessions rebuilt from the same entry get the same ids
            // again. Its start value comes from SessionData.NextSessionId, not from
            // sessionIdCount.
            if (!clientInfo.IdOfFirstSession.HasValue)
            {
                clientInfo.IdOfFirstSession = SessionData.NextSessionId;
            }

            GetClientDataFromNha(clientId);

            GetClientSessionsFromNha(clientDirectoryEntry, clientInfo);

            SetNewDataItemId(clientInfo);
        }

        /// <summary>
        /// Fills the INoahClient supplied by the derived class from the stored ClientData; Details
        /// and ClientData must be loaded. The user id is always the fixed string shown below.
        /// </summary>
        INoahClient IAccessStrategyFacade.GetNoahClientFromOasDataProvider(ClientInformation client)
        {
            INoahClient noahClient = this.NoahClient;

            var data = client.Details.ClientData;
            noahClient.ClientNo = data.ClientNumber;
            noahClient.UserId = "adm";
            noahClient.FirstName = data.FirstName;
            noahClient.LastName = data.LastName;
            noahClient.AddressLine1 = data.Address1;
            noahClient.AddressLine2 = data.Address2;
            noahClient.AddressLine3 = data.Address3;
            noahClient.Zip = data.ZipCode;
            noahClient.City = data.City;
            noahClient.Title = data.Title;
            noahClient.State = data.State;
            noahClient.Country = data.Country;
            noahClient.PhoneHome = data.HomePhone;
            noahClient.PhoneMobile = data.CellPhone;
            noahClient.PhoneWork = data.WorkPhone;
            noahClient.Fax = data.Fax;
            // Gender is converted by its numeric value, mirroring the int cast used on import.
            noahClient.Gender = (Gender) data.Gender;
            noahClient.Birthday = data.BirthDate;
            noahClient.SocialSecurityNumber = data.SocialSecurity;
            noahClient.Email = data.Email;
            noahClient.Referral = data.Referral;
            noahClient.Physician = data.Physician;
            noahClient.Insurance1 = data.Insurance1;
            noahClient.Insurance1No = data.Insurance1Number;
            noahClient.Insurance2 = data.Insurance2;
            noahClient.Insurance2No = data.Insurance2Number;
            noahClient.Comment = data.Comment;
            noahClient.DateCreated = data.CreationDate;
            noahClient.DateModified = data.ModificationDate;

            // The sessions are converted last, and that conversion also clears and rebuilds the
            // dependencies of the known data items.
            noahClient.NoahSessionsToWrite = this.ProcessOutgoingOasSessions(client);

            return noahClient;
        }

        IDictionary<IClientId, ClientInformation> IAccessStrategyFacade.Clients => Clients; // needed to keep access to "internal" for classes in this assembly ....

        #endregion

        #region internal helpers

        private int GetNewDataItemId()
        {
            return ++newDataItemId;
        }


        private void SetNewDataItemId(ClientInformation clientInfo)
        {
            int maxLocalId = clientInfo.Details.KnownDataItems.Select(item => item.Value.dataItem.Id).Concat(new[] {0}).Max(); // Concat() is an workaround because Max() doesn't handle empty lists
            // Example: known ids 3 and 12 with newDataItemId 5 give 12, so the next new id is 13.
            // A client with no items gives 0 and leaves the counter unchanged.
            newDataItemId = Math.Max(maxLocalId, newDataItemId);
        }

        private int GetNewSessionId()
        {
            // Pre-increment: with sessionIdCount 4, the new id is 5.
            return ++sessionIdCount;
        }

        private int GetNewClientId()
        {
            // Post-increment, like CreateClient and the reading of the file's client directory,
            // so all paths share one sequence of id values.
            return clientIdCount++;
        }

        private string GetNewClientNumberAsString()
        {
            const int clientNumberMinLength = 7;

            // The doubled braces are escapes, so this produces the pattern {0:d7}. The second
            // Format pads with zeros to at least seven digits: 42 becomes 0000042, while 12345678
            // keeps its eight digits.
            string clientNumberFormat = string.Format(CultureInfo.InvariantCulture, "{{0:d{0}}}", clientNumberMinLength);
            return string.Format(CultureInfo.InvariantCulture, clientNumberFormat, ++clientNumber);
        }

        private void GetClientDataFromNha(IClientId clientId)
        {
            // Reads the client block of the directory entry stored by
            // GetClientSummaryFromNoahFile; the entry and its ClientSection must be present.
            var noahClient = Clients[clientId].ClientDirectoryEntry.ClientSection.Client;


            // The id is taken from the summary, so ClientData.ClientId and the summary resolve to
            // the same Clients key; ClientNumber, unlike the summary's number, comes from the
            // file.
            var clientData = new ClientData(this, ConnectionHandle)
            {
                Id = Clients[clientId].ClientSummary.ClientId.Id,
                ClientNumber = noahClient.ClientNo,
                FirstName = noahClient.FirstName,
                LastName = noahClient.LastName,
                Address1 = noahClient.AddressLine1,
                Address2 = noahClient.AddressLine2,
                Address3 = noahClient.AddressLine3,
                ZipCode = noahClient.Zip,
                City = noahClient.City,
                Title = noahClient.Title,
                State = noahClient.State,
                HomePhone = noahClient.PhoneHome,
                CellPhone = noahClient.PhoneMobile,
                WorkPhone = noahClient.PhoneWork,
                Fax = noahClient.Fax,
                Gender = (int) noahClient.Gender,
                BirthDate = noahClient.Birthday,
                SocialSecurity = noahClient.SocialSecurityNumber,
                Email = noahClient.Email,
                Referral = noahClient.Referral,
                Physician = noahClient.Physician,
                Insurance1 = noahClient.Insurance1,
                Insurance1Number = noahClient.Insurance1No,
                Insurance2 = noahClient.Insurance2,
                Insurance2Number = noahClient.Insurance2No,
                Comment = noahClient.Comment,
                ModificationDate = noahClient.DateModified,
                CreationDate = noahClient.DateCreated,
                Data = string.Empty
            };

            // prevent writing empty birth day from client data into client summary
            var summaryHasBirthDate = Clients[clientData.ClientId].ClientSummary.BirthDate != DateTime.MinValue
                && Clients[clientData.ClientId].ClientSummary.BirthDate != Constants.UnspecifiedDate;
            // Example: the directory entry had no birthday, so the summary holds MinValue, but the
            // client block has a real date, and the summary takes that date. A summary that
            // already has a date is never overwritten, even when the two dates differ.
            var dataHasBirthDate = clientData.BirthDate != DateTime.MinValue
                && clientData.BirthDate != Constants.UnspecifiedDate;

            if (!summaryHasBirthDate && dataHasBirthDate)
            {
                (Clients[clientData.ClientId].ClientSummary as ClientSummary).BirthDate = clientData.BirthDate;
            }

            Clients[clientData.ClientId].Details.ClientData = clientData;
        }

        private void GetClientSessionsFromNha(IClientDirectoryEntry clientDirectoryEntry, ClientInformation clientInfo)
        {
            // A null entry leaves the client with no sessions, and none of the counters below are
            // set.
            if (clientDirectoryEntry == null)
            {
                return;
            }

            // Parsing receives this accessor's logger.
            IList<INoahSession> noahSessions = clientDirectoryEntry.ClientSection.Client.ParseNoahSessions(this.Log());

            foreach (INoahSession noahSession in noahSessions)
            {
                ProcessIncomingNoahSession(noahSession, clientInfo);
            }
            // Each file session can have produced several sessions. Empty ones are removed before
            // dependency conversion and counting, so neither step sees them.
            NhaFileHelpers.RemoveEmptySessions(clientInfo);
            // currently no ExtractHaInstrumentVersion because Version would not fit data for Agent because of dependencies generation

            foreach (SessionInformation sessionInformation in clientInfo.Details.Sessions.Values)
            {
                NhaFileHelpers.ConvertToOasDependencies(sessionInformation);
            }

            // Counted after the conversions, so the number covers only the sessions that remain.
            clientInfo.Details.ImportedDataItemCounter = NhaFileHelpers.CountDataItemsForClient(clientInfo);
            
            this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "{0} Noah sessions converted to {1} OAS sessions with {2} data items for client {3}", 
                noahSessions.Count, noahSessions.Count, 
                clientInfo.Details.ImportedDataItemCounter, clientInfo.ClientSummary.LastName));
            this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "{0} imported and {1} ignored Actions for client {2}",
                clientInfo.Details.ImportedActionCounter, clientInfo.Details.UnimportedActionCounter, clientInfo.Details.ClientData.LastName));
        }

        /// <summary>
        /// There are three cases, decided by the handle. With this handle, the given object is
        /// stored and renumbered only if its Id is negative. With another handle, a deep copy with
        /// a new id and this handle is stored. With null, an empty session with a new id is
        /// created. The session's items are then registered, and the session is stored under its
        /// summary's session id.
        /// </summary>
        private ISessionData AddSessionToClientInformation(ClientInformation clientInfo, bool setAsActiveSession, SessionData sessionData = null)
        {
            // create session data
            SessionData origSessionData = null;

            // import from Hal
            if (sessionData != null && sessionData.ConnectionHandle == ConnectionHandle) 
            {
                origSessionData = sessionData;

                // Only a negative Id is replaced; zero and positive ids are kept as given.
                if (origSessionData.Id < 0)
                {
                    origSessionData.Id = GetNewSessionId();
                }

                // Each log line reads Details.ClientData.LastName, so the client's ClientData must
                // be loaded before any case runs.
                this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "Read session with id {0} in OAS {1} for client {2}",
                    origSessionData.SessionSummary.SessionId.Id, ConnectionHandle.Handle, clientInfo.Details.ClientData.LastName));
            }

            // if added from NHA
            if (sessionData != null && sessionData.ConnectionHandle != ConnectionHandle) 
            {
                origSessionData = sessionData.DeepCopy();
                origSessionData.Id = GetNewSessionId();

                origSessionData.ConnectionHandle = ConnectionHandle;

                this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "Add session with id {0} in OAS {1} from OAS {2} for client {3}",
                    origSessionData.SessionSummary.SessionId.Id, ConnectionHandle.Handle, sessionData.ConnectionHandle.Handle, clientInfo.Details.ClientData.LastName));

            }

            // if added from UI
            if (sessionData == null) 
            {
                var originalSessionSummary = new DataProviderSessionSummary
                {
                    CreationDate = DateTime.Now,
                    Description = ""
                };

                origSessionData = new SessionData(ConnectionHandle, originalSessionSummary) { Id = GetNewSessionId() };

                this.Log().Debug(string.Format(CultureInfo.InvariantCulture, "Add new session with id {0} in OAS {1} for client {2}",
                            origSessionData.SessionSummary.SessionId.Id, ConnectionHandle.Handle, clientInfo.Details.ClientData.LastName));

            }

            var sessionInfo = new SessionInformation
            {
                SessionData = origSessionData,
                ClientInformation = clientInfo,
                Dependencies = new List<int>()
            };
            // Items are registered before the session is stored, so the ids inside the session
            // already match the keys of KnownDataItems.
            CreateIntermediateDataItems(sessionInfo);
            clientInfo.Details.Sessions[origSessionData.SessionSummary.SessionId] = sessionInfo;

            if (setAsActiveSession)
            {
                clientInfo.Details.ActiveSession = origSessionData.SessionSummary.SessionId;
            }

            return origSessionData;
        }

        /// <summary>
        /// Chooses the object to store. A non-new item with this handle is rejected. A new item
        /// with this handle, or an item without handle and with a negative id, is stored as it is.
        /// An item from another handle is deep-copied. An item without handle and with id 0 or
        /// above is dropped. The caller already returns on null, so logging is null here only for
        /// types other than DataProviderItem, which are replaced by an empty item.
        /// </summary>
        private void AddInstrumentLoggingToClientInformation(ClientInformation clientInfo, IDataProviderItem instrumentLoggingData)
        {
            DataProviderItem dataLogging = null;

            var logging = instrumentLoggingData as DataProviderItem;

            if (logging != null && !logging.IsNew && ConnectionHandle == logging.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data which was previously already saved.");
            }

            if (logging != null && logging.ConnectionHandle == ConnectionHandle)
            {
                dataLogging = logging;
            }

            if (logging != null && logging.ConnectionHandle == null && logging.Id < 0)
            {
                dataLogging = logging;
            }

            if (logging != null && logging.ConnectionHandle != ConnectionHandle && logging.ConnectionHandle != null)
            {
                dataLogging = logging.DeepCopy();
            }

            // data is empty
            if (logging == null)
            {
                dataLogging = new DataProviderItem();
            }

            if (dataLogging == null)
            {
                return;
            }

            // Init as logging
            this.CreateIntermediateDataItem(clientInfo, dataLogging, Side.Both, this.ConnectionKey.ModuleId,
                dataLogging.CreationDate);
            // By now CreateIntermediateDataItem has given the item this handle and an id, reusing
            // the id of an earlier copy of the same source key. The item is registered with
            // Side.Both, the accessor's module id and its own CreationDate.
            clientInfo.Details.LoggingData.Add(dataLogging);
        }

        /// <summary>
        /// Follows the same rules as AddInstrumentLoggingToClientInformation but stores into
        /// RecdMeasurementData. Here a null argument can arrive from AddInSituRECDMeasurementData
        /// and is stored as a new empty item.
        /// </summary>
        private void AddRecdMeasurementToClientInformation(ClientInformation clientInfo, IDataProviderItem recdMeasurementData)
        {
            DataProviderItem measurementData = null;

            var recdMeasurement = recdMeasurementData as DataProviderItem;

            if (recdMeasurement != null && !recdMeasurement.IsNew && ConnectionHandle == recdMeasurement.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data which was previously already saved.");
            }

            if (recdMeasurement != null && recdMeasurement.ConnectionHandle == ConnectionHandle)
            {
                measurementData = recdMeasurement;
            }

            if (recdMeasurement != null && recdMeasurement.ConnectionHandle == null && recdMeasurement.Id < 0)
            {
                measurementData = recdMeasurement;
            }

            if (recdMeasurement != null && recdMeasurement.ConnectionHandle != ConnectionHandle && recdMeasurement.ConnectionHandle != null)
            {
                measurementData = recdMeasurement.DeepCopy();
            }

            // data is empty
            if (recdMeasurement == null)
            {
                measurementData = new DataProviderItem();
            }

            if (measurementData == null)
            {
                return;
            }

            // Init as logging
            this.CreateIntermediateDataItem(clientInfo, measurementData, Side.Both, this.ConnectionKey.ModuleId,
                measurementData.CreationDate);
            clientInfo.Details.RecdMeasurementData.Add(measurementData);
        }

        /// <summary>
        /// LauncherToFittingExt 113.3
        /// Or Client.Session.Data must not have write access to the database, Data must not call back the server, so 
        /// accessor has to trigger="Check whether service can be called"
        /// </summary>
        private void ThrowIfNotInitialized()
        {
            // IsInitialized is true only between a successful Init and the next Reset.
            if (!IsInitialized)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Data accessor not initialized."));
            }
        }

        /// <summary>
        /// Creates and stores one session for an action group. Example: with IdOfFirstSession 40
        /// and two sessions already stored, the id is 42. The summary is built with the file
        /// session's date, and sessionDate is then written to SessionData.CreationDate.
        /// </summary>
        private SessionInformation AddOasSession(INoahSession noahSession, ClientInformation clientInfo, DateTime sessionDate)
        {
            var summary = new DataProviderSessionSummary
            {
                CreationDate = noahSession.DateCreated,
                Description = ""
            };

            SessionData sessionData = new SessionData(this.ConnectionHandle, summary)
            {
                Id = clientInfo.IdOfFirstSession == null ? GetNewSessionId() : clientInfo.IdOfFirstSession.Value + clientInfo.Details.Sessions.Count
            };

            var sessionInfo = new SessionInformation {SessionData = sessionData, ClientInformation = clientInfo, Dependencies = new List<int>()};
            // Storing the session right away makes Sessions.Count one larger for the next group,
            // which gives consecutive ids.
            clientInfo.Details.Sessions[sessionData.SessionSummary.SessionId] = sessionInfo;
            sessionInfo.SessionData.CreationDate = sessionDate;

            return sessionInfo;
        }

        private void ProcessIncomingNoahSession(INoahSession noahSession, ClientInformation clientInfo)
        {
            // Fix outdated NHA data: If the "LastModified" date is less than the action creation date (due to compatibility reasons), use lastmodified.
            foreach (var noahAction in noahSession.Actions)
            {
                // Only an action created earlier than its last modification changes: created 09:50
                // and modified 10:05 becomes created 10:05. Actions whose creation is at or after
                // the modification keep their date.
                switch (DateTime.Compare(noahAction.DateCreated, noahAction.LastModifiedDate))
                {
                    case -1:
                        noahAction.DateCreated = noahAction.LastModifiedDate;
                        break;
                }
            }

            // LINQ OrderBy is stable, so the second OrderBy sorts by creation date and keeps the
            // module-id string order for ties, where "10" sorts before "9". Only actions whose
            // Removed is "0" or, in any case, "false" remain, and a null Removed throws. Groups
            // are keyed by ActionGroup and appear in the order of their first action.
            IEnumerable<IGrouping<DateTime, INoahAction>> sortedActions = noahSession.Actions.OrderBy(action => ((int)action.ModuleId).ToString()).OrderBy(action => action.DateCreated)
                .Where(action => action.Removed == "0" || action.Removed.ToUpperInvariant() == "FALSE").GroupBy(action => action.ActionGroup);
            foreach (IGrouping<DateTime, INoahAction> actions in sortedActions)
            {
                // Uses the dates after the adjustment above, so the session date is the latest
                // action of the group.
                DateTime maxCreationDate = actions.Max(act => act.DateCreated);
                SessionInformation sessionInfo = AddOasSession(noahSession, clientInfo, maxCreationDate);
                foreach (INoahAction noahAction in actions)
                {
                    NhaFileHelpers.ProcessIncomingActionFromNhaDao(noahAction, sessionInfo);
                }
            }
        }

        /// <summary>
        /// Rebuilds the outgoing sessions. Dependencies of all known items are cleared, sessions
        /// are sorted by creation time and merged into one INoahSession per calendar day, and each
        /// data item id is exported at most once for the whole client. A day session left without
        /// actions is dropped.
        /// </summary>
        private IList<INoahSession> ProcessOutgoingOasSessions(ClientInformation clientInfo)
        {
            var noahSessions = new List<INoahSession>();
            // remove old dependencies
            clientInfo.Details.KnownDataItems.Values.ToList().ForEach(item => item.Dependecies.Clear());

            IOrderedEnumerable<SessionInformation> sessions = clientInfo.Details.Sessions.Values.OrderBy(sessionInformation => sessionInformation.SessionData.SessionSummary.CreationDate);
            INoahSession noahSession = null;
            var alreadyProcessedDataItemIds = new List<int>(); // there are data items (with different ids) that should contain the same value - only export one of them
            // Reset for each export, so the counter reflects only this run.
            clientInfo.Details.ExportedActionCounter = 0;
            foreach (SessionInformation sessionInformation in sessions)
            {
                // Example: sessions created at 09:00 and 15:00 on one day share one INoahSession
                // dated 09:00, and a session on the next day starts a new one. After an empty day
                // session is dropped, the next session starts a fresh one even on the same day.
                if (noahSession == null || noahSession.DateCreated.Date != sessionInformation.SessionData.SessionSummary.CreationDate.Date)
                {
                    noahSession = this.NoahSession;
                    noahSession.DateCreated = sessionInformation.SessionData.SessionSummary.CreationDate;
                    noahSessions.Add(noahSession);
                }

                this.ProcessAudiogram(noahSession, alreadyProcessedDataItemIds, sessionInformation);
                this.ProcessAllDataItems(noahSession, alreadyProcessedDataItemIds, sessionInformation);

                // The action count covers the whole day so far, so the session is removed only
                // when no session of that day has added an action yet.
                if (noahSession.Actions.Count == 0)
                {
                    this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Empty Noah session while exporting data for client: FirstName='{0}', LastName='{1}'", clientInfo.Details.ClientData.FirstName, clientInfo.Details.ClientData.LastName));
                    noahSessions.Remove(noahSession);
                    noahSession = null;
                }
                if (noahSession != null)
                {
                    clientInfo.Details.ExportedActionCounter += noahSession.Actions.Count;
                    if (noahSession.Actions != null)
                    {
                        // Sorting after each session keeps the day's actions in
                        // NhaFileActionsComparer order as more are appended.
                        noahSession.SortActions(new NhaFileActionsComparer());
                    }
                }
            }

            return noahSessions;
        }

        /// <summary>
        /// Skips audiograms that are not the concrete AudiogramData, that were already exported, or
        /// that the converter turns into null.
        /// </summary>
        private void ProcessAudiogram(INoahSession noahSession, List<int> alreadyProcessedDataItemIds, SessionInformation sessionInformation)
        {
            var audiogram = sessionInformation.SessionData.AudiogramData as AudiogramData;
            if (audiogram == null)
            {
                return;
            }

            if (alreadyProcessedDataItemIds.Contains(audiogram.Id))
            {
                return;
            }

            INoahAction action = NoahAudiogramConverter.AudiogramDataToNahAction(audiogram, NoahAction);
            if (action == null)
            {
                return;
            }

            // The action group is the session's creation date, the same key that import uses to
            // split actions back into sessions.
            action.ActionGroup = sessionInformation.SessionData.SessionSummary.CreationDate;

            alreadyProcessedDataItemIds.Add(audiogram.Id);
            noahSession.Actions.Add(action);
        }

        /// <summary>
        /// The client-wide logging and RECD items are offered to every session, but the shared id
        /// list lets each one be emitted by the first session that converts it. Common data and
        /// each strict side follow.
        /// </summary>
        private void ProcessAllDataItems(INoahSession noahSession, List<int> alreadyProcessedDataItemIds, SessionInformation sessionInformation)
        {
            ProcessOutgoingOasDataItems(sessionInformation, sessionInformation.ClientInformation.Details.LoggingData, noahSession, alreadyProcessedDataItemIds);
            ProcessOutgoingOasDataItems(sessionInformation, sessionInformation.ClientInformation.Details.RecdMeasurementData, noahSession, alreadyProcessedDataItemIds);
            ProcessOutgoingOasDataItems(sessionInformation, sessionInformation.SessionData.CommonData, noahSession, alreadyProcessedDataItemIds);
            foreach (StrictSide strictSide in sessionInformation.SessionData.Data.StrictSides)
            {
                ProcessOutgoingOasDataItems(sessionInformation, sessionInformation.SessionData.Data.GetSide(strictSide), noahSession, alreadyProcessedDataItemIds);
            }
        }

        private void ProcessOutgoingOasDataItems(SessionInformation sessionInformation, IEnumerable<IDataProviderItem> dataItems, INoahSession noahSession, List<int> alreadyProcessedDataItemIds)
        {
            // The foreach casts each item to DataProviderItem and throws for other types. Every id
            // must be a key of KnownDataItems, or the indexer throws.
            foreach (DataProviderItem dataItem in dataItems)
            {
                if (alreadyProcessedDataItemIds.Contains(dataItem.Id))
                {
                    continue;
                }
                IntermediateDataItem intermediateDataItem = sessionInformation.ClientInformation.Details.KnownDataItems[dataItem.Id];
                NhaFileHelpers.ConvertToNoahDependencies(intermediateDataItem, dataItems, sessionInformation);
                INoahAction action = DataItemToAction(intermediateDataItem, sessionInformation);
                // Items that yield no action are not recorded, so a later session may still export
                // the same id.
                if (action == null)
                {
                    // data is not existing
                    continue;
                }
                alreadyProcessedDataItemIds.Add(dataItem.Id);
                noahSession.Actions.Add(action);
            }
        }

        private IPersistentData CreateIntermediateDataItem(SessionInformation sessionInformation, IPersistentData dataItem, Side side)
        {
            return CreateIntermediateDataItem(sessionInformation.ClientInformation, dataItem, side, sessionInformation.SessionData.SessionSummary.ModuleId, sessionInformation.SessionData.SessionSummary.CreationDate);
        }

        /// <summary>
        /// Registers an item in KnownDataItems and gives it this connection's handle and a stable
        /// id. An item from another handle is matched by its original key, so a second copy of the
        /// same source reuses the first copy's id; otherwise it gets a new id. A local item keeps
        /// its id unless that id is negative. The returned object is the registered one, which can
        /// differ from the argument.
        /// </summary>
        private IPersistentData CreateIntermediateDataItem(ClientInformation clientInformation, IPersistentData dataItem, Side side, int moduleId, DateTime groupingDate)
        {
            IPersistentDataKey sourceDataItemKey = null;
            IntermediateDataItem foundItem;
            if (dataItem.ConnectionHandle != ConnectionHandle)
            {
                sourceDataItemKey = dataItem.Key;
                foundItem = clientInformation.Details.KnownDataItems.Values.FirstOrDefault(item => Equals(item.SourceDataItemKey, sourceDataItemKey));
                // The source key was read before this line, because changing the handle may change
                // what Key returns.
                dataItem.ConnectionHandle = ConnectionHandle;
                dataItem.Id = (foundItem != null) ? foundItem.dataItem.Id : GetNewDataItemId();
            }
            else
            {
                if (dataItem.Id < 0)
                {
                    dataItem.Id = GetNewDataItemId();
                }
                clientInformation.Details.KnownDataItems.TryGetValue(dataItem.Id, out foundItem);
            }

            if (foundItem == null)
            {
                foundItem = new IntermediateDataItem
                {
                    dataItem = dataItem,
                    side = side,
                    ModuleId = (ModuleId)moduleId,
                    ActionGroup = groupingDate,
                    SourceDataItemKey = sourceDataItemKey
                };
                clientInformation.Details.KnownDataItems.Add(dataItem.Id, foundItem);
            }
            return foundItem.dataItem;
        }

        private INoahAction DataItemToAction(IntermediateDataItem intermediateDataItem, SessionInformation session)
        {
            // The module id is taken from the session on every export. For logging and RECD items
            // registered with Side.Both, it is replaced below by the accessor's own module id.
            var dataItem = (DataProviderItem) intermediateDataItem.dataItem;

            intermediateDataItem.ModuleId = (ModuleId) session.SessionData.SessionSummary.ModuleId;

            if (dataItem.DataId == DataItemId.DataLogging || dataItem.DataId == DataItemId.InSituRECDMeasurement)
            {
                if (intermediateDataItem.side == Side.Both) // Before, DataLogging was hardcoded on Binaural, now we set the module which was used for fitting. Only if an other OAS Instrument was chosen for binaural we overwrite the module.
                {
                    intermediateDataItem.ModuleId = (ModuleId)this.ConnectionKey.ModuleId;
                }
            }

            NhaFileHelpers.ProcessOutgoingIntermediateDataItem(session, intermediateDataItem);

            // NoahAction is read once and returned only when the converter reports success;
            // otherwise null tells the caller to skip the item.
            var action = NoahAction;
            return NhaFileActionDataItemConverter.ToAction(intermediateDataItem, action) ? action : null;
        }

        /// <summary>
        /// Registers the audiogram, the common items and each side's items, and writes the
        /// registered id back, so the session's objects carry the ids used as KnownDataItems keys.
        /// </summary>
        private void CreateIntermediateDataItems(SessionInformation sessionInformation)
        {
            if (sessionInformation.SessionData.AudiogramData != null)
            {
                IPersistentData dataItem = CreateIntermediateDataItem(sessionInformation, (AudiogramData)sessionInformation.SessionData.AudiogramData, Side.Both);
                sessionInformation.SessionData.AudiogramData.SetId(dataItem.Id);
            }

            foreach (DataProviderItem commonItem in sessionInformation.SessionData.CommonData)
            {
                commonItem.Id = CreateIntermediateDataItem(sessionInformation, commonItem, Side.Both).Id;
            }

            foreach (var strictSide in sessionInformation.SessionData.Data.StrictSides)
            {
                IEnumerable<IDataProviderItem> items = sessionInformation.SessionData.Data[strictSide];
                // A side without an item collection is skipped instead of throwing.
                if (items == null)
                {
                    continue;
                }
                foreach (DataProviderItem item in items)
                {
                    item.Id = CreateIntermediateDataItem(sessionInformation, item, (Side)strictSide).Id;
                }
            }
        }

        #endregion

        #region not needed

        public int MaxFastViewSize => 0;

        #endregion not needed
    }
}
