/*
 * Backs a detect button whose command opens the detection window, gated by the connection and
 * remote-assistance state. With no instrument connected, a click opens the window at once. With
 * one connected, the user must get through two confirmations; a disconnect is then started, and a
 * flag defers the window until a ConnectionStatusChangedEvent reports no connected side. Once the
 * window is opened, the command stays disabled until the next AfterNewViewActivated event. The
 * command is built in AddCommands and cleaned up after closing, and event subscriptions are added
 * in Initialize and removed in UnsubscribeFromEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

namespace Galmeria.Phoenix.GenieViews.DetectButton
{
    [ZENTATRAObsolete]
    [Export(typeof(DetectButtonViewModelOld))]
    public class DetectButtonViewModelOld : PhoenixViewModelBase
    {
        /// <summary>
        /// Each service is held as Lazy&lt;T&gt;, so it is created only on the first read of its
        /// Value.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevices;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager> fittingSessionManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly DetectConnect.Factory detectConnectFactory;

        [ImportingConstructor]
        public DetectButtonViewModelOld(
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ICommunicationDevicesProvider> communicationDevices,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IConfirmationService> confirmationService,
            Lazy<Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager> fittingSessionManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            [Instance("NonBlinkingDetectConnectOneWindowActivator")] Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator,
            IViewModelSupport viewModelSupport,
            DetectConnect.Factory detectConnectFactory,
            Lazy<IConnectManager> connectManager)
            : base(viewModelSupport)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.communicationDevices = communicationDevices;
            this.usageLogger = usageLogger;
            this.confirmationService = confirmationService;
            this.fittingSessionManager = fittingSessionManager;
            this.temporarySessionManager = temporarySessionManager;
            this.detectConnectFactory = detectConnectFactory;
            this.detectConnectOneWindowActivator = detectConnectOneWindowActivator;
            this.connectManager = connectManager;
        }

        public IDetectConnectCommand DetectCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Set when the detection window is opened and cleared by the next AfterNewViewActivated
        /// event. While it is true, CanLaunchDetection returns false, so a second launch cannot
        /// start.
        /// </summary>
        private bool BlockCommandCanExecute { get; set; }

        /// <summary>
        /// True only between starting a disconnect for the user and the status event that shows no
        /// connected side. OnConnectionStatusChanged reads it to open the detection window late.
        /// </summary>
        private bool IfDelayingDetectUntilDisconnectionFinished { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            this.SubscribeToEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged);
            this.SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
        }

        /// <summary>
        /// One-shot handler: it is subscribed in ShowDetectionDialog and unsubscribed here, so only
        /// the first view activation after opening re-enables the command.
        /// </summary>
        private void OnAfterNewViewActivated(AfterNewViewActivated obj)
        {
            BlockCommandCanExecute = false;
            UnsubscribeFromEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
        }

        /// <summary>
        /// Removes the two subscriptions made in Initialize. The AfterNewViewActivated subscription
        /// is removed by its own handler instead.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged);
            UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            DetectCommand?.Cleanup();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            InitializeDetectCommand();
        }

        /// <summary>
        /// CanLaunchDetection reads IsBlockingExecution, so the command is refreshed whenever that
        /// state changes.
        /// </summary>
        private void OnRemoteAssistanceBlockingExecutionChanged(RemoteAssistanceBlockingExecutionChangedEvent obj)
        {
            DetectCommand.Refresh();
        }

        private void InitializeDetectCommand()
        {
            // Execute runs the confirm-and-disconnect flow, can-execute is CanLaunchDetection, and
            // availability is always true.
            var detectCommand = new UICommand(
                DisconnectIfNotConnectedOrConfirmedByUser,
                CanLaunchDetection,
                IsDetectionAvailable)
            {
                Id = "OpenDetectionDialog"
            };

            // The factory's wrapper, not the UICommand itself, becomes DetectCommand. Label and
            // tooltip delegates are attached before it is initialized.
            DetectCommand = detectConnectFactory.Invoke(detectCommand, true);
            DetectCommand.SetResourceDelegates(GetDetectCommandLabel, GetDetectCommandToolTip);          
            DetectCommand.Initialize();
        }

        private static bool IsDetectionAvailable()
        {
            return true;
        }

        private bool CanLaunchDetection()
        {
            // An active temporary session with a medium connection disables the command before any
            // other check. Otherwise, remote assistance must not be blocking and no launch may be
            // pending.
            if (temporarySessionManager.Value.ActiveTemporarySessions.Any(c => c.HasMediumConnection))
            {
                return false;
            }

            return CanExecuteDetectIfRemoteAssistanceVisitStarted() && !BlockCommandCanExecute;
        }

        private bool CanExecuteDetectIfRemoteAssistanceVisitStarted()
        {
            return !remoteAssistanceStatus.Value.IsBlockingExecution;
        }
        
        private void ShowDetectionDialog()
        {
            // The subscription and the block flag are set before Activate, so the command is
            // already disabled while the window opens.
            SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
            BlockCommandCanExecute = true;
            usageLogger.Value.LogCommandDetectInvoked();

            detectConnectOneWindowActivator.Value.Activate(new DetectConnectInitParams(DetectConnectInitMode.Detection, null));
        }

        /// <summary>
        /// Returns true when there is no ConfirmUpload command or it cannot run now. Otherwise it
        /// runs that command with a title key, a message key and Informational severity, and
        /// returns false, so this click stops short of detection.
        /// </summary>
        private bool ConfirmIsOkToProceedWithUnuploadedChanges()
        {
            var confirmUploadCommand = GetCommand("ConfirmUpload");

            if (confirmUploadCommand == null || !confirmUploadCommand.CanExecute(null))
            {
                return true;
            }

            confirmUploadCommand.Execute((
                "String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Title",
                "String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Message",
                Severity.Informational));

            return false;
        }

        private bool ConfirmIsOkToDisconnect()
        {
            bool result = false;

            // result becomes true only if the Ok action has run by the time RequestConfirmation
            // returns. Cancel maps to a null action, so it leaves result false.
            var actions = new Dictionary<string, Action>
            {
                ["Ok"] = () => { result = true; },
                ["Cancel"] = null

            };

            confirmationService.Value
                .RequestConfirmation(
                    actions,
                    "String.DetectButton.DetectWhenConnectedConfirmation.Header",
                    "String.DetectButton.DetectWhenConnectedConfirmation.Content");

            return result;
        }

        /// <summary>
        /// Only Connected and InSitu count as connected. Example: Left Connected with Right
        /// Disconnected gives false; both sides Disconnected, or all sides null, gives true.
        /// </summary>
        private bool IfConnectionStatusIndicatesNoConnectionAtAllSides(ConnectionStatusChangedEvent e)
        {
            if (e.ConnectionInfo.AreAllSidesNull())
            {
                return true;
            }

            if (e.ConnectionInfo.Any(x => x.ConnectionStatus == InstrumentConnectionStatus.Connected
                                       || x.ConnectionStatus == InstrumentConnectionStatus.InSitu))
            {
                return false;
            }

            return true;
        }

        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            // Acts only while a deferred detect is pending. The flag is cleared before the dialog
            // is shown, so a later status event does not open it twice.
            if (IfDelayingDetectUntilDisconnectionFinished && IfConnectionStatusIndicatesNoConnectionAtAllSides(e))
            {
                IfDelayingDetectUntilDisconnectionFinished = false;
                ShowDetectionDialog();
            }
        }

        private bool IsAnyInstrumentConnected()
        {
            // Reads the summary of the active fitting session; either side being true counts as
            // connected.
            Sideable<bool> IsConnected = fittingSessionManager.Value.GetSessionSummary(ActiveFittingSessionId).IsConnected;
            return IsConnected.Right || IsConnected.Left;
        }

        private void ExecuteIfNotConnectedOrConfirmedByUser(Action action)
        {
            if (IsAnyInstrumentConnected())
            {
                // Because of ||, the disconnect confirmation is never asked when the
                // unuploaded-changes check fails. Either refusal clears any pending deferred
                // detect.
                if (!ConfirmIsOkToProceedWithUnuploadedChanges() || !ConfirmIsOkToDisconnect())
                {
                    IfDelayingDetectUntilDisconnectionFinished = false;
                    return;
                }

                // The action is not run here. The detect waits for OnConnectionStatusChanged,
                // which calls ShowDetectionDialog directly rather than the action passed in.
                IfDelayingDetectUntilDisconnectionFinished = true;
                connectManager.Value.Disconnect(ActiveFittingSessionId, false, false, false);
                return;
            }

            IfDelayingDetectUntilDisconnectionFinished = false;

            action.Invoke();
        }

        private void DisconnectIfNotConnectedOrConfirmedByUser()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnDetectClicked();
            ExecuteIfNotConnectedOrConfirmedByUser(ShowDetectionDialog);
        }

        private string GetDetectCommandToolTip()
        {       
            CommunicationMediumData communicationMedia = communicationDevices.Value.SelectedCommunicationDevice;

            var detectCommandtooltip = PhoenixStringExtension.GetString("String.DetectButton.Tooltip.Format(Medium)");

            // With no device selected, the medium is "Default", wireless is false and the
            // user-defined name is null.
            var medium = communicationMedia != null ? communicationMedia.Medium.ToString() : "Default";
            var mediumToBeDisplayed = communicationDevices.Value.GetMediumLabelString(medium, communicationMedia != null && communicationMedia.IsWireless, communicationMedia?.UserDefinedName);

            // The resource string is the format and the medium label is its only argument,
            // formatted with the invariant culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                detectCommandtooltip, mediumToBeDisplayed);
        }

        private static string GetDetectCommandLabel()
        {
            return PhoenixStringExtension.GetString("String.DetectButton.Header");
        }
    }
}
