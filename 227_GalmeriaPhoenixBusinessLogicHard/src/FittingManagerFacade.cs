/*
 * Moves fitting data between a session and its connected devices, one side at a time. Session data
 * is exported through the transformation engine into per-side DeviceData and then sent, flushed,
 * restored or queried through the fitting manager, addressed by the medium connection id and each
 * side's communication port. The shared state is the medium connection session's per-side
 * connection state: sides that are not Connected are skipped, and in the async per-side methods a
 * cancellation marks that side Disconnected with persistence None. Unless told to keep them,
 * writers assign new fitting ids and set PersistenceRequired before sending. Flushes store
 * per-side XML snapshots in temporary data, which RestoreRemoteAssistanceUploadSnapshot later
 * imports back.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Syrora.AudiologyService;
    using Syrora.AudiologyService.TransformationEngine;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.Fitting;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison;
    using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.HalDataTypes;
    using global::Phoenix.Serialize;

    /// <summary>
    /// Registered as a singleton, so every importer shares one instance. The class keeps only
    /// injected collaborators in fields, and all per-session state arrives through method
    /// arguments.
    /// </summary>
    [Export(new[] { typeof(IFittingManagerFacade) }, IsSingleton = true)]
    public class FittingManagerFacade : IFittingManagerFacade, ILoggable
    {
        // Minimum logging period. ReadDataLoggingCountersAsync compares it against minutes from
        // GetDataLoggingTime, and ReadMemorySessionDataAsync passes it to IgnoreLoggingSession.
        private const int DataLoggingPeriodThreshold = 15;
        // VerifyData does its validity logging only while the sensor with this name is enabled on
        // the logger.
        private const string SensorName = "FittingManagerFacade";
        // Key for the per-side snapshot in TemporaryData. CreateRemoteAssistanceUploadSnapshot
        // writes under it and RestoreRemoteAssistanceUploadSnapshot reads it back, so both must
        // use the same key.
        private const string DeviceDataSnapshotName = "RemoteAssistanceDeviceDataSnapshot";

        // The "ServiceWrapper" instance of the fitting manager; every device call in this class
        // goes through it.
        private readonly IFittingManager fittingManager;
        private readonly IActionQueue actionQueue;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IFittingEngineEventBroker callbacks;
        private readonly IReadDataLoggingCounters readDataLoggingCounters;
        private readonly IDataLoggingTransformation dataLoggingTransformation;
        private readonly ITemporaryDataLoggingStorage temporaryDataLoggingStorage;
        private readonly EndUserSettingsConfigurationHelper endUserSettingsConfigurationHelper;
        // Lazy, so the usage-logging service is created on the first TrackEvent call that reads
        // Value, not at construction.
        private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;
        private readonly ITransformationEngine transformationEngine;

        // The logging import is optional. When no logger is supplied, the Logging property stays
        // null.
        [ImportingConstructor]
        public FittingManagerFacade(
            [Instance("ServiceWrapper")] IFittingManager fittingManager,
            IActionQueue actionQueue,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            ITransformationEngine transformationEngine,
            Lazy<IApplicationUsageLogging> applicationUsageLogging,
            IFittingEngineEventBroker callbacks,
            IReadDataLoggingCounters readDataLoggingCounters,
            IDataLoggingTransformation dataLoggingTransformation,
            ITemporaryDataLoggingStorage temporaryDataLoggingStorage,
            EndUserSettingsConfigurationHelper endUserSettingsConfigurationHelper,
            [Instance(IsOptional = true)] ILogging<FittingManagerFacade> logging = null)
        {
            this.fittingManager = fittingManager;
            this.actionQueue = actionQueue;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.transformationEngine = transformationEngine;
            this.applicationUsageLogging = applicationUsageLogging;
            this.callbacks = callbacks;
            this.readDataLoggingCounters = readDataLoggingCounters;
            this.dataLoggingTransformation = dataLoggingTransformation;
            this.temporaryDataLoggingStorage = temporaryDataLoggingStorage;
            this.endUserSettingsConfigurationHelper = endUserSettingsConfigurationHelper;
            this.Logging = logging;
        }

        public ILogging Logging { get; private set; }

        // Passing null sides makes the overload below program every side of the session's
        // instrument selection.
        public void SetDeviceData(SessionData sessionData, bool keepFittingId = false)
        {
            this.SetDeviceData(sessionData, sides: null, keepFittingId);
        }

        public void SetDeviceData(SessionData sessionData, StrictSide[] sides, bool keepFittingId = false)
        {
            // A session without an instrument selection has nothing to export, so the call returns
            // before it touches fitting ids or connection state.
            if (sessionData.InstrumentSelection == null)
            {
                this.Log().Info("Session has no instrument data. Call ignored");
                return;
            }

            // A null or empty sides array both mean all strict sides of the selection; for
            // example, a binaural selection gives Left and Right.
            if (sides?.Any() != true)
            {
                sides = sessionData.InstrumentSelection.StrictSides().ToArray();
            }

            MediumConnectionSession mediumConnection;
            // SetFittingId runs before the connection lookups below. The new ids and the IsSaved
            // reset therefore stay on the session even when one of the early returns ends the call
            // without sending anything.
            if (!keepFittingId)
            {
                SetFittingId(sessionData, sides);
                this.Log().Info("SetFittingId called.");

                // With no writable medium connection for this session, nothing is flagged or sent.
                if (!this.mediumConnectionStorage.TryFindMediumConnectionForWrite(sessionData.SessionId, out var transaction))
                {
                    return;
                }

                // Disposing the transaction at the end of the block also covers the early return
                // below, which leaves the block without a Commit, so no persistence flags are
                // stored in that case.
                using (transaction)
                {
                    // The call proceeds when at least one requested side is Connected.
                    // Disconnected sides are later skipped individually in PassDataToHal.
                    if (!HasConnection(transaction.Session, sides))
                    {
                        return;
                    }

                    foreach (var side in sides)
                    {
                        // A side may have no connection state at all, so null is tolerated and
                        // that side simply gets no flag.
                        var state = transaction.Session.ConnectionState.Value(side);
                        if (state != null)
                        {
                            state.PersistenceStatus = InstrumentPersistenceStatus.PersistenceRequired;
                        }
                    }

                    transaction.Commit();
                    // The committed session is kept for PassDataToHal after the transaction is
                    // disposed.
                    mediumConnection = transaction.Session;
                }
            }
            else if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(sessionData.SessionId, out mediumConnection))
            {
                return;
            }

            // The program check and slot activation run before sending, so an invalid active
            // program is reset to P1 and slot P1 is activated on the devices before the data is
            // exported.
            if (!IsActiveProgramValid(sessionData))
            {
                sessionData.FittingControlState.ActiveProgram = ProgramId.P1;
                this.ActivateProgramSlot(sessionData, ProgramSlot.P1);
            }

            // Export, validation and the per-side send all happen in PassDataToHal. Its failures
            // are queued on the action queue instead of being thrown to this caller.
            this.PassDataToHal(sessionData, sides, mediumConnection);
        }

        // Async variant in which the caller supplies the medium connection session. Flags are set
        // directly on that object without a storage transaction, and each side is exported and
        // sent on its own task.
        public Task SetDeviceDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
            StrictSide[] sidesToProgram, bool keepSameFittingId = false)
        {
            if (!keepSameFittingId)
            {
                // Persistence flags are set before SetFittingId and before any data is sent, so a
                // side whose send is cancelled has its status overwritten below.
                foreach (var side in sidesToProgram)
                {
                    var state = mediumConnectionSession.ConnectionState.Value(side);
                    if (state != null)
                    {
                        state.PersistenceStatus = InstrumentPersistenceStatus.PersistenceRequired;
                    }
                }

                SetFittingId(sessionData, sidesToProgram);
            }

            // One Task.Run per side, so both sides transfer in parallel. Exceptions other than
            // cancellations fault the returned WhenAll task.
            return Task.WhenAll(sidesToProgram.Select(side => Task.Run(async () =>
            {
                var state = mediumConnectionSession.ConnectionState.Value(side);
                // A side that has no state or is not Connected is logged and skipped, without
                // failing the other side.
                if (state == null || state.ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    this.Log().Warn("{0}: No connection on the side:{1}", nameof(this.SetDeviceDataAsync), side);
                    return;
                }

                var communicationPort = state.CommunicationPort;
                // Exports only this side's DeviceData, unlike PassDataToHal, which exports both
                // sides in one call.
                var halData = this.transformationEngine.ExportDeviceData(
                    DataConverters.ToExportDeviceDataParameters(sessionData, side));
                // The price-point check only logs on a mismatch; the data is sent regardless.
                this.VerifyNoPricePointChangesToHipcConfiguration(mediumConnectionSession, side, halData);
                this.Log().Info("HAL call: -> {0}, sessionId -> {1}, port -> {2}", nameof(this.SetDeviceData),
                    sessionData.SessionId, communicationPort);
                try
                {
                    await this.fittingManager.SetDeviceDataAsync(mediumConnectionSession.MediumConnectionId,
                        communicationPort, halData).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // TaskCanceledException derives from OperationCanceledException, so timeouts
                    // land here as well. The side is then marked Disconnected with persistence
                    // None so that later steps skip it.
                    this.Log().Error("{0} failed on {1} side for session: {2}",
                        nameof(this.fittingManager.SetDeviceDataAsync),
                        side.ToString(),
                        sessionData.SessionId);
                    mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    mediumConnectionSession.ConnectionState.Value(side).PersistenceStatus =
                        InstrumentPersistenceStatus.None;
                }
            })).ToArray());
        }

        // Synchronous flush: it starts a flush for each Connected side and then snapshots the
        // session without waiting for those flushes to finish.
        public void FlushDeviceData(SessionData session, MediumConnectionSession mediumConnection,
            bool requiresSynchronization)
        {
            var sidesWithConnections = new List<StrictSide>();
            foreach (var side in mediumConnection.ConnectionState.StrictSides())
            {
                // Every side reported by the connection state is expected to have a non-null state
                // here; it is dereferenced without a check.
                if (mediumConnection.ConnectionState.Value(side).ConnectionStatus == InstrumentConnectionStatus.Connected)
                {
                    sidesWithConnections.Add(side);
                }
                else
                {
                    this.Log().Warn("{1}: No connection on the side:{0}", side, nameof(this.FlushDeviceData));
                }
            }

            // With no connected side, neither a flush nor a snapshot is made.
            if (!sidesWithConnections.Any())
            {
                return;
            }

            // requiresSynchronization true maps to WaitForDataProcessing and false maps to
            // Immediately; the same option is used for every side.
            var option = requiresSynchronization
                ? FlushDeviceDataPersistanceOption.WaitForDataProcessing
                : FlushDeviceDataPersistanceOption.Immediately;

            foreach (var side in sidesWithConnections)
            {
                // specifically ignoring the warning here.
                this.FlushDeviceDataSideAsync(mediumConnection, side, option);
            }

            // Only the sides that had a flush started get a snapshot.
            this.CreateRemoteAssistanceUploadSnapshot(session, sidesWithConnections.ToArray());
        }

        // Exports the whole session once and stores each listed side's DeviceData as XML in
        // temporary data under DeviceDataSnapshotName. A side missing from the export keeps
        // whatever snapshot it already had.
        private void CreateRemoteAssistanceUploadSnapshot(SessionData session, StrictSide[] sidesThatWereFlushed)
        {
            var halData = this.transformationEngine.ExportSideableDeviceData(
                DataConverters.ToExportSideableDeviceDataParameters(session));
            foreach (var side in sidesThatWereFlushed)
            {
                this.VerifyData(halData, sidesThatWereFlushed);
                // A side can be absent from the export or hold null; such a side is only logged.
                if (halData.HasSide(side) && halData.Value(side) != null)
                {
                    var snapshot = halData.Value(side).ToXmlString();
                    session.TemporaryData.SetGeneralValue(
                        new RemoteAssistanceDeviceDataSnapshot(snapshot),
                        side,
                        DeviceDataSnapshotName);
                }
                else
                {
                    this.Log().Info("CreateSessionDataBackup: No DeviceData available on side: {0}.", side);
                }
            }
        }

        // Awaits every side's flush before taking the snapshot. Sides that were skipped or
        // cancelled still appear in sidesToFlush, so they are snapshotted too if the export has
        // data for them.
        public async Task FlushDeviceDataAsync(SessionData sessionData, MediumConnectionSession mediumConnection,
            StrictSide[] sidesToFlush, bool requiresSynchronization)
        {
            await Task.WhenAll(sidesToFlush.Select(side => Task.Run(async () =>
            {
                var state = mediumConnection.ConnectionState.Value(side);
                // The state is dereferenced without a null check, so each requested side must
                // exist in the connection state.
                if (state.ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    this.Log()
                        .Warn("{1}: No connection on the side:{0}", side, nameof(this.FlushDeviceDataAsync));
                    return;
                }

                var option = requiresSynchronization
                    ? FlushDeviceDataPersistanceOption.WaitForDataProcessing
                    : FlushDeviceDataPersistanceOption.Immediately;
                try
                {
                    await this.fittingManager.FlushDeviceDataAsync(
                        mediumConnection.MediumConnectionId,
                        state.CommunicationPort,
                        option).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}",
                        nameof(this.FlushDeviceDataAsync),
                        side.ToString(),
                        sessionData.SessionId);
                    // Same cancellation handling as in SetDeviceDataAsync: the side is marked
                    // Disconnected with persistence None.
                    mediumConnection.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    mediumConnection.ConnectionState.Value(side).PersistenceStatus =
                        InstrumentPersistenceStatus.None;
                }
            })).ToArray()).ConfigureAwait(false);

            // Runs only after WhenAll completes. A non-cancellation failure on any side faults the
            // await, and then no snapshot is taken.
            this.CreateRemoteAssistanceUploadSnapshot(sessionData, sidesToFlush);
        }

        // Rebuilds session data from the stored snapshots. Each side's XML is deserialized,
        // imported through the transformation engine and applied to the session, and then the
        // session and medium transactions are committed in order.
        public void RestoreRemoteAssistanceUploadSnapshot(string sessionId)
        {
            Sideable<DeviceData> deviceData = new Sideable<DeviceData>();
            // The write transaction is cast to IConnectivitySessionDataTransaction, so a storage
            // returning another type throws InvalidCastException. Both using declarations dispose
            // at method exit, the medium transaction first.
            using var transaction = (IConnectivitySessionDataTransaction)this.sessionStorage.GetSessionForWrite(sessionId);
            var sidesForSessionData = ((ISessionDataTransaction)transaction).Session.InstrumentSelection.StrictSides().ToArray();
            foreach (var side in sidesForSessionData)
            {
                // The pattern match skips sides that have no snapshot or hold a value of another
                // type; such sides stay unassigned in deviceData.
                if (((ISessionDataTransaction)transaction).Session.TemporaryData.GetGeneralValue(side, DeviceDataSnapshotName, null) is RemoteAssistanceDeviceDataSnapshot snapshotContainer)
                {
                    DeviceData upload = snapshotContainer.SerializedDeviceData.FromXmlString<DeviceData>();
                    deviceData.Assign(side, upload);
                }
            }

            // Validation only logs, and only when the sensor is enabled; it never stops the
            // import.
            this.VerifyData(deviceData, sidesForSessionData);
            var importDeviceDataResult = this.transformationEngine.ImportDeviceData(DataConverters.ToImportDeviceDataParameters(((ISessionDataTransaction)transaction).Session, deviceData));
            // The imported result is applied for the sides present in deviceData, i.e. the sides
            // that had a snapshot.
            DataConverters.ApplyImportedDeviceData(((ISessionDataTransaction)transaction).Session, importDeviceDataResult, deviceData.StrictSides());

            // An import conflict on UseInSituAudiogram is reported through the event broker so
            // listeners learn that the in-situ audiogram setting was cleared.
            if (importDeviceDataResult.Conflicts.Contains(BinauralSettingsType.UseInSituAudiogram))
            {
                this.callbacks.UseInSituAudiogramCleared(((ISessionDataTransaction)transaction).Session.SessionId);
            }

            // Not the Try variant. The medium write transaction is opened before the session
            // commit because the commit settings need its session.
            using var mediumTransaction = this.mediumConnectionStorage.FindMediumConnectionForWrite(sessionId);
            // The session transaction commits with the medium session and both sides flagged. The
            // call blocks until that commit finishes, before the medium commit runs.
            transaction.CommitAsync(new CommitSessionDataTransactionSettings(mediumTransaction.Session, new Sideable<bool> { Left = true, Right = true })).GetAwaiter().GetResult();
            mediumTransaction.Commit();
        }

        // Reads data-logging counters side by side, in sequence, into at most one new
        // MemorySessions entry, and returns whether an entry was added. Previous temporary
        // data-logging values are removed first, even when no side qualifies.
        public async Task<bool> ReadDataLoggingCountersAsync(SessionData sessionData,
            MediumConnectionSession mediumConnectionSession, StrictSide[] sides)
        {
            this.temporaryDataLoggingStorage.RemoveTemporaryDataLogging(sessionData.TemporaryData);
            // The filter is lazy, so IsDataLoggingOff logs its skip message as the loop
            // enumerates. Only sides where logging is on and that are Connected are read.
            var successfullyLoggedSides = sides.Where(side => !this.IsDataLoggingOff(sessionData, side) && mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus
                                                                 == InstrumentConnectionStatus.Connected);

            var memorySessionData = new Sideable<MemorySession>();

            var memorySessionDataCreated = false;

            foreach (var side in successfullyLoggedSides)
            {
                try
                {
                    // If activation fails, the side is skipped without the Deactivate call that
                    // the other paths make.
                    if (!await this.readDataLoggingCounters.Activate(sessionData.SessionId, side).ConfigureAwait(false))
                    {
                        continue;
                    }

                    // Minutes since the last ResetDataLogging stamp, read from the
                    // LoggingAndLearning SessionId register.
                    var totalLoggedTimeMinutes = GetDataLoggingTime(sessionData, side);

                    var instrumentConnectionState = mediumConnectionSession.ConnectionState.Value(side);

                    // detect new DSP instruments from RA
                    if (instrumentConnectionState.ConnectConflicts != null &&
                        instrumentConnectionState.InstrumentSettingsOverwritten)
                    {
                        this.Log().Debug("*DATALOGGING*: Resetting the datalogging counter framework");
                        await this.readDataLoggingCounters.ResetCounters(sessionData.SessionId, side).ConfigureAwait(false);
                        this.ResetDataLogging(sessionData, side);
                    }
                    else if (totalLoggedTimeMinutes < DataLoggingPeriodThreshold)
                    {
                        this.Log().Debug($"*DATALOGGING*: Memory session not saved to office. Data-logging time is less than {DataLoggingPeriodThreshold} minutes. Logged time is {totalLoggedTimeMinutes} minutes");
                    }
                    else
                    {
                        // The newest conversation-activity consent decides whether
                        // GetDataLoggingCounters is asked to include that data.
                        var isConsentToConversationActivityHelpImprovePrecocity = IsConversationActivityConsentGiven(sessionData);
                        var dataLoggingCounters = await this.readDataLoggingCounters.GetDataLoggingCounters(sessionData.SessionId, side, isConsentToConversationActivityHelpImprovePrecocity);
                        // Null counters produce no memory session, but the stamp below is still
                        // reset.
                        if (dataLoggingCounters != null)
                        {
                            var memorySession = this.dataLoggingTransformation.Transform(dataLoggingCounters, sessionData, side);
                            if (memorySession.Programs != null && memorySession.Programs.Any())
                            {
                                memorySessionDataCreated = true;
                                memorySessionData.Assign(side, memorySession);
                            }
                            else
                            {
                                // Joins the program template names for the log; for example,
                                // templates A and B give "A - B". Any null link gives null, which
                                // is logged as empty.
                                var programsNames = sessionData.InstrumentSelection.Value(side)?.Programs?.ProgramSetups?
                                    .Select(p => p.ProgramTemplate)
                                    .Aggregate((s1, s2) => s1 + " - " + s2);

                                this.Log().Error($"*DATALOGGING*: No programs for datalogging is available in the HI. Available programs in HI: {programsNames ?? string.Empty}");
                                // continue skips both ResetDataLogging and Deactivate for this
                                // side, so the stamp keeps its value.
                                continue;
                            }
                        }

                        this.ResetDataLogging(sessionData, side);
                    }

                    // Deactivation runs after each handled branch except the two continue paths.
                    await this.readDataLoggingCounters.Deactivate(sessionData.SessionId, side).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}",
                        nameof(this.ReadDataLoggingCountersAsync),
                        side.ToString(),
                        sessionData.SessionId);
                    // A cancellation here marks the side Disconnected with persistence None, the
                    // same as in the other per-side async methods.
                    mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    mediumConnectionSession.ConnectionState.Value(side).PersistenceStatus =
                        InstrumentPersistenceStatus.None;
                }
            }

            if (memorySessionDataCreated)
            {
                // One Sideable entry holding both sides is appended, and a null MemorySessions
                // array is replaced by a one-element array.
                sessionData.MemorySessions = sessionData.MemorySessions?.Concat(new[] { memorySessionData }).ToArray() ??
                                             new[] { memorySessionData };
            }

            return memorySessionDataCreated;
        }

        // Returns the ConsentGiven flag of the ConversationActivityConsent with the latest
        // ConsentChanged. A null or empty consent list, or no consent of that type, gives false.
        // ClientData and ClinicalPatient are dereferenced without checks.
        private static bool IsConversationActivityConsentGiven(SessionData sessionData)
        {
            if (sessionData.ClientData.ClinicalPatient.ClientConsents == null 
                || !sessionData.ClientData.ClinicalPatient.ClientConsents.Any())
            {
                return false;
            }

            var conversationActivityConsent = sessionData.ClientData.ClinicalPatient.ClientConsents
                .OfType<ConversationActivityConsent>()
                .OrderByDescending(consent => consent.ConsentChanged)
                .FirstOrDefault();

            return conversationActivityConsent?.ConsentGiven ?? false;
        }

        // Reads usage and VC logs straight from the fitting manager, side by side in sequence, and
        // builds a MemorySession per side. It returns true if any side produced data or had its
        // logging reset because of a connect conflict.
        public async Task<bool> ReadMemorySessionDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
            StrictSide[] sides)
        {
            var memorySessionData = new Sideable<MemorySession>();
            // Filled when a conflict resets a side, but not read later in this method.
            var deactivateDataLogging = new Sideable<bool>()
            {
                Left = false,
                Right = false
            };
            var memorySessionDataCreated = new Sideable<bool>()
            {
                Left = false,
                Right = false
            };
            var memorySessionDataCreatedAtLeastForOneSide = false;

            foreach (var side in sides)
            {
                try
                {
                    var connectedHiState = mediumConnectionSession.ConnectionState.Value(side);

                    // detect new DSP instruments from RA
                    if (connectedHiState.ConnectConflicts != null
                        && (connectedHiState.ConnectConflicts.Contains(ConnectConflictType.DspMissMatch)
                        || connectedHiState.InstrumentSettingsOverwritten))
                    {
                        this.ResetDataLogging(sessionData, side);
                        deactivateDataLogging.Assign(side, true);
                        memorySessionDataCreatedAtLeastForOneSide = true;
                        continue;
                    }

                    //Skip reading data logs only if it's Off
                    if (this.IsDataLoggingOff(sessionData, side))
                    {
                        continue;
                    }

                    var loggedData = await this.fittingManager.GetLoggedUsageDataAsync(
                            mediumConnectionSession.MediumConnectionId,
                            connectedHiState.CommunicationPort)
                        .ConfigureAwait(false);

                    // A null result is treated as a lost connection and only this side is skipped;
                    // the connection status is left unchanged.
                    if (loggedData == null)
                    {
                        this.Log().Info("*DATALOGGING*: GetLoggedUsageDataAsync returned null. Probably lost connection");
                        continue;
                    }

                    // Logging sessions shorter than the threshold are ignored. The log message
                    // reads TotalUsageTime from IntValues, so that key must be present on this
                    // path.
                    if (DataloggingLearningExtensions.IgnoreLoggingSession(loggedData, DataLoggingPeriodThreshold))
                    {
                        this.Log().Info(
                            FormattableString.Invariant(
                                $"*DATALOGGING*: Memory session not saved to office. Session period is less than {DataLoggingPeriodThreshold} minutes. TotalLoggedTime is {loggedData.IntValues["TotalUsageTime"]} seconds"));
                        continue;
                    }

                    // The entry is assigned before the program check below, so a side that then
                    // fails that check still holds this partial entry.
                    memorySessionData.Assign(side, new MemorySession()
                    {
                        Origin = MemorySessionOrigin.Logging,
                        EndDate = DateTime.Now,
                        InstrumentId = sessionData.InstrumentSelection.Value(side).InstrumentKey,
                    });

                    var loggedVcData = await this.fittingManager
                      .GetAllLoggedVCDataAsync(mediumConnectionSession.MediumConnectionId, connectedHiState.CommunicationPort)
                      .ConfigureAwait(false);

                    var hiLoggingPrograms = DataloggingLearningExtensions.ToDataLoggingPrograms(sessionData.InstrumentSelection.Value(side));

                    if (hiLoggingPrograms == null || !hiLoggingPrograms.Any())
                    {
                        var programsNames = sessionData.InstrumentSelection.Value(side)?.Programs?.ProgramSetups?
                                     .Select(p => p.ProgramTemplate)
                                     .Aggregate((s1, s2) => s1 + " - " + s2);

                        this.Log().Error($"*DATALOGGING*: No programs for datalogging is available in the HI. Available programs in HI: {programsNames ?? string.Empty}");
                        continue;
                    }

                    // Usage and VC data are added per program, so Programs must be set before
                    // UpdateSessionDataWithDataLogging runs.
                    memorySessionData.Value(side).Programs = hiLoggingPrograms;

                    this.UpdateSessionDataWithDataLogging(memorySessionData.Value(side), loggedData, loggedVcData);

                    memorySessionData.Value(side)?.DebugLogUsage(this.Log(), side);
                    memorySessionData.Value(side)?.DebugLogVcUsage(this.Log(), side);

                    memorySessionDataCreated.Assign(side, true);
                    // The stamp is reset only after the data has been copied into the memory
                    // session.
                    this.ResetDataLogging(sessionData, side);
                    memorySessionDataCreatedAtLeastForOneSide = true;
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}",
                        nameof(this.ReadMemorySessionDataAsync),
                        side.ToString(),
                        sessionData.SessionId);
                    mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    mediumConnectionSession.ConnectionState.Value(side).PersistenceStatus =
                        InstrumentPersistenceStatus.None;
                }
            }

            // Only sides that completed the full read count here; the conflict-reset sides do not.
            if (memorySessionDataCreated.Left || memorySessionDataCreated.Right)
            {
                // If any side's StartDate lies after the local current time, the entry is not
                // appended, but true is still returned.
                var forDate = memorySessionData.AsEnumerable().FirstOrDefault(rs => rs.StartDate > DateTime.Now);
                if (forDate != null)
                {
                    this.Log().Warn(FormattableString.Invariant(
                        $"Data logging session date-time {forDate.StartDate.ToString(CultureInfo.InvariantCulture)} starts after the current date-time"));
                    return true;
                }

                sessionData.MemorySessions = sessionData.MemorySessions?.Concat(new[] { memorySessionData }).ToArray() ?? new[] { memorySessionData };
            }

            return memorySessionDataCreatedAtLeastForOneSide;
        }

        // The Single calls throw InvalidOperationException when the LoggingAndLearning unit or its
        // Config value is missing or duplicated. Only the exact, case-sensitive string "Off"
        // counts as off.
        private bool IsDataLoggingOff(SessionData sessionData, StrictSide side)
        {
            if (sessionData.HISystemConfiguration.HIProdRegs.Value(side)
                .GeneralUnits.Single(u => u.Name == "LoggingAndLearning")
                .StringValue.Single(sv => sv.Name == "Config").Value == "Off")
            {
                this.Log().Info(
                    FormattableString.Invariant(
                        $"*DATALOGGING*: Session on side: {side} ignored. Logging/Learning is Off"));
                return true;
            }

            return false;
        }

        // Copies the device's adaptation progress into the AdaptationManagerGlobal CurrentStep
        // register for each side whose Mode is "Auto". The session is marked unsaved if any side
        // changed.
        public async Task ReadAdaptationManagerProgressAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
            StrictSide[] successfullyConnectedSides)
        {
            var dataIsUpdated = new Sideable<bool>
            {
                Left = false,
                Right = false
            };
            foreach (var side in successfullyConnectedSides)
            {
                try
                {
                    var hiProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
                    // FirstOrDefault tolerates a missing unit, so a side without it is logged as
                    // having no Mode rather than throwing.
                    var settingsUnit = hiProdRegs.GeneralUnits.FirstOrDefault(e => e.Name == "AdaptationManagerGlobal");

                    var modeSR = settingsUnit?.StringValue.FirstOrDefault(e => e.Name == "Mode");
                    if (modeSR == null)
                    {
                        this.Log().Error("ReadAdaptationManagerProgress: Mode ProdRegs is not found");
                        continue;
                    }

                    if (modeSR.Value != "Auto")
                    {
                        this.Log().Info("ReadAdaptationManagerProgress: Mode->{0}. {1} ignored", modeSR.Value, side);
                        continue;
                    }

                    // Once modeSR is non-null, settingsUnit is non-null too. First throws if
                    // CurrentStep is missing, and that exception is not caught here.
                    var currentStep = settingsUnit?.DoubleValue.First(e => e.Name == "CurrentStep");
                    var state = mediumConnectionSession.ConnectionState.Value(side);

                    var adaptationProgressData = await this.fittingManager.GetAutoAdaptationCounterAsync(mediumConnectionSession.MediumConnectionId, state.CommunicationPort)
                        .ConfigureAwait(false);

                    if (adaptationProgressData == null)
                    {
                        // receiving null means that the connection is lost
                        this.Log().Error("ReadAdaptationManagerProgress: GetAutoAdaptationCounterAsync returned null. Probably lost connection. Port:{0}", state.CommunicationPort);
                        continue;
                    }

                    // Only the exact status string "ValidData" is accepted; any other status skips
                    // the side.
                    if (adaptationProgressData.DataStatus != @"ValidData")
                    {
                        this.Log().Error("ReadAdaptationManagerProgress: no valid data are available. Port:{0}. DataStatus:{1}", state.CommunicationPort, adaptationProgressData.DataStatus);
                        continue;
                    }

                    // Progress must lie within 0 to 1 inclusive, so the step computed below never
                    // leaves the StartStep to EndStep range.
                    if (adaptationProgressData.AdaptationProgress < 0.0 || adaptationProgressData.AdaptationProgress > 1.0)
                    {
                        this.Log().Error("ReadAdaptationManagerProgress: Unexpected AdaptationProgress. Port:{0}. DataStatus:{1}", state.CommunicationPort, adaptationProgressData.AdaptationProgress);
                        continue;
                    }

                    var startStep = settingsUnit.DoubleValue.First(e => e.Name == "StartStep");
                    var diffBetweenStartChkStepAndEndChkStep = settingsUnit.DoubleValue.First(e => e.Name == "EndStep").Value - startStep.Value;

                    // Linear interpolation. For example, StartStep 2, EndStep 6 and progress 0.25
                    // give 2 + 4 × 0.25 = 3.
                    var halProgress = startStep.Value + diffBetweenStartChkStepAndEndChkStep * adaptationProgressData.AdaptationProgress;

                    currentStep.Value = halProgress; // CurrentStep<-StartStep+(EndStep - StartStep) * AdaptationProgress;
                    dataIsUpdated.Assign(side, true);

                    this.Log().Info("ReadAdaptationManagerProgress: CurrentStep->{0} on {1}", halProgress, state.CommunicationPort);
                    this.Log().Info("ReadAdaptationManagerProgress: HAL AdaptationProgress->{0} on {1}", adaptationProgressData.AdaptationProgress, state.CommunicationPort);
                }
                catch (OperationCanceledException)
                {
                    this.Log().Error("{0} failed on {1} side for session: {2}",
                        nameof(this.ReadAdaptationManagerProgressAsync),
                        side.ToString(),
                        sessionData.SessionId);
                    mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    mediumConnectionSession.ConnectionState.Value(side).PersistenceStatus = InstrumentPersistenceStatus.None;
                }
            }

            // IsSaved is cleared only when a CurrentStep was actually written, so a run that
            // skipped every side leaves the session clean.
            if (dataIsUpdated.Left || dataIsUpdated.Right)
            {
                sessionData.IsSaved = false;
            }
        }

        // Writes the seconds elapsed since a fixed reference date, taken at the current UTC time,
        // into the LoggingAndLearning SessionId register. GetDataLoggingTime later measures
        // elapsed minutes from this value.
        private void ResetDataLogging(SessionData sessionData, StrictSide side)
        {
            var referenceDate = new DateTime(2015, 01, 01);
            var nowInSeconds = (DateTime.UtcNow.Subtract(referenceDate)).TotalSeconds;
            // SingleOrDefault yields null when the unit or value is absent, leading to the error
            // log below; a duplicate entry still throws.
            var sessionId = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .SingleOrDefault(u => u.Name == "LoggingAndLearning")
                ?.DoubleValue.SingleOrDefault(dv => dv.Name == "SessionId");
            if (sessionId != null)
            {
                // The session is marked unsaved only when the stamp was written.
                sessionId.Value = nowInSeconds;
                sessionData.IsSaved = false;
                return;
            }

            this.Log().Error("Cannot clear datalogging/learning");
        }

        // The reverse of ResetDataLogging: it adds the stored seconds to the same reference date
        // and subtracts the result from the current UTC time. For example, a stamp written 1,800
        // seconds ago gives 30 minutes. Single throws if the register is missing.
        private static double GetDataLoggingTime(SessionData sessionData, StrictSide side)
        {
            var sessionIdProdReg = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .Single(u => u.Name == "LoggingAndLearning")
                .DoubleValue.Single(dv => dv.Name == "SessionId");
            var previousSaveDataLoggingDate = new DateTime(2015, 01, 01).AddSeconds(sessionIdProdReg.Value);
            var totalLoggedTimeMinutes = (DateTime.UtcNow - previousSaveDataLoggingDate).TotalMinutes;

            return totalLoggedTimeMinutes;
        }

        private void UpdateSessionDataWithDataLogging(MemorySession memorySession, LoggedUsageData loggedUsageData, LoggedVCData loggedVcData)
        {
            // A non-zero return from AddUsageData or AddVcLoggingData is logged as an error, and
            // the memory session is kept either way.
            if (memorySession.AddUsageData(loggedUsageData, memorySession.Programs) != 0)
            {
                this.Log().Error("e-sw encountered an error reading usage data. All data reset to zero");
            }

            if (memorySession.AddVcLoggingData(loggedVcData, memorySession.Programs) != 0)
            {
                this.Log().Error("e-sw encountered an error vc logging data. All data for program reset to zero");
            }
        }

        // Sends each side's stored backup DeviceData back to its device, provided a backup exists,
        // reverting is allowed and the side is Connected. It awaits all sends together and does
        // not flush.
        public async Task RestoreDeviceDataBackup(SessionData sessionData,
            MediumConnectionSession mediumConnectionSession)
        {
            Sideable<DeviceData> deviceDataToRevert = new Sideable<DeviceData>();
            var connectedSides = mediumConnectionSession.ConnectionState.StrictSides();
            // Sized for the two sides Sideable holds.
            var setTasks = new List<Task>(capacity: 2);

            foreach (var side in connectedSides)
            {
                // Each link is checked so that a missing container, side, entry or empty XML
                // string all take the "no backup" path.
                if (mediumConnectionSession.DeviceDataToRevertTo != null &&
                    mediumConnectionSession.DeviceDataToRevertTo.HasSide(side)
                    && mediumConnectionSession.DeviceDataToRevertTo.Value(side) != null
                    && !string.IsNullOrEmpty(mediumConnectionSession.DeviceDataToRevertTo.Value(side).HiDeviceDataToRevert))
                {
                    if (!mediumConnectionSession.DeviceDataToRevertTo.Value(side).RevertAllowed)
                    {
                        this.Log().Warn($"{nameof(this.RestoreDeviceDataBackup)}: Restore the DeviceData backup is not allowed. No restore on side: {side}.");
                        continue;
                    }

                    DeviceData deviceBackup = mediumConnectionSession.DeviceDataToRevertTo.Value(side).HiDeviceDataToRevert.FromXmlString<DeviceData>();
                    deviceDataToRevert.Assign(side, deviceBackup);
                }
                else
                {
                    this.Log().Warn($"{nameof(this.RestoreDeviceDataBackup)}: No {nameof(DeviceData)} backup found. Can't restore side: {side}.");
                    continue;
                }

                // Validation runs before the connection check, so a disconnected side's backup is
                // still checked and logged.
                this.VerifyData(deviceDataToRevert, new[] { side });

                var connectionState = mediumConnectionSession.ConnectionState.Value(side);
                if (connectionState.ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    this.Log().Warn(
                        $"{nameof(this.RestoreDeviceDataBackup)}: No HI connection on the side: {side}. Can't restore HI settings.");
                    continue;
                }

                // Set before the send starts, so the side is flagged for persistence even if the
                // send fails later.
                connectionState.PersistenceStatus = InstrumentPersistenceStatus.PersistenceRequired;

                this.VerifyNoPricePointChangesToHipcConfiguration(
                    mediumConnectionSession,
                    side,
                    deviceDataToRevert.Value(side));

                setTasks.Add(this.fittingManager.SetDeviceDataAsync(
                        mediumConnectionSession.MediumConnectionId,
                        connectionState.CommunicationPort,
                        deviceDataToRevert.Value(side)));
            }

            // Sends run in parallel, and a failure on either side faults the returned task.
            await Task.WhenAll(setTasks).ConfigureAwait(false);
        }

        public bool DeactivateTechnicalMode(SessionData sessionData, StrictSide side)
        {
            // Leaving technical mode means switching back to the session's active program, which
            // ActivateTechnicalMode does for Inactive.
            return this.ActivateTechnicalMode(sessionData, side, TechnicalMode.Inactive);
        }

        // Switches one side to a technical-mode program and blocks for up to one minute. It
        // returns true only if SetProgramAsync finished successfully within that time; a call
        // still running after the timeout returns false.
        public bool ActivateTechnicalMode(SessionData sessionData, StrictSide side, TechnicalMode technicalMode)
        {
            if (!this.HasConnection(sessionData, out var mediumConnection))
            {
                this.Log().Debug("ActivateTechnicalMode: No instruments connected. Call ignored");

                return false;
            }

            var currentProgram = sessionData.FittingControlState.ActiveProgram;
            var connectionState = mediumConnection.ConnectionState.Value(side);
            if (connectionState.ConnectionStatus != InstrumentConnectionStatus.Connected)
            {
                this.Log().Warn("ActivateTechnicalMode: No connection on side: {0}", side);
                return false;
            }

            // Inactive maps to the active program's name, and any other mode maps to its HAL
            // program through Utils.ToHalProgram.
            var program = technicalMode == TechnicalMode.Inactive
                ? currentProgram.ToProgramName()
                : Utils.ToHalProgram(technicalMode);

            var task = this.fittingManager.SetProgramAsync(
                mediumConnection.MediumConnectionId, connectionState.CommunicationPort, program);
            this.SafeWait(task, TimeSpan.FromMinutes(1));
            return task.Status == TaskStatus.RanToCompletion;
        }

        // Starts SetProgramAsync for each connected side without awaiting it, so the method
        // returns before the devices switch. SetDeviceData relies on this when it resets to P1.
        public void ActivateProgramSlot(SessionData sessionData, ProgramSlot slotId)
        {
            if (!this.HasConnection(sessionData, out var mediumConnection))
            {
                this.Log().Debug("ActivateProgramSlot: No instruments connected. Call ignored");
                return;
            }

            var programsToActivate = this.GetProgramsToActivate(sessionData, mediumConnection, slotId);
            foreach (var program in programsToActivate.AsEnumerable())
            {
                this.fittingManager.SetProgramAsync(
                    mediumConnection.MediumConnectionId,
                    program.Item1,
                    program.Item2);
            }
        }

        // Same as ActivateProgramSlot, but awaits both sides' program switches in parallel.
        public async Task ActivateProgramSlotAsync(SessionData sessionData, ProgramSlot slotId)
        {
            if (!this.HasConnection(sessionData, out var mediumConnection))
            {
                this.Log().Debug("ActivateProgramSlot: No instruments connected. Call ignored");
                return;
            }

            var programsToActivate = this.GetProgramsToActivate(sessionData, mediumConnection, slotId);
            await Task.WhenAll(programsToActivate.AsEnumerable().Select(p => this.fittingManager.SetProgramAsync(
                    mediumConnection.MediumConnectionId,
                    p.Item1,
                    p.Item2))).ConfigureAwait(false);
        }

        // Clears only the two named settings, on every Connected instrument of the session in
        // parallel.
        public async Task ClearEndUserSettingsOnDisconnect(SessionData sessionData)
        {
            string[] endUserSettingNames = { "master_vc", "mic_eq" };

            if (!this.HasConnection(sessionData, out var mediumConnection))
            {
                return;
            }

            await Task.WhenAll(mediumConnection.ConnectionState.AsEnumerable()
                .Where(c => c.ConnectionStatus == InstrumentConnectionStatus.Connected)
                .Select(async (connectedHiState) =>
                    {
                        this.Log().Debug("ClearEndUserSettingsOnDisconnect: ClearEndUserSettings on port " +
                                                 connectedHiState.CommunicationPort);

                        await this.fittingManager.ClearEndUserSettingsAsync(
                            mediumConnection.MediumConnectionId,
                            connectedHiState.CommunicationPort,
                            endUserSettingNames).ConfigureAwait(false);
                    }           
                )).ConfigureAwait(false);
        }

        // Clears end-user settings on the requested sides without a name list. Sides that have no
        // state or are not Connected complete immediately.
        public async Task ClearAllEndUserSettings(SessionData sessionData, StrictSide[] sides)
        {
            if (!this.HasConnection(sessionData, out var mediumConnection))
            {
                return;
            }

            var connectionState = mediumConnection.ConnectionState;

            await Task.WhenAll(sides.Select(strictSide => ClearEndUserSettingsOnSide(
                connectionState.Value(strictSide), mediumConnection)).ToArray()).ConfigureAwait(false);
        }

        private Task ClearEndUserSettingsOnSide(InstrumentConnectionState connectionState,
            MediumConnectionSession mediumConnection)
        {
            if (connectionState != null && connectionState.ConnectionStatus == InstrumentConnectionStatus.Connected)
            {
                var communicationPort = connectionState.CommunicationPort;
                this.Log().Debug("ClearEndUserSettingsOnSide: ClearEndUserSettings on port " +
                                         communicationPort);
                return this.fittingManager.ClearEndUserSettingsAsync(
                    mediumConnection.MediumConnectionId,
                    communicationPort);
            }

            return Task.CompletedTask;
        }

        // Exports both sides in one call and starts SetDeviceDataAsync for each requested
        // Connected side. The send tasks are not awaited, so the catch covers exceptions raised
        // while exporting, validating or starting a call.
        private void PassDataToHal(SessionData sessionData, StrictSide[] sides,
            MediumConnectionSession mediumConnection)
        {
            try
            {
                var halData =
                    this.transformationEngine.ExportSideableDeviceData(
                        DataConverters.ToExportSideableDeviceDataParameters(sessionData));
                this.VerifyData(halData, sides);
                // The loop runs over the connection-state sides, filtered by the requested list,
                // so a requested side that has no connection state is ignored.
                foreach (var side in mediumConnection.ConnectionState.StrictSides())
                {
                    if (sides.Contains(side))
                    {
                        var state = mediumConnection.ConnectionState.Value(side);
                        if (state.ConnectionStatus != InstrumentConnectionStatus.Connected)
                        {
                            this.Log().Warn("{1}: No connection on the side:{0}", side, nameof(this.PassDataToHal));
                            continue;
                        }

                        this.VerifyNoPricePointChangesToHipcConfiguration(
                            mediumConnection,
                            side,
                            halData.Value(side));

                        this.fittingManager.SetDeviceDataAsync(
                            mediumConnection.MediumConnectionId,
                            state.CommunicationPort,
                            halData.Value(side));
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is rethrown as an AggregateException inside an action on the action
                // queue, under the error context, instead of propagating to SetDeviceData's
                // caller.
                this.actionQueue.QueueAction(Constants.ErrorContext, () =>
                {
                    throw new AggregateException("PassDataToHal failed:", exception);
                }, nameof(this.PassDataToHal));
            }
        }

        // Decides whether the active program can stay. Under the HasOne condition, a built-in
        // NearLinkRadio without a push button or a WirelessRF "Yes" makes it invalid. Otherwise
        // every non-null instrument must contain the active program id; for example, active P3
        // with setups P1 and P2 gives false.
        private static bool IsActiveProgramValid(SessionData sessionData)
        {
            var activeProgram = sessionData.FittingControlState.ActiveProgram;
            if (sessionData.InstrumentSelection.HasOne())
            {
                bool HasBuildInRemote(HipcConfiguration instrumentId) => instrumentId.NearLinkRadio() != "HIPC.NearlinkRadio.None";
                bool HasPairedRemote(HipcConfiguration instrumentId) => instrumentId.PushButton() != "HIPC.PushButton.None" || instrumentId.WirelessRF() == "HIPC.WirelessRF.Yes";
                bool removeWillBreakActiveProgram = sessionData.InstrumentSelection.Any(i => HasBuildInRemote(i.InstrumentKey) && !HasPairedRemote(i.InstrumentKey));

                if (removeWillBreakActiveProgram)
                {
                    return false;
                }
            }

            // Null instruments are ignored, so an empty side does not invalidate the program.
            return sessionData.InstrumentSelection.AsEnumerable().All(e =>
                e == null || e.Programs.ProgramSetups.Any(p => p != null && p.ProgramId == activeProgram));
        }

        private static UsageLoggingEventBase CreateUploadEvent(
            UploadSettingsStatus status,
            StrictSide side,
            string correlationId)
        {
            return new UploadSettingsEvent(status, side, correlationId);
        }

        // Case-sensitive substring test on the connection string; a null string gives false.
        private static bool IsRemoteAssistanceMedium(MediumConnectionSession mediumConnection)
        {
            return mediumConnection.MediumConnectionString?.Contains("RemoteAssistance") ?? false;
        }

        // Flushes one side while tracking Started, Failed or Completed upload events that share
        // one correlation id. The exception is rethrown after the Failed event.
        private async Task FlushDeviceDataSideAsync(
            MediumConnectionSession mediumConnection,
            StrictSide side,
            FlushDeviceDataPersistanceOption persistenceOption)
        {
            string correlationId = null;
            try
            {
                this.TrackEvent(mediumConnection, () =>
                {
                    // The id is generated inside the factory, so it is created only when
                    // TrackEvent actually builds the event.
                    correlationId = Guid.NewGuid().ToString();
                    return CreateUploadEvent(UploadSettingsStatus.Started, side, correlationId);
                });

                await this.fittingManager.FlushDeviceDataAsync(
                    mediumConnection.MediumConnectionId,
                    mediumConnection.ConnectionState.Value(side).CommunicationPort,
                    persistenceOption);
            }
            catch (Exception)
            {
                this.TrackEvent(mediumConnection, () => CreateUploadEvent(UploadSettingsStatus.Failed, side, correlationId));
                throw;
            }

            this.TrackEvent(mediumConnection, () => CreateUploadEvent(UploadSettingsStatus.Completed, side, correlationId));
        }

        // The event factory runs only when usage logging is initialized and the medium is a
        // remote-assistance connection; in all other cases nothing is built. Reading Value creates
        // the lazy service on first use.
        private void TrackEvent(MediumConnectionSession mediumConnection, Func<UsageLoggingEventBase> createEvent)
        {
            if (!this.applicationUsageLogging.Value.IsInitialized || !IsRemoteAssistanceMedium(mediumConnection))
            {
                return;
            }

            this.applicationUsageLogging.Value.TrackEvent(createEvent());
        }

        // True when any listed side is Connected. Null states and a null medium connection give
        // false.
        private static bool HasConnection(MediumConnectionSession mediumConnection, IEnumerable<StrictSide> sides)
        {
            return mediumConnection?.ConnectionState.ValuesForSides(sides)
                .Any(e => e?.ConnectionStatus == InstrumentConnectionStatus.Connected) == true;
        }

        // Looks up the session's medium connection for reading and reports whether any instrument
        // is Connected. The out value is set even when no instrument is connected.
        private bool HasConnection(SessionData sessionData, out MediumConnectionSession mediumConnection)
        {
            var sessionId = sessionData.SessionId;
            if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(sessionId, out mediumConnection))
            {
                return false;
            }

            return mediumConnection?.ConnectionState.AsEnumerable().Any(
                e => e.ConnectionStatus == InstrumentConnectionStatus.Connected) == true;
        }

        private void VerifyData(Sideable<DeviceData> halData, IEnumerable<StrictSide> sides)
        {
            // The logger must also implement ISensorLogging, otherwise the cast throws. With the
            // sensor disabled, nothing is validated.
            if (!((ISensorLogging)this.Log())
                .IsSensorEnabled(SensorName))
            {
                return;
            }

            foreach (var side in sides)
            {
                var data = halData.Value(side);
                // Sides with no exported data are skipped silently. Invalid data is only logged;
                // this method never blocks a send.
                if (data != null)
                {
                    if (!this.transformationEngine.AreDataValid(data))
                    {
                        this.Log().Error("{0}: {1} HAL data are invalid", nameof(this.SetDeviceData), side);
                        continue;
                    }

                    this.Log().Debug("{0}: {1} HAL data are valid", nameof(this.SetDeviceData), side);
                }
            }
        }

        // Assigns a fresh Guid per side and records a copy of the current software version as that
        // side's persisted version. A null sides array does nothing.
        private static void SetFittingId(SessionData sessionData, StrictSide[] sides)
        {
            if (sides == null)
            {
                return;
            }

            // Missing containers are created first so the per-side assignments cannot fail on
            // null.
            if (sessionData.FittingControlState == null)
            {
                sessionData.FittingControlState = new FittingControlState();
            }

            if (sessionData.FittingControlState.FittingId == null)
            {
                sessionData.FittingControlState.FittingId = new Sideable<Guid>();
            }

            foreach (var side in sides)
            {
                sessionData.FittingControlState.FittingId.Assign(side, Guid.NewGuid());

                if (sessionData.PersistedFittingSoftwareVersion == null)
                {
                    sessionData.PersistedFittingSoftwareVersion = new Sideable<SoftwareVersion>();
                }

                // A session without a FittingSoftwareVersion stores null for the side.
                sessionData.PersistedFittingSoftwareVersion.Assign(side, sessionData.FittingSoftwareVersion?.Copy());
            }

            // An empty array may create the containers but does not mark the session unsaved.
            if (sides.Length > 0)
            {
                sessionData.IsSaved = false;
            }
        }

        // Pairs the connection states with the instrument selection sides and returns the
        // communication port and HAL program for each Connected side. The program depends only on
        // the slot and the fitting control state, so both sides get the same name.
        private Sideable<Tuple<string, string>> GetProgramsToActivate(SessionData sessionData,
            MediumConnectionSession mediumConnection, ProgramSlot slotId)
        {
            var sessionProgramValue = sessionData.FittingControlState;
            var programsToActivate = new Sideable<Tuple<string, string>>();
            foreach (var configSide in mediumConnection.ConnectionState.SidedValuesForSides(
                sessionData.InstrumentSelection))
            {
                var state = mediumConnection.ConnectionState.Value(configSide.Side);
                if (configSide.Value?.ConnectionStatus != InstrumentConnectionStatus.Connected)
                {
                    this.Log().Warn("ActivateProgramSlot: No connection on side:{0}", configSide.Side);
                    continue;
                }

                var program = Utils.ToHalProgram(slotId, sessionProgramValue);
                programsToActivate.Assign(configSide.Side,
                    Tuple.Create(state.CommunicationPort, program));
            }

            return programsToActivate;
        }

        // Task.Wait with a timeout returns false without throwing on expiry, so the catch sees
        // only faulted or cancelled tasks, which arrive wrapped in an AggregateException.
        private void SafeWait(Task task, TimeSpan timeout)
        {
            try
            {
                task.Wait(timeout);
            }
            catch (Exception exp)
            {
                this.Log().Error(
                    "ActivateTechnicalMode: ConnectionManager.SetProgramAsync timeout after 1 min", exp);
            }
        }

        // The check never throws. A mismatch or an exception is only logged together with the
        // current stack trace, and the caller continues sending.
        private void VerifyNoPricePointChangesToHipcConfiguration(
            MediumConnectionSession mediumConnection,
            StrictSide side,
            DeviceData deviceData)
        {
            try
            {
                if (!this.VerifyNoPricePointChangesToHipcConfigurationCore(
                       mediumConnection, side, deviceData, out var errorMessage))
                {
                    this.Log().Error($"CONSISTENCY CHECK: exception.Message='{errorMessage}'/context.StackTrace='{Environment.StackTrace}'");
                }
            }
            catch (Exception exception)
            {
                this.Log().Error($"CONSISTENCY CHECK: exception.Message='{exception.Message}'/context.StackTrace='{Environment.StackTrace}'");
            }
        }

        // Compares the detected instrument with the DeviceData on product model, full release
        // package version, generic model and hardware platform, in that order. The first mismatch
        // sets the message and returns false.
        private bool VerifyNoPricePointChangesToHipcConfigurationCore(
            MediumConnectionSession mediumConnection,
            StrictSide side,
            DeviceData deviceData,
            out string errorMessage)
        {
            var instrument = Utils.GetDetectedInstruments(mediumConnection).Value(side);
            if (instrument == null)
            {
                errorMessage = $"[PP.Check] There is no detected instrument in MediumConnectionSession for side {side}.";
                return false;
            }

            if (instrument.HipcConfiguration.ProductModel() != deviceData.HipcConfiguration.ProductModel())
            {
                errorMessage = $"[PP.Check] The 'InternalInstrumentModel' does not match " +
                    $"between DeviceData='{deviceData.HipcConfiguration.ProductModel()}' " +
                    $"and DetectedInstrument='{instrument.HipcConfiguration.ProductModel()}'.";
                return false;
            }

            if (instrument.HipcConfiguration.ReleasePackageVersionFull() != deviceData.HipcConfiguration.ReleasePackageVersionFull())
            {
                errorMessage = $"[PP.Check] The 'ReleasePackageVersion' does not match " +
                    $"between DeviceData='{deviceData.HipcConfiguration.ReleasePackageVersionFull()}' " +
                    $"and DetectedInstrument='{instrument.HipcConfiguration.ReleasePackageVersionFull()}'.";
                return false;
            }

            if (instrument.HipcConfiguration.GenericModel() != deviceData.HipcConfiguration.GenericModel())
            {
                errorMessage = $"[PP.Check] The 'GenericModel' does not match " +
                    $"between DeviceData='{deviceData.HipcConfiguration.GenericModel()}' " +
                    $"and DetectedInstrument='{instrument.HipcConfiguration.GenericModel()}'.";
                return false;
            }

            if (instrument.HipcConfiguration.HardwarePlatform() != deviceData.HipcConfiguration.HardwarePlatform())
            {
                errorMessage = $"[PP.Check] The 'HardwarePlatform' does not match " +
                    $"between DeviceData='{deviceData.HipcConfiguration.HardwarePlatform()}' " +
                    $"and DetectedInstrument='{instrument.HipcConfiguration.HardwarePlatform()}'.";
                return false;
            }

            errorMessage = null;
            return true;
        }

        public bool DeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(DeviceData x, DeviceData y)
        {
            // The volatile end-user setting names are taken from x's HIPC configuration only, and
            // are applied to both x and y.
            var configurationUtlNames = this.endUserSettingsConfigurationHelper.GetSeusUtlNames(x.HipcConfiguration);

            return DeviceDataComparison.AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(x, y, configurationUtlNames);
        }
    }
}
