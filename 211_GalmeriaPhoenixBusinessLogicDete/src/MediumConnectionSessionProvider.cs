/*
 * Finds or creates the stored medium connection session for a fitting session and keeps its
 * connection string in step with the chosen communication medium.
 * FindOrCreateMediumConnectionSessionAsync gets a write transaction from
 * GetOrCreateMediumConnectionSessionTransactionAsync. That helper reuses an existing session when
 * its connection string is empty or equal to the new one; otherwise it disconnects instruments,
 * releases the medium, deletes the old record and creates a fresh one. A session with no
 * connection string yet gets a hardware-interface session before the string is stored, then the
 * transaction is committed and disposed. UpdateMediumInExistingSession rewrites the string only
 * when it changed.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Threading.Tasks;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.HIConnection;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IMediumConnectionSessionProvider), IsSingleton = true)]
    internal class MediumConnectionSessionProvider : IMediumConnectionSessionProvider, ILoggable
    {
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IConnectEngineWrapper connectEngine;
        private readonly IMediumConnectionSessionSupport mediumConnectionSessionSupport;
        /// <summary>
        /// The queueing connection callbacks are held here and passed to ReleaseMedium when an old
        /// medium is dropped.
        /// </summary>
        private readonly IHIConnectionCallbacks halCallbacks;

        [ImportingConstructor]
        public MediumConnectionSessionProvider(
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            IConnectEngineWrapper connectEngine,
            IMediumConnectionSessionSupport mediumConnectionSessionSupport,
            QueueingHalConnectionCallbacks halCallbacks,
            [Instance(IsOptional = true)] ILogging<MediumConnectionSessionProvider>? logging = null)
        {
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.hiConnectionManager = hiConnectionManager;
            this.connectEngine = connectEngine;
            this.mediumConnectionSessionSupport = mediumConnectionSessionSupport;
            this.halCallbacks = halCallbacks;
            this.Logging = logging;
        }

        public ILogging? Logging { get; private set; }

        /// <inheritdoc/>
        public async Task<MediumConnectionSessionCreationResult> FindOrCreateMediumConnectionSessionAsync(
            string fittingSessionId,
            CommunicationMedium medium,
            bool enableCoreDumpQuerying)
        {
            // The string is built once and used twice: the helper compares it with the stored one
            // to decide on reuse, and it is then stored on a fresh session.
            var newMediumConnectionString = this.mediumConnectionSessionSupport.CreateConnectionString(fittingSessionId, medium);

            var mediumConnectionSessionTransaction = await this.GetOrCreateMediumConnectionSessionTransactionAsync(
                    fittingSessionId,
                    newMediumConnectionString)
                .ConfigureAwait(false);

            try
            {
                // An empty string means the session was just made by
                // CreateNewMediumConnectionSession, which never sets it, or was stored without
                // one. Only in that case is CreateSession called, so a reused session with a
                // matching string is not registered a second time.
                if (string.IsNullOrEmpty(mediumConnectionSessionTransaction.Session.MediumConnectionString))
                {
                    // ApplicationId and release type are fixed values. The version comes from the
                    // fitting session and falls back to 0.0 when none is stored.
                    SessionInfo sessionInfo = new ()
                    {
                        ApplicationId = 1,
                        ApplicationReleaseType = "Unknown",
                        ApplicationVersion = this.mediumConnectionSessionSupport.GetFittingSoftwareVersion(fittingSessionId),
                    };

                    this.hiConnectionManager.CreateSession(mediumConnectionSessionTransaction.MediumConnectionSessionId, sessionInfo);

                    mediumConnectionSessionTransaction.Session.MediumConnectionString = newMediumConnectionString;
                    mediumConnectionSessionTransaction.Session.IsMediumAssigned = false;
                }

                // The core-dump flag is written on every call, including when an existing session
                // is reused unchanged.
                mediumConnectionSessionTransaction.Session.EnableCoreDumpQuerying = enableCoreDumpQuerying;

                // The result is built only after Commit, so it reports the values that were saved.
                mediumConnectionSessionTransaction.Commit();

                return new MediumConnectionSessionCreationResult(
                    mediumConnectionSessionTransaction.MediumConnectionSessionId,
                    mediumConnectionSessionTransaction.Session.MediumConnectionString,
                    mediumConnectionSessionTransaction.Session.IsMediumAssigned);
            }
            finally
            {
                // The finally block disposes the transaction even when CreateSession or Commit
                // throws, in which case Commit has not run.
                mediumConnectionSessionTransaction?.Dispose();
            }
        }

        /// <summary>
        /// Generates a GUID ID, opens a write transaction for it and throws if storage refuses. It
        /// fills the session with an empty backup for each side and no detected instruments, and
        /// leaves MediumConnectionString unset so the caller sees it as empty.
        /// </summary>
        private IMediumConnectionSessionTransaction CreateNewMediumConnectionSession(string fittingSessionId)
        {
            var mediumConnectionSessionId = this.mediumConnectionSessionSupport.GenerateMediumConnectionId();
            if (!this.mediumConnectionStorage.TryGetOrCreateMediumConnectionForWrite(
                    mediumConnectionSessionId,
                    out var mediumConnectionSessionTransaction))
            {
                throw new InvalidOperationException(
                    $"Unable to TryGetOrCreateMediumConnectionForWrite for newly generated ID '{mediumConnectionSessionId}'");
            }

            mediumConnectionSessionTransaction.Session = new MediumConnectionSession()
            {
                MediumConnectionId = mediumConnectionSessionId,
                FittingSessionId = fittingSessionId,
                DeviceDataToRevertTo = new Sideable<DeviceDataBackup>
                {
                    Left = new DeviceDataBackup(), Right = new DeviceDataBackup()
                },
                DetectedInstruments = Array.Empty<BusinessLogic.DetectedInstruments.InstrumentBase>()
            };

            return mediumConnectionSessionTransaction;
        }

        private async Task<IMediumConnectionSessionTransaction> GetOrCreateMediumConnectionSessionTransactionAsync(
            string fittingSessionId,
            string mediumConnectionString)
        {
            // The lookup is by fitting session ID. When no session exists, a new one is created
            // with no hardware calls.
            if (!this.mediumConnectionStorage.TryFindMediumConnectionForWrite(
                    fittingSessionId,
                    out var mediumConnectionSessionTransaction))
            {
                return this.CreateNewMediumConnectionSession(fittingSessionId);
            }

            var connectionState = mediumConnectionSessionTransaction.Session.ConnectionState;
            // Reuse case. For example, if the stored string and the new string are both
            // "name=X;serialNo=0;", the same transaction is returned and no instruments are
            // disconnected.
            if (string.IsNullOrEmpty(mediumConnectionSessionTransaction.Session.MediumConnectionString) ||
                (mediumConnectionString == mediumConnectionSessionTransaction.Session.MediumConnectionString))
            {
                return mediumConnectionSessionTransaction;
            }

            try
            {
                // Instruments are disconnected only when ConnectionState holds entries; the medium
                // is released in every case.
                if (connectionState.Any())
                {
                    await this.connectEngine.DisconnectInstruments(
                            mediumConnectionSessionTransaction.Session,
                            false)
                        .ConfigureAwait(false);
                }

                await this.connectEngine.ReleaseMedium(mediumConnectionSessionTransaction.Session, this.halCallbacks)
                    .ConfigureAwait(false);
            }
            catch
            {
                // On any failure the transaction is rolled back and disposed before rethrowing, so
                // the old record is not deleted.
                mediumConnectionSessionTransaction.Rollback();
                mediumConnectionSessionTransaction.Dispose();
                throw;
            }

            // The transaction is rolled back and disposed before TryDeleteMediumConnection, so the
            // delete runs with no write transaction open on the record.
            mediumConnectionSessionTransaction.Rollback();
            mediumConnectionSessionTransaction.Dispose();

            // A failed delete is only logged; a new session is created for the fitting session
            // anyway.
            if (!this.mediumConnectionStorage.TryDeleteMediumConnection(mediumConnectionSessionTransaction.MediumConnectionSessionId))
            {
                this.Log().Error(
                    $"Unable to TryDeleteMediumConnection('{mediumConnectionSessionTransaction.MediumConnectionSessionId}')");
            }

            return this.CreateNewMediumConnectionSession(fittingSessionId);
        }

        /// <inheritdoc/>
        public void UpdateMediumInExistingSession(
            string fittingSessionId,
            CommunicationMedium medium,
            bool enableCoreDumpQuerying)
        {
            var newMediumConnectionString = this.mediumConnectionSessionSupport.CreateConnectionString(fittingSessionId, medium);
            // The using declaration disposes the transaction at method end, whether or not it was
            // committed.
            using var mediumConnectionSessionTransaction = this.mediumConnectionStorage.FindMediumConnectionForWrite(fittingSessionId);
            // When the string is unchanged nothing is written or committed, so a new
            // enableCoreDumpQuerying value is dropped in that case.
            if (newMediumConnectionString != mediumConnectionSessionTransaction.Session.MediumConnectionString)
            {
                mediumConnectionSessionTransaction.Session.MediumConnectionString = newMediumConnectionString;
                mediumConnectionSessionTransaction.Session.EnableCoreDumpQuerying = enableCoreDumpQuerying;
                // A changed medium clears the assignment flag, matching what a fresh session gets
                // in FindOrCreateMediumConnectionSessionAsync.
                mediumConnectionSessionTransaction.Session.IsMediumAssigned = false;

                mediumConnectionSessionTransaction.Commit();
            }
        }
    }
}
