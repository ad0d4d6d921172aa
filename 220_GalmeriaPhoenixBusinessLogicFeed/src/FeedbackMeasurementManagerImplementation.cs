/*
 * Coordinates feedback-path measurements for each fitting session: it decides whether a
 * measurement may start, be aborted, accepted or reverted, drives the analyzer engine, and reports
 * progress and background noise. Measurement state lives in the session's temporary data as one
 * binaural FeedbackMeasurementSystemData record plus a FeedbackMeasurementHIData record per side,
 * created on first read and changed inside write transactions. Commands call UpdateState to match
 * the status to the connected sides, then re-check their Can guard before acting. The engine
 * reports back through the callback methods, which resolve the fitting session and hand the work
 * to the action queue; outcomes go to the event broker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Syrora.AudiologyService;
using Phoenix.Serialize;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager {
    /// <summary>
    /// Exported as a singleton, so one instance serves every fitting session; per-session data sits
    /// in session storage, and useChipLock is the only field written outside the constructor, set
    /// by Start and read when StatusChangedAction releases locks.
    /// </summary>
    [Export("Implementation", new[] { typeof(IFeedbackMeasurementManager) }, IsSingleton = true)]
    internal class FeedbackMeasurementManagerImplementation : IFeedbackMeasurementManager, IFeedbackPathAnalyzerCallbackFacade, ILoggable
    {
        // Null when no logger is injected, since the constructor parameter is optional and
        // defaults to null.
        public ILogging Logging { get; private set; }

        // The services are wrapped in Lazy, so each is resolved only when a method first reads its
        // Value; constructing this class resolves none of them.
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
        private readonly Lazy<IFeedbackPathAnalyzerEngine> feedbackPathAnalyzerEngine;
        private readonly Lazy<IUtilityManagerFacade> utilityManagerFacade;
        private readonly Lazy<ITrimmerEngine> trimmerEngine;
        private readonly Lazy<IFeedbackMeasurementManagerConfiguration> configuration;
        private readonly Lazy<IActionQueue> actionQueue;
        // Event broker that receives state, finished, aborted, trimmer and response notifications;
        // it is not Lazy, and every use goes through the null-conditional operator, so a null
        // broker just silences those notifications.
        private readonly IFittingEngineEventBroker callback;
        private readonly Lazy<IProgramEngine> programEngine;
        private readonly Lazy<IDateTimeProvider> dateTimeProvider;
        // Key of the single binaural FeedbackMeasurementSystemData record in the session's
        // temporary data; it holds status, request flags, measured sides and the timing values
        // used for progress.
        private const string FeedbackMeasurementSystemDataName = "FeedbackMeasurementSystemData";
        // Key of the per-side FeedbackMeasurementHIData records, which hold the measured limit
        // spectrum, its quality text, the accepted flag and the last accept time.
        private const string FeedbackMeasurementHiDataName = "FeedbackMeasurementHiData";
        private readonly Lazy<IChipLockService> chipLockService;
        // True when the analyzer reports that the measurement is not performed on the instrument;
        // Start sets it per call, and the lock release after a finished or aborted measurement
        // reads whatever value the latest Start left.
        private bool useChipLock;

        // Only stores the injected references; none of the Lazy services are resolved here.
        [ImportingConstructor]
        public FeedbackMeasurementManagerImplementation(
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IFeedbackPathAnalyzerEngine> feedbackPathAnalyzerEngine,
            Lazy<IUtilityManagerFacade> utilityManagerFacade,
            Lazy<ITrimmerEngine> trimmerEngine,
            Lazy<IFeedbackMeasurementManagerConfiguration> configuration,
            Lazy<IActionQueue> actionQueue,
            Lazy<IChipLockService> chipLockService,
            IFittingEngineEventBroker callback,
            Lazy<IProgramEngine> programEngine,
            Lazy<IDateTimeProvider> dateTimeProvider,
            [Instance(IsOptional = true)] ILogging<FeedbackMeasurementManagerImplementation> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.feedbackPathAnalyzerEngine = feedbackPathAnalyzerEngine;
            this.utilityManagerFacade = utilityManagerFacade;
            this.trimmerEngine = trimmerEngine;
            this.configuration = configuration;
            this.actionQueue = actionQueue;
            this.callback = callback;
            this.chipLockService = chipLockService;
            this.programEngine = programEngine;
            this.dateTimeProvider = dateTimeProvider;
            this.Logging = logging;
        }

        // Reads without a transaction and without calling UpdateState, so it returns the last
        // stored status; a missing session yields a fresh NotMeasurable state rather than null.
        public MeasurementState GetState(string fittingSessionId)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.DebugLog = $"GetState: Session with id '{fittingSessionId}' does not exist.";
                return new MeasurementState() { Status = MeasurementStatus.NotMeasurable };
            }

            return this.GetState(sessionData);
        }

        // Brings the stored status in line with the current connection (NotMeasurable to Ready or
        // back) and commits; for an unknown session the helper logs an error and nothing else
        // happens.
        public void RefreshState(string fittingSessionId)
        {
            ISessionDataTransaction transaction;
            if (this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                using (transaction)
                {
                    this.UpdateState(transaction.Session);
                    transaction.Commit();
                }
            }
        }

        // The session id is not used; the result depends only on the rating and the configuration.
        public NoiseRatingConfiguration GetNoiseLevelConfiguration(string fittingSessionId, NoiseRating rating)
        {
            return this.configuration.Value.GetNoiseRatingConfiguration(rating);
        }

        // Returns either the clamped noise level or a NoiseLevelError, relying on the Result type
        // converting implicitly from a value or an error; only successful values are debug-logged.
        public Result<double, NoiseLevelError> GetNoiseLevel(string fittingSessionId)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.ErrorLog = $"GetNoiseLevel: Session with id '{fittingSessionId}' does not exist.";
                return NoiseLevelError.SessionNotFound;
            }

            Result<double, NoiseLevelError> result = this.GetNoiseLevel(sessionData);
            result.WhenSuccess(v =>
            {
                this.DebugLog = string.Format(CultureInfo.InvariantCulture, "FeedbackMeasurement GetNoiseLevel: SessionId: '{0}', Result: '{1}'", fittingSessionId, v);
            });
            return result;
        }

        // Returns -1 when the session or its measurement record is missing, or when no measurement
        // was ever started; otherwise a percentage computed from the start time and the latest
        // remaining-time report.
        public int GetMeasurementProgress(string fittingSessionId)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                return -1;
            }

            FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(sessionData);
            if (fmsd == null)
            {
                return -1;
            }

            // A freshly created record keeps TimeMeasurementStart at default(DateTime); only Start
            // and Revert set it, so the default value means there is nothing to report progress
            // on.
            if (DateTime.Compare(fmsd.TimeMeasurementStart, default(DateTime)) == 0)
            {
                this.ErrorLog = "FeedbackMeasurementManagerImplementation.GetMeasurementProgress: " +
                                "feedbackMeasurementSystemData.TimeMeasurementStart is still the default " +
                                "value. It is because this feedbackMeasurementSystemData has " +
                                "never been used for a measurement";
                return -1;
            }

            int result = this.GetMeasurementProgressPercent(fmsd, this.dateTimeProvider.Value.Now);
            this.DebugLog = $"FeedbackMeasurement GetMeasurementProgress: SessionId: '{fittingSessionId}', Result: '{result}'";
            return result;
        }

        // Read-only check used before Start; unlike Start it does not call UpdateState, so it
        // judges the stored status as it is.
        public bool CanStart(string fittingSessionId, StrictSide[] sides)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                return false;
            }

            return this.CanStart(sessionData, sides);
        }

        public void Start(string fittingSessionId, StrictSide[] sides)
        {
            ISessionDataTransaction transaction;
            if (!this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            // Decided per call from the session's instrument selection; when true, the requested
            // sides must be free of chip locks and are locked per side before the engine starts.
            useChipLock = !this.feedbackPathAnalyzerEngine.Value.IsMeasurementPerformedOnInstrument(transaction.Session.InstrumentSelection);
            if (useChipLock)
            {
                // The lock check runs before the transaction's using block, so this early return
                // disposes the write transaction itself.
                if (!this.CanAcquireLockForSides(fittingSessionId, sides))
                {
                    transaction.Dispose();
                    return;
                }
            }

            // Any return inside this block leaves without calling Commit, while the using still
            // disposes the transaction on every path.
            using (transaction)
            {
                // Updating first lets a newly connected instrument move NotMeasurable to Ready, so
                // CanStart below can succeed in the same call.
                this.UpdateState(transaction.Session);

                string sidesString = string.Join(",", sides);
                if (!this.CanStart(transaction.Session, sides))
                {
                    this.ErrorLog = $"Cannot start Feedback Measurement: SessionId {fittingSessionId} Sides: {sidesString}";
                    return;
                }

                FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(transaction.Session);
                if (fmsd != null)
                {
                    // One timestamp for both fields, so progress starts with zero elapsed time and
                    // zero time since the last remaining-time update.
                    DateTime now = this.dateTimeProvider.Value.Now;

                    fmsd.TimeMeasurementStart = now;
                    // Set to the largest int until the analyzer reports a real value through
                    // StatusChanged, FeedbackPathMeasured or RemainingTimeChanged.
                    fmsd.RemainingMeasurementTime = int.MaxValue;
                    fmsd.TimeLastUpdateRemainingMeasurementTime = now;

                    // StartRequested stops a second CanStart from succeeding and lets CanAbort
                    // succeed before the engine reports Starting; StatusChangedAction clears it on
                    // Starting or NotMeasurable.
                    fmsd.StartRequested = true;
                    // The stored sides drive ClearMeasurement, the result list built when Ready
                    // arrives, and the chip lock release.
                    fmsd.MeasurementSides = sides;
                }

                // forceWhenAccepted is true, so even accepted results on the requested sides are
                // wiped, leaving an empty spectrum and NotPerformed quality until new results
                // arrive.
                ClearMeasurement(transaction, fmsd, true);

                MediumConnectionSession mediumSession;
                // Without a medium connection no side is unmuted or locked and the engine is not
                // started, yet the transaction still commits with StartRequested set.
                if (this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out mediumSession))
                {
                    foreach (StrictSide side in sides)
                    {
                        // Each requested side is unmuted before the engine is told to start.
                        this.utilityManagerFacade.Value.SetMutedAsync(mediumSession, side, false);

                        if (this.useChipLock)
                        {
                            // Locks are taken per side under this component's name and released
                            // per side in StatusChangedAction once the measurement finishes or is
                            // aborted.
                            this.chipLockService.Value.AcquireLock(fittingSessionId, nameof(FeedbackMeasurementManager), side);
                        }
                    }

                    // Passing this as the callback facade is what routes the engine's
                    // StatusChanged, FeedbackPathMeasured and RemainingTimeChanged reports back
                    // into this class.
                    this.feedbackPathAnalyzerEngine.Value.StartMeasurement(
                        transaction.Session.ToExportSideableDeviceDataParameters(),
                        sides,
                        mediumSession,
                        this);
                }

                // Commit comes after the engine call, so the flags and cleared results are stored
                // together with the started measurement.
                transaction.Commit();
                this.DebugLog = $"Feedback Measurement started:  SessionId {fittingSessionId} Sides: {sidesString}";
            }
        }

        // The configuration flag CanNeverAbort overrides every session state and is checked before
        // the session is even read.
        public bool CanAbort(string fittingSessionId)
        {
            if (this.configuration.Value.CanNeverAbort)
            {
                this.WarnLog = $"Feedback Measurement cannot be aborted for fittingSessionId {fittingSessionId}, as per configuration.";
                return false;
            }

            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                return false;
            }

            return this.CanAbort(sessionData);
        }

        // Abort clears unaccepted results, sets StopRequested and stops the engine; the engine's
        // later Ready status is then turned into an aborted event instead of a finished one.
        public void Abort(string fittingSessionId)
        {
            ISessionDataTransaction transaction;
            if (!this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            using (transaction)
            {
                this.UpdateState(transaction.Session);

                if (!this.CanAbort(transaction.Session))
                {
                    this.InfoLog = $"Cannot abort Feedback Measurement: SessionId {fittingSessionId}";
                    return;
                }

                FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(transaction.Session);
                // forceWhenAccepted is false, so a side whose earlier result was accepted keeps
                // it; only unaccepted results are cleared.
                ClearMeasurement(transaction, fmsd, false);
                // StopRequested also makes FeedbackPathMeasuredAction drop results that arrive
                // after the abort, and makes CanAbort refuse a second Abort.
                fmsd.StopRequested = true;

                // The engine is addressed by medium connection id, looked up from the fitting
                // session id.
                string mediumSessionId = this.mediumConnectionStorage.Value.FindMediumConnectionId(fittingSessionId);
                this.feedbackPathAnalyzerEngine.Value.StopMeasurement(mediumSessionId);

                transaction.Commit();
                this.DebugLog = $"Feedback Measurement aborted: SessionId {fittingSessionId}";
            }
        }

        // True only in Ready status with at least one side holding a measured spectrum that is not
        // yet accepted.
        public bool CanAccept(string fittingSessionId)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                return false;
            }

            return this.CanAccept(sessionData);
        }

        // Accept applies the measurement to the instrument settings by running a SetMeasurement
        // trimmer action for each measured side, then marks those sides accepted with the current
        // time.
        public void Accept(string fittingSessionId)
        {
            ISessionDataTransaction transaction;
            if (!TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            using (transaction)
            {
                this.UpdateState(transaction.Session);

                if (!this.CanAccept(transaction.Session))
                {
                    this.DebugLog = $"Cannot accept Feedback Measurement: SessionId '{fittingSessionId}'";
                    return;
                }

                // Materialized once because the sides are enumerated twice below, once for trimmer
                // paths and once for marking.
                StrictSide[] sidesWithMeasurement = GetSidesWithMeasurement(transaction.Session).ToArray();

                // One locator query string per measured side, taken from configuration.
                IEnumerable<string> trimmerPaths = sidesWithMeasurement.Select(s => this.configuration.Value.GetSetMeasurementTrimmerLocatorString(s));

                //Execute the trimmers.
                TrimmerParameter trimmerParameter = new TrimmerParameter(transaction.Session);
                // Every locator the query finds is set to the value SetMeasurement; a side whose
                // query finds no trimmer contributes no action.
                IEnumerable<TrimmerAction> trimmerActions = this.trimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, trimmerPaths.ToArray()).
                    Select(tl => new TrimmerAction { Locator = tl, Value = "SetMeasurement" });
                TrimmerActionResult result = this.trimmerEngine.Value.Execute(trimmerParameter, trimmerActions.ToArray());
                // HandleExecuteResult raises the trimmer and response change events and returns
                // true only when trimmers changed; the session is then flagged unsaved.
                if (this.HandleExecuteResult(fittingSessionId, result))
                {
                    transaction.Session.IsSaved = false;
                }

                // Mark FeedbackMeasurementHiData as measurement accepted.
                foreach (FeedbackMeasurementHIData feedbackMeasurementHiData in sidesWithMeasurement.Select(
                             side => new { side, fmhd = GetFeedbackMeasurementHiData(transaction.Session, side) }).Where(s => s.fmhd != null).Select(s => s.fmhd))
                {
                    feedbackMeasurementHiData.MeasurementAccepted = true;
                    // The timestamp written here is what CanRevert compares with the reference
                    // session to find sides accepted since then.
                    feedbackMeasurementHiData.LastAcceptedMeasurementTimestamp = this.dateTimeProvider.Value.Now;
                }

                transaction.Commit();
                this.DebugLog = $"Feedback Measurement accepted: SessionId '{fittingSessionId}'";
            }
        }

        // Both sessions must exist; each missing one is logged here on top of the helper's own
        // error log.
        public bool CanRevert(string fittingSessionId, string refSessionId, StrictSide[] sides)
        {
            SessionData sessionData = this.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.ErrorLog = $"CanRevert: Session with id {fittingSessionId} does not exist.";
                return false;
            }

            SessionData refSessionData = this.GetSessionForRead(refSessionId);
            if (refSessionData == null)
            {
                this.ErrorLog = $"CanRevert: RefSession with id {refSessionId} does not exist.";
                return false;
            }

            return this.CanRevert(sessionData, refSessionData, sides);
        }

        // Revert builds a copy of the current session whose instrument configuration and temporary
        // data come from the reference session, keeps the current progress timing, clears the
        // accepted flag on the given sides, writes the anti-feedback trimmers and then swaps the
        // copy into the transaction.
        public void Revert(string fittingSessionId, string refSessionId, StrictSide[] sides)
        {
            ISessionDataTransaction transaction;
            if (!this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            using (transaction)
            {
                // The reference session is only read; a missing one returns inside the using
                // block, so the write transaction is disposed without a commit.
                SessionData refSessionData = this.GetSessionForRead(refSessionId);
                if (refSessionData == null)
                {
                    this.ErrorLog = $"Revert: RefSession with id {refSessionId} does not exist";
                    return;
                }

                this.UpdateState(transaction.Session);

                if (!this.CanRevert(transaction.Session, refSessionData, sides))
                {
                    string sidesString = string.Join(",", sides);
                    this.DebugLog = $"Cannot revert Feedback Measuremen. SessionId: {fittingSessionId} RefSessionId: {refSessionId} Sides {sidesString}";
                    return;
                }

                // Working on a copy keeps transaction.Session unchanged while trimmer values are
                // still read from it below.
                SessionData revertedSdSession = transaction.Session.Copy();

                // Both configuration and temporary data come from the reference, so the
                // measurement records and stored status are the reference session's from here on.
                revertedSdSession.HISystemConfiguration = refSessionData.HISystemConfiguration.Copy();
                revertedSdSession.TemporaryData = refSessionData.TemporaryData.Copy();

                // Restore the feedback measurement control variables from the current session
                FeedbackMeasurementSystemData revertedFmsd = this.GetFeedbackMeasurementSystemData(revertedSdSession);
                FeedbackMeasurementSystemData currentFmsd = this.GetFeedbackMeasurementSystemData(transaction.Session);
                // Only the timing fields are taken back from the current record, so
                // GetMeasurementProgress keeps measuring from the same start and last update.
                if (currentFmsd != null && revertedFmsd != null)
                {
                    revertedFmsd.TimeMeasurementStart = currentFmsd.TimeMeasurementStart;
                    revertedFmsd.TimeLastUpdateRemainingMeasurementTime = currentFmsd.TimeLastUpdateRemainingMeasurementTime;
                    revertedFmsd.RemainingMeasurementTime = currentFmsd.RemainingMeasurementTime;
                }

                // The reverted sides are marked not accepted, so CanAccept can offer them again
                // when they hold a spectrum.
                foreach (StrictSide side in sides)
                {
                    FeedbackMeasurementHIData feedbackMeasurementHiData = GetFeedbackMeasurementHiData(revertedSdSession, side);
                    if (feedbackMeasurementHiData != null)
                    {
                        feedbackMeasurementHiData.MeasurementAccepted = false;
                    }
                }

                // Revert trimmers.
                IEnumerable<IEnumerable<string>> trimmerPaths = sides.Select(s => this.configuration.Value.GetAntiFeedbackSystemTrimmerLocatorString(s));
                // Trimmer values are read from the current, unreverted session for the
                // anti-feedback locators of every given side, and the same locator and value pairs
                // are executed against the reverted copy below.
                IEnumerable<TrimmerAction> trimmerActions = this.GetTrimmers(
                    new TrimmerParameter(transaction.Session),
                    trimmerPaths
                    ).Select(t => new TrimmerAction { Locator = t.Locator, Value = t.Value });
                // Executing against revertedSdSession means the trimmer changes land in the
                // session that is about to replace the current one.
                TrimmerActionResult result = this.trimmerEngine.Value.Execute(new TrimmerParameter(revertedSdSession), trimmerActions.ToArray());
                if (this.HandleExecuteResult(fittingSessionId, result))
                {
                    revertedSdSession.IsSaved = false;
                }

                // Listeners are told to requery instrument settings before the commit.
                this.OnInstrumentSettingsRequerySuggested(fittingSessionId);

                this.DebugLog = "Trimmers " + string.Join(" - ", result.ModifiedTrimmers.Select(mt => mt.ToString())) + " was set during revert operation";

                // Swapping the session object is what makes Commit store the reverted copy instead
                // of the original.
                transaction.Session = revertedSdSession;

                // Runs on the copy because its status came from the reference session and may not
                // match the current connection.
                this.UpdateState(revertedSdSession);

                transaction.Commit();
                this.DebugLog = $"Feedback Measurement reverted: SessionId {fittingSessionId}, RefSessionId {refSessionId}, Sides {string.Join(",", sides)}";
            }
        }

        // True when no session id is given, and also when the session has no current configuration
        // or no active program; otherwise the anti-feedback switch must exist and be writable and
        // the microphone must not be muted.
        public bool IsAvailable(string fittingSessionId)
        {
            bool isAllowed = true;

            if (!string.IsNullOrEmpty(fittingSessionId))
            {
                // Check from the session if the anti-feedback system trimmers are available
                // and the mute mic trimmers are turned off.
                SessionData sessionData = this.GetSessionForRead(fittingSessionId);

                // Get the configuration and active program
                ProgramSlot activeProgram = this.programEngine.Value.GetActiveProgram(sessionData);
                // Without a configuration or an active program the checks below are skipped and
                // isAllowed stays true.
                if (this.programEngine.Value.GetCurrentConfiguration(sessionData) != null &&
                    activeProgram != ProgramSlot.None)
                {
                    // system anti feedback system enable
                    string antiFeedbackEnableTrimmerPath = TrimmerPathHelper.Create(
                        SystemPart.System, null, activeProgram, "AntiFeedback", "AntiFeedbackFMSwitch");
                    // mute mic trimmer
                    string muteMicTrimmerPath = TrimmerPathHelper.CreateBinaural(
                        SystemPart.Instrument, activeProgram, "Tinnitus", "MuteMicrophone");

                    // query paths
                    string[] antiFeedbackEnableTrimmers =
                        TrimmersUtils.QueryTrimmerPaths(sessionData, antiFeedbackEnableTrimmerPath, this.trimmerEngine.Value);
                    // No anti-feedback switch found for the active program means the measurement
                    // is not available.
                    if (antiFeedbackEnableTrimmers.Any())
                    {
                        // Anti feedback available?
                        bool antiFeedbackAvailable =
                            TrimmersUtils.GetTrimmers(sessionData, antiFeedbackEnableTrimmers, this.trimmerEngine.Value).
                                Any(x => !x.IsReadOnly);

                        // Mute control mic on?
                        string[] muteMicTrimmers =
                            TrimmersUtils.QueryTrimmerPaths(sessionData, muteMicTrimmerPath, this.trimmerEngine.Value);
                        // Any mute-microphone trimmer holding the value On counts, so one muted
                        // side makes the whole session unavailable.
                        bool muteMicOn = TrimmersUtils.GetTrimmers(sessionData, muteMicTrimmers, this.trimmerEngine.Value).
                                Any(x => x.Value == "On");

                        // Example: a writable switch on one side and microphone Off on both sides
                        // gives true; a read-only switch everywhere, or microphone On on either
                        // side, gives false.
                        isAllowed = antiFeedbackAvailable && !muteMicOn;
                    }
                    else
                    {
                        // No anti-feedback system trimmer was returned.
                        isAllowed = false;
                    }
                }
            }

            return isAllowed;
        }

        // Called by the analyzer engine; the status is mapped to the business-logic status here,
        // and the session update is queued instead of done on the calling thread.
        public void StatusChanged(string mediumSessionId, FeedbackPathAnalyzer.MeasurementStatus state, int remainingTime)
        {
            // This is what is happening before queuing
            this.DebugLog = $"1.StatusChanged callback. MediumSessionId '{mediumSessionId}', state '{state}', remainingTime '{remainingTime}', " +
                            $"ThreadId '{Thread.CurrentThread.ManagedThreadId}'";

            string fittingSessionId = this.mediumConnectionStorage.Value.FindSessionIdForMediumConnectionId(mediumSessionId);
            // Converted before queuing, so the queued action captures the business-logic status
            // rather than the engine's.
            MeasurementStatus newBlStatus = Utils.HalStatusToBlStatus(state);

            this.DebugLog = $"2.StatusChanged callback. FittingSessionId '{fittingSessionId}', blStatus '{newBlStatus}', remainingTime '{remainingTime}', " +
                            $"ThreadId '{Thread.CurrentThread.ManagedThreadId}'";

            // Queued under the fitting session id, the same key the other callback actions use.
            this.actionQueue.Value.QueueAction(fittingSessionId, () => this.StatusChangedAction(fittingSessionId, newBlStatus, remainingTime), "StatusChanged");
        }

        // Receives one side's measured feedback path, identified by port; conversion and storage
        // happen later in FeedbackPathMeasuredAction.
        public void FeedbackPathMeasured(string mediumSessionId, string port, FeedbackPathAnalyzer.MeasurementResult result, int remainingTime)
        {
            string fittingSessionId = this.mediumConnectionStorage.Value.FindSessionIdForMediumConnectionId(mediumSessionId);
            this.DebugLog = $"FeedbackPathMeasured. FittingSessionId {fittingSessionId}, port: {port}, remainingTime: {remainingTime}";
            this.actionQueue.Value.QueueAction(fittingSessionId, () => this.FeedbackPathMeasuredAction(fittingSessionId, mediumSessionId, port, result, remainingTime), "FeedbackPathMeasured");
        }

        public void RemainingTimeChanged(string mediumSessionId, int remainingTime)
        {
            // The medium id is mapped to the fitting session id now, before the work is queued.
            string fittingSessionId = this.mediumConnectionStorage.Value.FindSessionIdForMediumConnectionId(mediumSessionId);
            // Like the other callbacks, the remaining time is written later, inside the queued
            // action, under a write transaction.
            this.actionQueue.Value.QueueAction(fittingSessionId, () => this.RemainingTimeChangedAction(fittingSessionId, remainingTime), "RemainingTimeChanged");
        }

        // Ignores the report when the session no longer exists; the measurement record is created
        // on read, so the null check only trips without temporary data.
        private void RemainingTimeChangedAction(string fittingSessionId, int remainingTime)
        {
            ISessionDataTransaction transaction;
            if (!this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            using (transaction)
            {
                FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(transaction.Session);
                if (fmsd == null)
                {
                    return;
                }

                this.UpdateRemainingMeasurementTime(remainingTime, fmsd);
                transaction.Commit();
            }
        }

        // Clears per-side results for the sides stored in MeasurementSides; accepted results
        // survive unless forceWhenAccepted is true.
        private static void ClearMeasurement(ISessionDataTransaction tx, FeedbackMeasurementSystemData fmsd, bool forceWhenAccepted)
        {
            foreach (StrictSide s in fmsd.MeasurementSides)
            {
                FeedbackMeasurementHIData feedbackMeasurementHiData = GetFeedbackMeasurementHiData(tx.Session, s);
                if (feedbackMeasurementHiData == null)
                {
                    // GetFeedbackMeasurementHiData returns null only when the session has no
                    // temporary data, which then holds for every side, so leaving the loop skips
                    // nothing that could be cleared.
                    break;
                }

                if (!feedbackMeasurementHiData.MeasurementAccepted || forceWhenAccepted)
                {
                    // An empty Values array is what GetSidesWithMeasurement treats as no
                    // measurement, so CanAccept ignores this side afterwards.
                    feedbackMeasurementHiData.MeasuredLimit = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
                    feedbackMeasurementHiData.MeasurementQuality = MeasurementQuality.NotPerformed.ToString();
                    feedbackMeasurementHiData.MeasurementAccepted = false;
                }
            }
        }

        // Returns TRUE if there's no HiSide in the measured that is already locked by another context.
        private bool CanAcquireLockForSides(string fittingSessionId, IEnumerable<StrictSide> sides)
        {
            // A single side that already has a lock is enough to refuse the whole start.
            bool alreadyLocked = sides.Any(side => this.chipLockService.Value.HasLock(fittingSessionId, side));
            if (!alreadyLocked)
                return true;
            this.WarnLog = "Specified fittingSessionId='" + fittingSessionId + "' couldn't acquire the ChipLock.";
            return false;
        }

        // CallerMemberName puts the calling method's name into the error log; callers may add
        // their own message for the same missing session.
        private SessionData GetSessionForRead(string fittingSessionId, [CallerMemberName] string callerMemberName = null)
        {
            SessionData resultSession = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (resultSession == null)
            {
                this.ErrorLog = $"({callerMemberName}) Session with id {fittingSessionId} does not exist.";
            }

            return resultSession;
        }

        // Same as the read helper but yields a write transaction that the caller must dispose and
        // commit; on failure only the log entry and false are produced here.
        private bool TryGetSessionForWrite(
            string fittingSessionId,
            out ISessionDataTransaction transaction,
            [CallerMemberName] string callerMemberName = null)
        {
            if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                this.ErrorLog = $"({callerMemberName}) Session with id '{fittingSessionId}' does not exist.";
                return false;
            }

            return true;
        }

        // Flattens the per-side lists of query strings into one query; if reading the trimmers
        // throws a NullReferenceException or InvalidOperationException it is logged and null is
        // returned.
        private IEnumerable<Trimmer> GetTrimmers(TrimmerParameter trimmerParameter, IEnumerable<IEnumerable<string>> queryStrings)
        {
            IEnumerable<Trimmer> trimmers = null;

            var queries = new List<string>();
            queryStrings.ForEach(s => queries.AddRange(s));
            TrimmerLocator[] locators = this.trimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, queries.ToArray());
            try
            {
                trimmers = this.trimmerEngine.Value.GetTrimmers(trimmerParameter, locators);
            }
            catch (Exception e) when (e is NullReferenceException || e is InvalidOperationException)
            {
                this.WarnLog = $"Exception {e} thrown when trying to get trimmers {string.Join(", ", locators)}";
            }

            return trimmers;
        }

        // Example: left and right both measured with only left accepted leaves right in the
        // difference, so Accept is allowed; with both accepted it is not.
        private bool CanAccept(SessionData sessionData)
        {
            if (this.GetState(sessionData).Status != MeasurementStatus.Ready)
            {
                return false;
            }

            IEnumerable<StrictSide> sides = GetSidesWithMeasurement(sessionData);
            IEnumerable<StrictSide> sidesWithAcceptedMeasurement = GetSidesWithAcceptedMeasurement(sessionData);

            return sides.Except(sidesWithAcceptedMeasurement).Any();
        }

        // Allows a revert only in Ready status, for a non-empty set of sides that are all in the
        // instrument selection, when at least one of them has a last-accepted time different from
        // the reference session.
        private bool CanRevert(SessionData sessionData, SessionData refSessionData, StrictSide[] sides)
        {
            bool result = this.GetState(sessionData).Status == MeasurementStatus.Ready;
            result &= sides.Any();
            StrictSide[] sessionSides = GetSides(sessionData).ToArray();
            foreach (StrictSide measurementedSide in sides)
            {
                result &= sessionSides.Contains(measurementedSide);
            }

            bool isAnySideChanged = false;
            foreach (StrictSide side in sides)
            {
                FeedbackMeasurementHIData feedbackMeasurementHiData = GetFeedbackMeasurementHiData(sessionData, side);
                FeedbackMeasurementHIData refFeedbackMeasurementHiData = GetFeedbackMeasurementHiData(refSessionData, side);
                // Example: right accepted after the reference was taken has a newer timestamp than
                // the reference's, so a revert of right is allowed; sides with equal timestamps do
                // not count.
                isAnySideChanged |= (feedbackMeasurementHiData != null && refFeedbackMeasurementHiData != null &&
                                     feedbackMeasurementHiData.LastAcceptedMeasurementTimestamp != refFeedbackMeasurementHiData.LastAcceptedMeasurementTimestamp);
            }

            result &= isAnySideChanged;

            return result;
        }

        // StartRequested covers the time between Start and the engine's Starting report; once
        // StopRequested is set, abort is refused until a status change clears it.
        private bool CanAbort(SessionData sessionData)
        {
            bool result = false;

            FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(sessionData);
            if (fmsd != null)
            {
                MeasurementStatus status = this.GetState(sessionData).Status;
                result = fmsd.StartRequested ||
                         status == MeasurementStatus.InProgress ||
                         status == MeasurementStatus.Starting;
                result &= !fmsd.StopRequested;
            }

            return result;
        }

        // Needs at least one side, Ready status, no pending start request, and every requested
        // side currently connected; a side that is selected but disconnected fails the check.
        private bool CanStart(SessionData sessionData, StrictSide[] sides)
        {
            if (!sides.Any() || this.GetState(sessionData).Status != MeasurementStatus.Ready)
            {
                return false;
            }

            FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(sessionData);
            if (fmsd == null || fmsd.StartRequested)
            {
                return false;
            }

            // Ensure that all of the given sides can be measured
            StrictSide[] hiSides = this.GetConnectedSides(sessionData).ToArray();
            // hiSides is materialized because GetConnectedSides is a lazy iterator that would
            // otherwise query the connection storage for every side checked.
            return sides.All(measurementSide => hiSides.Contains(measurementSide));
        }

        // Moves NotMeasurable to Ready when any side is connected and Ready to NotMeasurable when
        // none is; Starting, InProgress and Completed are left for the engine's status reports.
        // The change event is raised before the caller commits.
        private void UpdateState(SessionData sessionData)
        {
            FeedbackMeasurementSystemData feedbackMeasurementSystemData = this.GetFeedbackMeasurementSystemData(sessionData);
            if (feedbackMeasurementSystemData == null)
            {
                return;
            }

            bool hasConnectedSides = this.GetConnectedSides(sessionData).Any();

            if (hasConnectedSides && feedbackMeasurementSystemData.State.Status == MeasurementStatus.NotMeasurable)
            {
                feedbackMeasurementSystemData.State.Status = MeasurementStatus.Ready;
                this.OnFeedbackMeasurementStateChanged(sessionData.SessionId, feedbackMeasurementSystemData.State);
            }
            else if (!hasConnectedSides && feedbackMeasurementSystemData.State.Status != MeasurementStatus.NotMeasurable)
            {
                if (feedbackMeasurementSystemData.State.Status == MeasurementStatus.Ready)
                {
                    feedbackMeasurementSystemData.State.Status = MeasurementStatus.NotMeasurable;
                    this.OnFeedbackMeasurementStateChanged(sessionData.SessionId, feedbackMeasurementSystemData.State);
                }
                else
                {
                    // With a measurement pending and no connection, the status stays as it is and
                    // only a warning is logged.
                    this.WarnLog =
                        $"Some Measurement still pending (state={feedbackMeasurementSystemData.State.Status}), but "
                        + "connection to the HI's got lost. HAL will shortly emit a State change.";
                }
            }
        }

        // The record is created on demand with NotMeasurable status, so the fallback here is only
        // reached when the session has no temporary data.
        private MeasurementState GetState(SessionData sessionData)
        {
            FeedbackMeasurementSystemData feedbackMeasurementSystemData = this.GetFeedbackMeasurementSystemData(sessionData);
            if (feedbackMeasurementSystemData == null)
            {
                return new MeasurementState { Status = MeasurementStatus.NotMeasurable };
            }

            return feedbackMeasurementSystemData.State;
        }

        // Returns: Max noise level on all connected sides (Avoiding double connect of a side.)
        private Result<double, NoiseLevelError> GetNoiseLevel(SessionData sessionData)
        {
            // Noise needs a live medium connection; without one the error is returned before any
            // measurement state is read.
            MediumConnectionSession hiConnectedMediumSession = null;
            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(sessionData.SessionId, out hiConnectedMediumSession))
            {
                return NoiseLevelError.NoConnection;
            }

            MeasurementState measurementState = this.GetState(sessionData);
            bool isMeasurementOngoing = measurementState.Status == MeasurementStatus.InProgress || measurementState.Status == MeasurementStatus.Starting;

            IEnumerable<StrictSide> sides = this.GetConnectedSides(sessionData);

            // Outside a measurement every connected side must have its settings persisted on the
            // instrument; during Starting or InProgress the check is skipped.
            if (!isMeasurementOngoing && sides.Any(s => hiConnectedMediumSession.ConnectionState.Value(s).PersistenceStatus != InstrumentPersistenceStatus.Persisted))
            {
                return NoiseLevelError.InstrumentSettingsUnsaved;
            }

            // Starting at negative infinity makes the first side's noise win; with no connected
            // side the value stays there and the clamp below turns it into MinLevel.
            double calculatedLevel = double.NegativeInfinity;
            foreach (StrictSide strictSide in sides)
            {
                calculatedLevel = Math.Max(
                    this.feedbackPathAnalyzerEngine.Value.GetBackgroundNoise(hiConnectedMediumSession, strictSide),
                    calculatedLevel);
            }

            NoiseRatingConfiguration noiseRatingConfiguration = this.configuration.Value.GetNoiseRatingConfiguration(NoiseRating.Low);
            // Clamped to the Low rating's range. Example: sides at 12 and -5 with MinLevel 0 and
            // MaxLevel 10 give a maximum of 12, then min(10, max(0, 12)) = 10.
            return Math.Min(noiseRatingConfiguration.MaxLevel, Math.Max(noiseRatingConfiguration.MinLevel, calculatedLevel));
        }

        // Creates and stores the binaural record with NotMeasurable status when absent, so it
        // returns null only when the session or its temporary data is null.
        private FeedbackMeasurementSystemData GetFeedbackMeasurementSystemData(SessionData sessionData)
        {
            if (sessionData?.TemporaryData == null)
            {
                this.ErrorLog = "FeedbackMeasurementManagerImplementation.GetFeedbackMeasurementSystemData: sessionData?.TemporaryData null for session with ID " + sessionData?.SessionId;
                return null;
            }

            FeedbackMeasurementSystemData feedbackMeasurementSystemData =
                sessionData.TemporaryData.GetBinauralValue(
                    FeedbackMeasurementSystemDataName,
                    null) as
                    FeedbackMeasurementSystemData;
            if (feedbackMeasurementSystemData == null)
            {
                feedbackMeasurementSystemData = new FeedbackMeasurementSystemData();
                feedbackMeasurementSystemData.State.Status = MeasurementStatus.NotMeasurable; // On first init, the state defaults to NotMeasurable
                sessionData.TemporaryData.SetBinauralValue(feedbackMeasurementSystemData, FeedbackMeasurementSystemDataName, null);
            }

            return feedbackMeasurementSystemData;
        }

        // Per-side counterpart: creates and stores an empty record for the side when none exists,
        // returning null only without temporary data; being static, it does no logging.
        private static FeedbackMeasurementHIData GetFeedbackMeasurementHiData(SessionData sessionData, StrictSide side)
        {
            if (sessionData?.TemporaryData == null)
            {
                return null;
            }

            var feedbackMeasurementHiData =
                sessionData.TemporaryData.GetGeneralValue(
                    side,
                    FeedbackMeasurementHiDataName,
                    null) as
                    FeedbackMeasurementHIData;
            if (feedbackMeasurementHiData == null)
            {
                feedbackMeasurementHiData = new FeedbackMeasurementHIData();
                sessionData.TemporaryData.SetGeneralValue(feedbackMeasurementHiData, side, FeedbackMeasurementHiDataName, null);
            }

            return feedbackMeasurementHiData;
        }

        // Progress is elapsed time over elapsed plus estimated remaining time. Example: started
        // 4000 ms ago, remaining 6000 ms reported 1000 ms ago gives an estimate of 5000, and 100 *
        // 4000 / 9000 = 44 after integer division.
        private int GetMeasurementProgressPercent(FeedbackMeasurementSystemData fmsd, DateTime timeNow)
        {
            // first get remaining measurement time
            int millisecondsSinceLastUpdate = Convert.ToInt32((timeNow - fmsd.TimeLastUpdateRemainingMeasurementTime).TotalMilliseconds);
            // The estimate counts the last reported value down by the time since it arrived, never
            // below zero.
            int estimatedRemainingTime = Math.Max(fmsd.RemainingMeasurementTime - millisecondsSinceLastUpdate, 0);

            // now get expired measurement time since start
            int expiredMeasurementTimeInMilliseconds = Convert.ToInt32((timeNow - fmsd.TimeMeasurementStart).TotalMilliseconds);

            this.DebugLog = $"Time Elapsed since MeasStart: {expiredMeasurementTimeInMilliseconds}, RemainingTime: {fmsd.RemainingMeasurementTime}";

            // start normalizing measurement progress to 100%
            int resultNormalizedProgress;
            int divider = expiredMeasurementTimeInMilliseconds + estimatedRemainingTime;
            if (divider != 0)
            {
                resultNormalizedProgress = 100 * expiredMeasurementTimeInMilliseconds / divider;
            }
            else
            {
                this.ErrorLog = $"Time Elapsed since MeasStart: {expiredMeasurementTimeInMilliseconds}, RemainingTime: {fmsd.RemainingMeasurementTime}... Divider is ZERO";
                // A zero sum, such as no elapsed time and nothing remaining, is reported as
                // complete.
                resultNormalizedProgress = 100;
            }

            return resultNormalizedProgress;
        }

        // Selected sides of the session, regardless of whether they are connected.
        private static IEnumerable<StrictSide> GetSides(SessionData sessionData)
        {
            return sessionData.InstrumentSelection.StrictSides();
        }

        // Lazy iterator: nothing is looked up until enumerated, and each enumeration queries the
        // connection storage again; no medium connection yields no sides.
        private IEnumerable<StrictSide> GetConnectedSides(SessionData sessionData)
        {
            MediumConnectionSession mediumConnectionSession;
            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(sessionData.SessionId, out mediumConnectionSession))
            {
                yield break;
            }

            foreach (StrictSide side in mediumConnectionSession.ConnectionState.StrictSides())
            {
                if (mediumConnectionSession.ConnectionState.Value(side).ConnectionStatus == InstrumentConnectionStatus.Connected)
                {
                    yield return side;
                }
            }
        }

        // A side counts as measured when its spectrum has at least one value; enumerating creates
        // missing per-side records through GetFeedbackMeasurementHiData.
        private static IEnumerable<StrictSide> GetSidesWithMeasurement(SessionData sessionData)
        {
            return from side in GetSides(sessionData)
                let feedbackMeasurementHiData = GetFeedbackMeasurementHiData(sessionData, side)
                where feedbackMeasurementHiData?.MeasuredLimit?.Values != null && feedbackMeasurementHiData.MeasuredLimit.Values.Any()
                select side;
        }

        // Sides whose record has the accepted flag set; CanAccept subtracts these from the
        // measured sides.
        private static IEnumerable<StrictSide> GetSidesWithAcceptedMeasurement(SessionData sessionData)
        {
            return from side in GetSides(sessionData)
                let feedbackMeasurementHiData = GetFeedbackMeasurementHiData(sessionData, side)
                where feedbackMeasurementHiData != null && feedbackMeasurementHiData.MeasurementAccepted == true
                select side;
        }

        // Stores one side's converted result: the remaining time is refreshed, the side's old
        // result is reset, and the new spectrum and quality are filled in only when no stop was
        // requested and conversion produced a result.
        private void FeedbackPathMeasuredAction(string fittingSessionId, string mediumSessionId, string port, FeedbackPathAnalyzer.MeasurementResult result, int remainingTime)
        {
            ISessionDataTransaction transaction;
            if (!this.TryGetSessionForWrite(fittingSessionId, out transaction))
            {
                return;
            }

            using (transaction)
            {
                FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(transaction.Session);
                fmsd.RemainingMeasurementTime = remainingTime;
                fmsd.TimeLastUpdateRemainingMeasurementTime = this.dateTimeProvider.Value.Now;

                // Convert the event port (middleware port) into StrictSide.
                MediumConnectionSession hiConnectedMediumSession = mediumConnectionStorage.Value.GetMediumConnectionForRead(mediumSessionId);
                // The engine reports by port, so the side comes from the medium connection's port
                // mapping.
                StrictSide side = Utils.Convert(hiConnectedMediumSession, port);

                FeedbackMeasurementHIData feedbackMeasurementHiData = GetFeedbackMeasurementHiData(transaction.Session, side);
                // Reset first so that a dropped or unconverted result leaves an empty spectrum and
                // NotPerformed quality, which CanAccept then ignores.
                feedbackMeasurementHiData.MeasurementAccepted = false;
                feedbackMeasurementHiData.MeasuredLimit = new Spectrum();
                feedbackMeasurementHiData.MeasuredLimit.Frequencies = Array.Empty<double>();
                feedbackMeasurementHiData.MeasuredLimit.Values = Array.Empty<double>();
                feedbackMeasurementHiData.MeasurementQuality = MeasurementQuality.NotPerformed.ToString();
                // Results arriving after Abort are discarded here.
                if (!fmsd.StopRequested)
                {
                    FeedbackMeasurement convertedResult = this.feedbackPathAnalyzerEngine.Value.ConvertMeasurementResult(
                        transaction.Session.ToExportDeviceDataParameters(side),
                        side,
                        result);
                    if (convertedResult != null)
                    {
                        feedbackMeasurementHiData.MeasuredLimit = convertedResult.CriticalGainLimitShaper;
                        // Quality is stored as the enum name, which StatusChangedAction parses
                        // back when building the finished results.
                        feedbackMeasurementHiData.MeasurementQuality = Utils.HafMeasurementQualityToFmmMeasurementQuality(convertedResult.Quality).ToString();
                    }
                }

                transaction.Commit();
                this.DebugLog = $"FeedbackPathMeasured. Result: Side: {side}, MeasurementQuality: {feedbackMeasurementHiData.MeasurementQuality}";
            }
        }

        // Applies one status report: rejects disallowed transitions, stores the new status and
        // remaining time, decides which events apply, commits, and only then raises events and
        // releases chip locks.
        private void StatusChangedAction(string fittingSessionId, MeasurementStatus newBlStatus, int remainingTime)
        {
            ISessionDataTransaction tx = null;
            bool measurementStateChanged = false;
            bool measurementFinished = false;
            bool measurementAborted = false;
            List<MeasurementResult> measurementResults = null;

            if (!this.TryGetSessionForWrite(fittingSessionId, out tx))
            {
                return;
            }

            using (tx)
            {
                FeedbackMeasurementSystemData fmsd = this.GetFeedbackMeasurementSystemData(tx.Session);

                // The transition table allows no status to move to itself, so a repeated report of
                // the same status is rejected here and its remaining time is not stored.
                if (!IsTransitionAllowed(fmsd.State.Status, newBlStatus))
                {
                    this.ErrorLog = $"StatusChangedAction: FittingSessionId {fittingSessionId} " +
                                    $"Going from blStatus {fmsd.State.Status} to blStatus {newBlStatus} is not allowed. " +
                                    "Transition is ignored.";
                    return;
                }

                this.UpdateRemainingMeasurementTime(remainingTime, fmsd);

                if (fmsd.State.Status != newBlStatus)
                {
                    this.DebugLog = $"StatusChangedAction: FittingSessionId {fittingSessionId} " +
                                    $"Going from blStatus {fmsd.State.Status} to blStatus {newBlStatus}";
                    fmsd.State.Status = newBlStatus;
                    measurementStateChanged = true;
                }

                switch (newBlStatus)
                {
                    // The engine acknowledged the start, so the pending request flag ends here.
                    case MeasurementStatus.Starting:
                        fmsd.StartRequested = false;
                        break;

                    case MeasurementStatus.Ready:
                        // Ready after a stop request ends an aborted measurement; otherwise it
                        // ends a finished one with results.
                        if (fmsd.StopRequested)
                        {
                            measurementAborted = true;
                            fmsd.StopRequested = false;
                        }
                        else
                        {
                            // One result per measured side, parsing the stored quality text; a
                            // side that never reported keeps NotPerformed from ClearMeasurement.
                            measurementResults = fmsd.MeasurementSides.
                                Select(s => new { s, fmhd = GetFeedbackMeasurementHiData(tx.Session, s) }).
                                Select(s => new MeasurementResult
                                {
                                    Quality = (MeasurementQuality)Enum.Parse(typeof(MeasurementQuality), s.fmhd.MeasurementQuality),
                                    Side = s.s
                                }).ToList();
                            measurementFinished = true;
                        }

                        break;

                    // Losing measurability ends the measurement with no results, clears both
                    // request flags and replaces the whole state object.
                    case MeasurementStatus.NotMeasurable:
                        measurementFinished = true;
                        fmsd.StopRequested = false;
                        fmsd.StartRequested = false;

                        // If feedback gets canceled we reset its state so it cannot show any measurement results in case it was completed right before stop
                        fmsd.State = new MeasurementState { Status = MeasurementStatus.NotMeasurable };
                        measurementResults = new List<MeasurementResult>();

                        break;
                }

                // Events are raised after the commit so listeners that read the session see the
                // new status.
                tx.Commit(); // This commit commits states from DS

                if (measurementStateChanged)
                {
                    // A new state carrying only the status is sent rather than the stored object.
                    this.OnFeedbackMeasurementStateChanged(fittingSessionId, new MeasurementState { Status = newBlStatus });
                }

                if (measurementFinished)
                {
                    // For NotMeasurable the list is empty, so listeners get a finished event with
                    // no results.
                    this.OnFeedbackMeasurementFinished(fittingSessionId, measurementResults.ToArray());
                }

                if (measurementAborted)
                {
                    this.OnFeedbackMeasurementAborted(fittingSessionId);
                }

                if (measurementFinished || measurementAborted)
                {
                    if (this.useChipLock)
                    {
                        // Released under the same name used in Start, one side at a time.
                        fmsd.MeasurementSides.ForEach(side => this.chipLockService.Value.TryReleaseLock(fittingSessionId, nameof(FeedbackMeasurementManager), side));
                    }

                    // Emptied only after the events, so the result list above and the lock release
                    // still saw the measured sides.
                    fmsd.MeasurementSides = Array.Empty<StrictSide>();
                }
            }
        }

        // Timestamps the remaining time so GetMeasurementProgressPercent can count it down from
        // the moment it was received.
        private void UpdateRemainingMeasurementTime(int remainingTime, FeedbackMeasurementSystemData feedbackMeasurementSystemData)
        {
            feedbackMeasurementSystemData.RemainingMeasurementTime = remainingTime;
            feedbackMeasurementSystemData.TimeLastUpdateRemainingMeasurementTime = this.dateTimeProvider.Value.Now;
        }

        // Returns true only when trimmers changed; changed curves raise a response event but do
        // not affect the return value.
        private bool HandleExecuteResult(string fittingSessionId, TrimmerActionResult res)
        {
            bool ret = false;
            if (res.ModifiedTrimmers != null && res.ModifiedTrimmers.Any())
            {
                ret = true;
                string[] chgTrimmers = res.ModifiedTrimmers.Select(loc => loc.ToString()).ToArray();
                this.callback?.TrimmerChanged(fittingSessionId, chgTrimmers);
            }

            // Only sides present in ModifiedCurves get an entry in the response event.
            if (res.ModifiedCurves != null && res.ModifiedCurves.StrictSides().Any())
            {
                Sideable<ChangedResponseCurve[]> changedResponseCurve = new Sideable<ChangedResponseCurve[]>();

                foreach (var strictSide in res.ModifiedCurves.StrictSides())
                {
                    // Groups the side's changed curves by curve type. Example: (type A, program
                    // 1), (type A, program 2), (type B, program 1) become A with [1, 2] and B with
                    // [1].
                    var chgResCurves = new Dictionary<CurveType, List<ProgramSlot>>();

                    foreach (var changedCurve in res.ModifiedCurves.Value(strictSide))
                    {
                        if (!chgResCurves.ContainsKey(changedCurve.CurveType))
                        {
                            chgResCurves.Add(changedCurve.CurveType, new List<ProgramSlot>());
                        }

                        // If not existing before  - now add it to the programs with changed
                        // response curves list
                        chgResCurves[changedCurve.CurveType].Add(changedCurve.Program);
                    }

                    IEnumerable<ChangedResponseCurve> chgs =
                        chgResCurves.Keys.Select(ct => new ChangedResponseCurve { CurveType = ct, Programs = chgResCurves[ct].ToArray() });

                    changedResponseCurve.Assign(strictSide, chgs.ToArray());
                }

                this.callback?.ResponseChanged(fittingSessionId, changedResponseCurve);
            }

            return ret;
        }

        // Fixed status graph for engine reports; a status not named in the switch, as old value,
        // refuses every transition.
        private static bool IsTransitionAllowed(MeasurementStatus oldBlStatus, MeasurementStatus newBlStatus)
        {
            switch (oldBlStatus)
            {
                case MeasurementStatus.InProgress:
                    // From InProgress only NotMeasurable, Ready or Completed are allowed.
                    return newBlStatus == MeasurementStatus.NotMeasurable ||
                           newBlStatus == MeasurementStatus.Ready ||
                           newBlStatus == MeasurementStatus.Completed;

                case MeasurementStatus.NotMeasurable:
                    // From NotMeasurable only Ready is allowed.
                    return newBlStatus == MeasurementStatus.Ready;

                case MeasurementStatus.Ready:
                    // From Ready only NotMeasurable or Starting are allowed.
                    return newBlStatus == MeasurementStatus.NotMeasurable ||
                           newBlStatus == MeasurementStatus.Starting;

                case MeasurementStatus.Starting:
                    // From Starting only NotMeasurable, Ready or InProgress are allowed.
                    return newBlStatus == MeasurementStatus.NotMeasurable ||
                           newBlStatus == MeasurementStatus.Ready ||
                           newBlStatus == MeasurementStatus.InProgress;

                case MeasurementStatus.Completed:
                    // From Completed only NotMeasurable or Ready are allowed.
                    return newBlStatus == MeasurementStatus.NotMeasurable ||
                           newBlStatus == MeasurementStatus.Ready;

                default:
                    return false;
            }
        }

        // Passes the state as the XML text produced by ToXmlString.
        private void OnFeedbackMeasurementStateChanged(string fittingSessionId, MeasurementState currentStatus)
        {
            this.callback?.FeedbackMeasurementStateChanged(fittingSessionId, currentStatus.ToXmlString());
        }

        private void OnFeedbackMeasurementFinished(string fittingSessionId, MeasurementResult[] results)
        {
            this.callback?.FeedbackMeasurementFinished(fittingSessionId, results.ToXmlString());
        }

        private void OnFeedbackMeasurementAborted(string fittingSessionId)
        {
            this.callback?.FeedbackMeasurementAborted(fittingSessionId);
        }

        private void OnInstrumentSettingsRequerySuggested(string fittingSessionId)
        {
            this.callback?.InstrumentSettingsRequerySuggested(fittingSessionId);
        }

        // Sets a debug trace if debug is on.
        private string DebugLog
        {
            // Write-only: assigning logs the message at debug level when enabled; the message
            // string is already built before the check runs.
            set
            {
                if (this.Log().IsDebugEnabled)
                {
                    this.Log().Debug(value);
                }
            }
        }

        // Sets an error trace
        private string ErrorLog
        {
            set
            {
                if (this.Log().IsErrorEnabled)
                {
                    this.Log().Error(value);
                }
            }
        }

        // Sets an information trace
        private string InfoLog
        {
            set
            {
                if (this.Log().IsInfoEnabled)
                {
                    this.Log().Info(value);
                }
            }
        }

        // Sets an warning trace
        private string WarnLog
        {
            set
            {
                if (this.Log().IsWarnEnabled)
                {
                    this.Log().Warn(value);
                }
            }
        }
    }
}
