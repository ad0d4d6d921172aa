/*
 * Turns connection callbacks for the left and right sides into decisions about when to run a
 * per-side measurement action, and stores feedback risk results in the session's temporary data.
 * An incoming port is mapped to a side through PortTranslation, which PortToStrictSide refreshes
 * from the medium connection storage before ConvertPort reads it. Communication-state changes are
 * queued on the action queue under a per-session feedback indicator context. The queued handler
 * updates the pause flags under BackgroundLock and invokes the measurement actions once nothing
 * blocks that side. Initialize must supply those actions first, and connection loss or
 * communication errors reset a side's flags and mark it stopped.
 */
namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.HIConnection;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;
    // using Galmeria.Phoenix.Core;

    [Export(typeof(ICommunicationState), IsSingleton = true)]
    internal class CommunicationState : ICommunicationState, IHIConnectionCallbacks, ILoggable
    {
        /// <summary>
        /// Per side, true while the device reports an active measurement. It is cleared when a
        /// state carries none of the handled flags, or on connection loss or error.
        /// </summary>
        private readonly Sideable<bool> pauseMeasurement = new Sideable<bool>();
        /// <summary>
        /// Per side, true while settings are checked, uploaded or downloaded on that side's port.
        /// Either side being true blocks measurements on both sides, because the run check needs
        /// Left and Right both false.
        /// </summary>
        private readonly Sideable<bool> pauseForBackgroundOpr = new Sideable<bool>();

        /// <summary>
        /// Set when a side finishes its background operation while the other side is not paused for
        /// one, so the other side is measured too. It is reset at the start of each queued handler
        /// and on disconnect or error.
        /// </summary>
        private bool executeBothSides;

        [ImportingConstructor]
        public CommunicationState(
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IActionQueue actionQueue,
            [Instance(IsOptional = true)] ILogging<CommunicationState> logging = null)
        {
            SessionStorage = sessionStorage;
            this.MediumConnectionStorage = mediumConnectionStorage;
            this.ActionQueue = actionQueue;

            // Logging is optional and stays null when no logger is injected.
            this.Logging = logging;
        }

        /// <summary>
        /// Starts with an empty handler, so Invoke in ConnectionStateChanged works without
        /// subscribers.
        /// </summary>
        public event EventHandler<SideEventArgs> Disconnected = (b, e) => { };

        /// <summary>
        /// Pause requested from the UI, per side. A side paused here is never measured by the
        /// communication-state handler.
        /// </summary>
        public Sideable<bool> IsPaused { get; set; } = new Sideable<bool>();

        /// <summary>
        /// Both sides start stopped, so CommunicationStatesChanged queues nothing for a side until
        /// its value is set false. Disconnects and errors set it back to true.
        /// </summary>
        public Sideable<bool> IsStopped { get; set; } = new Sideable<bool> { Left = true, Right = true };

        private IActionQueue ActionQueue { get; }

        /// <summary>
        /// Per-side callbacks that run a measurement for a fitting session id. They are null until
        /// Initialize is called.
        /// </summary>
        private Sideable<Action<string, StrictSide>> ExecuteMeasurementActions { get; set; }

        private ISessionStorage SessionStorage { get; }

        private IMediumConnectionStorage MediumConnectionStorage { get; }

        /// <summary>
        /// Serializes the flag evaluation and the measurement invocation in the queued
        /// communication-state handler.
        /// </summary>
        private object BackgroundLock { get; } = new object();

        /// <summary>
        /// Gets the PortTranslation restores the port translation for a medium session from a given port.
        /// </summary>
        private Sideable<string> PortTranslation { get; } = new Sideable<string> { Left = string.Empty, Right = string.Empty };

        /// <summary>
        /// Both sides in fixed order, Left then Right, for loops that must assign every side.
        /// </summary>
        private static IEnumerable<StrictSide> StrictSides
        {
            get
            {
                yield return StrictSide.Left;
                yield return StrictSide.Right;
            }
        }

        public ILogging Logging { get; private set; }

        public void Initialize(Sideable<Action<string, StrictSide>> executeMeasurement)
        {
            // Must run before ExecuteMeasurement or any measurement triggered by a
            // communication-state change, since both read these actions.
            ExecuteMeasurementActions = executeMeasurement;
        }

        public void ExecuteMeasurement(string fittingSessionId, StrictSide side)
        {
            // Queued under the plain fitting session id rather than FeedbackIndicatorContext. The
            // action for the side is looked up only when the queued work runs.
            this.ActionQueue.QueuePriorityAction(fittingSessionId, () =>
            {
                ExecuteMeasurementActions.Value(side).Invoke(fittingSessionId, side);
            }, nameof(ExecuteMeasurement));
        }

        public void PersistRisk(string fittingSession, StrictSide strictSide, string riskState)
        {
            // The read, compare and write all happen inside the queued local function below.
            this.ActionQueue.QueuePriorityAction(fittingSession, () => PersistRiskLocal(fittingSession, strictSide, riskState), nameof(PersistRisk));

            void PersistRiskLocal(string fittingSessionId, StrictSide side, string risk)
            {
                this.Log($"Persisting Risk {riskState}", strictSide);
                var session = SessionStorage.GetSessionForRead(fittingSessionId);
                // Without a session or fitting control state there is no active program to key the
                // risk by, so nothing is stored or removed.
                if (session?.FittingControlState == null)
                {
                    return;
                }

                var feedbackRiskDataObject = new FeedbackRiskDataObject
                {
                    Side = side,
                    Program = session.FittingControlState.ActiveProgram,
                    Risk = risk,
                };

                // Risk strings are matched against the enum member names. Any other string changes
                // nothing.
                switch (risk)
                {
                    case nameof(FeedbackIndicatorRisk.NoRisk):
                        {
                            // only persist if there was a risk before or not a new session
                            var binauralValues = session.TemporaryData?.BinauralValues;
                            // Removal happens only when an entry with the same path exists, so a
                            // NoRisk for a side and program without a stored risk writes nothing.
                            if (binauralValues != null && binauralValues.Any(t => t.Path == feedbackRiskDataObject.GetPath()))
                            {
                                this.Log("Removing risk from temporary data", strictSide);
                                // If no write transaction can be obtained, the removal is skipped
                                // silently.
                                if (SessionStorage.TryGetSessionForWrite(fittingSessionId, out var transaction))
                                {
                                    using (transaction)
                                    {
                                        // Drops every entry with this path, including duplicates,
                                        // and stores a new array.
                                        transaction.Session.TemporaryData.BinauralValues = transaction.Session.TemporaryData.BinauralValues.Where(bv => bv.Path != feedbackRiskDataObject.GetPath()).ToArray();
                                        transaction.Commit();
                                    }
                                }
                            }

                            break;
                        }

                    case nameof(FeedbackIndicatorRisk.Risk):
                        {
                            // The session is read again here. If any entry already has this path,
                            // the risk is not added a second time.
                            var binauralValues = SessionStorage.GetSessionForRead(fittingSessionId)?.TemporaryData?.BinauralValues;
                            if (binauralValues != null && !binauralValues.All(bv => bv.Path != feedbackRiskDataObject.GetPath()))
                            {
                                break;
                            }

                            this.Log($"Adding risk {riskState} to temporary data", strictSide);

                            if (SessionStorage.TryGetSessionForWrite(fittingSessionId, out var transaction))
                            {
                                using (transaction)
                                {
                                    var feedBackRiskValue = new GenericDataValue
                                    {
                                        Path = feedbackRiskDataObject.GetPath(),
                                        Name = "FeedbackRisk",
                                        Data = feedbackRiskDataObject
                                    };
                                    // A session with no binaural values yet gets a one-element
                                    // array. Otherwise the new value is appended to a copy of the
                                    // existing array.
                                    if (transaction.Session.TemporaryData.BinauralValues == null)
                                    {
                                        transaction.Session.TemporaryData.BinauralValues = new[] { feedBackRiskValue };
                                    }
                                    else
                                    {
                                        transaction.Session.TemporaryData.BinauralValues = transaction.Session.TemporaryData.BinauralValues.Concat(new[] { feedBackRiskValue }).ToArray();
                                    }

                                    transaction.Commit();
                                }
                            }

                            break;
                        }
                }
            }
        }

        public void CommunicationStatesChanged(string mediumSessionIdOuter, string portIdOuter, CommunicationStates communicationStatesOuter)
        {
            // Session and side are resolved right away, so unknown medium connections, unmapped
            // ports and stopped sides are dropped before anything is queued.
            if (this.MediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumSessionIdOuter, out var fittingSessionId))
            {
                var strictSide = this.PortToStrictSide(mediumSessionIdOuter, portIdOuter);
                if (!strictSide.HasValue)
                {
                    this.Log().Error("Could not convert port to side. Port = " + portIdOuter);
                    return;
                }

                if (!this.IsStopped.Value(strictSide.Value))
                {
                    this.ActionQueue.QueuePriorityAction(
                        this.FeedbackIndicatorContext(fittingSessionId),
                        () => CommunicationStatesChangedLocal(mediumSessionIdOuter, portIdOuter, communicationStatesOuter),
                        nameof(CommunicationStatesChanged));
                }
            }

            void CommunicationStatesChangedLocal(string mediumSessionId, string portId, CommunicationStates communicationStates)
            {
                // The side is resolved again because the port translation may have changed between
                // queuing and running.
                var strict = this.PortToStrictSide(mediumSessionId, portId);
                if (!strict.HasValue)
                {
                    this.Log().Error("Could not convert port to side. Port = " + portId);
                    return;
                }

                // Cleared on every run, so only a background completion reported in this call can
                // trigger the other side.
                executeBothSides = false;

                lock (this.BackgroundLock)
                {
                    // Flags are checked in priority order: settings traffic, then measurement,
                    // then background operation, else idle. Only the first matching branch updates
                    // state.
                    if (communicationStates.HasFlag(CommunicationStates.CheckingSettings) || communicationStates.HasFlag(CommunicationStates.UploadingSettings) || communicationStates.HasFlag(CommunicationStates.DownloadingSettings))
                    {
                        // Both sides are assigned below. A side gets true only when its translated
                        // port is the reporting port and it is connected; otherwise it gets false.
                        var mediumConnection = this.MediumConnectionStorage.GetMediumConnectionForRead(mediumSessionId);

                        // if current port of session set to pause
                        StrictSides.ForEach(s => this.pauseForBackgroundOpr.Assign(s, this.PortTranslation.Value(s) == portId && mediumConnection?.ConnectionState.HasSide(s) == true && mediumConnection.ConnectionState.Value(s).ConnectionStatus == InstrumentConnectionStatus.Connected));
                    }
                    else if (communicationStates.HasFlag(CommunicationStates.MeasurementActive))
                    {
                        // A busy measurement on this side blocks it until a later state without
                        // handled flags clears it.
                        this.pauseMeasurement.Assign(strict.Value, true);
                    }
                    else if (communicationStates.HasFlag(CommunicationStates.WaitingForBackgroundOperation) || communicationStates.HasFlag(CommunicationStates.BackgroundOperationActive))
                    {
                        // Example: Left uploads settings, so Left is paused and Right cleared.
                        // When Left then reports BackgroundOperationActive, Left is cleared and
                        // Right is not paused, so executeBothSides becomes true and both sides are
                        // measured below.
                        this.pauseForBackgroundOpr.Assign(strict.Value, false);
                        if (!this.pauseForBackgroundOpr.Value(strict.Value.Flip()))
                        {
                            this.executeBothSides = true;
                        }
                    }
                    else
                    {
                        this.pauseMeasurement.Assign(strict.Value, false);
                    }

                    this.Log($"Pause for background operation left:{this.pauseForBackgroundOpr.Left} right:{this.pauseForBackgroundOpr.Right}. Paused by other busy opr {this.pauseMeasurement.Value(strict.Value)}. Paused from UI {this.IsPaused.Value(strict.Value)}", strict.Value);

                    // A measurement runs only when neither side is paused for background work and
                    // this side is paused neither by a measurement nor from the UI.
                    if (!this.pauseForBackgroundOpr.Left && !this.pauseForBackgroundOpr.Right && !this.pauseMeasurement.Value(strict.Value) && !this.IsPaused.Value(strict.Value))
                    {
                        // The session id is looked up again by medium connection id instead of
                        // reusing the one resolved when queuing.
                        var session = this.MediumConnectionStorage.FindSessionIdForMediumConnectionId(mediumSessionId);
                        this.Log("Executing measurement sequence (pause + measurement)", strict.Value);
                        this.ExecuteMeasurementActions.Value(strict.Value).Invoke(session, strict.Value);
                        // For the other side only the UI pause is checked; its measurement pause
                        // and stopped flag are not consulted here.
                        if (this.executeBothSides && !this.IsPaused.Value(strict.Value.Flip()))
                        {
                            this.Log("Executing measurement sequence on other side (pause + measurement) caused by background operation completed", strict.Value.Flip());
                            this.ExecuteMeasurementActions.Value(strict.Value.Flip()).Invoke(session, strict.Value.Flip());
                        }
                    }
                }
            }
        }

        public void ConnectionStateChanged(string mediumSessionIdOuter, string portIdOuter, ConnectionState connectionStateOuter)
        {
            // Only these terminal states reset the side; other connection states are ignored.
            if (connectionStateOuter == ConnectionState.Error || connectionStateOuter == ConnectionState.Closed || connectionStateOuter == ConnectionState.Aborted)
            {
                // Uses the cached translation without refreshing it. A port never seen through
                // PortToStrictSide maps to no side, and nothing happens.
                var side = this.ConvertPort(portIdOuter);

                if (side.HasValue)
                {
                    this.Log($"ConnectionStateChanged: {connectionStateOuter}", side.Value);
                    this.pauseForBackgroundOpr.Assign(side.Value, false);
                    this.pauseMeasurement.Assign(side.Value, false);
                    executeBothSides = false;
                    this.IsPaused.Assign(side.Value, false);
                    this.IsStopped.Assign(side.Value, true);
                    if (this.MediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumSessionIdOuter, out var fittingSessionId))
                    {
                        this.Log("Cancelling all pending feedback indicator actions", side.Value);
                        // CancelAll runs as a priority action in the feedback indicator context.
                        // Wait blocks the caller until it has run, so Disconnected is raised only
                        // afterwards.
                        this.ActionQueue.QueuePriorityAction(
                            this.FeedbackIndicatorContext(fittingSessionId),
                            () => this.ActionQueue.CancelAll(this.FeedbackIndicatorContext(fittingSessionId)),
                            nameof(ConnectionStateChanged)).Wait();
                        this.Disconnected.Invoke(this, new SideEventArgs { FittingSessionId = fittingSessionId, Side = side.Value });
                    }
                    else
                    {
                        // Placeholders are filled in argument order: {0} is the medium session id
                        // and {1} the event name.
                        this.Log().Warn("ConnectionStateChanged: {1} event not invoked because medium connection {0} was not found ", mediumSessionIdOuter, nameof(this.Disconnected));
                    }
                }
            }
        }

        public void CommunicationError(string mediumSessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            // Same resets as a terminal connection state, but nothing is cancelled on the queue
            // and Disconnected is not raised.
            var side = this.ConvertPort(port);
            if (side.HasValue)
            {
                this.Log($"CommunicationError: {errorId} info: {infoMessage} recoverable {recoverable}", side.Value);
                this.IsStopped.Assign(side.Value, true);
                this.IsPaused.Assign(side.Value, false);
                this.pauseForBackgroundOpr.Assign(side.Value, false);
                this.pauseMeasurement.Assign(side.Value, false);
                executeBothSides = false;
            }
        }

        /// <summary>
        /// Program and BLE notifications leave pause and stop state untouched.
        /// </summary>
        public void ProgramChanged(string mediumSessionId, string port, string program)
        {
        }

        public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
        {
        }

        public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
        {
        }

        private string FeedbackIndicatorContext(string sessionId)
        {
            // Example: session "s1" gives "s1-FeedbackIndicator". Communication-state work and its
            // cancellation share this key.
            return sessionId + "-FeedbackIndicator";
        }

        /// <summary>
        /// Finds the instrument port of a medium session based on the provided port.  Stores the instrument port in <see cref="PortTranslation"/>
        /// </summary>
        /// <param name="mediumSessionId">medium session id corresponding to port</param>
        /// <param name="port">port which is used to find the corresponding instrument port</param>
        private void FindPortTranslation(string mediumSessionId, string port)
        {
            var mediumConnection = this.MediumConnectionStorage.GetMediumConnectionForRead(mediumSessionId);

            // Without a medium connection both sides are set to null, so ConvertPort then matches
            // no port.
            if (mediumConnection == null)
            {
                this.PortTranslation.Right = null;
                this.PortTranslation.Left = null;
                return;
            }

            // Only sides whose communication port equals the given port are updated; the other
            // side keeps its previous value.
            if (mediumConnection.ConnectionState.HasSide(StrictSide.Left) && mediumConnection.ConnectionState.Left.CommunicationPort == port)
            {
                this.PortTranslation.Assign(StrictSide.Left, port);
            }

            if (mediumConnection.ConnectionState.HasSide(StrictSide.Right) && mediumConnection.ConnectionState.Right.CommunicationPort == port)
            {
                this.PortTranslation.Assign(StrictSide.Right, port);
            }
        }

        /// <summary>
        /// Converting a port to a strict side based on <see cref="PortTranslation"/>
        /// </summary>
        /// <param name="port">port which should be converted</param>
        /// <returns>calculated strict side based on the <see cref="PortTranslation"/></returns>
        private StrictSide? ConvertPort(string port)
        {
            // The incoming port is trimmed but the stored one is not. Left is checked first, so if
            // both sides hold the same port it maps to Left. A null port throws on Trim.
            if (this.PortTranslation.HasSide(StrictSide.Left) && this.PortTranslation.Left == port.Trim())
            {
                return StrictSide.Left;
            }

            if (this.PortTranslation.HasSide(StrictSide.Right) && this.PortTranslation.Right == port.Trim())
            {
                return StrictSide.Right;
            }

            return null;
        }

        /// <summary>
        /// Converting the port to a strict side based on the given medium session id
        /// </summary>
        /// <param name="mediumSessionIdOuter">medium session id will be used to find the corresponding medium connection</param>
        /// <param name="portIdOuter">port which should be converted to a strict side</param>
        /// <returns>calculated strict side for the port based on the medium connection with the given medium session id</returns>
        private StrictSide? PortToStrictSide(string mediumSessionIdOuter, string portIdOuter)
        {
            // Refreshes the shared PortTranslation first and then converts, so this call changes
            // what later ConvertPort calls see.
            this.FindPortTranslation(mediumSessionIdOuter, portIdOuter);
            return this.ConvertPort(portIdOuter);
        }

        private void Log(string text, params StrictSide[] side)
        {
            // Zero sides logs the text alone, two sides logs both, and any other count logs only
            // the first. For example, Log("x", StrictSide.Left) gives "Feedback Indicator: Sides:
            // Left Message: x".
            if (!side.Any())
            {
                this.Log().Debug("Feedback Indicator: " + text);
            }
            else if (side.Length == 2)
            {
                this.Log().Debug($"Feedback Indicator: Sides: {side[0]}, {side[1]} Message: {text}");
            }
            else
            {
                this.Log().Debug($"Feedback Indicator: Sides: {side[0]} Message: {text}");
            }
        }
    }
}
