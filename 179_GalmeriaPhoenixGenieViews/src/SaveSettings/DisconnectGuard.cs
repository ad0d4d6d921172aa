using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    /// <summary>
    /// Class that basically will wait for a ConnectionLost event until the guard Disconnect function is invoked.
    /// This is a safety measure when disconnecting in Compare mode and therefore possibly should only be
    /// used in Compare mode (or in some other wizard where Step Change Revert is banned).
    /// When this object's Disconnect() is invoked with Revert = true, it will invoke the call to
    /// BusinessTierFacade.DisconnectWithRevert and block Office/MultiNet to proceed.
    /// If a ConnectionLost is detected before this, handling of that event will be performed as usual but without 
    /// caring about the beginning of a disconnection and thus will not allow say MultiNet to proceed.
    /// In this way we avoid the thread hangs that happens when TriggerStepChangeRevert is being executed after says
    /// a MultiNet flush (because HI has already been disconnected).
    /// </summary>
    internal class DisconnectGuard
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="connectManager">Connect manager in BL</param>
        /// <param name="fittingSupport">Current Fitting Session being handled by the user</param>
        /// <param name="eventAggregator">To be able to subscribe to ConnectionStatusChangedEvent</param>
        /// <param name="officeIntegrationModule">To be able to tell MultiNet/Office how to proceed (in combination with eventAggregator)</param>
        public DisconnectGuard(Lazy<IEventAggregator> eventAggregator, Lazy<IConnectManager> connectManager, Lazy<IFittingSupport> fittingSupport, Lazy<IOfficeIntegrationModule> officeIntegrationModule)
        {
            this.eventAggregator = eventAggregator;
            this.officeIntegrationModule = officeIntegrationModule;
            this.connectManager = connectManager;
            this.fittingSupport = fittingSupport;
        }

        /// <summary>
        /// Start monitoring (by subscribing to ConnectionStatusChangedEvent) Connection Lost conditions.
        /// </summary>
        public void StartMonitoringConnectionLost()
        {
            this.Logger().Debug("StartMonitoringConnectionLost invoked.");
            this.handleConnectionLostAtOnce = false;
            this.connectionLostDetected = false;
            Sideable<ConnectInfo> ci = connectManager.Value.GetConnectInfo(fittingSupport.Value.SessionId);
            // The connected state is captured once here. A later ConnectionLost counts only for a
            // side that was Ready or Performing at this point.
            this.wasConnected.Left = WasConnected(ci, StrictSide.Left);
            this.wasConnected.Right = WasConnected(ci, StrictSide.Right);
            // If no side is connected, nothing is subscribed. Disconnect then finds the
            // instruments disconnected too and reports success straight away.
            if (!this.wasConnected.Left && !this.wasConnected.Right)
            {
                this.Logger().Debug("StartMonitoringConnectionLost: instruments not connected - no need to start monitoring.");
                return;
            }

            this.Logger().Debug("StartMonitoringConnectionLost: starting monitoring...");
            // Unsubscribing first keeps repeated calls from registering the handler twice.
            // Otherwise one status change would be handled twice.
            eventAggregator.Value.Unsubscribe<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
            eventAggregator.Value.Subscribe<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
        }

        /// <summary>
        /// Invokes IConnectionManagerBase.Disconnect or IConnectionManageBase.DisconnectWithRevert. 
        /// This function will also block Office/MultiNet (if revert is being used) or the normal backup prompt.
        /// </summary>
        /// <param name="revert">If revert being used or just normal Disconnect</param>
        /// <param name="quit">Quit as the reason of current Disconnect.</param>
        /// <param name="switchClient">Switching patient as the reason of current Disconnect.</param>
        /// <param name="flushData">Flush data as the reason of current Disconnect.</param>
        /// <param name="followupAction">Lambda to execute after the BL Disconnect call.</param>
        public void Disconnect(bool revert, bool quit, bool switchClient, bool flushData, bool batteryProtectionMode, Action<bool> followupAction)
        {
            this.disconnectFollowUpAction = followupAction;
            if (!this.connectionLostDetected)
            {
                Sideable<ConnectInfo> ci = connectManager.Value.GetConnectInfo(fittingSupport.Value.SessionId);
                if (!WasConnected(ci, StrictSide.Left) && !WasConnected(ci, StrictSide.Right))
                {
                    this.Logger().Debug("Instruments not connected. No need to Disconnect.");
                    // When no instrument is connected, the follow-up action gets true at once, and
                    // no BL call or event wait follows.
                    this.disconnectFollowUpAction.Invoke(true);
                    return;
                }

                // This re-checks connectionLostDetected under the lock. A ConnectionLost event
                // that arrives between the first check and here is then not treated as the reply
                // to this disconnect. That event's handler returns early and leaves the lost state
                // for the check below.
                lock (connectionLostSyncObject)
                {
                    if (!this.connectionLostDetected)
                    {
                        this.Logger().Debug("Setting handleConnectionLostAtOnce to true.");
                        this.handleConnectionLostAtOnce = true;
                    }
                }
            }

            // This path is taken only when a loss was seen before the disconnect started. In that
            // case the BL disconnect is skipped entirely, and the pending quit or switch is
            // cancelled instead.
            if (this.connectionLostDetected && !this.handleConnectionLostAtOnce)
            {
                StopMonitoringConnectionLost();
                HandleConnectionLost();
                return;
            }

            this.Logger().Debug($"Disconnecting HI(s)...");
            // These flags are cached before the BL call, because the BL resets its own flags
            // before the disconnect completes. HandleConnectionLost needs them later to cancel the
            // right pending action.
            this.isSwitchClient = switchClient;
            this.isQuit = quit;
            if (revert)
            {
                // Revert and normal disconnect are exclusive. flushData and batteryProtectionMode
                // only apply to the normal disconnect.
                connectManager.Value.DisconnectWithRevert(fittingSupport.Value.SessionId);
                return;
            }

            connectManager.Value.Disconnect(fittingSupport.Value.SessionId, flushData, batteryProtectionMode, true);
        }

        /// <summary>
        /// Check if a Connection Lost condition has been detected and if so proceed accordingly.
        /// This function should be invoked immediately after the caller code detects that the 
        /// BL disconnect call (Disconnect or DisconnectWithRevert) has successfully returned.
        /// </summary>
        /// <returns>If a Connection Lost was detected.</returns>
        public bool CheckIfConnectionLostDetected()
        {
            // This handles a loss that arrived while handling was not armed, so it was only
            // recorded. The caller should call this right after the BL disconnect call returns.
            if (this.connectionLostDetected)
            {
                StopMonitoringConnectionLost();
                HandleConnectionLost();
                return true;
            }

            return false;
        }

        private static bool WasConnected(Sideable<ConnectInfo> connectInfo, StrictSide side)
        {
            // Only Ready and Performing count as connected. A missing side, where Value returns
            // null, counts as not connected.
            return connectInfo.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.Ready ||
                   connectInfo.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.Performing;
        }

        private void StopMonitoringConnectionLost()
        {
            this.Logger().Debug("Stopping monitoring of Connection Lost...");
            eventAggregator.Value.Unsubscribe<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
        }

        private void HandleConnectionLost()
        {
            // The quit and switch replies are sent only for the reason cached by the last
            // Disconnect. ClosingSessionFinishedEvent with Disconnected is always published.
            GuardUtils.CancelDisconnect(this.eventAggregator, this.officeIntegrationModule, this.isQuit, this.isSwitchClient);
            // The null check covers a loss handled through CheckIfConnectionLostDetected before
            // any Disconnect set the action.
            this.disconnectFollowUpAction?.Invoke(false);
        }

        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            using (LoggingExtensions.Logger<DisconnectGuard>().CreatePerformanceSensor("EventHandler", $"{nameof(ConnectionStatusChangedEvent)}+{nameof(DisconnectGuard)}"))
            {
                // Connection Lost detection:
                if ((this.wasConnected.Left && e.ConnectionInfo.Left.IsInStatus(InstrumentConnectionStatus.ConnectionLost)) ||
                    (this.wasConnected.Right && e.ConnectionInfo.Right.IsInStatus(InstrumentConnectionStatus.ConnectionLost)))
                {
                    this.Logger().Debug($"Connection Lost detected.");
                    this.connectionLostDetected = true;
                }

                // Until Disconnect arms handleConnectionLostAtOnce, events only record the loss.
                // Handling is deferred to Disconnect or CheckIfConnectionLostDetected.
                lock (connectionLostSyncObject)
                {
                    if (!this.handleConnectionLostAtOnce)
                    {
                        this.Logger().Debug($"Handling Connection Lost delayed.");
                        return;
                    }
                }

                // With handling armed, the disconnect counts as finished when every side is
                // NotPresent or ConnectionLost. A loss on a side that was connected earlier also
                // counts. Other status changes leave monitoring running.
                if (e.ConnectionInfo.AsEnumerable().All(s => s.IsInStatus(InstrumentConnectionStatus.NotPresent) || s.IsInStatus(InstrumentConnectionStatus.ConnectionLost)) || this.connectionLostDetected)
                {
                    // Disarming before unsubscribing keeps a late event from running the follow-up
                    // action a second time.
                    this.handleConnectionLostAtOnce = false;

                    // Only supposed to wait for one disconnection-event.
                    StopMonitoringConnectionLost();

                    if (this.connectionLostDetected)
                    {
                        HandleConnectionLost();
                        return;
                    }

                    // This reports a normal completion. It is reached only when both sides went
                    // away without a ConnectionLost on a side that was connected.
                    this.disconnectFollowUpAction.Invoke(true);
                }
            }
        }

        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeIntegrationModule> officeIntegrationModule;
        private bool connectionLostDetected;
        private bool handleConnectionLostAtOnce;
        private Action<bool> disconnectFollowUpAction;
        /// <summary>
        /// The lock object is static, so every DisconnectGuard instance shares it, and guards
        /// serialize against each other as well as against their own event handler.
        /// </summary>
        private static readonly object connectionLostSyncObject = new object();
        private Sideable<bool> wasConnected = new Sideable<bool>();

        /// <summary>
        /// We need to cache these as the BL disconnect logic sets it to false before the disconnect actually happens.
        /// </summary>
        protected internal bool isQuit;

        /// <summary>
        /// We need to cache these as the BL disconnect logic sets it to false before the disconnect actually happens.
        /// </summary>
        protected internal bool isSwitchClient;
    }

    internal static class GuardUtils
    {
        public static void CancelDisconnect(Lazy<IEventAggregator> eventAggregator, Lazy<IOfficeIntegrationModule> officeIntegrationModule, bool isQuit, bool isSwitchClient)
        {
            // Be friendly with the SaveSettings flow and make it go to the portal instead of working with the Select Patient wizard.
            if (isQuit)
            {
                officeIntegrationModule.Value.ReplyShouldDisconnect(shouldDisconnect: false);
            }

            if (isSwitchClient)
            {
                officeIntegrationModule.Value.ReplyShouldSwitchPatient(shouldSwitch: false);
            }

            eventAggregator.Value.Publish(new ClosingSessionFinishedEvent { Result = ClosingSessionFinishedResult.Disconnected });
        }
    }
}
