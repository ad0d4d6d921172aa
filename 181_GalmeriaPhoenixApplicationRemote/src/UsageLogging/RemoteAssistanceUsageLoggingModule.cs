/*
 * Listens for remote-assistance events and turns them into usage-logging calls. Initialize
 * registers six handlers. The simple ones forward a status to the usage logger or ask the
 * instruments-status logger to log hearing-instrument state. State changes feed two trackers kept
 * in fields: one pairs a connect request with its outcome, and the other gives each waiting-room
 * stay a correlation id shared by its events. The three dependencies are Lazy and are resolved
 * only when a handler first reads Value.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;
// using Galmeria.Phoenix.Application.RemoteAssistanceInterface; (no part holds this namespace; nothing used from it)
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging
{
    using States = Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistanceUsageLoggingModule : Module
    {
        private readonly Lazy<IRemoteAssistanceUsageLogger> usageLogging;
        private readonly Lazy<IRemoteAssistanceInstrumentsStatusLogger> instrumentsStatusLogger;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Non-null only during a waiting-room stay: it is set on the first BeforeVisitState and
        /// cleared when a later state ends the stay.
        /// </summary>
        private WaitingRoomTracking? waitingRoomTracking;
        /// <summary>
        /// True between a logged connect request and its logged completion, so consecutive
        /// connecting states do not log a second request.
        /// </summary>
        private bool isManualConnectInProgress;

        [ImportingConstructor]
        public RemoteAssistanceUsageLoggingModule(
            Lazy<IRemoteAssistanceUsageLogger> usageLogging,
            IModuleSupport moduleSupport,
            Lazy<IRemoteAssistanceInstrumentsStatusLogger> instrumentsStatusLogger,
            Lazy<IPreferenceManager> preferenceManager) : base(moduleSupport)
        {
            this.usageLogging = usageLogging;
            this.instrumentsStatusLogger = instrumentsStatusLogger;
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            // Every handler is registered with EventThread.MainThread; the tracking fields are
            // read and written without locks, so they depend on handlers not running at the same
            // time.
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.MainThread);
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged, EventThread.MainThread);
            SubscribeToEvent<AzureConnectionStatusChangedEvent>(OnAzureConnectionStatusChanged, EventThread.MainThread);
            SubscribeToEvent<PhoneConnectionStatusChangedEvent>(OnPhoneConnectionStatusChanged, EventThread.MainThread);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChangedEvent, EventThread.MainThread);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChangedEvent, EventThread.MainThread);
        }

        private void OnPhoneConnectionStatusChanged(PhoneConnectionStatusChangedEvent e)
        {
            usageLogging.Value.LogHcpEndUserConnectionChangedEvent(e.NewPhoneConnectionStatus);

            // This is a workaround to see the initial instrument status on the dashboard. There is a proper bug (PHXGDZ-1502) where we don't send
            // a callback to HCP when the connection between phone and instrument is dropped. In meantime, we can log the instrument status once
            // we are connected to the HCP in case the connection b/w phone and instrument gets dropped before we connected with HCP.
            instrumentsStatusLogger.Value.LogHIStatusChange();
        }

        private void OnAzureConnectionStatusChanged(AzureConnectionStatusChangedEvent e)
        {
            usageLogging.Value.LogCloudStatusChangedEvent(e.NewAzureConnectionStatus);
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // The event reports the off state, so it is inverted: IsRemoteAssistanceOff false logs
            // IsTurnedOn true.
            bool isTurnedOn = !e.IsRemoteAssistanceOff;
            // Blur is read from preferences when the switch happens instead of being carried by
            // the event, so the logged value is whatever the setting holds then.
            bool isBlurOn = (bool)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathVideoBackgroundBlurEnabled, typeof(bool));
            usageLogging.Value.LogRemoteAssistanceTurnOnOffEvent(isTurnedOn, isBlurOn);
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            // Waiting-room tracking runs first, so one transition can log two events in that
            // order: ConnectingState to BeforeVisitState logs Entered, then a successful connect
            // completion.
            HandleWaitingRoomTracking(e);
            HandleConnectToCloudTracking(e);
        }

        private void OnConnectionStatusChangedEvent(ConnectionStatusChangedEvent e)
        {
            instrumentsStatusLogger.Value.LogHIStatusChange(e);
        }

        private void OnSelectionChangedEvent(SelectionChangedEvent e)
        {
            // A selection change carries no connection data, so the parameterless overload is
            // used, as in the phone-status handler.
            instrumentsStatusLogger.Value.LogHIStatusChange();
        }

        private void HandleConnectToCloudTracking(RemoteAssistanceStateChangedEvent e)
        {
            // Trace: ConnectingState sets the flag and logs a request; a following
            // HcpManualReconnectingState matches neither branch; VisitState then clears the flag
            // and logs Success. A non-connecting state with no attempt open is ignored.
            if (IsConnectingState(e.NewState) && !isManualConnectInProgress)
            {
                isManualConnectInProgress = true;
                usageLogging.Value.LogConnectToCloudRequestedEvent();
            }
            else if (isManualConnectInProgress && !IsConnectingState(e.NewState))
            {
                // Only BeforeVisitState or VisitState counts as success; any other state ending
                // the attempt logs Failure.
                ConnectToCloudResult result = IsConnectedState(e.NewState)
                    ? ConnectToCloudResult.Success
                    : ConnectToCloudResult.Failure;

                isManualConnectInProgress = false;
                usageLogging.Value.LogConnectToCloudCompletedEvent(result);
            }
        }

        private static bool IsConnectingState(RemoteAssistanceStateBase state)
        {
            // Type patterns, so instances of classes derived from these states match too.
            return state is States.ConnectingState or States.HcpManualReconnectingState;
        }

        private static bool IsConnectedState(RemoteAssistanceStateBase state)
        {
            return state is States.BeforeVisitState or States.VisitState;
        }

        private void HandleWaitingRoomTracking(RemoteAssistanceStateChangedEvent e)
        {
            // A stay starts only from BeforeVisitState with no stay open; reaching VisitState with
            // none open logs nothing.
            if (e.NewState is States.BeforeVisitState && waitingRoomTracking == null)
            {
                waitingRoomTracking = new();
                TrackEnterWaitingRoom();
            }
            else if (waitingRoomTracking != null)
            {
                switch (e.NewState)
                {
                    // A repeated BeforeVisitState keeps the current stay and its id without
                    // logging.
                    case States.BeforeVisitState:
                        break;

                    case States.VisitState:
                        // Logging must precede clearing the field: the Track methods read the id
                        // through the null-forgiving operator and would throw
                        // NullReferenceException once it is null.
                        TrackVisitStarted();
                        waitingRoomTracking = null;
                        break;

                    default:
                        TrackLeaveWaitingRoom();
                        waitingRoomTracking = null;
                        break;
                }
            }
        }

        private void TrackEnterWaitingRoom()
        {
            usageLogging.Value.LogWaitingRoomEvent(
                waitingRoomTracking!.CorrelationId,
                waitingRoomStatus: Events.WaitingRoomStatus.Entered);
        }

        private void TrackLeaveWaitingRoom()
        {
            usageLogging.Value.LogWaitingRoomEvent(
                waitingRoomTracking!.CorrelationId,
                waitingRoomStatus: Events.WaitingRoomStatus.Left);
        }

        private void TrackVisitStarted()
        {
            usageLogging.Value.LogWaitingRoomEvent(
                waitingRoomTracking!.CorrelationId,
                waitingRoomStatus: Events.WaitingRoomStatus.VisitStarted);
        }

        private class WaitingRoomTracking
        {
            /// <summary>
            /// Generated once per instance and get-only, so every event of one stay shares this id.
            /// </summary>
            public Guid CorrelationId { get; } = Guid.NewGuid();
        }
    }
}
