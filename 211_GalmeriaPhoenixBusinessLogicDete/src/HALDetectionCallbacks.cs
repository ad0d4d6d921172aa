/*
 * Turns detection events from the hardware layer into medium connection session state and UI
 * notifications. Each entry point looks up the medium connection by id and drops the event with a
 * log entry when the session is unknown. Where state changes, it works inside a write transaction,
 * commits it and raises events through the UI callbacks. Detected instruments are converted,
 * checked, appended to the session's detected list, and can trigger an early abort once every
 * selected side has its expected instrument. When detection completes or aborts while any side is
 * Detecting, the code decides whether to connect, and DetectionStatusChangedAsync starts that
 * connection after the transaction is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.LegacyHandling;
using Galmeria.Phoenix.HalDataTypes;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using InstrumentBase = Galmeria.Phoenix.BusinessLogic.DetectedInstruments.InstrumentBase;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Registered as one shared instance. Per-detection state is kept in the medium connection and
    /// fitting session storage, and every field here is set once in the constructor.
    /// </summary>
    [Export(typeof(IDetectionCallbacksWithAsyncSupport), IsSingleton = true)]
    internal class HalDetectionCallbacks : IDetectionCallbacksWithAsyncSupport, ILoggable
    {
        /// <summary>
        /// Named connection manager instance, used in this class only to abort a detection early.
        /// </summary>
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryConstantsModel queryConstantsModel;
        private readonly IConverters converters;
        private readonly DevelopmentModelDetectionConflictsResolver conflictsResolver;
        private readonly IUICallbacks callbacks;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IRemoteAssistanceSupport remoteAssistanceSupport;
        /// <summary>
        /// Resolved on first use of Value, which happens only when a connection is started.
        /// </summary>
        private readonly Lazy<IConnectFlowDecisionMaker> connectFlowDecisionMaker;
        private readonly ILegacyHandling legacyHandling;
        /// <summary>
        /// Starts the connection once a finished detection decides to connect.
        /// </summary>
        private readonly IConnectCore connectCore;
        /// <summary>
        /// Source of medium connection sessions; changes made through a write transaction are kept
        /// by calling Commit on it.
        /// </summary>
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        /// <summary>
        /// Read access to fitting session data, including the per-side instrument selection that
        /// the detection results are checked against.
        /// </summary>
        private readonly ISessionStorage sessionStorage;
        private readonly IApplicationUsageLogging applicationUsageLogging;
        /// <summary>
        /// Resolved on first use, when a complete instrument is handled.
        /// </summary>
        private readonly Lazy<INewDemoUserDetector> newDemoUserDetector;
        private readonly ILoggingSupport<HalDetectionCallbacks> loggingSupport;

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The composition container injects all dependencies; the two Instance attributes pick
        /// named registrations of the connection manager and the connect flow decision maker.
        /// </summary>
        [ImportingConstructor]
        public HalDetectionCallbacks(IUICallbacks callbacks,
                                     DevelopmentModelDetectionConflictsResolver conflictsResolver,
                                     IConverters converters,
                                     IQueryVariabilityModel variabilityModel,
                                     IQueryConstantsModel queryConstantsModel,
                                     [Instance("ServiceWrapper")]IHIConnectionManager hiConnectionManager,
                                     ISessionStorage sessionStorage,
                                     IMediumConnectionStorage mediumConnectionStorage,
                                     ILegacyHandling legacyHandling,
                                     IQueryHipcModel queryHipcModel,
                                     IRemoteAssistanceSupport remoteAssistanceSupport,
                                     [Instance("StandardConnectFlowCollector")]Lazy<IConnectFlowDecisionMaker> connectFlowDecisionMaker,
                                     IConnectCore connectCore,
                                     IApplicationUsageLogging applicationUsageLogging,
                                     Lazy<INewDemoUserDetector> newDemoUserDetector,
                                     ILoggingSupport<HalDetectionCallbacks> loggingSupport)
        {
            this.callbacks = callbacks;
            this.conflictsResolver = conflictsResolver;
            this.converters = converters;
            this.variabilityModel = variabilityModel;
            this.hiConnectionManager = hiConnectionManager;
            this.queryHipcModel = queryHipcModel;
            this.queryConstantsModel = queryConstantsModel;
            this.remoteAssistanceSupport = remoteAssistanceSupport;
            this.connectFlowDecisionMaker = connectFlowDecisionMaker;
            this.legacyHandling = legacyHandling;
            this.connectCore = connectCore;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.sessionStorage = sessionStorage;
            this.applicationUsageLogging = applicationUsageLogging;
            this.newDemoUserDetector = newDemoUserDetector;
            // Logging exposes the logger underlying loggingSupport, as the ILoggable interface
            // requires.
            Logging = loggingSupport.UnderlyingLogger;
            this.loggingSupport = loggingSupport;
        }

        /// <summary>
        /// Logs the detection error before the session lookup, so it is recorded even for an
        /// unknown session. It then reports the error through DetectionHelper inside a write
        /// transaction; this method does not call Commit itself.
        /// </summary>
        public void DetectError(string mediumConnectionId, string errorId, string infoMessage)
        {
            loggingSupport.DetectionError(mediumConnectionId, new DetectErrorLogData(errorId, infoMessage));
            if (mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out var mcTx))
            {
                using (mcTx)
                {
                    // The error id string from the hardware layer is mapped to a
                    // CommunicationErrorCode before reporting.
                    DetectionHelper.ReportDetectionError(mcTx, MediumUtils.ErrorIdToErrorCode(errorId), infoMessage, callbacks);
                }
            }
            else
            {
                this.Log()?.Error("{0}: Unknown session:{1}. Most likely event came after sessions was closed",
                                  nameof(DetectError),
                                  mediumConnectionId);
            }
        }

        /// <summary>
        /// Order matters: the session status is updated and committed inside the transaction. The
        /// connection is started only after the transaction is disposed, so StartConnection runs
        /// while this method holds no write transaction.
        /// </summary>
        public async Task DetectionStatusChangedAsync(IQueueExclusivityContext context, string mediumConnectionId, DetectionState status)
        {
            // The helper logs an unknown id; the event is then dropped.
            if (!TryLocalGetMediumConnectionForWrite(mediumConnectionId, out var mcTx))
            {
                return;
            }

            bool isDetectingWithAutoConnect;
            using (mcTx)
            {
                // True only when the detection ran with a side in Detecting and the state handling
                // decided a connection should follow.
                isDetectingWithAutoConnect = TryHandleDetectionStatusChanged(mcTx.Session, status);
                // Cleanup expected instruments
                if (status == DetectionState.DetectionComplete || status == DetectionState.Aborted)
                {
                    // Expected instruments matter only during one detection. Clearing them after
                    // completion or abort, and after the swap check above has used them, keeps the
                    // next detection from comparing against a stale list.
                    mcTx.Session.ExpectedInstrumentsForDetectionWithAutoConnect = Array.Empty<InstrumentBase>();
                }
                // Commit keeps the new detection status and the cleared list even when no
                // connection follows.
                mcTx.Commit();
            }
            if (isDetectingWithAutoConnect)
            {
                await connectCore.StartConnection(context, connectFlowDecisionMaker.Value, mediumConnectionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses a read-only session view, so nothing is changed or committed here; the error is
        /// only routed to the UI.
        /// </summary>
        public void MediumConnectionError(string mediumConnectionId, string errorId, string infoMessage)
        {
            loggingSupport.CommunicationError(mediumConnectionId, new CommunicationErrorLogData(string.Empty, errorId, infoMessage, false));
            var session = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
            if (session == null)
            {
                return; // Way too late and/or unknown session
            }

            var errorCode = MediumUtils.ErrorIdToErrorCode(errorId);

            // A could-not-detect error ends detection for the UI and is not shown as a
            // communication error. The autoconnect flag is true when any side is still in
            // Detecting.
            if (errorCode == CommunicationErrorCode.CouldNotDetectDevice)
            {
                var isDetectingWithAutoConnect = IsDetectingWithAutoConnect(session.ConnectionState);
                callbacks.RaiseDetectionCompleted(session.FittingSessionId, isDetectingWithAutoConnect);
            }
            else
            {
                // Every other error code is forwarded as a communication error that carries the
                // info message.
                var commErrorInfo = new CommunicationErrorInfo
                {
                    ErrorCode = errorCode,
                    AdditionalInfo = infoMessage
                };

                callbacks.RaiseCommunicationError(session.FittingSessionId, commErrorInfo);
            }
        }

        /// <summary>
        /// Maps a hardware detection state onto the session's DetectionStatus and UI events, and
        /// returns whether a connection should start. Ongoing and unexpected states return false.
        /// Aborted returns the autoconnect flag, and DetectionComplete decides through the wired or
        /// wireless checks.
        /// </summary>
        private bool TryHandleDetectionStatusChanged(MediumConnectionSession mediumConnectionSession, DetectionState status)
        {
            // Read before any branch runs, because HandleNotDetectedInstruments can replace the
            // connection state and with it every Detecting side.
            var isDetectingWithAutoConnect = IsDetectingWithAutoConnect(mediumConnectionSession.ConnectionState);

            // Handle Detection state changed
            this.Log().Info(string.Format(CultureInfo.InvariantCulture, "Instrument detection status changed to {0} in medium connection session {1}", status, mediumConnectionSession.MediumConnectionId));
            switch (status)
            {
                case DetectionState.Ongoing:
                    // DetectionStarted is logged only here; every other state logs DetectionEnded.
                    loggingSupport.DetectionStarted(mediumConnectionSession.MediumConnectionId);
                    // An earlier Error status is kept, so a failed detection is not shown as busy
                    // again.
                    if (mediumConnectionSession.DetectionStatus != Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Error)
                    {
                        mediumConnectionSession.DetectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Busy;
                    }
                    // Left and right side detected instruments will be updated in the InstrumentDetectedImpl, event order is the source for this
                    return false;

                case DetectionState.DetectionComplete:
                    loggingSupport.DetectionEnded(mediumConnectionSession.MediumConnectionId);
                    // Connected BLE sides are reported to the UI before DetectionCompleted is
                    // raised.
                    if (isDetectingWithAutoConnect)
                    {
                        // Needed for HiMatch successful connection to be shown on the UI
                        IfBleReportAlreadyConnectedInstruments(mediumConnectionSession);
                    }

                    // Ready is set on every completion, including when nothing was found.
                    mediumConnectionSession.DetectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Ready;
                    callbacks.RaiseDetectionCompleted(mediumConnectionSession.FittingSessionId, isDetectingWithAutoConnect);

                    // With an empty detected list the connection state is reset and, for
                    // autoconnect, an autoconnect failure is raised; no connection starts.
                    if (mediumConnectionSession.DetectedInstruments.Length == 0)
                    {
                        HandleNotDetectedInstruments(mediumConnectionSession, isDetectingWithAutoConnect);
                        return false;
                    }
                    if (!isDetectingWithAutoConnect)
                    {
                        return false;
                    }

                    // Wireless and wired media use different rules for deciding whether the
                    // detected instruments are good enough to connect.
                    return mediumConnectionSession.IsWirelessConnection()
                               ? ShouldDetectionCompletedStartConnectionForWirelessMedium(mediumConnectionSession)
                               : ShouldDetectionCompletedStartConnectionForWiredMedium(mediumConnectionSession);

                case DetectionState.Aborted:

                    loggingSupport.DetectionEnded(mediumConnectionSession.MediumConnectionId);
                    this.Log().Debug($"{nameof(DetectionState)}.{nameof(DetectionState.Aborted)}, detection status - /{mediumConnectionSession.DetectionStatus}/");
                    if (mediumConnectionSession.DetectionStatus != Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Error)
                    {
                        // Avoid aborting "busy" to "ready" if the detection has already gotten
                        // an error condition.
                        callbacks.RaiseDetectionCompleted(mediumConnectionSession.FittingSessionId, isDetectingWithAutoConnect);
                    }
                    // Ready is set whether or not DetectionCompleted was raised, and it replaces
                    // any earlier Error status.
                    mediumConnectionSession.DetectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Ready;
                    // An aborted detection that ran with autoconnect still returns true, so the
                    // caller goes on to start the connection.
                    return isDetectingWithAutoConnect;

                // Any other state sets Error. Later Ongoing events keep that status, and a later
                // Aborted then skips raising DetectionCompleted.
                default:
                    loggingSupport.DetectionEnded(mediumConnectionSession.MediumConnectionId);
                    mediumConnectionSession.DetectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Error;
                    this.Log().Error($"InstrumentStatusChangedAsync: Unexpected HAL {nameof(DetectionState)}: {status}");
                    return false;
            }
        }

        /// <summary>
        /// It should be enough that we have received at least one valid HI per side here but it is not guaranteed
        /// so we verify that we do not get a side error and that we got the same amount of committed HIs as we
        /// got decided HIs, other wise HAL will try to connect with only one later. As long as SW have havent been
        /// running through without an error on both sides.
        /// </summary>
        private bool ShouldDetectionCompletedStartConnectionForWirelessMedium(MediumConnectionSession mediumConnectionSession)
        {
            var sessionData = sessionStorage.GetSessionForRead(mediumConnectionSession.FittingSessionId);
            var connectionInstruments = GetConnectionInstruments(mediumConnectionSession, sessionData);
            // A null selection makes this false. The flag chooses between the two failure outcomes
            // below: without candidates the detected list can be cleared, and with candidates the
            // UI is told so it can offer other selections.
            var anyReplacementCandidates = AnyReplacementCandidates(mediumConnectionSession, sessionData?.InstrumentSelection);

            // Connection instruments are the non-null connection states on the selected sides that
            // have a communication port.
            if (connectionInstruments.Any())
            {
                var expectedInstruments = sessionData.InstrumentSelection.AsEnumerable().ToArray();
                // Example: a binaural selection with ports on both sides gives 2 == 2 and goes on
                // to the smart speaker checks. With a port on only one side, it skips straight to
                // the candidate check.
                if (connectionInstruments.Length == expectedInstruments.Length)
                {
                    // Keeps only PhoenixCompleteInstrument entries whose port equals the port of
                    // one of the connection states.
                    var incompleteInstruments = mediumConnectionSession
                        .DetectedInstruments
                        .Where(a => connectionInstruments.Any(b => b.CommunicationPort == a.Port))
                        .OfType<PhoenixCompleteInstrument>()
                        .ToArray();
                    // Each kept instrument needs smart speaker data that reports attached and
                    // working; missing data gives null, which fails the check. If no instrument is
                    // kept, both All checks pass on the empty set and the method returns true.
                    if (incompleteInstruments.All(hi => hi.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() == true)) // Sm Speaker failed will have child on slave side always returning not working
                    {
                        // Smart speaker data is known to be non-null here because of the check
                        // above.
                        if (incompleteInstruments.All(hi => !hi.SmartSpeakerModuleData.State.HasSideError()))
                        {
                            // We had the same amount of patient side HIs as connections needed and no side error
                            return true;
                        }

                        // When a side error is found and there are no replacement candidates,
                        // autoconnect fails but the detected list is left as it is.
                        if (!anyReplacementCandidates)
                        {
                            HandleNotDetectedInstruments(mediumConnectionSession, true, anyReplacementCandidates);
                            return false;
                        }
                    }
                }
                // Reached when the counts differ or a smart speaker is not working. Without
                // replacement candidates, the result is still accepted for connecting.
                if (!anyReplacementCandidates)
                {
                    // We got at least one HI per side so we tell J3 about it here
                    return true;
                }
            }

            // Without candidates this point is reached only when there were no connection
            // instruments; only that case clears the detected list.
            if (!anyReplacementCandidates)
            {
                // If nothing matches and we do not have any alternate inventory entries we clean up
                mediumConnectionSession.DetectedInstruments = Array.Empty<InstrumentBase>();
            }
            HandleNotDetectedInstruments(mediumConnectionSession, true, anyReplacementCandidates); // Need to provide other InstSelection options
            return false;
        }

        /// <summary>
        /// Connects only when at least one selected side has a port, no selected side uses a
        /// partial instrument's port, and no expected instrument turned up on a different port.
        /// </summary>
        private bool ShouldDetectionCompletedStartConnectionForWiredMedium(MediumConnectionSession mediumConnectionSession)
        {
            var sessionData = sessionStorage.GetSessionForRead(mediumConnectionSession.FittingSessionId);
            if (!GetConnectionInstruments(mediumConnectionSession, sessionData).Any())
            {
                HandleNotDetectedInstruments(mediumConnectionSession, true);
                return false;
            }

            // A partial instrument on a selected side is reported as corrupted firmware. Detecting
            // sides are first set to NotConnected, which ends the autoconnect without a
            // connection.
            if (IsAnyInstrumentPartialOnAnyFittingSessionSide(mediumConnectionSession, sessionData))
            {
                ChangeDetectingWithAutoConnectStatusToDisconnected(mediumConnectionSession);
                callbacks.RaiseInstrumentWithCorruptedFirmwareDetected(mediumConnectionSession.FittingSessionId);
                return false;
            }

            // The swap case also takes sides out of Detecting before the InstrumentSwapped error
            // is raised.
            if (WiredInstrumentSwapOccured(mediumConnectionSession))
            {
                ChangeDetectingWithAutoConnectStatusToDisconnected(mediumConnectionSession);
                callbacks.RaiseCommunicationError(mediumConnectionSession.FittingSessionId, new CommunicationErrorInfo
                {
                    ErrorCode = CommunicationErrorCode.InstrumentSwapped
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the connection state with a new empty Sideable and reports it. For autoconnect,
        /// it then raises the failure with the candidate flag, which defaults to false for callers
        /// that have no candidates to offer.
        /// </summary>
        private void HandleNotDetectedInstruments(MediumConnectionSession mediumConnectionSession,
                                                  bool isDetectingWithAutoConnect, bool anyReplacementCandidates = false)
        {
            // Throwing out actual connection state since we where unable to decide anything with the detections
            mediumConnectionSession.ConnectionState = new Sideable<InstrumentConnectionState>();
            callbacks.RaiseConnectionStatus(mediumConnectionSession);
            if (isDetectingWithAutoConnect)
            {
                callbacks.RaiseAutoConnectFailed(mediumConnectionSession.FittingSessionId, anyReplacementCandidates);
            }
        }


        /// <summary>
        /// Example: if the left side has a port and the right side is null or has an empty port,
        /// the result has one element. Sides outside the selection are not read.
        /// </summary>
        private static InstrumentConnectionState[] GetConnectionInstruments(MediumConnectionSession mediumConnectionSession, SessionData sessionData)
        {
            return mediumConnectionSession.ConnectionState.ValuesForSides(sessionData.InstrumentSelection.StrictSides())
                .Where(cs => !string.IsNullOrEmpty(cs?.CommunicationPort))
                .ToArray();
        }

        /// <summary>
        /// The collected values are ports of partial instruments, compared with each selected
        /// side's CommunicationPort. An empty collection returns false without reading the
        /// connection state.
        /// </summary>
        private static bool IsAnyInstrumentPartialOnAnyFittingSessionSide(MediumConnectionSession mediumConnectionSession, SessionData sessionData)
        {
            var partialInstrumentSerials = mediumConnectionSession.DetectedInstruments
                .OfType<PhoenixIncompleteInstrument>()
                .Select(x => x.Port)
                .ToArray();

            // Null connection states are skipped, as in GetConnectionInstruments.
            return partialInstrumentSerials.Any() && mediumConnectionSession.ConnectionState
                .ValuesForSides(sessionData.InstrumentSelection.StrictSides())
                .Any(connectionState => connectionState != null && partialInstrumentSerials.Contains(connectionState.CommunicationPort));
        }

        /// <summary>
        /// Only sides in Detecting change, so Connected or NotConnected sides keep their status.
        /// </summary>
        private static void ChangeDetectingWithAutoConnectStatusToDisconnected(MediumConnectionSession mediumConnectionSession)
        {
            mediumConnectionSession.ConnectionState.AsEnumerable().Where(x => x.ConnectionStatus == InstrumentConnectionStatus.Detecting)
                .ForEach(x => { x.ConnectionStatus = InstrumentConnectionStatus.NotConnected; });
        }

        /// <summary>
        /// A session instrument can be replaced with an instrument of the same MPN when it has a S/N different from the one on session, i.e. when HI is swapped
        /// </summary>
        internal static bool AnyReplacementCandidates(MediumConnectionSession mediumConnectionSession, Sideable<InstrumentSelectionData> sessionInstruments)
        {
            // This only applies to wireless and only when there is a session for at least one side.
            if (mediumConnectionSession.IsWirelessConnection() && sessionInstruments != null && sessionInstruments.Any())
            {
                // Only complete instruments count; other entries in the detected list are ignored.
                var detectedInstruments = mediumConnectionSession.DetectedInstruments.OfType<PhoenixCompleteInstrument>();
                // A side is marked when its session serial was detected and any smart speaker on
                // that instrument sits on that physical side, works and has no side error.
                var serialMatch = new Sideable<bool>();
                foreach (var side in sessionInstruments.StrictSides())
                {
                    serialMatch.Assign(side, detectedInstruments.Any(detectedInstrument => detectedInstrument.Serial == sessionInstruments.Value(side).SerialNumber &&
                                                                                           (detectedInstrument.SmartSpeakerModuleData == null ||
                                                                                            (detectedInstrument.SmartSpeakerModuleData.PhysicalSide == side &&
                                                                                             detectedInstrument.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking() &&
                                                                                             !detectedInstrument.SmartSpeakerModuleData.State.HasSideError()))));
                }

                foreach (var detectedInstrument in detectedInstruments)
                {
                    var replacementCandidate = DetectionHelper.IsReplacementCandidate(detectedInstrument, sessionInstruments);
                    // A candidate counts only for a side with no serial match. Example: left
                    // matched and right unmatched, plus a detected instrument that
                    // IsReplacementCandidate marks for right, returns true.
                    if (!serialMatch.Left && replacementCandidate.Left || !serialMatch.Right && replacementCandidate.Right)
                    {
                        return true;
                    }
                }

                // Need to also consider cases like when we have SM not attached on HIs on one side
                foreach (var side in sessionInstruments.SidesWhere(x => x?.SmartSpeakerModuleData != null))
                {
                    // With a binaural selection whose instruments carry smart speaker data, any
                    // detected instrument without smart speaker data is enough to offer a
                    // replacement.
                    if (sessionInstruments.HasBoth())
                    {
                        if (detectedInstruments.Any(hi => hi.SmartSpeakerModuleData == null))
                        {
                            return true;
                        }
                    }

                    // Also true when the session's instrument for this side was found with a
                    // working speaker that reports the other physical side.
                    var sideWithoutSpeaker = detectedInstruments.Any(i => i.SmartSpeakerModuleData != null &&
                                                                          i.Serial == sessionInstruments.Value(side).SerialNumber &&
                                                                          i.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking() &&
                                                                          i.SmartSpeakerModuleData.PhysicalSide != side);
                    if (sideWithoutSpeaker)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Logs an unknown id, under the InstrumentStatusChangedAsync tag, and returns false so the
        /// caller can drop the event.
        /// </summary>
        private bool TryLocalGetMediumConnectionForWrite(string mediumConnectionId,
                                                         out IMediumConnectionSessionTransaction mcTx)
        {
            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out mcTx))
            {
                this.Log().Error($"InstrumentStatusChangedAsync: Unknown session:{mediumConnectionId}, Most likely event came after sessions was closed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// HiFound is logged only for known sessions. DetectedHiProcessed is logged in finally, so
        /// each HiFound gets its pair even when handling throws.
        /// </summary>
        public void InstrumentDetected(string mediumConnectionId, DetectedInstrumentBase instrumentBase)
        {
            this.Log().ThisMethodCall();
            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out var mcTx))
            {
                this.Log().Error($"{nameof(InstrumentDetected)}: Unknown session:{mediumConnectionId}. Most likely event came after sessions was closed");
                return;
            }

            loggingSupport.HiFound(mediumConnectionId);
            try
            {
                // Disposing ends the transaction. Each handler commits only on the paths where the
                // instrument is accepted.
                using (mcTx)
                {
                    InstrumentDetectedImpl(mediumConnectionId, instrumentBase, mcTx);
                }
            }
            finally
            {
                loggingSupport.DetectedHiProcessed(mediumConnectionId);
            }
        }

        private void InstrumentDetectedImpl(string mediumConnectionId, DetectedInstrumentBase instrumentBase,
                                            IMediumConnectionSessionTransaction mcTx)
        {
            // Only accept s/w reports when detection has been started and not stopped yet
            if (mcTx.Session.DetectionStatus != Galmeria.Phoenix.BusinessLogic.InstrumentDetectionStatus.Busy)
            {
                // Reports that arrive after completion or abort, or after an Error status, are
                // dropped.
                this.Log().Warn($"Ignoring detected HIs since DetectionStatus is {mcTx.Session.DetectionStatus}");
                return;
            }

            // Each runtime type has its own converter and UI report.
            if (instrumentBase is DetectedInstrument instrument)
            {
                HandleDetectedInstrumentBase(instrument, mcTx, mediumConnectionId);
            }
            else if (instrumentBase is DetectedPartialInstrument partialInstrument)
            {
                HandleDetectedPartialInstrument(partialInstrument, mcTx, mediumConnectionId);
            }
            else if (instrumentBase is DetectedFusionJump3Instrument fusionJump3Instrument)
            {
                HandleDetectedFusionJumpInstrument(fusionJump3Instrument, mcTx, mediumConnectionId);
            }
            else
            {
                // Unsupported types are logged and nothing is committed.
                this.Log().Error("{0}: Unsupported instrument type {1}", nameof(InstrumentDetected), instrumentBase);
            }
        }

        private void HandleDetectedInstrumentBase(DetectedInstrument detectedInstrument, IMediumConnectionSessionTransaction mcTx, string mediumConnectionId)
        {
            // A null conversion drops the report without a log entry.
            var phoenixInstrument = converters.ConvertToBusinessLogicRepresentationOfPhoenixInstrument(detectedInstrument);
            if (phoenixInstrument == null)
            {
                return;
            }
            var resolvedConflictDetails = conflictsResolver.ResolveConflictDetails(phoenixInstrument);

            var sessionData = sessionStorage.GetSessionForRead(mcTx.Session.FittingSessionId);
            if (sessionData == null)
            {
                // Without fitting session data the converted instrument is dropped, and nothing is
                // appended or committed.
                this.Log().Error($"No fitting session with id {mcTx.Session.FittingSessionId} found when looking for owner of medium {mediumConnectionId}");
                return;
            }

            // The detectability check receives the result of the demo-instrument user check.
            bool allowDemoUserChanged = newDemoUserDetector.Value.HasUserChangedForDemoInstrument(new DemoUserChangedInput(sessionData, phoenixInstrument.IsDemoFlexInstrument, phoenixInstrument.Serial));

            // Returns null when the instrument is not detectable for this session; then nothing is
            // appended, raised or committed.
            var detectInformation = DetectionHelper.GetDetectInformationIfDetectable(
                mcTx.Session,
                sessionData.InstrumentSelection,
                phoenixInstrument,
                resolvedConflictDetails,
                sessionData.FittingSoftwareVersion,
                remoteAssistanceSupport,
                variabilityModel,
                queryHipcModel,
                queryConstantsModel,
                callbacks,
                this.Log(),
                allowDemoUserChanged);
             
            if (detectInformation != null)
            {
                // Tracked only when smart speaker data exists and reports not working. Missing
                // data gives null, which is not equal to false.
                if (phoenixInstrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() == false)
                {
                    // Report this to usage logging
                    var state = phoenixInstrument.SmartSpeakerModuleData.State;
                    applicationUsageLogging.TrackEvent(new SmartSpeakerModuleErrorReceivedEvent(state, mcTx.Session.FittingSessionId));
                } 
                // The session array is replaced with a new one and not changed in place.
                mcTx.Session.DetectedInstruments = AppendDetectedInstrument(mcTx.Session.DetectedInstruments, phoenixInstrument);
                callbacks.RaiseInstrumentDetected(mcTx.Session.FittingSessionId, detectInformation);
                // Commit comes before the abort request, so the instrument is stored before
                // detection is stopped.
                mcTx.Commit();
                loggingSupport.HiDetected(mediumConnectionId, phoenixInstrument);

                // Abort is requested only for wireless autoconnect, once every selected side has
                // its expected instrument.
                if (ShouldAbortDetection(mcTx.Session))
                {
                    this.Log().Info("All expected HIs are detected...");
                    hiConnectionManager.AbortAsync(mcTx.Session.MediumConnectionId);
                }
            }
        }

        private void HandleDetectedPartialInstrument(DetectedPartialInstrument instrument, IMediumConnectionSessionTransaction mcTx, string mediumConnectionId)
        {
            // The side comes from the wired port. A port that maps to no side leaves it null, and
            // no port assignment is made.
            var side = instrument.Port.WiredMediumPortToSide();
            var partialInstrument = converters.ConvertToBusinessLogicRepresentationOfPartialInstrument(instrument);
            mcTx.Session.DetectedInstruments = AppendDetectedInstrument(mcTx.Session.DetectedInstruments, partialInstrument);

            // Partial instruments get a placeholder report: flagged partial, marked unsupported,
            // and given an empty key.
            var detectInformation = new DetectInformation
            {
                ProposedSide = side,
                IsPartialPhoenixInstrument = true,
                ProductModelSupportedByPlatformConfiguration = false,
                InstrumentSupportedByPlatformConfiguration = false,
                InstrumentKey = new HipcConfiguration() { Properties = Array.Empty<PropertyBase>() },
                CommunicationChannel = partialInstrument.Port,
                InstrumentGeneration = "0.0"
            };
            if (side != null)
            {
                // Records the port on the side derived from it.
                mcTx.Session.AssignPortToSide(partialInstrument.Port, side.Value);
            }
            callbacks.RaiseInstrumentDetected(mcTx.Session.FittingSessionId, detectInformation);
            mcTx.Commit();

            this.Log().Info($"Partial instrument detected {partialInstrument.Chip} with UpdateId {partialInstrument.UpgradeId} in medium session {mediumConnectionId}");
        }

        private void HandleDetectedFusionJumpInstrument(DetectedFusionJump3Instrument instrument, IMediumConnectionSessionTransaction mcTx, string mediumConnectionId)
        {
            // Derived instrument information
            var legacyInstrument = converters.ConvertToBusinessLogicRepresentationOfFusionJump3Instrument(instrument);
            // The instrument is appended before the brand check, but Commit is skipped on
            // rejection, so that append is not committed.
            mcTx.Session.DetectedInstruments = AppendDetectedInstrument(mcTx.Session.DetectedInstruments, legacyInstrument);

            // Report information to UI
            var detectInformation = ReportDetectedInstrument(legacyInstrument);
            if (detectInformation == null)
            {
                this.Log().Info($"Rejected detected instrument {legacyInstrument.Chip} in medium session {mediumConnectionId} because it isn't allowed for the brand");
                return;
            }

            callbacks.RaiseInstrumentDetected(mcTx.Session.FittingSessionId, detectInformation);
            mcTx.Commit();

            this.Log().Info($"Legacy instrument detected {legacyInstrument.Chip} in medium session {mediumConnectionId}");
            this.Log().Debug($"After detection Callbacks for legacy instrument {legacyInstrument.Chip} in medium connection session {mediumConnectionId}");
        }

        private bool AllExpectedInstrumentsDetected(MediumConnectionSession mediumConnection)
        {
            // Returns true when every selected side has an expected instrument; an empty selection
            // also gives true, since no side fails.
            var fittingSessionId = mediumConnection.FittingSessionId;
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            var requiredInstruments = sessionData.InstrumentSelection.StrictSides().ToArray();
            var sidesWithInstrument = SidesWithExpectedInstrument(mediumConnection);
            return !requiredInstruments.Any(side => !sidesWithInstrument.Value(side));
        }

        /// <summary>
        /// In case medium is wireless and we are waiting for an connection (DetectingWithAutoConnect) and we have no more instruments to detect.
        /// </summary>
        private bool ShouldAbortDetection(MediumConnectionSession mediumConnection)
        {
            // Evaluated left to right, so the session lookup in AllExpectedInstrumentsDetected
            // runs only while some side is Detecting.
            return IsDetectingWithAutoConnect(mediumConnection.ConnectionState) &&
                   AllExpectedInstrumentsDetected(mediumConnection) &&
                   mediumConnection.IsWirelessConnection();
        }

        /// <summary>
        /// DI may already contain the best candidate instruments from before (Throven away when CS is not matching expecteds)
        /// Sending a callback with the connected HI information. Already detected instruments are not being detected anymore.
        /// Talk with the Hal before changing this.
        /// </summary>
        private void IfBleReportAlreadyConnectedInstruments(MediumConnectionSession mediumConnection)
        {
            // Nothing is reported when no side has a connection state or the medium is wired.
            if (!mediumConnection.ConnectionState.Any())
            {
                return;
            }

            if (!mediumConnection.IsWirelessConnection())
            {
                return;
            }

            // Nothing is reported without a fitting session or its instrument selection.
            var session = sessionStorage.GetSessionForRead(mediumConnection.FittingSessionId);
            var sessionInstrumentSelection = session?.InstrumentSelection;
            if (sessionInstrumentSelection == null)
            {
                return;
            }
            var detectedInstruments = mediumConnection.GetDetectedInstruments();

            // A side qualifies when it is Connected and has a selection.
            foreach (var side in mediumConnection.ConnectionState.StrictSides())
            {
                var connectionState = mediumConnection.ConnectionState.Value(side);
                var sideSelection = sessionInstrumentSelection.Value(side);

                if (connectionState != null &&
                    connectionState.ConnectionStatus == InstrumentConnectionStatus.Connected &&
                    sideSelection != null)
                {
                    // A serial already in the detected list was reported through
                    // InstrumentDetected, so it is skipped to avoid a second report.
                    if (!detectedInstruments.Any(e => e.Serial == sideSelection.SerialNumber))
                    {
                        // The report is built from the session's stored selection. Only the
                        // supported-version check reads the detected instrument for that side, and
                        // it passes null when there is none.
                        var detectInformation = new DetectInformation
                        {
                            CanSwapInstrumentSide = false,
                            CommunicationChannel = connectionState.CommunicationPort,
                            InstrumentKey = sideSelection.InstrumentKey.Copy(),
                            IsLegacyInstrument = false,
                            PinCode = sideSelection.PinCode,
                            SerialNumber = sideSelection.SerialNumber,
                            ProposedSide = side,
                            SupportsWirelessUpgrade = sideSelection.SupportsWirelessUpgrade,
                            IsInstrumentInFirmwareUpdateProcess = sideSelection.IsInstrumentInFirmwareUpdateProcess,
                            BrandedProductModelVersion = sideSelection.BrandedProductModelVersion,
                            IsDemoFlexInstrument = sideSelection.IsDemoFlexInstrument,
                            DemoFlexPossibleInternalModels = sideSelection.DemoFlexPossibleInternalModels,
                            SmartSpeakerModuleData = sideSelection.SmartSpeakerModuleData,
                            BrandedStyleName = sideSelection.BrandedInstrumentStyleName,
                            InstrumentSupportedByCurrentFSVersion = DetectionHelper.IsInstrumentSupportedByCurrentVersionOfFittingSoftware(session.FittingSoftwareVersion, detectedInstruments.Value(side)?.MinimumFittingSoftwareVersion),
                        };
                        this.Log().Debug("{0}: HI with serial {1} reported as detected on {2}", nameof(IfBleReportAlreadyConnectedInstruments), detectInformation.SerialNumber, side);
                        callbacks.RaiseInstrumentDetected(mediumConnection.FittingSessionId, detectInformation);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the hardware values map to no known instrument;
        /// HandleDetectedFusionJumpInstrument treats that as rejected for the brand.
        /// </summary>
        private DetectInformation ReportDetectedInstrument(DetectedInstruments.LegacyInstrument instrument)
        {
            var configuration = ToHipcConfiguration(instrument);
            if (configuration == null)
            {
                return null;
            }

            // ProposedSide comes from the wired port, while FittedSide comes from the side code
            // stored on the instrument, so the two are derived independently.
            return new DetectInformation
            {
                CanSwapInstrumentSide = false,
                ProposedSide = instrument.Port.WiredMediumPortToSide(),
                CommunicationChannel = instrument.Port,
                InstrumentKey = configuration,
                SerialNumber = instrument.Serial.ToString(CultureInfo.InvariantCulture),
                IsLegacyInstrument = true,
                FittedSide = GetFittedOnSide(instrument)
            };
        }

        /// <summary>
        /// True when any side is in Detecting; the code treats this as detection running with
        /// autoconnect.
        /// </summary>
        private static bool IsDetectingWithAutoConnect(Sideable<InstrumentConnectionState> connectionState)
        {
            return connectionState.Any(x => x.ConnectionStatus == InstrumentConnectionStatus.Detecting);
        }

        /// <summary>
        /// Starts from the sides that have an instrument, and on wired media that is the result. On
        /// wireless media a selected side stays true only if the detected instrument for that side
        /// has the session's serial and a smart speaker that is attached, working and free of side
        /// errors. Sides outside the selection keep their initial value.
        /// </summary>
        private Sideable<bool> SidesWithExpectedInstrument(MediumConnectionSession mediumConnection)
        {
            var result = mediumConnection.SidesWithInstrument();
            if (!mediumConnection.IsWirelessConnection())
            {
                return result;
            }

            var detectedInstruments = mediumConnection.GetDetectedInstruments();

            var fittingSessionId = mediumConnection.FittingSessionId;
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData.InstrumentSelection == null)
            {
                return result;
            }

            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                if (result.Value(side))
                {
                    var sessionInstrumentSerial = sessionData.InstrumentSelection?.Value(side).SerialNumber;
                    if (!string.IsNullOrEmpty(sessionInstrumentSerial) && detectedInstruments != null)
                    {
                        var instrument = detectedInstruments.Value(side);
                        // Example: the serial matches but the smart speaker data is null. Then
                        // null == true fails, and the side is set to false.
                        if (instrument != null && sessionInstrumentSerial.Equals(instrument.Serial) && (instrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ==
                                true && instrument.SmartSpeakerModuleData?.State.HasSideError() == false))
                        {
                            continue;
                        }
                    }
                    result.Assign(side, false);
                }
            }

            return result;
        }

        /// <summary>
        /// Side code 1 maps to Left and 2 to Right; any other value gives null.
        /// </summary>
        private static StrictSide? GetFittedOnSide(DetectedInstruments.LegacyInstrument instrument)
        {
            StrictSide? proposedSide = null;
            switch (instrument.Side)
            {
                case 1: // LEFT
                    proposedSide = StrictSide.Left;
                    break;
                case 2: // RIGHT
                    proposedSide = StrictSide.Right;
                    break;
            }

            return proposedSide;
        }

        /// <summary>
        /// Builds a new array of the current instruments plus the new one. Null or empty input
        /// gives a one-element array, and duplicates are not filtered.
        /// </summary>
        private static InstrumentBase[] AppendDetectedInstrument(IEnumerable<InstrumentBase> currentInstruments, InstrumentBase instrument)
        {
            var instruments = new List<InstrumentBase>();
            if (currentInstruments != null && currentInstruments.Any())
            {
                instruments.AddRange(currentInstruments);
            }

            instruments.Add(instrument);
            return instruments.ToArray();
        }

        /// <summary>
        /// Looks up the instrument from its raw hardware ids and returns null when none is found.
        /// Otherwise the key holds only the style and internal model properties.
        /// </summary>
        protected HipcConfiguration ToHipcConfiguration(DetectedInstruments.LegacyInstrument instrument)
        {
            var instr = legacyHandling.GetInstrumentFromHardwareValues(instrument.ManufacturerId,
                                                                       instrument.FamilyIdB0,
                                                                       instrument.FamilyIdB1,
                                                                       instrument.StyleId,
                                                                       instrument.Options);

            if (instr == null)
            {
                return null;
            }
            return new HipcConfiguration
            {
                Properties = new PropertyBase[] {
                    new StringProperty("HIPC.Style", instr.Style),
                    new StringProperty("HIPC.InternalInstrumentModel", instr.ProductModel)
                }
            };
        }

        /// <summary>
        /// A swap is an expected serial found on a different port. Example: an expected instrument
        /// on the left port that is now detected on the right port returns true. Only wired media
        /// with autoconnect recommended are checked.
        /// </summary>
        private static bool WiredInstrumentSwapOccured(MediumConnectionSession mediumConnectionSession)
        {
            if (!mediumConnectionSession.AutoConnectRecommended || mediumConnectionSession.IsWirelessConnection())
            {
                return false;
            }

            // This reads the list before DetectionStatusChangedAsync clears it in the same
            // transaction.
            var expectedPhoenixInstruments = mediumConnectionSession.ExpectedInstrumentsForDetectionWithAutoConnect.OfType<PhoenixCompleteInstrument>().ToArray();
            foreach (var detectedInstrument in mediumConnectionSession.DetectedInstruments
                         .OfType<PhoenixCompleteInstrument>()
                         .Where(x => !string.IsNullOrEmpty(x.Port)))
            {
                // Instruments on ports that map to no side are not compared.
                if (detectedInstrument.Port.WiredMediumPortToSide().HasValue)
                {
                    var matchingExpectedInstrument = expectedPhoenixInstruments.FirstOrDefault(x => x.Serial == detectedInstrument.Serial);
                    if (matchingExpectedInstrument != null && matchingExpectedInstrument.Port != detectedInstrument.Port)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
