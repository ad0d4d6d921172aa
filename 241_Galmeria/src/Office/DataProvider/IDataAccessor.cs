/*
 * Single gateway to an office data provider that puts in one interface the client, session, user,
 * audiogram, REM, logging and module calls which IOasDataProvider, IClientManager,
 * ISessionManager, IUserManager and IActivityLogger spread over separate objects, all keyed by
 * client and session ids. Configure takes a connection key and handle, Init returns an
 * OasConnectionStatus, and IsInitialized and Reset sit beside them. Feature groups are headed by
 * Is...Supported flags for the caller to test. Events report new audiograms, removed sessions,
 * updated clients, and disconnect or patient-switch requests.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    public interface IDataAccessor
    {
        event EventHandler NewAudiogram;
        event EventHandler<SessionEventArgs> SessionRemoved;
        event EventHandler<ClientEventArgs> ClientUpdated;

        /// <summary>
        /// These request events carry a ConnectionKey; DisconnectRequestReply and
        /// SwitchPatientRequestReply take a bool telling whether the request is accepted.
        /// </summary>
        event EventHandler<ConnectionKeyEventArgs> DisconnectRequest;
        event EventHandler<ConnectionKeyEventArgs> SwitchPatientRequest;
        /// <summary>
        /// Carries a bool outcome rather than custom event arguments.
        /// </summary>
        event EventHandler<bool> SwitchPatientComplete;

        void Configure(ConnectionKey connectionKey, ConnectionHandle connectionHandle);

        ConnectionHandle ConnectionHandle { get; }
        ConnectionKey ConnectionKey { get; }

        bool IsClientReadOnly { get; }

        bool IsInitialized { get; }
        /// <summary>
        /// The returned status separates a connected module from causes such as an invalid key, a
        /// module already running, no NOAH client selected, a SQL Server timeout or a missing
        /// database.
        /// </summary>
        OasConnectionStatus Init();
        void Reset();

        void DisconnectRequestReply(bool accept);
        void SwitchPatientRequestReply(bool accept);

        /// <summary>
        /// FastView support is a flag plus an int size limit with no stated unit.
        /// </summary>
        bool CanProcessFastView { get; }
        int MaxFastViewSize { get; }

        string GetServerMachineName();
        IUser ActiveUser { get; }

        IUser LoadUser(IUserId userId);
        IList<IUserId> LoadUserIds();
        IUser SaveUser(IUser user);

        /// <summary>
        /// Each Is...Supported flag heads the group of calls after it: clients here, then sessions,
        /// modules and activity logging further down.
        /// </summary>
        bool IsClientManagementSupported { get; }
        IClientData CreateClient();
        IClientId GetActiveClientId();
        void SetActiveClientId(IClientId clientId);
        IList<IClientId> LoadClientIds();
        IClientSummary LoadClientSummary(IClientId clientId);
        IClientData LoadClientData(IClientId clientId);
        void CleanUpAfterClient(IClientId clientId);
        void RemoveClient(IClientId clientId);
        void RemoveClients(IList<IClientId> clientIds);
        IClientData SaveClientData(IClientData clientData);
        bool HasFittingSessions(IClientId clientId);
        /// <summary>
        /// formatVersion is optional and defaults to null.
        /// </summary>
        ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null);

        bool IsSessionManagementSupported { get; }
        ISessionData CreateSessionData(IClientId clientId, ISessionData baseSession);
        ISessionId GetActiveSessionId(IClientId clientId);
        void SetActiveSessionId(IClientId clientId, ISessionId sessionId);
        IList<ISessionId> LoadSessionIds(IClientId clientId);
        ISessionData LoadSessionData(IClientId clientId, ISessionId sessionId);
        IDataProviderSessionSummary LoadSessionSummary(IClientId clientId, ISessionId sessionId);
        /// <summary>
        /// Returns only a summary; LoadSessionData gives the full record for one session id.
        /// </summary>
        IDataProviderSessionSummary LoadLastFittingSessionSummary(IClientId clientId);
        void RemoveSessionData(IClientId clientId, ISessionId sessionId);
        ISessionData SaveSessionData(IClientId clientId, ISessionData sessionData);

        bool IsSessionPreselectedByOfficeSystem { get; }

        /// <summary>
        /// Instrument logging is added one item at a time here, while IClientManager saves a whole
        /// list.
        /// </summary>
        void AddInstrumentLogging(IClientId clientId, IDataProviderItem instrumentLoggingData);
        IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId);
        IAudiogramData LoadLatestAudiogram(IClientId clientId);

        IAudiogramData GetAudiogram(int officeAudiogramId);
        IAudiogramData[] GetAllAudiograms(IClientId clientId);

        IRemData LoadLatestRemData(IClientId clientId);
        /// <summary>
        /// Narrows the latest REM data to one module id.
        /// </summary>
        IRemData LoadLatestRemDataByModuleId(IClientId clientId, int moduleId);

        /// <summary>
        /// Returns an untyped object, so callers must cast it to whatever the provider hands back.
        /// </summary>
        object RetrieveOasBackdoor();

        bool IsModuleManagementSupported { get; }
        IOasModuleManager ModuleManager { get; }

        IOfficeImcAccessor ImcAccessor { get; }

        bool IsActivityLoggingSupported { get; }
        /// <summary>
        /// Has a setter, so logging can be switched on and off apart from
        /// IsActivityLoggingSupported.
        /// </summary>
        bool IsActivityLoggingEnabled { get; set; }
        /// <summary>
        /// A property despite the Get prefix, read without parentheses.
        /// </summary>
        int GetNumberOfLogEntries { get; }

        IEnumerable<IActivityLogEntry> LogEntries();
        IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId);

        /// <summary>
        /// There is no PrepareNewLogEntry here, unlike IActivityLogger; the entry comes in built
        /// and the stored entry is returned.
        /// </summary>
        IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry);

        /// <summary>
        /// Named differently from IClientManager's LoadAllInSituRECDMeasurements, so map the two by
        /// meaning, not by name.
        /// </summary>
        IList<IDataProviderItem> LoadAllInSituRECDMeasurementData(IClientId clientId);
        void AddInSituRECDMeasurementData(IClientId clientId, IDataProviderItem measurementData);
    }
}
