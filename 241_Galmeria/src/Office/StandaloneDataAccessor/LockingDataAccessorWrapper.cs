/*
 * Coordinates threads sharing one standalone data accessor by forwarding each member to a single
 * inner instance while holding a ReaderWriterLockSlim. Property getters take the shared read lock,
 * so several threads may read them at once. The IsActivityLoggingEnabled setter and every method,
 * including the Get and Load queries, take the exclusive write lock, so no two method calls
 * overlap and none runs alongside a property read. Event subscriptions bypass the lock and go
 * straight to the inner accessor. The lock belongs to this instance, so only callers that go
 * through the same wrapper are coordinated with each other.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.StandaloneDataAccessor
{
    public class LockingDataAccessorWrapper : IDataAccessor
    {
        /// <summary>
        /// Requires the concrete StandaloneDataAccessor, yet everything after this uses it only
        /// through IDataAccessor.
        /// </summary>
        public LockingDataAccessorWrapper(StandaloneDataAccessor inner)
        {
            this.inner = inner;
            // Built with the default constructor, so the lock does not allow recursion: a thread
            // that already holds it and enters again gets a LockRecursionException. That covers an
            // inner call, or an event handler raised during one, that calls back into this same
            // wrapper on the same thread.
            this.rwlock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// One lock guards every member of this wrapper; it is created once and never replaced.
        /// </summary>
        private readonly ReaderWriterLockSlim rwlock;

        /// <summary>
        /// All members forward here; no state of the inner accessor is cached in the wrapper.
        /// </summary>
        private readonly IDataAccessor inner;

        /// <summary>
        /// Returns whatever the delegate produces. The finally block releases the read lock even if
        /// the delegate throws, so a failing getter cannot leave the lock held and block later
        /// writers.
        /// </summary>
        private T WithReaderLock<T>(Func<T> action)
        {
            this.rwlock.EnterReadLock();
            try
            {
                return action();
            }
            finally
            {
                this.rwlock.ExitReadLock();
            }
        }

        /// <summary>
        /// Waits until no reader or writer holds the lock, then runs the delegate alone; the
        /// finally block frees the lock on return or exception.
        /// </summary>
        private T WithWriterLock<T>(Func<T> action)
        {
            this.rwlock.EnterWriteLock();
            try
            {
                return action();
            }
            finally
            {
                this.rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Overload for void members such as setters and commands, with the same enter, run and
        /// release-in-finally order as the generic version.
        /// </summary>
        private void WithWriterLock(Action action)
        {
            this.rwlock.EnterWriteLock();
            try
            {
                action();
            }
            finally
            {
                this.rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The lock is held only while the getter runs; an object returned here is then used with
        /// no lock held.
        /// </summary>
        public ConnectionHandle ConnectionHandle => this.WithReaderLock(() => this.inner.ConnectionHandle);

        public ConnectionKey ConnectionKey => this.WithReaderLock(() => this.inner.ConnectionKey);

        public bool IsClientReadOnly => this.WithReaderLock(() => this.inner.IsClientReadOnly);

        public bool IsInitialized => this.WithReaderLock(() => this.inner.IsInitialized);

        public bool CanProcessFastView => this.WithReaderLock(() => this.inner.CanProcessFastView);

        public int MaxFastViewSize => this.WithReaderLock(() => this.inner.MaxFastViewSize);

        public IUser ActiveUser => this.WithReaderLock(() => this.inner.ActiveUser);

        public bool IsClientManagementSupported => this.WithReaderLock(() => this.inner.IsClientManagementSupported);

        public bool IsSessionManagementSupported => this.WithReaderLock(() => this.inner.IsSessionManagementSupported);

        public bool IsSessionPreselectedByOfficeSystem => this.WithReaderLock(() => this.inner.IsSessionPreselectedByOfficeSystem);

        public bool IsModuleManagementSupported => this.WithReaderLock(() => this.inner.IsModuleManagementSupported);

        /// <summary>
        /// Managers and accessors handed out by these properties are used without this wrapper's
        /// lock once the getter returns.
        /// </summary>
        public IOasModuleManager ModuleManager => this.WithReaderLock(() => this.inner.ModuleManager);

        public IOfficeImcAccessor ImcAccessor => this.WithReaderLock(() => this.inner.ImcAccessor);

        public bool IsActivityLoggingSupported => this.WithReaderLock(() => this.inner.IsActivityLoggingSupported);

        /// <summary>
        /// The getter shares the read lock, while the setter takes the write lock; a set waits for
        /// readers already inside to leave.
        /// </summary>
        public bool IsActivityLoggingEnabled { get => this.WithReaderLock(() => this.inner.IsActivityLoggingEnabled); set => this.WithWriterLock(() => this.inner.IsActivityLoggingEnabled = value); }

        public int GetNumberOfLogEntries => this.WithReaderLock(() => this.inner.GetNumberOfLogEntries);

        /// <summary>
        /// Add and remove go to the inner accessor with no lock, so handlers are attached there and
        /// run on whatever thread it raises them. If it raises one during a locked call, that
        /// thread still holds the lock, and a call back into this wrapper from the handler throws.
        /// </summary>
        public event EventHandler NewAudiogram { add => this.inner.NewAudiogram += value; remove => this.inner.NewAudiogram -= value; }
        public event EventHandler<SessionEventArgs> SessionRemoved { add => this.inner.SessionRemoved += value; remove => this.inner.SessionRemoved -= value; }
        public event EventHandler<ClientEventArgs> ClientUpdated { add => this.inner.ClientUpdated += value; remove => this.inner.ClientUpdated -= value; }
        public event EventHandler<ConnectionKeyEventArgs> DisconnectRequest { add => this.inner.DisconnectRequest += value; remove => this.inner.DisconnectRequest -= value; }
        public event EventHandler<ConnectionKeyEventArgs> SwitchPatientRequest { add => this.inner.SwitchPatientRequest += value; remove => this.inner.SwitchPatientRequest -= value; }
        public event EventHandler<bool> SwitchPatientComplete { add => this.inner.SwitchPatientComplete += value; remove => this.inner.SwitchPatientComplete -= value; }

        /// <summary>
        /// From here each method takes the exclusive write lock, whether it changes data or only
        /// reads it.
        /// </summary>
        public void AddInSituRECDMeasurementData(IClientId clientId, IDataProviderItem measurementData) => this.WithWriterLock(() => this.inner.AddInSituRECDMeasurementData(clientId, measurementData));

        public void AddInstrumentLogging(IClientId clientId, IDataProviderItem instrumentLoggingData) => this.WithWriterLock(() => this.inner.AddInstrumentLogging(clientId, instrumentLoggingData));

        /// <summary>
        /// Configure, Init and Reset run under the same exclusive lock, so none can overlap a
        /// property read or another method call.
        /// </summary>
        public void Configure(ConnectionKey connectionKey, ConnectionHandle connectionHandle) => this.WithWriterLock(() => this.inner.Configure(connectionKey, connectionHandle));

        public IClientData CreateClient() => this.WithWriterLock(() => this.inner.CreateClient());

        public ISessionData CreateSessionData(IClientId clientId, ISessionData baseSession) => this.WithWriterLock(() => this.inner.CreateSessionData(clientId, baseSession));

        public void DisconnectRequestReply(bool accept) => this.WithWriterLock(() => this.inner.DisconnectRequestReply(accept));

        /// <summary>
        /// Read-only queries such as this one are serialized like writes: two threads asking at
        /// once run one after the other.
        /// </summary>
        public IClientId GetActiveClientId() => this.WithWriterLock(() => this.inner.GetActiveClientId());

        public ISessionId GetActiveSessionId(IClientId clientId) => this.WithWriterLock(() => this.inner.GetActiveSessionId(clientId));

        public IAudiogramData[] GetAllAudiograms(IClientId clientId) => this.WithWriterLock(() => this.inner.GetAllAudiograms(clientId));

        public IAudiogramData GetAudiogram(int officeAudiogramId) => this.WithWriterLock(() => this.inner.GetAudiogram(officeAudiogramId));

        public string GetServerMachineName() => this.WithWriterLock(() => this.inner.GetServerMachineName());

        public bool HasFittingSessions(IClientId clientId) => this.WithWriterLock(() => this.inner.HasFittingSessions(clientId));

        public OasConnectionStatus Init() => this.WithWriterLock(() => this.inner.Init());

        public IList<IDataProviderItem> LoadAllInSituRECDMeasurementData(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadAllInSituRECDMeasurementData(clientId));

        public IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadAllInstrumentLoggings(clientId));

        public IClientData LoadClientData(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadClientData(clientId));

        public void CleanUpAfterClient(IClientId clientId) => this.WithWriterLock(() => this.inner.CleanUpAfterClient(clientId));

        public IList<IClientId> LoadClientIds() => this.WithWriterLock(() => this.inner.LoadClientIds());

        public IClientSummary LoadClientSummary(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadClientSummary(clientId));

        public IDataProviderSessionSummary LoadLastFittingSessionSummary(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadLastFittingSessionSummary(clientId));

        public IAudiogramData LoadLatestAudiogram(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadLatestAudiogram(clientId));

        /// <summary>
        /// A null formatVersion, the default, is passed through to the inner accessor as is.
        /// </summary>
        public ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null) => this.WithWriterLock(() => this.inner.LoadLatestClientProfile(clientId, formatVersion));

        public IRemData LoadLatestRemData(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadLatestRemData(clientId));

        public IRemData LoadLatestRemDataByModuleId(IClientId clientId, int moduleId) => this.WithWriterLock(() => this.inner.LoadLatestRemDataByModuleId(clientId, moduleId));

        public ISessionData LoadSessionData(IClientId clientId, ISessionId sessionId) => this.WithWriterLock(() => this.inner.LoadSessionData(clientId, sessionId));

        public IList<ISessionId> LoadSessionIds(IClientId clientId) => this.WithWriterLock(() => this.inner.LoadSessionIds(clientId));

        public IDataProviderSessionSummary LoadSessionSummary(IClientId clientId, ISessionId sessionId) => this.WithWriterLock(() => this.inner.LoadSessionSummary(clientId, sessionId));

        public IUser LoadUser(IUserId userId) => this.WithWriterLock(() => this.inner.LoadUser(userId));

        public IList<IUserId> LoadUserIds() => this.WithWriterLock(() => this.inner.LoadUserIds());

        /// <summary>
        /// The lock covers only the call that produces the sequence; any work done later while
        /// enumerating the result runs after the lock is released. The same applies to the overload
        /// below.
        /// </summary>
        public IEnumerable<IActivityLogEntry> LogEntries() => this.WithWriterLock(() => this.inner.LogEntries());

        public IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId) => this.WithWriterLock(() => this.inner.LogEntries(clientId));

        public void RemoveClient(IClientId clientId) => this.WithWriterLock(() => this.inner.RemoveClient(clientId));

        /// <summary>
        /// The whole list is handed to the inner accessor in one locked call, so no other member
        /// runs between removals made by that call.
        /// </summary>
        public void RemoveClients(IList<IClientId> clientIds) => this.WithWriterLock(() => this.inner.RemoveClients(clientIds));

        public void RemoveSessionData(IClientId clientId, ISessionId sessionId) => this.WithWriterLock(() => this.inner.RemoveSessionData(clientId, sessionId));

        public void Reset() => this.WithWriterLock(() => this.inner.Reset());

        /// <summary>
        /// The returned object is untyped and is used outside this wrapper's lock.
        /// </summary>
        public object RetrieveOasBackdoor() => this.WithWriterLock(() => this.inner.RetrieveOasBackdoor());

        public IClientData SaveClientData(IClientData clientData) => this.WithWriterLock(() => this.inner.SaveClientData(clientData));

        public ISessionData SaveSessionData(IClientId clientId, ISessionData sessionData) => this.WithWriterLock(() => this.inner.SaveSessionData(clientId, sessionData));

        public IUser SaveUser(IUser user) => this.WithWriterLock(() => this.inner.SaveUser(user));

        public void SetActiveClientId(IClientId clientId) => this.WithWriterLock(() => this.inner.SetActiveClientId(clientId));

        public void SetActiveSessionId(IClientId clientId, ISessionId sessionId) => this.WithWriterLock(() => this.inner.SetActiveSessionId(clientId, sessionId));

        public void SwitchPatientRequestReply(bool accept) => this.WithWriterLock(() => this.inner.SwitchPatientRequestReply(accept));

        /// <summary>
        /// Returns the log entry the inner accessor gives back, which is not necessarily the
        /// instance passed in.
        /// </summary>
        public IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry) => this.WithWriterLock(() => this.inner.WriteLogEntry(logEntry));
    }
}
