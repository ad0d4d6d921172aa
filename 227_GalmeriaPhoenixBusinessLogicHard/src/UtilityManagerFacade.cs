/*
 * Forwards fitting-logic requests for hearing instruments to a hardware utility manager: indicator
 * demonstrations, battery reads and resets, mute and tinnitus mute. Each public operation first
 * checks for a main communication connection on the session or side, and returns quietly with a
 * debug log if there is none. Hardware calls are addressed by the session's medium connection id
 * and the side's communication port. Session data changes go through the action queue under the
 * fitting session id. The queued action reopens the session for write, checks that it still refers
 * to the same connection, updates and commits it, then may raise an event broker callback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade {
    /// <summary>
    /// Class wrapping the UtilityManager HAL layer
    /// </summary>
    [Export(typeof(IUtilityManagerFacade), IsSingleton = true)]
    public class UtilityManagerFacade : IUtilityManagerFacade, ILoggable {
        /// <summary>
        /// Hardware service behind every device call in this class, imported under the
        /// "ServiceWrapper" instance name.
        /// </summary>
        private readonly IUtilityManager utilityManager;
        /// <summary>
        /// Used only by SetTinnitusMuted, to ask whether the instrument's configuration offers
        /// tinnitus treatment.
        /// </summary>
        private readonly IQueryVariabilityModel variabilityModel;
        /// <summary>
        /// Reopens sessions inside queued actions, so updates apply to the current stored session
        /// rather than the snapshot passed in by the caller.
        /// </summary>
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        /// <summary>
        /// Runs session updates keyed by fitting session id; mute and tinnitus post-processing use
        /// QueuePriorityAction, battery updates use QueueAction.
        /// </summary>
        private readonly IActionQueue actionQueue;
        /// <summary>
        /// Notified only after a mute or tinnitus mute change has been committed to the session.
        /// </summary>
        private readonly IFittingEngineEventBroker eventBrokerCallbacks;

        /// <summary>
        /// Logging interface
        /// </summary>
        public ILogging? Logging { get; private set; }

        ///	<summary>
        ///	ImportingConstructor
        ///	</summary>
        /// <param name="utilityManager">The HAL utility manager service</param>
        /// <param name="mediumConnectionStorage">Storage for medium sessions</param>
        /// <param name="actionQueue">Action/operation queue</param>
        /// <param name="eventBrokerCallbacks">Broker to handle callbacks from Fine-tuning</param>
        [ImportingConstructor]
        public UtilityManagerFacade(
            [Instance("ServiceWrapper")] IUtilityManager utilityManager,
            IQueryVariabilityModel variabilityModel,
            IMediumConnectionStorage mediumConnectionStorage,
            IActionQueue actionQueue,
            IFittingEngineEventBroker eventBrokerCallbacks,
            ILogging<UtilityManagerFacade>? logging = null) {
            Logging = logging;
            this.utilityManager = utilityManager;
            this.variabilityModel = variabilityModel;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.actionQueue = actionQueue;
            this.eventBrokerCallbacks = eventBrokerCallbacks;
        }

        /// <summary>
        /// Demonstrates an indicator from a hearing instrument.
        /// </summary>
        /// <param name="mediumSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="indicatorName">Indicator name to demonstrate</param>
        public void DemonstrateIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName) {
            // Side-specific check: a null session, a missing state for the side, or a side without
            // a main communication connection all end the call here.
            if (!HasConnection(mediumSession, side)) {
                this.Log().Debug($"{nameof(DemonstrateIndicator)}: No instruments connected. Call ignored");
                return;
            }

            InstrumentConnectionState sideSession = mediumSession.ConnectionState.Value(side);
            this.Log().Info(nameof(DemonstrateIndicator) + ": Playing {0} on port {1}", indicatorName, side);
            // The returned task is not awaited, so this method returns once the demonstration has
            // been started and never observes its outcome.
            utilityManager.StartBeepsDemonstrationAsync(mediumSession.MediumConnectionId, sideSession.CommunicationPort, indicatorName);

            // Only the "ErrorMode" indicator is stopped automatically; for any other name this
            // method issues no stop.
            if (indicatorName == "ErrorMode") {
                // Fire-and-forget background task: waits four seconds, then stops the beeps on the
                // port captured in sideSession. Nothing awaits it, so its outcome and exceptions
                // are not seen by the caller.
                Task.Run(async () => {
                    await Task.Delay(4000);
                    await utilityManager.StopBeepsDemonstrationAsync(mediumSession.MediumConnectionId, sideSession.CommunicationPort);
                    return Task.CompletedTask;
                });
            }
        }

        /// <summary>
        /// Starts demonstrating a visual indicator from a hearing instrument.
        /// </summary>
        /// <param name="mediumSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="indicatorName">Indicator name to demonstrate</param>
        public void StartDemonstrateVisualIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName) {
            if (!HasConnection(mediumSession, side)) {
                this.Log().Debug($"{nameof(StartDemonstrateVisualIndicator)}: No instruments connected. Call ignored");
                return;
            }

            InstrumentConnectionState sideSession = mediumSession.ConnectionState.Value(side);
            this.Log()
                .Info(nameof(StartDemonstrateVisualIndicator) + ": Start showing {0} on port {1}", indicatorName, side);
            // Starts the visual demonstration and returns without awaiting anything;
            // StopDemonstrateVisualIndicator ends it for the same port.
            utilityManager.StartVisualIndicatorDemonstration(
                mediumSession.MediumConnectionId,
                sideSession.CommunicationPort, indicatorName);
        }

        /// <summary>
        /// Stops demonstrating a visual indicator from a hearing instrument.
        /// </summary>
        /// <param name="mediumSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="indicatorName">Indicator name to stop demonstrating</param>
        public void StopDemonstrateVisualIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName) {
            if (!HasConnection(mediumSession, side)) {
                this.Log().Debug($"{nameof(StopDemonstrateVisualIndicator)}: No instruments connected. Call ignored");
                return;
            }

            InstrumentConnectionState sideSession = mediumSession.ConnectionState.Value(side);
            this.Log()
                .Info(nameof(StopDemonstrateVisualIndicator) + ": Stop showing {0} on port {1}", indicatorName, side);
            // The stop is addressed by connection id and port only; indicatorName appears in the
            // log but is not passed to the hardware.
            utilityManager.StopVisualIndicatorDemonstration(mediumSession.MediumConnectionId,
                sideSession.CommunicationPort);
        }

        /// <summary>
        /// Resets the battery lifespan
        /// </summary>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="sides">Instrument side</param>
        public void ResetBatteryLifespans(MediumConnectionSession mediumConnectionSession, StrictSide[] sides) {
            // Session-wide check: proceeds if any side is connected. The loop then checks each
            // requested side again. Example: sides {Left, Right} with only Right connected gives
            // one reset on Right's port and a warning for Left.
            if (!HasConnection(mediumConnectionSession)) {
                this.Log().Debug($"{nameof(ResetBatteryLifespans)}: No instruments connected. Call ignored");
                return;
            }

            foreach (var side in sides) {
                InstrumentConnectionState connectionStateForRead = mediumConnectionSession.ConnectionState.Value(side);

                if (connectionStateForRead == null || connectionStateForRead.ConnectionStatus != InstrumentConnectionStatus.MainCommunicationConnection) {
                    this.Log().Warn(nameof(ResetBatteryLifespans) + ": No connection on the side:{0}", side);
                    continue;
                }

                this.Log().Info(nameof(ResetBatteryLifespans) + ": Reset battery lifespan on {0} side", side);
                // Not awaited, and no session data is changed here; the next battery read shows
                // the reset.
                utilityManager.ResetBatteryLifespanAsync(mediumConnectionSession.MediumConnectionId, connectionStateForRead.CommunicationPort);
            }
        }

        /// <summary>
        /// Updates battery levels and life spans for requested sides, asynchronously within the medium connection session
        /// </summary>
        /// <remarks>
        /// It first reads the battery level and life span from hearing instruments, then enques an action to update
        /// the medium connection session with the retrieved information. On completion the continuation is called.
        /// </remarks>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="sides">The sides to process</param>
        /// <param name="continuation">Called on completion of the update</param>
        /// <returns>Task to await.</returns>
        public Task UpdateBatteryLifeSpanAndLevelsAsync(MediumConnectionSession mediumConnectionSession, StrictSide[] sides, Action continuation) {
            this.Log().Debug($"{nameof(UpdateBatteryLifeSpanAndLevelsAsync)}: enter");
            // A null session or one with no connected side completes at once, and continuation is
            // never called.
            if (!HasConnection(mediumConnectionSession)) {
                this.Log().Debug($"{nameof(UpdateBatteryLifeSpanAndLevelsAsync)}: No instruments connected. Call ignored");
                return Task.CompletedTask;
            }

            // All hardware reads are started here, before anything is awaited, so the level and
            // lifespan reads for both sides run at the same time.
            CreateBatteryLevelAndLifeSpanTasks(mediumConnectionSession, sides, out Sideable<Task<int>> levelTasks, out Sideable<Task<BatteryLifespan>> lifeSpanTasks);
            // The returned task completes once the results are queued, or earlier if both sides
            // were canceled. Completion therefore does not mean the session has been updated;
            // continuation reports that.
            return CompleteTasksAndEnqueueResultsOnFittingSession(mediumConnectionSession, levelTasks, lifeSpanTasks, continuation);
        }

        /// <summary>
        /// Gets the mute status of a side
        /// </summary>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        public bool IsMuted(MediumConnectionSession mediumConnectionSession, StrictSide side) {
            if (!HasConnection(mediumConnectionSession, side)) {
                this.Log().Debug("IsMuted: No instrument connected on the {0} side. Call ignored", side);
                return false;
            }

            // Returns the IsMuted value cached in the session's connection state; the hardware is
            // not queried.
            return mediumConnectionSession.ConnectionState.Value(side).IsMuted;
        }

        /// <summary>
        /// Sets the mute status of a side
        /// </summary>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="muted">Mute status</param>
        public Task SetMutedAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted) {
            // Passes a null continuation, which the four-argument overload skips through its
            // null-conditional invoke.
            return SetMutedAsync(mediumConnectionSession, side, muted, null);
        }

        /// <summary>
        /// Sets the mute status of a side
        /// </summary>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="muted">Mute status</param>
        /// <param name="continuation">Called on completion of the post-processing. May be null.</param>
        public async Task SetMutedAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted, Action continuation) {
            if (!HasConnection(mediumConnectionSession, side)) {
                this.Log().Debug(nameof(SetMutedAsync) + ": No instrument connected on the {0} side. Call ignored", side);
                return;
            }

            InstrumentConnectionState sideState = mediumConnectionSession.ConnectionState.Value(side);

            this.Log()
                .Info(nameof(SetMutedAsync) + ": Set Mute = {0} on {1} side", muted, side);
            // Serials are captured before the hardware call so MutePostProcessing can tell whether
            // the selected instruments changed while the mute was in flight.
            var instrumentSerials = Utils.GetSerials(mediumConnectionSession);
            Task muteTask = utilityManager.SetMuteStateAsync(mediumConnectionSession.MediumConnectionId, sideState.CommunicationPort, muted);
            // Cancellation of muteTask is swallowed inside the helper, so this await still
            // completes normally and continuation is invoked even when no post-processing was
            // queued.
            await CompleteTaskAndEnqueuePostProcessing(muteTask, "Mute", mediumConnectionSession.FittingSessionId,
                () => MutePostProcessing(mediumConnectionSession.MediumConnectionId, sideState, instrumentSerials, side, muted)).ConfigureAwait(false);
            // Runs after QueuePriorityAction has returned. It does not await the queued
            // post-processing itself.
            continuation?.Invoke();
        }

        /// <summary>
        /// Unmutes the specified side of a medium connection session
        /// </summary>
        /// <param name="fittingSessionId">The identifier of the fitting session associated with the medium connection session</param>
        /// <param name="mediumConnectionSession">The medium connection session to unmute (must be write connection session)</param>
        /// <param name="connectionStateForRead">The instrument connection state (read connection copy)</param>
        /// <param name="side">The side to unmute</param>
        public Task UnmuteAsync(string fittingSessionId, MediumConnectionSession mediumConnectionSession,
            InstrumentConnectionState connectionStateForRead, StrictSide side) {
            // Unlike SetMutedAsync, the caller supplies the fitting session id and a read copy of
            // the side's state instead of having them looked up from the session.
            return MuteUnmuteAsync(fittingSessionId, mediumConnectionSession, connectionStateForRead, side, false);
        }

        /// <summary>
        /// Sets the Tinnitus mute status of a side
        /// </summary>
        /// <param name="mediumConnectionSession">Medium session reference</param>
        /// <param name="side">Instrument side</param>
        /// <param name="muted">Tinnitus mute status</param>
        public void SetTinnitusMuted(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted) {
            if (!HasConnection(mediumConnectionSession, side)) {
                this.Log().Debug(nameof(SetTinnitusMuted) + ": No instrument connected on the {0} side. Call ignored", side);
                return;
            }
            // Detected instruments are resolved per side; a side with no detected instrument
            // counts as unsupported.
            PhoenixCompleteInstrument? instrument = Utils.GetDetectedInstruments(mediumConnectionSession).Value(side);

            // Single() throws InvalidOperationException if the model returns zero or several
            // variants for "FVM.TinnitusTreatment". Only the exact "Available" variant lets the
            // call continue.
            if (instrument == null || variabilityModel.GetVariants(instrument.HipcConfiguration.ToHearingDeviceConfiguration(), "FVM.TinnitusTreatment").Single() != "FVM.TinnitusTreatment.Available") {
                this.Log().Debug(nameof(SetTinnitusMuted) + ": Tinnitus is not supported on the side:{0}. Call ignored", side);
                return;
            }

            InstrumentConnectionState sideState = mediumConnectionSession.ConnectionState.Value(side);

            this.Log()
                .Info(nameof(SetTinnitusMuted) + ": Set Mute = {0} on {1} side", muted, side);
            // The hardware task is not awaited. Its continuation runs only if that task is
            // canceled; it then queues a priority action that writes the opposite value (!muted)
            // back, undoing the optimistic update below.
            utilityManager.SetTinnitusMuteStateAsync(mediumConnectionSession.MediumConnectionId, sideState.CommunicationPort, muted).ContinueWith(t => {
                this.Log().Debug("Could not set {0} on instrument.", "Tinnitus Mute");
                // Re-reads the session to get its current fitting session id for queuing, rather
                // than using the one captured in the argument.
                var newSession = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionSession.MediumConnectionId);
                actionQueue.QueuePriorityAction(newSession.FittingSessionId, () => TinnitusMutePostProcessing(mediumConnectionSession, side, !muted));
            }, TaskContinuationOptions.OnlyOnCanceled);
            // Optimistic update: the session is written and TinnitusMuteStatusChanged is raised at
            // once, before the hardware call finishes. A canceled call therefore produces two
            // commits and two events, first muted and then !muted.
            TinnitusMutePostProcessing(mediumConnectionSession, side, muted);
        }

        /// <summary>
        /// Shared mute/unmute path. It checks the connection on the supplied state, not on the
        /// session, and queues post-processing under the caller's fittingSessionId.
        /// </summary>
        private Task MuteUnmuteAsync(string fittingSessionId, MediumConnectionSession mediumConnectionSession, InstrumentConnectionState connectionStateForRead, StrictSide side, bool mute) {
            if (!HasConnection(connectionStateForRead)) {
                this.Log().Debug($"{nameof(MuteUnmuteAsync)}: No instrument connected on {side} side. Call ignored.");
                return Task.CompletedTask;
            }

            this.Log().Debug($"{(mute ? "Muting" : "Unmuting")} instrument on {side} side.");
            var instrumentSerials = Utils.GetSerials(mediumConnectionSession);
            Task muteTask = utilityManager.SetMuteStateAsync(mediumConnectionSession.MediumConnectionId,
                connectionStateForRead.CommunicationPort, mute);
            // Returns the helper's task without awaiting; cancellation is logged under the name
            // "MuteUnmuteAsync".
            return CompleteTaskAndEnqueuePostProcessing(muteTask, nameof(MuteUnmuteAsync), fittingSessionId,
                () => MutePostProcessing(mediumConnectionSession.MediumConnectionId, connectionStateForRead, instrumentSerials, side, mute));
        }

        /// <summary>
        /// Sides without a main communication connection are left unassigned in both outputs.
        /// CompleteTasksAndEnqueueResultsOnFittingSession treats an unassigned side as not read.
        /// </summary>
        private void CreateBatteryLevelAndLifeSpanTasks(MediumConnectionSession mediumConnectionSession, StrictSide[] sides, out Sideable<Task<int>> levelTasks, out Sideable<Task<BatteryLifespan>> lifeSpanTasks) {
            levelTasks = new Sideable<Task<int>>();
            lifeSpanTasks = new Sideable<Task<BatteryLifespan>>();
            foreach (var side in sides) {
                InstrumentConnectionState connectionStateForRead = mediumConnectionSession.ConnectionState.Value(side);

                if (connectionStateForRead == null || connectionStateForRead.ConnectionStatus != InstrumentConnectionStatus.MainCommunicationConnection) {
                    this.Log().Warn(nameof(UpdateBatteryLifeSpanAndLevelsAsync) + ": No connection on the side:{0}", side);
                    continue;
                }

                this.Log().Info(nameof(UpdateBatteryLifeSpanAndLevelsAsync) + ": Get battery level on {0} side", side);

                levelTasks.Assign(side, utilityManager.GetBatteryLevelAsync(mediumConnectionSession.MediumConnectionId, connectionStateForRead.CommunicationPort));
                lifeSpanTasks.Assign(side, utilityManager.GetBatteryLifespanAsync(mediumConnectionSession.MediumConnectionId, connectionStateForRead.CommunicationPort));
            }
        }

        /// <summary>
        /// Awaits each side in turn, although both sides' reads were already started together.
        /// Canceled sides are skipped. Any exception other than cancellation propagates out of the
        /// returned task.
        /// </summary>
        private async Task CompleteTasksAndEnqueueResultsOnFittingSession(MediumConnectionSession mediumConnectionSession, Sideable<Task<int>> levelTasks, Sideable<Task<BatteryLifespan>> lifeSpanTasks, Action continuation) {
            var batteryLevels = new Sideable<int>();
            var batteryLifeSpans = new Sideable<BatteryLifespan>();
            bool anySideRead = false;

            // Always visits both sides, not just the requested ones; sides without tasks get
            // completed placeholder tasks.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right }) {
                try {
                    Task<int> levelTask = levelTasks.Value(side) ?? Task.FromResult(0);
                    // A null lifespan marks a side that was not read. The queued update keeps the
                    // session's current values for such a side.
                    Task<BatteryLifespan> lifeSpanTask = lifeSpanTasks.Value(side) ?? Task.FromResult<BatteryLifespan>(null);

                    // WhenAll rethrows cancellation if either read of this side was canceled, so a
                    // side gets a level and a lifespan together or neither.
                    await Task.WhenAll(levelTask, lifeSpanTask).ConfigureAwait(false);
                    batteryLevels.Assign(side, levelTask.Result);
                    batteryLifeSpans.Assign(side, lifeSpanTask.Result);
                    // Also set for a side that had no tasks, since its placeholders complete at
                    // once. The early return below is therefore reached only when both sides'
                    // reads were canceled.
                    anySideRead = true;
                }
                catch (OperationCanceledException) {
                    this.Log().Debug($"Could not read battery level or life span of the {side} instrument.");
                }
            }

            if (!anySideRead) {
                return;
            }

            // continuation is not called on the early-return path.
            EnqueueUpdateBatteryLifeSpanAndLevelsOnFittingSession(mediumConnectionSession, batteryLevels, batteryLifeSpans, continuation);
        }

        private void EnqueueUpdateBatteryLifeSpanAndLevelsOnFittingSession(MediumConnectionSession mediumConnectionSession, Sideable<int> batteryLevels, Sideable<BatteryLifespan> batteryLifeSpans, Action continuation) {
            // Runs later on the fitting session's queue. mediumConnectionSession here is the
            // caller's snapshot, used only for its ids.
            actionQueue.QueueAction(mediumConnectionSession.FittingSessionId, () => {
                // Looks the session up by fitting session id, whereas the mute paths look up by
                // medium connection id.
                bool shouldUpdateSession = mediumConnectionStorage.TryFindMediumConnectionForWrite(mediumConnectionSession.FittingSessionId, out IMediumConnectionSessionTransaction transaction);
                if (shouldUpdateSession) {
                    this.Log().Debug("UpdateBatteryLifeSpanAndLevels callback: saving session");
                    using (transaction) {
                        // If the fitting session now holds a different medium connection, nothing
                        // is changed, but the transaction is still committed and continuation
                        // still runs.
                        if (transaction.Session.MediumConnectionId == mediumConnectionSession.MediumConnectionId) {
                            foreach (var side in new[] { StrictSide.Left, StrictSide.Right }) {
                                // A null lifespan marks a side that was not read; its level and
                                // lifespan are taken from the session so the whole-Sideable
                                // assignment below does not erase them. Example: only Left read
                                // (level 40) while the session holds Right at 70, so the stored
                                // result stays Left 40 and Right 70.
                                if (batteryLifeSpans.Value(side) == null) {
                                    batteryLevels.Assign(side, transaction.Session.BatteryLevel?.Value(side) ?? 0);
                                    batteryLifeSpans.Assign(side, transaction.Session.BatteryLifespan?.Value(side));
                                }
                            }
                            UpdateMediumConnectionSessionDataForBatteryLevel(transaction.Session, batteryLevels);
                            UpdateMediumConnectionSessionDataForBatteryLifespan(transaction.Session, batteryLifeSpans);
                        }

                        transaction.Commit();
                    }

                    // Invoked directly with no null check, so callers of
                    // UpdateBatteryLifeSpanAndLevelsAsync must pass a non-null continuation. It
                    // runs after the transaction is disposed.
                    continuation();
                }
                else {
                    this.Log().Debug("UpdateBatteryLifeSpanAndLevels callback: session unavailable");
                }
            });
        }

        /// <summary>
        /// Only cancellation is caught and ends the path quietly; any other fault of the hardware
        /// task propagates to the caller.
        /// </summary>
        private async Task CompleteTaskAndEnqueuePostProcessing(Task muteTask, string name, string fittingSessionId, Action postProcessing) {
            try {
                await muteTask.ConfigureAwait(false);
            }
            catch (OperationCanceledException) {
                this.Log().Debug("Could not set {0} on instrument.", name);
                return;
            }

            // Queued only after the hardware call finished without cancellation, so the session
            // never records a mute state the device did not accept.
            actionQueue.QueuePriorityAction(fittingSessionId, postProcessing);
        }

        private void MutePostProcessing(string mediumConnectionId, InstrumentConnectionState connectionStateForRead, Sideable<string> instrumentSerialNumbers, StrictSide side, bool muted) {
            // Looked up by medium connection id. A connection that has since gone away drops the
            // update.
            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out IMediumConnectionSessionTransaction transaction)) {
                this.Log().Debug("Could not find medium connection with id '" + mediumConnectionId + "'. Mute post processing ignored");
                return;
            }

            using (transaction) {
                // Guards against writing a mute state meant for instruments that were swapped out
                // while the hardware call was running.
                if (!InstrumentSerialNumbersMatchWithCurrent(instrumentSerialNumbers, transaction.Session)) {
                    this.Log().Debug("Selected instruments changed after setting mute status. Mute post processing ignored.");
                    return;
                }

                // Returning inside the using block still disposes the transaction, uncommitted.
                if (transaction.MediumConnectionSessionId != mediumConnectionId) {
                    this.Log().Debug("MediumConnectionId changed after setting mute status. Mute post processing ignored.");
                    return;
                }
                // Compares against the read copy captured before the call, not the stored session.
                // Example: read copy IsMuted = true with muted = false gives changed = true, so
                // the event fires. The session is written either way.
                var changed = !(connectionStateForRead.IsMuted == muted);

                this.Log().Debug("UpdateMute: saving session.");
                UpdateMuteStateInMediumConnectionSession(transaction.Session, side, muted);
                transaction.Commit();

                if (changed) {
                    eventBrokerCallbacks.MuteStatusChanged(transaction.Session.FittingSessionId, side, muted);
                }
            }
        }

        private void TinnitusMutePostProcessing(MediumConnectionSession mediumConnectionSession, StrictSide side, bool tinnitusMuted) {
            // Looked up by medium connection id; a missing connection drops both the session
            // update and the event.
            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionSession.MediumConnectionId, out IMediumConnectionSessionTransaction transaction)) {
                this.Log().Debug("Could not find medium connection for fitting session with id '" + mediumConnectionSession.FittingSessionId + "'. Tinnitus mute post processing ignored");
                return;
            }

            using (transaction) {
                if (transaction.MediumConnectionSessionId != mediumConnectionSession.MediumConnectionId) {
                    this.Log().Debug("MediumConnectionId changed after setting tinnitus mute status. Tinnitus mute post processing ignored.");
                    return;
                }

                this.Log().Debug("UpdateTinnitusMute: saving session");
                UpdateTinnitusMuteStateInMediumConnectionSession(transaction.Session, side, tinnitusMuted);
                transaction.Commit();

                // Raised on every successful commit, whether or not the value actually changed,
                // and without the side.
                eventBrokerCallbacks.TinnitusMuteStatusChanged(mediumConnectionSession.FittingSessionId, tinnitusMuted);
            }
        }

        /// <summary>
        /// Null session returns false; otherwise true if at least one side has a main communication
        /// connection.
        /// </summary>
        private bool HasConnection(MediumConnectionSession mediumConnectionSession) {
            if (mediumConnectionSession == null) {
                return false;
            }
            else {
                return mediumConnectionSession.ConnectionState.AsEnumerable().Any(e => e.ConnectionStatus == InstrumentConnectionStatus.MainCommunicationConnection);
            }
        }

        /// <summary>
        /// Static per-side variant; a null session or no state for the side both return false.
        /// </summary>
        private static bool HasConnection(MediumConnectionSession mediumConnectionSession, StrictSide side) {
            var connectionStateForRead = mediumConnectionSession?.ConnectionState.Value(side);
            if (connectionStateForRead == null) {
                return false;
            }

            return connectionStateForRead.ConnectionStatus == InstrumentConnectionStatus.MainCommunicationConnection;
        }

        private void UpdateMediumConnectionSessionDataForBatteryLevel(MediumConnectionSession mediumConnectionSession, Sideable<int> batteryLevels) {
            if (batteryLevels == null) {
                this.Log().Info($"{nameof(UpdateMediumConnectionSessionDataForBatteryLevel)}: no battery level available to update");
                return;
            }

            // Stores the given Sideable itself, so later changes to that object show in the
            // session.
            mediumConnectionSession.BatteryLevel = batteryLevels;
        }

        private void UpdateMediumConnectionSessionDataForBatteryLifespan(MediumConnectionSession mediumConnectionSession, Sideable<BatteryLifespan> batteryLifeSpans) {
            if (batteryLifeSpans == null) {
                this.Log().Info($"{nameof(UpdateMediumConnectionSessionDataForBatteryLifespan)}: no battery lifespan data available to update");
                return;
            }

            // Builds new BatteryLifespan objects copying Lifespan and LifespanThreshold, so the
            // session does not hold the instances produced by the hardware reads.
            mediumConnectionSession.BatteryLifespan = batteryLifeSpans.Select(x => new BatteryLifespan() { Lifespan = x.Lifespan, LifespanThreshold = x.LifespanThreshold });
        }

        private void UpdateMuteStateInMediumConnectionSession(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted) {
            var connectionState = mediumConnectionSession.ConnectionState.Value(side);
            // The caller still commits the transaction after this warning; only the mute flag is
            // left unchanged.
            if (connectionState == null) {
                this.Log().Warn("MuteStateChanged: No ConnectionState in medium session for side:{0}. Ignored", side);
                return;
            }

            connectionState.IsMuted = muted;
        }
        private void UpdateTinnitusMuteStateInMediumConnectionSession(MediumConnectionSession mediumConnectionSession, StrictSide side, bool tinnitusMuted) {
            var connectionState = mediumConnectionSession.ConnectionState.Value(side);
            // Same rule as for mute: a side with no connection state is skipped with a warning
            // while the caller still commits.
            if (connectionState == null) {
                this.Log().Warn("TinnitusMuteStateChanged: No ConnectionState in medium session for side:{0}. Ignored", side);
                return;
            }

            connectionState.IsTinnitusMuted = tinnitusMuted;
        }

        private bool InstrumentSerialNumbersMatchWithCurrent(Sideable<string> targetInstruments, MediumConnectionSession mediumConnectionSession) {
            var serialNumbers = Utils.GetSerials(mediumConnectionSession);

            // Both sides must be equal, including both null. Example: captured Left "A" with Right
            // null against current Left "A" with Right "B" returns false. A null current serial
            // set also returns false.
            return serialNumbers != null && serialNumbers.Left == targetInstruments?.Left && serialNumbers.Right == targetInstruments?.Right;
        }

        /// <summary>
        /// Single-state form used by MuteUnmuteAsync, with the same null and main-connection rule
        /// as the session overloads.
        /// </summary>
        internal static bool HasConnection(InstrumentConnectionState state) {
            if (state == null) {
                return false;
            }

            return state.ConnectionStatus == InstrumentConnectionStatus.MainCommunicationConnection;
        }
    }
}
