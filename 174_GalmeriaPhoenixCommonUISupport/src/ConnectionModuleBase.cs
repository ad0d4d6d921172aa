/*
 * Tracks which sides of the current fitting session have a connected instrument and announces
 * changes. After Initialize subscribes it, events for other sessions are ignored. Status,
 * selection and session-closed events are reduced through ConnectInfoHelper to a StrictSide array,
 * which is compared with the stored connectedSides. Only a real difference publishes
 * ConnectedSidesChangedEvent, may log to usage logging and suggests an application state refresh.
 * A separate ConnectDetectState publishes its own change event and backs two registered
 * conditions. Derived modules supply notification removal and end-user settings handling, and can
 * use IsConnectionStatusChanged to compare a new per-side snapshot against ConnectionInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
// The status enum is built once, in 202 (212's copy is compiled out as its duplicate)
using InstrumentConnectionStatus = Galmeria.Phoenix.BusinessLogic.InstrumentConnectionStatus;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract partial class ConnectionModuleBase : Module, IKnowConnectedSides, ILoggable
    {
        #region Constants and Fields
        /// <summary>
        /// Snapshot set by derived modules through SetConnectionInfo or ResetConnectionInfo;
        /// IsConnectionStatusChanged compares new snapshots against it.
        /// </summary>
        public Sideable<ConnectInfo> ConnectionInfo { get; private set; } = new Sideable<ConnectInfo>();
        /// <summary>
        /// Sides last announced in a ConnectedSidesChangedEvent; starts empty, so the first
        /// non-empty result counts as a change. It is replaced, not mutated, in
        /// NotifyConnectedSidesChanged.
        /// </summary>
        private StrictSide[] connectedSides = Array.Empty<StrictSide>();
        /// <summary>
        /// Set on each accepted status event to the sides disconnected relative to the previously
        /// announced sides.
        /// </summary>
        protected StrictSide[] SidesThatGotDisconnected { get; private set; } = Array.Empty<StrictSide>();

        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        protected readonly Lazy<IUsageLoggingCommon> usageLoggingCommon;
        /// <summary>
        /// Backing field for ConnectDetectState; written through SetConnectDetectState so that each
        /// change is published.
        /// </summary>
        private ConnectDetectState connectDetectState;
        /// <summary>
        /// Turned on once a non-empty set of connected sides is seen and cleared when a session
        /// starts closing; while on, each connected-sides change is sent to usage logging.
        /// </summary>
        private bool logToGodzilla;

        protected const string VolumePersistence = nameof(VolumePersistence);
        protected const string SoundEqualizer = nameof(SoundEqualizer);
        protected const string TapCallControl = nameof(TapCallControl);
        protected const string IndicatorsUnitNameSEUS = "IndicatorSEUS";
        #endregion

        #region Properties
        protected IFittingSupport FittingSupport => fittingSupport.Value;
        protected ISelectionSupport SelectionSupport => selectionSupport.Value;
        protected ISmartSpeakerModuleEventHandler SmartSpeakerModuleEventHandler => smartSpeakerModuleEventHandler.Value;
        protected IInstrumentSelectionManager InstrumentSelectionManager => instrumentSelectionManager.Value;
        protected IPhoenixStringResolver StringResolver => stringResolver.Value;
        #endregion

        #region Construction
        protected ConnectionModuleBase(
            Lazy<IConnectManager> connectManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<IUsageLoggingCommon> usageLoggingCommon,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IPhoenixStringResolver> stringResolver,
            IModuleSupport moduleSupport,
            ILogging logging = null)
            : base(moduleSupport)
        {
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.connectManager = connectManager;
            this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
            this.stringResolver = stringResolver;
            this.usageLoggingCommon = usageLoggingCommon;
            Logging = logging;
        }
        #endregion

        /// <summary>
        /// Gets the logging service.
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>
        /// Read on every access, so session filtering compares against the fitting support's
        /// current session.
        /// </summary>
        public string SessionId => FittingSupport.SessionId;
        public ConnectDetectState ConnectDetectState
        {
            get => connectDetectState;
            set => SetConnectDetectState(value);
        }

        #region Implementation of Module
        /// <summary>
        /// Handlers are attached here, not in the constructor, so none of the event-driven behavior
        /// works until Initialize runs.
        /// </summary>
        public override void Initialize()
        {
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<SessionClosedEvent>(OnSessionClosed);
            SubscribeToEvent<ClosingSessionStartedEvent>(OnClosingSessionStarted);
            SubscribeToEvent<EndUserSettingsChangedEvent>(OnSharedEndUserSettingsChanged);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompleted);
            // Both conditions are evaluated on demand against the current state; any other state
            // makes both false.
            RegisterCondition("HI_Connected", _ => ConnectDetectState == ConnectDetectState.Connected);
            RegisterCondition("HI_NotConnected", _ => ConnectDetectState == ConnectDetectState.NotConnected);
        }
        #endregion

        protected virtual void SetConnectDetectState(ConnectDetectState value)
        {
            // Assigning the same state again publishes no ConnectDetectStateChangedEvent.
            if (value != connectDetectState)
            {
                connectDetectState = value;
                NotifyStateChange(value);
            }
        }

        #region EventHandling

        protected virtual void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (!IsValidSessionWithMediumConnection(e.FittingSessionId))
            {
                return;
            }

            // Must run before NotifyConnectedSidesChanged replaces connectedSides, since it
            // compares the new info with the sides announced before.
            SidesThatGotDisconnected = ConnectInfoHelper.GetSidesThatGotDisconnected(e.ConnectionInfo, this.connectedSides);
            StrictSide[] newConnectedSides = ConnectInfoHelper.GetConnectedSides(e.ConnectionInfo, SelectionSupport.HasInstrument);
            NotifyConnectedSidesChanged(e.FittingSessionId, newConnectedSides, e.ConnectionInfo);
            // When no side has info, or IsInStatus reports NotPresent or Error, shared end-user
            // setting notifications are cleared.
            if (e.ConnectionInfo.AreAllSidesNull() || e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.NotPresent) || e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Error))
            {
                // Queued with DispatcherPriority.Normal instead of run inline, so the removal
                // happens after this handler returns.
                this.BeginInvoke(()=>this.RemoveNotification(NotificationCenterMessageConstants.SharedEndUserSettingMessageIds), DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Pushes the resolved style name of each side's selected instrument to the selection
        /// manager, with null for sides without an instrument.
        /// </summary>
        protected virtual void OnConnectCompleted(ConnectCompletedEvent e)
        {
            //After connection, check for hearing aid brand
            InstrumentSelectionManager.UpdateBrandedStyleName(e.FittingSessionId, GetBrandedInstrumentStyleName(e.FittingSessionId));
        }

        /// <summary>
        /// The extra log does not depend on logToGodzilla, so with log true the given sides are
        /// reported even when they did not change.
        /// </summary>
        protected void NotifyConnectedSidesChangedAndLogIfNeeded(string fittingSessionId, StrictSide[] newConnectedSides, Sideable<ConnectInfo> baseInfo, bool log)
        {
            NotifyConnectedSidesChanged(fittingSessionId, newConnectedSides, baseInfo);
            if (log)
            {
                LogHiConnectedSidesChangedToGodzilla(newConnectedSides);
            }
        }
        protected void ResetConnectionInfo()
        {
            ConnectionInfo = new Sideable<ConnectInfo>();
        }

        protected void SetConnectionInfo(Sideable<ConnectInfo> connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        /// <summary>
        /// Checks run in order: sides reported disconnected by the smart speaker handler force
        /// true; both null is no change; one null is a change; a side appearing or vanishing is a
        /// change; then each side's status, conflict set and error code are compared. For example,
        /// Left staying Connected with conflicts going from [A,B] to [B,A] is no change, but [A] to
        /// [A,B] is.
        /// </summary>
        protected bool IsConnectionStatusChanged(Sideable<ConnectInfo> newConnectionInfo)
        {
            if (SmartSpeakerModuleEventHandler.DisconnectedSides.Any())
            {
                return true;
            }
            // Nulls
            if (ConnectionInfo == null && newConnectionInfo == null)
            {
                return false;
            }
            if (ConnectionInfo == null)
            {
                return true;
            }
            if (newConnectionInfo == null)
            {
                return true;
            }
            // Null transitions
            if (StatusChangedOnAnySide(newConnectionInfo)) { return true; }
            // If status or conflicts changed, we want to apply the state
            foreach (StrictSide side in newConnectionInfo.StrictSides())
            {
                ConnectInfo previousStatus = ConnectionInfo.Value(side);
                ConnectInfo newStatus = newConnectionInfo.Value(side);
                if (previousStatus.ConnectionStatus != newStatus.ConnectionStatus) { return true; }
                if (ConflictsChanged(previousStatus, newStatus)) { return true; }
                if (ErrorCodeChanged(previousStatus, newStatus)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Reads connect info from the connect manager instead of an event payload, so the result
        /// reflects the manager's current view.
        /// </summary>
        protected void NotifyConnectedSidesChanged(string sessionId, bool log)
        {
            Sideable<ConnectInfo> info = connectManager.Value.GetConnectInfo(sessionId);
            StrictSide[] connectedSides = ConnectInfoHelper.GetConnectedSides(info, SelectionSupport.HasInstrument);
            NotifyConnectedSidesChangedAndLogIfNeeded(sessionId, connectedSides, info, log);
        }

        /// <summary>
        /// Both session checks only compare ids here; they are virtual so derived modules can apply
        /// their own rule, the second being used for connection status events.
        /// </summary>
        protected virtual bool IsValidSession(string fittingSessionId)
        {
            return fittingSessionId == SessionId;
        }
        protected virtual bool IsValidSessionWithMediumConnection(string fittingSessionId)
        {
            return fittingSessionId == SessionId;
        }

        public StrictSide[] ConnectedSides => connectedSides;

        private void NotifyStateChange(ConnectDetectState newState)
        {
            PublishEvent<ConnectDetectStateChangedEvent>(new ConnectDetectStateChangedEvent { NewState = newState, FittingSessionId = SessionId });
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            if (!IsValidSession(e.FittingSessionId))
            {
                return;
            }

            // Announcing an empty side set clears connectedSides, so the next session starts from
            // empty; nothing is published if no side was connected.
            this.NotifyConnectedSidesChangedAndLogIfNeeded(e.FittingSessionId, Array.Empty<StrictSide>(), new Sideable<ConnectInfo>(), false);
        }

        /// <summary>
        /// Detects only a side switching between null and non-null; for example, old Left null with
        /// new Left set returns true. Value changes are left to the per-side loop in
        /// IsConnectionStatusChanged.
        /// </summary>
        private bool StatusChangedOnAnySide(Sideable<ConnectInfo> newConnectionInfo)
        {
            if ((ConnectionInfo.Left == null && newConnectionInfo.Left != null) ||
                 (ConnectionInfo.Left != null && newConnectionInfo.Left == null))
            {
                return true;
            }
            if ((ConnectionInfo.Right == null && newConnectionInfo.Right != null) ||
                 (ConnectionInfo.Right != null && newConnectionInfo.Right == null))
            {
                return true;
            }

            return false;
        }

        private void OnClosingSessionStarted(ClosingSessionStartedEvent e)
        {
            // Cleared so that the empty-sides change during closing is not usage-logged, unless a
            // non-empty change turns it on again.
            logToGodzilla = false;
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (!IsValidSession(e.FittingSessionId))
            {
                return;
            }

            // Passing false means a selection change alone does not force a usage log, though
            // logToGodzilla can still cause one.
            NotifyConnectedSidesChanged(e.FittingSessionId, false);
        }

        private void NotifyConnectedSidesChanged(string fittingSessionId, StrictSide[] newConnectedSides, Sideable<ConnectInfo> baseInfo)
        {
            // When IsInStatus reports Connecting, the change is dropped and connectedSides kept,
            // so the next event is compared against the sides from before.
            if (baseInfo.IsInStatus(InstrumentConnectionStatus.Connecting))
            {
                return; // Ignore changes while an instrument is still connecting
            }
            // When the side set is unchanged, nothing is published, logged or refreshed, so
            // repeated identical status events have no effect.
            if (newConnectedSides.AreSidesArrayNotEqual(connectedSides))
            {
                // Built before connectedSides is replaced, so OldSides holds the previous sides;
                // ToArray gives it its own array.
                ConnectedSidesChangedEvent eventData = new ConnectedSidesChangedEvent
                {
                    FittingSessionId = fittingSessionId,
                    OldSides = connectedSides.ToArray<StrictSide>(),
                    NewSides = newConnectedSides,
                    InternalInfo = baseInfo,
                };

                connectedSides = newConnectedSides;
                // A non-empty set arms usage logging for the rest of the session; an empty set
                // does not disarm it, so a later drop to no sides is still logged.
                if (newConnectedSides.Any())
                {
                    logToGodzilla = true;
                }
                if (logToGodzilla)
                {
                    LogHiConnectedSidesChangedToGodzilla(connectedSides);
                }
                PublishEvent(eventData);
                // Suggests a refresh of application state transitions after every published side
                // change.
                RefreshApplicationStateTransitions();
                Logging?.Info(() => FormattableString.Invariant($"ConnectedSidesChanged event raised: NewSides = {string.Join(",", eventData.NewSides)}, OldSides = {string.Join(",", eventData.OldSides)}"));
            }
        }
        #endregion

        #region LogMethods
        /// <summary>
        /// Calls to this method take effect only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void Log(Sideable<ConnectInfo> info)
        {
            Logging?.Debug(delegate
            {
                var log = new StringBuilder();
                log.AppendLine("Connection status changed. ");
                log.AppendLine("Left \t= " + wn(info.Left));
                log.AppendLine("Right \t= " + wn(info.Right));
                return log.ToString();
            });
        }
        private void RefreshApplicationStateTransitions()
        {
            PublishEvent(new ApplicationStateTransitionsRefreshSuggestedEvent());
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Compares conflicts ignoring order, with null treated as empty: equal lengths and a full
        /// intersection mean unchanged. For example, [A,B] against [B,A] gives lengths 2 and 2 with
        /// 2 matches, so false; [A] against [A,B] differ in length, so true.
        /// </summary>
        private static bool ConflictsChanged(ConnectInfo status, ConnectInfo newStatus)
        {
            ConnectConflictType[] sc = status.Conflicts ?? Array.Empty<ConnectConflictType>();
            ConnectConflictType[] nsc = newStatus.Conflicts ?? Array.Empty<ConnectConflictType>();
            int matchingentries = sc.Intersect(nsc).Count();
            if (sc.Length != nsc.Length || sc.Length != matchingentries)
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        // Called by IsConnectionStatusChanged, held by no part: a change of the side's communication error code
        private static bool ErrorCodeChanged(ConnectInfo status, ConnectInfo newStatus)
        {
            // The null-conditional reads make a missing ErrorInfo compare as a null code, so
            // gaining or losing ErrorInfo counts as a change.
            return status.ErrorInfo?.ErrorCode != newStatus.ErrorInfo?.ErrorCode;
        }

        /// <summary>
        /// Classifies each side separately and reports both in one usage-logging call.
        /// </summary>
        private void LogHiConnectedSidesChangedToGodzilla(IEnumerable<StrictSide> connectedSides)
        {
            Galmeria.Phoenix.UsageLogging.InstrumentStatus leftSide = GetInstrumentStatusForGodzilla(StrictSide.Left, connectedSides);
            Galmeria.Phoenix.UsageLogging.InstrumentStatus rightSide = GetInstrumentStatusForGodzilla(StrictSide.Right, connectedSides);
            usageLoggingCommon.Value.LogHiConnectedSidesChanged(leftSide, rightSide);
        }
        private Galmeria.Phoenix.UsageLogging.InstrumentStatus GetInstrumentStatusForGodzilla(StrictSide side, IEnumerable<StrictSide> connectedSides)
        {
            // Refreshed before AvailableSides is read so the classification uses the current
            // selection; this runs once per side for each log.
            SelectionSupport.Refresh();
            var avaliableSides = SelectionSupport.AvailableSides;
            // Connected wins; otherwise a side present in the selection counts as Simulated, and a
            // side absent from it counts as NoInstrument. For example, connected [Left] with
            // available [Left, Right] gives Left Connected, Right Simulated.
            if (!connectedSides.Contains(side))
            {
                if (!avaliableSides.Contains(side))
                {
                    return Galmeria.Phoenix.UsageLogging.InstrumentStatus.NoInstrument;
                }
                else
                {
                    return Galmeria.Phoenix.UsageLogging.InstrumentStatus.Simulated;
                }
            }
            return Galmeria.Phoenix.UsageLogging.InstrumentStatus.Connected;
        }

        /// <summary>
        /// Implemented by derived modules; OnConnectionStatusChanged calls it deferred with the
        /// shared end-user setting message ids.
        /// </summary>
        protected abstract void RemoveNotification(params Guid[] notificationId);
        /// <summary>
        /// Subscribed to EndUserSettingsChangedEvent in Initialize; derived modules decide how to
        /// react.
        /// </summary>
        protected abstract void OnSharedEndUserSettingsChanged(EndUserSettingsChangedEvent e);

        /// <summary>
        /// Maps each side of the session's selection snapshot to the string resolved for "String."
        /// plus the instrument id's style; sides with no instrument or no id map to null.
        /// </summary>
        private Sideable<string> GetBrandedInstrumentStyleName(string sessionId)
        {
            return InstrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId)
                .Select(instrument => instrument?.InstrumentId != null ? StringResolver.GetString("String." + instrument.InstrumentId.Style()) : null);
        }

        /// <summary>
        /// Formats one side for the debug log: null prints *NONE*, conflicts appear only when there
        /// is at least one, and the error part only when ErrorInfo is set.
        /// </summary>
        internal static string wn(ConnectInfo sideInfo)
        {
            if (sideInfo == null)
            {
                return "*NONE*";
            }

            StringBuilder result = new StringBuilder();
            result.Append($"ConnectionStatus: {sideInfo.ConnectionStatus}, ");
            result.Append($"\tPersistenceStatus: {sideInfo.PersistenceStatus}, ");
            if (sideInfo.Conflicts != null && sideInfo.Conflicts.Length > 0)
            {
                result.Append("\tConflicts = " + string.Join(",", sideInfo.Conflicts) + ", ");
            }

            if (sideInfo.ErrorInfo != default)
            {
                result.Append($"\tError = {sideInfo.ErrorInfo?.ErrorCode}");
            }
            return result.ToString();
        }
        #endregion
    }
}
