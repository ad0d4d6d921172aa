/*
 * Feeds instrument connection, selection and disconnection events into the hearing instruments
 * programming state manager while remote assistance is on. Each handler first checks IsOff and
 * returns early when it is set. After connection changes it sends the selected instrument details
 * to the remote side, but only once a visit has started. Switching remote assistance off clears
 * the manager. Switching it on rebuilds the state from the current session's connect info. A smart
 * speaker module change sets a one-shot flag that suppresses the next disconnecting event.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class InstrumentsProgrammingStateModule : Module
    {
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IHearingInstrumentsProgrammingStateManager> instrumentsProgramingStateManager;
        private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;

        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;

        /// <summary>
        /// Set by a smart speaker module change and cleared by the next DisconnectingStartedEvent,
        /// so exactly one such event is skipped.
        /// </summary>
        private bool shouldIgnoreDisconnectingEvent;

        [ImportingConstructor]
        public InstrumentsProgrammingStateModule(Lazy<IConnectManager> connectManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IHearingInstrumentsProgrammingStateManager> instrumentsProgramingStateManager,
            Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.connectManager = connectManager;
            this.fittingSupport = fittingSupport;
            this.instrumentsProgramingStateManager = instrumentsProgramingStateManager;
            this.remoteAssistanceManager = remoteAssistanceManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
        }

        private IHearingInstrumentsProgrammingStateManager ProgrammingStateManager => instrumentsProgramingStateManager.Value;

        /// <summary>
        /// Read on every event, so the gating follows the current remote assistance status instead
        /// of one cached at subscription.
        /// </summary>
        private bool ShouldIgnoreInstrumentStatusEvents => remoteAssistanceStatus.Value.IsOff;

        public override void Initialize()
        {
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged, EventThread.Posted);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompleted, EventThread.Posted);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged, EventThread.Posted);
            SubscribeToEvent<SelectionChangedEvent>(OnInstrumentSelectionChanged, EventThread.Posted);
            SubscribeToEvent<DisconnectingStartedEvent>(OnDisconnectingStarted, EventThread.Posted);
            SubscribeToEvent<RemoteAssistance.ConnectionStatus.RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChangedEvent, EventThread.Posted);

            // Subscribed through its own handler rather than SubscribeToEvent.
            smartSpeakerModuleEventHandler.Value.Subscribe(OnSmartSpeakerModuleChanged);
        }

        private void OnSmartSpeakerModuleChanged(SmartSpeakerModuleChangedEvent e)
        {
            shouldIgnoreDisconnectingEvent = true;
        }

        /// <summary>
        /// Passes the event's own connection info and session id straight to the manager, then
        /// reports the resulting state.
        /// </summary>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (ShouldIgnoreInstrumentStatusEvents)
            {
                return;
            }

            ProgrammingStateManager.OnConnectionStatusChanged(e.ConnectionInfo, e.FittingSessionId);
            SendSelectedInstrumentsDetails();
        }
        
        private void OnConnectCompleted(ConnectCompletedEvent e)
        {
            if (ShouldIgnoreInstrumentStatusEvents)
            {
                return;
            }

            // Connect info is fetched fresh for the event's session. The manager is told the
            // connect completed before the status update, and only then are details sent.
            var connectInfo = connectManager.Value.GetConnectInfo(e.FittingSessionId);
            ProgrammingStateManager.OnConnectCompleted();
            ProgrammingStateManager.OnConnectionStatusChanged(connectInfo, e.FittingSessionId);

            SendSelectedInstrumentsDetails();
        }

        private void OnDisconnectingStarted(DisconnectingStartedEvent e)
        {
            // The flag is cleared on both skip paths, so an event ignored because remote
            // assistance is off also uses up a pending smart speaker suppression.
            if (ShouldIgnoreInstrumentStatusEvents || shouldIgnoreDisconnectingEvent)
            {
                shouldIgnoreDisconnectingEvent = false;
                return;
            }

            // The status is updated before the manager enters the disconnecting state. The remote
            // side is then notified using the current fitting support session id, not the event's
            // id.
            ProgrammingStateManager.OnConnectionStatusChanged(e.ConnectionInfo, e.FittingSessionId);
            ProgrammingStateManager.OnDisconnectingStarted();
            remoteAssistanceManager.Value.SendDisconnectingStarted(fittingSupport.Value.SessionId);
        }

        private void OnInstrumentSelectionChanged(SelectionChangedEvent e)
        {
            // Selection changes from other fitting sessions are ignored; only the current fitting
            // support session updates the manager.
            if (ShouldIgnoreInstrumentStatusEvents || e.FittingSessionId != this.fittingSupport.Value.SessionId)
            {
                return;
            }

            var connectInfo = this.connectManager.Value.GetConnectInfo(this.fittingSupport.Value.SessionId);
            ProgrammingStateManager.OnSelectionChanged(connectInfo, this.fittingSupport.Value.SessionId);
        }

        private void OnRemoteAssistanceIsConnectionOkChangedEvent(RemoteAssistance.ConnectionStatus.RemoteAssistanceIsConnectionOkChangedEvent e)
        {
            if (ShouldIgnoreInstrumentStatusEvents)
            {
                return;
            }

            // Forwards the event unchanged; the change in combined connection state comes from the
            // connection status module.
            instrumentsProgramingStateManager.Value.OnRemoteAssistanceIsConnectionOkChangedEvent(e); 
        }

        /// <summary>
        /// Not gated by IsOff, because this event is what turns gating on and off. Turning on
        /// replays the current selection so the manager does not start empty.
        /// </summary>
        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            if (e.IsRemoteAssistanceOff)
            {
                ProgrammingStateManager.Clear();
                return;
            }

            var connectInfo = connectManager.Value.GetConnectInfo(fittingSupport.Value.SessionId);
            ProgrammingStateManager.OnSelectionChanged(connectInfo, fittingSupport.Value.SessionId);
        }

        private void SendSelectedInstrumentsDetails()
        {
            // Before a visit starts nothing is sent; the manager state is still updated by the
            // callers.
            if (!remoteAssistanceStatus.Value.IsVisitStarted)
            {
                return;
            }

            remoteAssistanceManager.Value.SendSelectedInstrumentsDetails(fittingSupport.Value.SessionId, ProgrammingStateManager.HearingInstrumentProgrammingState);
        }
    }
}
