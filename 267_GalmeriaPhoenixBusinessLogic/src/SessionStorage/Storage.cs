using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    /// <summary>
    /// Provides storage for different types of sessions.
    /// </summary>
    [Export(typeof(ISessionStorage), typeof(IMediumConnectionStorage), typeof(IRemConnectionStorage), typeof(IHiUpgradeSessionStorage),
            typeof(IDeviceUpgradeSessionStorage), typeof(IRemoteAssistanceStorage), IsSingleton = true)]
    public sealed partial class Storage : ILoggable, ISessionStorage, IMediumConnectionStorage, IRemConnectionStorage, IDeviceUpgradeSessionStorage, IRemoteAssistanceStorage, IHiUpgradeSessionStorage,
        IAwareAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>, IAwareAsyncStoreTransaction<MediumConnectionSession, UnitType>, IAwareAsyncStoreTransaction<RemConnectionSession, UnitType>,
        IAwareAsyncStoreTransaction<DeviceUpgradeSession, UnitType>, IAwareAsyncStoreTransaction<HiUpgradeSession, UnitType>
    {
        /// <summary>
        /// Only the medium connection, REM connection and fitting session handlers use this. They
        /// suspend events for an entry when its transaction starts and resume them when it ends.
        /// The upgrade and remote assistance handlers leave events untouched.
        /// </summary>
        private readonly IEventBrokerSuspensionSupport eventSuspender;
        /// <summary>
        /// Runs only from the fitting session commit hooks. It receives the stored session together
        /// with the pending data before the commit completes.
        /// </summary>
        private readonly ISaveSessionPipeline saveSessionPipeline;

        private ITransactionalStore<FirmwareUpgrade.DeviceUpgradeSession> deviceUpgradeSessionStore;
        private ITransactionalStore<MediumConnectionSession> mediumConnectionSessionStore;
        private ITransactionalStore<RemConnectionSession> remConnectionSessionStore;
        private ITransactionalStore<RemoteAssistanceSession> remoteAssistanceManagerStore;
        /// <summary>
        /// Built with CommitSessionDataTransactionSettings rather than UnitType. This is why the
        /// fitting session methods cast write transactions to the async transaction type that
        /// carries those settings.
        /// </summary>
        private ITransactionalStore<SessionData> sessionDataStore;
        private ITransactionalStore<UpgradeSession.HiUpgradeSession> hiUpgradeTransactionalStore;

        /// <summary>
        /// Gets the logging instance.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Storage" /> class.
        /// </summary>
        /// <param name="saveSessionPipeline">The save session pipeline.</param>
        /// <param name="eventSuspender">The event suspender.</param>
        /// <param name="logging">The logging</param>
        [ImportingConstructor]
        public Storage(ISaveSessionPipeline saveSessionPipeline, IEventBrokerSuspensionSupport eventSuspender, [Instance(IsOptional = true)]ILogging<Storage> logging = null)
        {
            this.saveSessionPipeline = saveSessionPipeline;
            this.eventSuspender = eventSuspender;

            // Must be set before the stores are built, because each Initialize method takes its
            // store logger from this.Log(). The logger may be null, since the import is optional.
            Logging = logging;

            // Each store receives this instance as its transaction handler. The hooks further down
            // therefore run for every transaction on these stores.
            this.InitializeSessionStorage();

            this.InitializeMediumConnectionStorage();

            this.InitializeRemConnectionStorage();

            this.InitializeRemoteAssistance();

            this.InitializeHiUpgradeSessionStorage();

            this.InitializeDeviceUpgradeSession();
        }

        private void InitializeDeviceUpgradeSession()
        {
            // The copy delegate passes null through as null instead of throwing on a missing
            // entry.
            this.deviceUpgradeSessionStore = new TransactionalStore<FirmwareUpgrade.DeviceUpgradeSession, UnitType>(
                s => s?.Copy(), this, this.Log().CreateLogging<TransactionalStore<FirmwareUpgrade.DeviceUpgradeSession, UnitType>>());
        }

        /// <summary>
        /// Tries to the get or create a device upgrade session for writing.
        /// </summary>
        /// <param name="deviceUpgradeSessionId">The id of the device upgrade session to get or create.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if DeviceUpgradeSession is created, otherwise false</returns>
        public bool TryGetOrCreateDeviceUpgradeSessionForWrite(string deviceUpgradeSessionId, out IDeviceUpgradeSessionTransaction transaction)
        {
            // The factory runs only when the store has to create the entry. It sets
            // DeviceUpgradeSessionId to the key, so the new entry passes the ID check at commit.
            if (this.deviceUpgradeSessionStore.TryGetOrCreateForWrite(
                deviceUpgradeSessionId,
                () => new FirmwareUpgrade.DeviceUpgradeSession { DeviceUpgradeSessionId = deviceUpgradeSessionId },
                out var innerTransaction))
            {
                transaction = new DeviceUpgradeSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Gets a device upgrade session for reading.
        /// </summary>
        /// <param name="deviceUpgradeSessionId">The device upgrade session identifier.</param>
        /// <returns>An deviceUpgrade session.</returns>
        public FirmwareUpgrade.DeviceUpgradeSession GetDeviceUpgradeSessionForRead(string deviceUpgradeSessionId)
        {
            return this.deviceUpgradeSessionStore.GetForRead(deviceUpgradeSessionId);
        }

        /// <summary>
        /// Gets a device upgrade session for writing.
        /// </summary>
        /// <param name="deviceUpgradeSessionId">The device upgrade session identifier.</param>
        /// <returns>An device upgrade session transaction.</returns>
        public IDeviceUpgradeSessionTransaction GetDeviceUpgradeSessionForWrite(string deviceUpgradeSessionId)
        {
            if (!this.deviceUpgradeSessionStore.TryGetForWrite(deviceUpgradeSessionId, out var transaction))
            {
                // Unlike the Try variant, a missing or unavailable entry is an error here, not a
                // false result.
                throw new InvalidOperationException($"Unable to {nameof(this.GetDeviceUpgradeSessionForWrite)} for '{deviceUpgradeSessionId}'");
            }

            return new DeviceUpgradeSessionTransaction(transaction);
        }

        /// <summary>
        /// Deletes the device upgrade session.
        /// </summary>
        /// <param name="deviceUpgradeSessionId">The device upgrade session identifier.</param>
        public void DeleteDeviceUpgradeSession(string deviceUpgradeSessionId)
        {
            if (!this.deviceUpgradeSessionStore.TryRemove(deviceUpgradeSessionId))
            {
                // A failed removal throws, whereas the other stores report it through their
                // TryDelete return value.
                throw new InvalidOperationException($"Unable to {nameof(this.DeleteDeviceUpgradeSession)} for '{deviceUpgradeSessionId}'");
            }
        }

        #region Implementing ISaveEventsHandler

        /// <summary>
        /// An entry may only be committed under its own ID. If the data's ID were changed inside a
        /// transaction, the stored key and the data would disagree, and lookups by either ID would
        /// stop matching.
        /// </summary>
        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionCommitting(IStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession> transaction)
        {
            if (transaction.EntryId != transaction.Data.DeviceUpgradeSessionId)
            {
                throw new InvalidOperationException($"Trying to commit upgrade session with ID '{transaction.Data.DeviceUpgradeSessionId}' under store ID '{transaction.EntryId}'");
            }
        }

        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionCommitted(string entryId)
        {
        }

        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionRollingBack(IStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession> transaction)
        {
        }

        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionEnded(string entryId)
        {
        }

        void IAwareStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession>.OnTransactionStarted(string entryId)
        {
        }

        Task IAwareAsyncStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession, UnitType>
            .OnTransactionCommittingAsync(IAsyncStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession, UnitType> transaction, UnitType settings)
        {
            // Same ID rule as the synchronous hook, so it holds whichever commit path the caller
            // uses.
            if (transaction.EntryId != transaction.Data.DeviceUpgradeSessionId)
            {
                throw new InvalidOperationException($"Trying to commit device upgrade session with ID '{transaction.Data.DeviceUpgradeSessionId}' under store ID '{transaction.EntryId}'");
            }

            return Task.CompletedTask;
        }

        Task IAwareAsyncStoreTransaction<FirmwareUpgrade.DeviceUpgradeSession, UnitType>
            .OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        #endregion

        private void InitializeMediumConnectionStorage()
        {
            this.mediumConnectionSessionStore = new TransactionalStore<MediumConnectionSession, UnitType>(
                s => s?.Copy(),
                this,
                this.Log().CreateLogging<TransactionalStore<MediumConnectionSession, UnitType>>());
        }

        #region Implementation of IMediumConnectionStorage

        /// <summary>
        /// Tries to the get or create a medium connection for writing.
        /// </summary>
        /// <param name="mediumConnectionId">The id of the medium connection to get or create</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if MediumConnection is created, otherwise false</returns>
        public bool TryGetOrCreateMediumConnectionForWrite(string mediumConnectionId, out IMediumConnectionSessionTransaction transaction)
        {
            if (this.mediumConnectionSessionStore.TryGetOrCreateForWrite(
                mediumConnectionId,
                () => new MediumConnectionSession
                {
                    MediumConnectionId = mediumConnectionId, DeviceDataToRevertTo = new Sideable<DeviceDataBackup> { Left = new DeviceDataBackup(), Right = new DeviceDataBackup() }, DetectedInstruments = Array.Empty<InstrumentBase>()
                },
                out var innerTransaction))
            {
                transaction = new MediumConnectionSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Gets a medium connection for reading.
        /// </summary>
        /// <param name="mediumConnectionId">The medium connection identifier.</param>
        /// <returns>An medium connection.</returns>
        public MediumConnectionSession GetMediumConnectionForRead(string mediumConnectionId)
        {
            return this.mediumConnectionSessionStore.GetForRead(mediumConnectionId);
        }

        /// <summary>
        /// Tries to get a medium connection for writing.
        /// </summary>
        /// <param name="mediumConnectionId">The medium connection identifier.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryGetMediumConnectionForWrite(string mediumConnectionId, out IMediumConnectionSessionTransaction transaction)
        {
            if (this.mediumConnectionSessionStore.TryGetForWrite(mediumConnectionId, out var innerTransaction))
            {
                transaction = new MediumConnectionSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Tries to delete a medium connection.
        /// </summary>
        /// <param name="mediumConnectionId">The medium connection identifier.</param>
        /// <returns><value>True</value> if MediumConnection is deleted, otherwise false</returns>
        public bool TryDeleteMediumConnection(string mediumConnectionId)
        {
            return this.mediumConnectionSessionStore.TryRemove(mediumConnectionId);
        }

        /// <summary>
        /// Finds a medium connection id by session id.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <returns>The medium connection id.</returns>
        public string FindMediumConnectionId(string fittingSessionId)
        {
            // The lookup is by fitting session, not by the store key. It expects exactly one
            // medium connection per fitting session.
            return this.mediumConnectionSessionStore.FindSingle(mcs => mcs.FittingSessionId == fittingSessionId).MediumConnectionId;
        }

        /// <summary>
        /// Tries to find medium connection id by session id.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="mediumConnectionId">The medium connection id (out).</param>
        /// <returns>True if found, otherwise false.</returns>
        public bool TryFindMediumConnectionId(string fittingSessionId, out string mediumConnectionId)
        {
            // When no connection belongs to the fitting session, the out value is null and the
            // result is false.
            var mediumConnection = this.mediumConnectionSessionStore.FindSingleOrDefault(mcs => mcs.FittingSessionId == fittingSessionId);
            mediumConnectionId = mediumConnection?.MediumConnectionId;
            return mediumConnection is not null;
        }

        /// <summary>
        /// Finds the medium connection by id.
        /// </summary>
        /// <param name="fittingSessionId">The id of session.</param>
        /// <returns>The medium connection.</returns>
        public MediumConnectionSession FindMediumConnectionForRead(string fittingSessionId)
        {
            return this.mediumConnectionSessionStore.FindSingle(mcs => mcs.FittingSessionId == fittingSessionId);
        }

        /// <summary>
        /// Tries to find the medium connection by id.
        /// </summary>
        /// <param name="fittingSessionId">The id of session.</param>
        /// <param name="mediumConnection">The medium connection (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryFindMediumConnectionForRead(string fittingSessionId, out MediumConnectionSession mediumConnection)
        {
            mediumConnection = this.mediumConnectionSessionStore.FindSingleOrDefault(mcs => mcs.FittingSessionId == fittingSessionId);
            return mediumConnection != null;
        }

        /// <summary>
        /// Finds the medium connection for writing by session id.
        /// </summary>
        /// <param name="fittingSessionId">The session id.</param>
        /// <returns>The transaction for the medium connection.</returns>
        public IMediumConnectionSessionTransaction FindMediumConnectionForWrite(string fittingSessionId)
        {
            // The search yields the store key, which is then opened for write. The transaction is
            // keyed by that entry, not by the fitting session ID.
            var mediumConnectionStoreEntryId = this.mediumConnectionSessionStore.FindEntryIdSingle(mcs => mcs.FittingSessionId == fittingSessionId);

            return new MediumConnectionSessionTransaction(this.mediumConnectionSessionStore.GetForWrite(mediumConnectionStoreEntryId));
        }

        /// <summary>
        /// Tries to find the medium connection for writing by session id.
        /// </summary>
        /// <param name="fittingSessionId">The session id.</param>
        /// <param name="mediumConnectionTransaction">The medium connection transaction out.</param>
        /// <returns>False if no medium connection for writing, otherwise true.</returns>
        public bool TryFindMediumConnectionForWrite(string fittingSessionId, out IMediumConnectionSessionTransaction mediumConnectionTransaction)
        {
            var mediumConnectionStoreEntryId = this.mediumConnectionSessionStore.FindEntryIdSingleOrDefault(mcs => mcs.FittingSessionId == fittingSessionId);

            // Both steps must succeed. A matching entry that cannot be opened for write still
            // produces false and a null transaction.
            if (mediumConnectionStoreEntryId != null && this.mediumConnectionSessionStore.TryGetForWrite(mediumConnectionStoreEntryId, out var transaction))
            {
                mediumConnectionTransaction = new MediumConnectionSessionTransaction(transaction);
                return true;
            }

            mediumConnectionTransaction = null;
            return false;
        }

        /// <summary>
        /// Finds the session id for a medium connection id.
        /// </summary>
        /// <param name="mediumConnectionId">The medium connection id.</param>
        /// <returns>The session id.</returns>
        /// <exception cref="System.ArgumentException">Cannot find MediumConnectionSession for '" + mediumConnectionId + "'. - mediumConnectionId</exception>
        public string FindSessionIdForMediumConnectionId(string mediumConnectionId)
        {
            // This reads by store key, unlike the Find methods above, which search by fitting
            // session.
            var mediumConnection = this.GetMediumConnectionForRead(mediumConnectionId);
            if (mediumConnection == null)
            {
                throw new ArgumentException("Cannot find MediumConnectionSession for '" + mediumConnectionId + "'.", nameof(mediumConnectionId));
            }

            return mediumConnection.FittingSessionId;
        }

        /// <summary>
        /// Tries to find the session id for a medium connection id.
        /// </summary>
        /// <param name="mediumConnectionId">The medium connection id.</param>
        /// <param name="fittingSessionId">The fitting session id (out).</param>
        /// <returns>If found true, otherwise false.</returns>
        public bool TryFindSessionIdForMediumConnectionId(string mediumConnectionId, out string fittingSessionId)
        {
            var mediumConnection = this.GetMediumConnectionForRead(mediumConnectionId);

            if (mediumConnection == null)
            {
                fittingSessionId = null;
                return false;
            }

            fittingSessionId = mediumConnection.FittingSessionId;
            return true;
        }

        #endregion

        #region Implementing ISaveEventsHandler

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionStarted(string entryId)
        {
            // Events raised while this entry is being written are held back until
            // OnTransactionEnded resumes them for the same entry ID. Without the resume, they
            // would stay suspended.
            this.eventSuspender.SuspendEvents(entryId);
        }

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionCommitting(IStoreTransaction<MediumConnectionSession> transaction)
        {
            // Same ID rule as the other stores: the data's MediumConnectionId must equal the key
            // it is committed under.
            if (transaction.EntryId != transaction.Data.MediumConnectionId)
            {
                throw new InvalidOperationException($"Trying to commit medium connection with ID '{transaction.Data.MediumConnectionId}' under store ID '{transaction.EntryId}'");
            }
        }

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionCommitted(string entryId)
        {
        }

        Task IAwareAsyncStoreTransaction<MediumConnectionSession, UnitType>.OnTransactionCommittingAsync(IAsyncStoreTransaction<MediumConnectionSession, UnitType> transaction, UnitType settings)
        {
            if (transaction.EntryId != transaction.Data.MediumConnectionId)
            {
                throw new InvalidOperationException($"Trying to commit medium connection with ID '{transaction.Data.MediumConnectionId}' under store ID '{transaction.EntryId}'");
            }

            return Task.CompletedTask;
        }

        Task IAwareAsyncStoreTransaction<MediumConnectionSession, UnitType>.OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionRollingBack(IStoreTransaction<MediumConnectionSession> transaction)
        {
        }

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<MediumConnectionSession>.OnTransactionEnded(string entryId)
        {
            // It's important to resume only if everything went well. In the event of a rollback we should preserve
            // all events suspended. So resuming must be done after the possible rolling back.
            this.eventSuspender.ResumeEvents(entryId);
        }

        #endregion

        private void InitializeRemConnectionStorage()
        {
            this.remConnectionSessionStore = new TransactionalStore<RemConnectionSession, UnitType>(
                s => s?.Copy(),
                this,
                this.Log().CreateLogging<TransactionalStore<RemConnectionSession, UnitType>>());
        }

        #region Implementation of IRemConnectionStorage

        /// <summary>
        /// Tries to the get or create a REM connection for writing.
        /// </summary>
        /// <param name="remConnectionId">The id of the REM connection to get or create.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if RemConnection is created, otherwise false</returns>
        public bool TryGetOrCreateRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction transaction)
        {
            if (this.remConnectionSessionStore.TryGetOrCreateForWrite(
                remConnectionId,
                () => new RemConnectionSession { RemConnectionId = remConnectionId },
                out var innerTransaction))
            {
                transaction = new RemConnectionSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Gets a remconnection for reading.
        /// </summary>
        /// <param name="remConnectionId">The remconnection id.</param>
        /// <returns>An remconnection.</returns>
        public RemConnectionSession GetRemConnectionForRead(string remConnectionId)
        {
            return this.remConnectionSessionStore.GetForRead(remConnectionId);
        }

        /// <summary>
        /// Tries to get a REM connection for writing.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryGetRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction transaction)
        {
            if (this.remConnectionSessionStore.TryGetForWrite(remConnectionId, out var innerTransaction))
            {
                transaction = new RemConnectionSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Tries to delete a REM connection.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <returns><value>True</value> if RemConnection is deleted, otherwise false</returns>
        public bool TryDeleteRemConnection(string remConnectionId)
        {
            return this.remConnectionSessionStore.TryRemove(remConnectionId);
        }

        /// <summary>
        /// Tries to find the REM connection ID for a fitting session ID.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="remConnectionId">The REM connection id (out).</param>
        /// <returns><value>True</value> if found, otherwise false</returns>
        public bool TryFindRemConnectionId(string fittingSessionId, out string remConnectionId)
        {
            // When no REM connection matches, the out value is null and the result is false.
            var remConnection = this.remConnectionSessionStore.FindSingleOrDefault(mcs => mcs.FittingSessionId == fittingSessionId);
            remConnectionId = remConnection?.RemConnectionId;
            return remConnection is not null;
        }

        /// <summary>
        /// Finds a REM connection for reading.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <returns>The REM connection.</returns>
        public RemConnectionSession FindRemConnectionForRead(string remConnectionId)
        {
            // Searches the stored values by RemConnectionId instead of reading by key. It relies
            // on exactly one entry carrying that ID.
            return this.remConnectionSessionStore.FindSingle(mcs => mcs.RemConnectionId == remConnectionId);
        }

        /// <summary>
        /// Tries to find a REM connection for reading.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <param name="remConnection">The REM connection (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryFindRemConnectionForRead(string remConnectionId, out RemConnectionSession remConnection)
        {
            remConnection = this.remConnectionSessionStore.FindSingleOrDefault(mcs => mcs.RemConnectionId == remConnectionId);
            return remConnection != null;
        }

        /// <summary>
        /// Finds a REM connection for writing.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <returns>The transaction for the REM connection.</returns>
        public IRemConnectionSessionTransaction FindRemConnectionForWrite(string remConnectionId)
        {
            var remConnectionStoreEntryId = this.remConnectionSessionStore.FindEntryIdSingle(mcs => mcs.RemConnectionId == remConnectionId);

            return new RemConnectionSessionTransaction(this.remConnectionSessionStore.GetForWrite(remConnectionStoreEntryId));
        }

        /// <summary>
        /// Tries to find a REM connection transaction for writing.
        /// </summary>
        /// <param name="remConnectionId">The REM connection identifier.</param>
        /// <param name="remConnectionTransaction">The REM connection transaction (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryFindRemConnectionForWrite(string remConnectionId, out IRemConnectionSessionTransaction remConnectionTransaction)
        {
            var remConnectionStoreEntryId = this.remConnectionSessionStore.FindEntryIdSingleOrDefault(mcs => mcs.RemConnectionId == remConnectionId);

            // Both finding the key and opening it for write must succeed before a transaction is
            // returned.
            if (remConnectionStoreEntryId != null && this.remConnectionSessionStore.TryGetForWrite(remConnectionStoreEntryId, out var transaction))
            {
                remConnectionTransaction = new RemConnectionSessionTransaction(transaction);
                return true;
            }

            remConnectionTransaction = null;
            return false;
        }

        /// <summary>
        /// Finds a session Id for a REM connection ID.
        /// </summary>
        /// <param name="remConnectionId">The REM connection ID.</param>
        /// <returns>The session Id.</returns>
        /// <exception cref="System.ArgumentException">Cannot find RemConnectionSession for '" + remConnectionId + "'. - remConnectionId</exception>
        public string FindSessionIdForRemConnectionId(string remConnectionId)
        {
            var remConnection = this.GetRemConnectionForRead(remConnectionId);
            if (remConnection == null)
            {
                throw new ArgumentException("Cannot find RemConnectionSession for '" + remConnectionId + "'.", nameof(remConnectionId));
            }

            return remConnection.FittingSessionId;
        }

        /// <summary>
        /// Tries to find a session Id for a REM connection ID.
        /// </summary>
        /// <param name="remConnectionId">The REM connection ID.</param>
        /// <param name="fittingSessionId">The session Id (out).</param>
        /// <returns>True if found, otherwise false.</returns>
        public bool TryFindSessionIdForRemConnectionId(string remConnectionId, out string fittingSessionId)
        {
            var remConnection = this.GetRemConnectionForRead(remConnectionId);
            if (remConnection == null)
            {
                fittingSessionId = null;
                return false;
            }

            fittingSessionId = remConnection.FittingSessionId;
            return true;
        }

        #endregion

        #region Implementing ISaveEventsHandler

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionStarted(string entryId)
        {
            // Suspends events per entry, paired with the resume in OnTransactionEnded below.
            this.eventSuspender.SuspendEvents(entryId);
        }

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionCommitting(IStoreTransaction<RemConnectionSession> transaction)
        {
            // The data's RemConnectionId must equal the store key at commit.
            if (transaction.EntryId != transaction.Data.RemConnectionId)
            {
                throw new InvalidOperationException($"Trying to commit REM connection with ID '{transaction.Data.RemConnectionId}' under store ID '{transaction.EntryId}'");
            }
        }

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionCommitted(string entryId)
        {
        }

        Task IAwareAsyncStoreTransaction<RemConnectionSession, UnitType>.OnTransactionCommittingAsync(
            IAsyncStoreTransaction<RemConnectionSession, UnitType> transaction, UnitType settings)
        {
            if (transaction.EntryId != transaction.Data.RemConnectionId)
            {
                throw new InvalidOperationException($"Trying to commit REM connection with ID '{transaction.Data.RemConnectionId}' " +
                                                    $"under store ID '{transaction.EntryId}'");
            }

            return Task.CompletedTask;
        }

        Task IAwareAsyncStoreTransaction<RemConnectionSession, UnitType>.OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionRollingBack(IStoreTransaction<RemConnectionSession> transaction)
        {
        }

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<RemConnectionSession>.OnTransactionEnded(string entryId)
        {
            // It's important to resume only if everything went well. In the event of a rollback we should preserve
            // all events suspended. So resuming must be done after the possible rolling back.
            this.eventSuspender.ResumeEvents(entryId);
        }

        #endregion

        private void InitializeRemoteAssistance()
        {
            this.remoteAssistanceManagerStore = new TransactionalStore<RemoteAssistanceSession, UnitType>(
                s => s?.Copy(),
                this,
                this.Log().CreateLogging<TransactionalStore<RemoteAssistanceSession, UnitType>>());
        }

        #region Implementation of IRemoteAssistanceStorage

        /// <summary>
        /// Tries to get or create a remote assistance manager for.
        /// </summary>
        /// <param name="remoteAssistanceId">The remote assistance id.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <returns><value>True</value> if RemoteAssistance session is created, otherwise false</returns>
        public bool TryGetOrCreateRemoteAssistanceSessionForWrite(string remoteAssistanceId, string fittingSessionId, out IRemoteAssitanceSessionTransaction transaction)
        {
            if (this.remoteAssistanceManagerStore.TryGetOrCreateForWrite(
                remoteAssistanceId,
                () => new RemoteAssistanceSession(remoteAssistanceId, fittingSessionId),
                out var innerTransaction))
            {
                transaction = new RemoteAssistanceSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Tries to delete a remote assistance manager.
        /// </summary>
        /// <param name="remoteAssistanceId">The remote assistance session id.</param>
        /// <returns><value>True</value> if RemoteAssistance session is deleted, otherwise false</returns>
        public bool TryDeleteRemoteAssistanceSession(string remoteAssistanceId)
        {
            return this.remoteAssistanceManagerStore.TryRemove(remoteAssistanceId);
        }

        public string FindFittingSessionIdByRemoteAssistanceId(string remoteAssistanceId)
        {
            // Searches by the session's own ID field rather than reading by key, then takes its
            // FittingSessionId.
            return this.remoteAssistanceManagerStore.FindSingle(ras => ras.RemoteAssistanceId == remoteAssistanceId).FittingSessionId;
        }

        public string FindRemoteAssistanceIdByFittingSessionId(string fittingSessionId)
        {
            return this.remoteAssistanceManagerStore.FindSingle(ras => ras.FittingSessionId == fittingSessionId).RemoteAssistanceId;
        }

        public bool TryFindFittingSessionIdByRemoteAssistanceId(string remoteAssistanceId, out string fittingSessionId)
        {
            var remoteAssistance = this.remoteAssistanceManagerStore.FindSingleOrDefault(ras => ras.RemoteAssistanceId == remoteAssistanceId);
            fittingSessionId = remoteAssistance?.FittingSessionId;
            return remoteAssistance is not null;
        }

        public bool TryFindRemoteAssistanceIdByFittingSessionId(string fittingSessionId, out string remoteAssistanceId)
        {
            // When no remote assistance session belongs to the fitting session, the out value is
            // null and the result is false.
            var remoteAssistance = this.remoteAssistanceManagerStore.FindSingleOrDefault(ras => ras.FittingSessionId == fittingSessionId);
            remoteAssistanceId = remoteAssistance?.RemoteAssistanceId;
            return remoteAssistance is not null;
        }

        public RemoteAssistanceSession FindRemoteAssistanceSessionForRead(string fittingSessionId)
        {
            return this.remoteAssistanceManagerStore.FindSingle(ras => ras.FittingSessionId == fittingSessionId);
        }

        public RemoteAssistanceSession FindAnyRemoteAssistanceSessionForRead(string fittingSessionId)
        {
            return this.remoteAssistanceManagerStore.FindSingle(ras => ras.FittingSessionId == fittingSessionId && !string.IsNullOrWhiteSpace(ras.RemoteAssistanceId));
        }

        public bool TryFindRemoteAssistanceSessionForRead(string fittingSessionId, out RemoteAssistanceSession remoteAssistanceSession)
        {
            remoteAssistanceSession = this.remoteAssistanceManagerStore.FindSingleOrDefault(ras => ras.FittingSessionId == fittingSessionId);
            return remoteAssistanceSession != null;
        }

        public RemoteAssistanceSession FindRemoteAssistanceSessionByIdForRead(string remoteAssistanceId)
        {
            return this.remoteAssistanceManagerStore.FindSingle(ras => ras.RemoteAssistanceId == remoteAssistanceId);
        }

        public bool TryFindRemoteAssistanceSessionByIdForRead(string remoteAssistanceId, out RemoteAssistanceSession remoteAssistanceSession)
        {
            remoteAssistanceSession = this.remoteAssistanceManagerStore.FindSingleOrDefault(ras => ras.RemoteAssistanceId == remoteAssistanceId);
            return remoteAssistanceSession != null;
        }

        public IRemoteAssitanceSessionTransaction FindRemoteAssistanceSessionForWrite(string fittingSessionId)
        {
            // Resolves the store key from the fitting session, then opens that key for write.
            var remoteAssistanceStoreEntryId = this.remoteAssistanceManagerStore.FindEntryIdSingle(mcs => mcs.FittingSessionId == fittingSessionId);

            return new RemoteAssistanceSessionTransaction(this.remoteAssistanceManagerStore.GetForWrite(remoteAssistanceStoreEntryId));
        }

        public bool TryFindRemoteAssistanceSessionForWrite(string fittingSessionId, out IRemoteAssitanceSessionTransaction remoteAssitanceSessionTransaction)
        {
            var remoteAssistanceStoreEntryId = this.remoteAssistanceManagerStore.FindEntryIdSingleOrDefault(mcs => mcs.FittingSessionId == fittingSessionId);

            // Returns false with a null transaction unless a matching key is found and can be
            // opened for write.
            if (remoteAssistanceStoreEntryId != null && this.remoteAssistanceManagerStore.TryGetForWrite(remoteAssistanceStoreEntryId, out var transaction))
            {
                remoteAssitanceSessionTransaction = new RemoteAssistanceSessionTransaction(transaction);
                return true;
            }

            remoteAssitanceSessionTransaction = null;
            return false;
        }

        #endregion

        #region Implementing ISaveEventsHandler

        /// <summary>
        /// These handlers are public and non-explicit. Every other entry type has explicit
        /// implementations, so these members serve only the remote assistance store. Adding an
        /// explicit implementation for another type does not change that, but removing one would
        /// make these public members handle that type too.
        /// </summary>
        public void OnTransactionCommitted(string entryId)
        {
        }

        public Task OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        public void OnTransactionCommitting(IStoreTransaction<RemoteAssistanceSession> transaction)
        {
            // The data's RemoteAssistanceId must equal the store key. The message reports only the
            // store ID.
            if (transaction.EntryId != transaction.Data.RemoteAssistanceId)
            {
                throw new InvalidOperationException($"Trying to commit remote assistance session under store ID '{transaction.EntryId}'");
            }
        }

        public Task OnTransactionCommittingAsync(IAsyncStoreTransaction<RemoteAssistanceSession, UnitType> transaction, UnitType settings)
        {
            if (transaction.EntryId != transaction.Data.RemoteAssistanceId)
            {
                throw new InvalidOperationException($"Trying to commit remote assistance session under store ID '{transaction.EntryId}'");
            }

            return Task.CompletedTask;
        }

        public void OnTransactionEnded(string entryId)
        {
        }

        public void OnTransactionRolledBack(string entryId)
        {
        }

        public void OnTransactionRollingBack(IStoreTransaction<RemoteAssistanceSession> transaction)
        {
        }

        /// <summary>
        /// Remote assistance transactions do not suspend events, so changes publish immediately.
        /// </summary>
        public void OnTransactionStarted(string entryId)
        {
        }
        #endregion

        #region Implementation of ISessionStorage

        private void InitializeSessionStorage()
        {
            // The settings type here is passed on to the save pipeline on the async commit path.
            this.sessionDataStore = new TransactionalStore<SessionData, CommitSessionDataTransactionSettings>(
                s => s?.Copy(),
                this,
                this.Log().CreateLogging<TransactionalStore<SessionData, CommitSessionDataTransactionSettings>>());
        }

        /// <summary>
        /// Tries to the get or create a session for writing.
        /// </summary>
        /// <param name="fittingSessionId">The id of session to get or create.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if session is created, otherwise false</returns>
        public bool TryGetOrCreateSessionForWrite(string fittingSessionId, out ISessionDataTransaction transaction)
        {
            if (this.sessionDataStore.TryGetOrCreateForWrite(
                fittingSessionId,
                () => new SessionData
                {
                    SessionId = fittingSessionId,
                    ClientData = new ClientData
                    {
                        ClinicalPatient = new ClinicalPatient
                        {
                            AgeInMonths = -1,
                            RealEarData =
                                                        new Sideable<RealEarData>
                                                        {
                                                            Left = new RealEarData
                                                            {
                                                                DataOriginRECD = RealEarDataOrigin.NotMeasured, DataOriginREUG = RealEarDataOrigin.NotMeasured
                                                            },
                                                            Right = new RealEarData
                                                            {
                                                                DataOriginRECD = RealEarDataOrigin.NotMeasured, DataOriginREUG = RealEarDataOrigin.NotMeasured
                                                            }
                                                        }
                        },
                        SocialClient = new SocialClient()
                    },
                    HISystemConfiguration = new SystemProdRegs
                    {
                        HIProdRegs = new Sideable<HIProdRegs>()
                    },
                    FittingControlState = new FittingControlState
                    {
                        FittingId = new Sideable<Guid>()
                    }
                },
                out var innerTransaction))
            {
                // Relies on sessionDataStore being the TransactionalStore created with
                // CommitSessionDataTransactionSettings. Any other transaction type would make this
                // cast throw InvalidCastException.
                transaction = new SessionDataTransaction((IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>)innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Gets a session for reading.
        /// </summary>
        /// <param name="fittingSessionId">The session id.</param>
        /// <returns>An session.</returns>
        public SessionData GetSessionForRead(string fittingSessionId)
        {
            return this.sessionDataStore.GetForRead(fittingSessionId);
        }

        /// <summary>
        /// Gets a session for writing.
        /// </summary>
        /// <param name="fittingSessionId">The session id.</param>
        /// <returns>An session transaction.</returns>
        public ISessionDataTransaction GetSessionForWrite(string fittingSessionId)
        {
            // Same cast as in TryGetOrCreateSessionForWrite. It depends on the store handing out
            // async transactions with the session settings type.
            return new SessionDataTransaction((IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>)this.sessionDataStore.GetForWrite(fittingSessionId));
        }

        /// <summary>
        /// Tries to get the session for writing.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if session exists, otherwise false</returns>
        public bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction transaction)
        {
            if (this.sessionDataStore.TryGetForWrite(fittingSessionId, out var innerTransaction))
            {
                transaction = new SessionDataTransaction((IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>)innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Tries to delete a session.
        /// </summary>
        /// <param name="fittingSessionId">The session id.</param>
        /// <returns><value>True</value> if session is deleted, otherwise false</returns>
        public bool TryDeleteSession(string fittingSessionId)
        {
            return this.sessionDataStore.TryRemove(fittingSessionId);
        }

        /// <summary>
        /// Determines whether the session exists for given session id.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <returns><value>True</value> if session exists, otherwise false</returns>
        public bool DoesSessionExist(string fittingSessionId)
        {
            // Checks presence by store key only, without reading or copying the session.
            return this.sessionDataStore.Contains(fittingSessionId);
        }

        #endregion

        #region Implementing ISaveEventsHandler

        void IAwareStoreTransaction<SessionData>.OnTransactionStarted(string entryId)
        {
            // Events for a fitting session stay suspended for the whole transaction, including the
            // save pipeline run during commit.
            this.eventSuspender.SuspendEvents(entryId);
        }

        void IAwareStoreTransaction<SessionData>.OnTransactionCommitting(IStoreTransaction<SessionData> transaction)
        {
            // The ID check runs before the pipeline, so a mismatched session never reaches it.
            if (transaction.EntryId != transaction.Data.SessionId)
            {
                throw new InvalidOperationException($"Trying to commit session with ID '{transaction.Data.SessionId}' under store ID '{transaction.EntryId}'");
            }

            // The stored version is read while the commit is still pending. The pipeline can then
            // compare it with the incoming data in transaction.Data.
            var master = this.sessionDataStore.GetForRead(transaction.EntryId);
            // Runs inside the commit hook. If the pipeline throws, the exception leaves the hook
            // before the commit completes.
            this.saveSessionPipeline.Process(master, transaction.Data);
        }

        void IAwareStoreTransaction<SessionData>.OnTransactionCommitted(string entryId)
        {
        }

        async Task IAwareAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>.OnTransactionCommittingAsync(IAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings> transaction, CommitSessionDataTransactionSettings settings)
        {
            if (transaction.EntryId != transaction.Data.SessionId)
            {
                throw new InvalidOperationException($"Trying to commit session with ID '{transaction.Data.SessionId}' under store ID '{transaction.EntryId}'");
            }

            // As in the synchronous hook, the stored version is passed alongside the pending data,
            // with the caller's settings added.
            var master = this.sessionDataStore.GetForRead(transaction.EntryId);
            // ConfigureAwait(false) lets the rest of the commit continue without returning to the
            // caller's synchronization context.
            await this.saveSessionPipeline.ProcessAsync(master, transaction.Data, settings).ConfigureAwait(false);
        }

        Task IAwareAsyncStoreTransaction<SessionData, CommitSessionDataTransactionSettings>.OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        void IAwareStoreTransaction<SessionData>.OnTransactionRollingBack(IStoreTransaction<SessionData> transaction)
        {
        }

        void IAwareStoreTransaction<SessionData>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<SessionData>.OnTransactionEnded(string entryId)
        {
            // It's important to resume only if everything went well. In the event of a rollback we should preserve
            // all events suspended. So resuming must be done after the possible rolling back.
            this.eventSuspender.ResumeEvents(entryId);
        }

        #endregion
        #region Implementation of IHiUpgradeSessionStorage

        private void InitializeHiUpgradeSessionStorage()
        {
            // The copy delegate is null-tolerant, like the other stores.
            this.hiUpgradeTransactionalStore = new TransactionalStore<UpgradeSession.HiUpgradeSession, UnitType>(
                u => u?.Copy(), this, this.Log().CreateLogging<TransactionalStore<UpgradeSession.HiUpgradeSession, UnitType>>());
        }

        /// <summary>
        /// Tries to the get or create a hi upgrade session for writing.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The id of the hi upgrade session to get or create</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns><value>True</value> if HiUpgradeSession is created, otherwise false</returns>
        public bool TryGetOrCreateHiUpgradeSessionForWrite(string hiUpgradeSessionId, out IHiUpgradeSessionTransaction transaction)
        {
            if (this.hiUpgradeTransactionalStore.TryGetOrCreateForWrite(
                hiUpgradeSessionId,
                () => new UpgradeSession.HiUpgradeSession { HiUpgradeSessionId = hiUpgradeSessionId },
                out var innerTransaction))
            {
                transaction = new HiUpgradeSessionTransaction(innerTransaction);
                return true;
            }

            transaction = null;
            return false;
        }

        /// <summary>
        /// Gets a hi upgrade session for reading.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <returns>An hiUpgrade session.</returns>
        public UpgradeSession.HiUpgradeSession GetHiUpgradeSessionForRead(string hiUpgradeSessionId)
        {
            return this.hiUpgradeTransactionalStore.GetForRead(hiUpgradeSessionId);
        }

        /// <summary>
        /// Tries to get a hi upgrade session for writing.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <param name="transaction">The transaction (out).</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool TryGetHiUpgradeSessionForWrite(string hiUpgradeSessionId, out IHiUpgradeSessionTransaction transaction)
        {
            // Mirrors TryGetMediumConnectionForWrite: false and a null transaction when the entry
            // cannot be opened for write.
            if (!this.hiUpgradeTransactionalStore.TryGetForWrite(hiUpgradeSessionId, out var innerTransaction))
            {
                transaction = null;
                return false;
            }

            transaction = new HiUpgradeSessionTransaction(innerTransaction);
            return true;
        }

        /// <summary>
        /// Gets a hi upgrade session for writing.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <returns>An hiUpgrade session transaction.</returns>
        public IHiUpgradeSessionTransaction GetHiUpgradeSessionForWrite(string hiUpgradeSessionId)
        {
            if (!this.hiUpgradeTransactionalStore.TryGetForWrite(hiUpgradeSessionId, out var transaction))
            {
                throw new InvalidOperationException($"Unable to {nameof(this.GetHiUpgradeSessionForWrite)} for '{hiUpgradeSessionId}'");
            }

            return new HiUpgradeSessionTransaction(transaction);
        }

        /// <summary>
        /// Tries to delete a hi upgrade session.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <returns><value>True</value> if HiUpgradeSession is deleted, otherwise false</returns>
        public bool TryDeleteHiUpgradeSession(string hiUpgradeSessionId)
        {
            return this.hiUpgradeTransactionalStore.TryRemove(hiUpgradeSessionId);
        }

        /// <summary>
        /// Tries to find MediumConnectionSessionId by HiUpgradeSessionId.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <param name="mediumSessionId">Output for mediumSessionId</param>
        /// <returns><value>True</value> if HiUpgradeSession is found, otherwise false</returns>
        public bool TryFindMediumSessionIdForHiUpgradeSessionId(string hiUpgradeSessionId, out string mediumSessionId)
        {
            // Reads by store key. A missing session is logged as a warning rather than thrown.
            var hiUpgradeSession = this.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            if (hiUpgradeSession == null)
            {
                this.Log().Warn("Cannot find MediumConnectionSession for '" + hiUpgradeSessionId + "'.", nameof(hiUpgradeSessionId));
                mediumSessionId = null;
                return false;
            }

            // An existing session without a medium session ID still returns false, with a null out
            // value.
            mediumSessionId = hiUpgradeSession.MediumSessionId;
            return hiUpgradeSession.MediumSessionId != null;
        }
        #endregion

        #region Implementing SaveEventsHandling

        /// <summary>
        /// Upgrade sessions do not suspend events, so none need resuming in OnTransactionEnded.
        /// </summary>
        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionStarted(string entryId)
        {
        }

        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionCommitting(IStoreTransaction<UpgradeSession.HiUpgradeSession> transaction)
        {
            // The data's HiUpgradeSessionId must equal the store key at commit.
            if (transaction.EntryId != transaction.Data.HiUpgradeSessionId)
            {
                throw new InvalidOperationException($"Trying to commit upgrade session with ID '{transaction.Data.HiUpgradeSessionId}' under store ID '{transaction.EntryId}'");
            }
        }

        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionCommitted(string entryId)
        {
        }

        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionRollingBack(IStoreTransaction<UpgradeSession.HiUpgradeSession> transaction)
        {
        }

        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<UpgradeSession.HiUpgradeSession>.OnTransactionEnded(string entryId)
        {
        }

        Task IAwareAsyncStoreTransaction<UpgradeSession.HiUpgradeSession, UnitType>.OnTransactionCommittingAsync(IAsyncStoreTransaction<UpgradeSession.HiUpgradeSession, UnitType> transaction, UnitType settings)
        {
            // The same ID rule applies on the async commit path.
            if (transaction.EntryId != transaction.Data.HiUpgradeSessionId)
            {
                throw new InvalidOperationException($"Trying to commit upgrade session with ID '{transaction.Data.HiUpgradeSessionId}' under store ID '{transaction.EntryId}'");
            }

            return Task.CompletedTask;
        }

        Task IAwareAsyncStoreTransaction<UpgradeSession.HiUpgradeSession, UnitType>.OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        #endregion
    }
}
