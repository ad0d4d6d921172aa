/*
 * Builds the Connect, Detect and Disconnect menu and toolbar commands, plus remote-assistance
 * versions of Connect and Detect. Every command hands execution to the injected detect-connect
 * wrapper and combines the wrapper's own can-execute and availability checks with this module's
 * checks. Every can-execute check needs an idle current view and remote assistance that is not
 * blocking execution. Connect and Detect also need no switch process in progress, and Detect needs
 * a Connected or ConnectedNoise state and an inactive wireless detection view. Event handlers
 * update the cached state fields and call RefreshCommandState so the UI asks the checks again.
 */
using System;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.RemoteAssistance;
// using Galmeria.Phoenix.BusinessLogic.Instruments; // no part holds it; nothing of it is used
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Core.EventArgs;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DetectConnectCommands : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// Matched against view names in the activation and deactivation events to track whether
        /// the detection view is showing, which blocks Detect.
        /// </summary>
        private const string WirelessDetectionViewName = "WirelessDetectionView";
        /// <summary>
        /// Its Value is resolved in the constructor to subscribe to connection-state changes, so
        /// the wrapper is created together with this module.
        /// </summary>
        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly DetectConnect.Factory detectConnectFactory;
        /// <summary>
        /// Set from switch-process status events and cleared when instruments disconnect; while
        /// true, both the menu and remote-assistance versions of Connect and Detect cannot execute,
        /// and Disconnect is unaffected.
        /// </summary>
        private bool switchRequestFromNoahIsInProgress;
        private IDetectConnectCommand Connect { get; set; }
        private IDetectConnectCommand Detect { get; set; }
        private IDetectConnectCommand Disconnect { get; set; }
        private PhoenixCommand remoteAssistanceConnectCommand;
        private PhoenixCommand remoteAssistanceDetectCommand;
        /// <summary>
        /// Last state received from ConnectDetectStateChangedEvent; until the first event arrives
        /// it holds the enum's default value.
        /// </summary>
        private ConnectDetectState connectDetectState;
        private bool isDetectionViewActive;

        /// <summary>
        /// Passed to connect and disconnect; it is read again on each execution, so it names
        /// whichever session owns the medium connection at that moment.
        /// </summary>
        private string SessionId
        {
            get { return temporarySessionManager.Value.SessionThatOwnsMediumConnection; }
        }

        [ImportingConstructor]
        public DetectConnectCommands(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            DetectConnect.Factory detectConnectFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<DetectConnectCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.temporarySessionManager = temporarySessionManager;
            this.detectConnectFactory = detectConnectFactory;

            // Subscribed here rather than in Initialize, so it can fire before the commands exist;
            // RefreshCommandState checks the remote-assistance fields for null to cover that case.
            this.detectConnectCommandWrapper.Value.InstrumentConnectionStateChanged +=
                OnInstrumentConnectionStateChanged;
        }

        /// <summary>
        /// Subscriptions come before the commands are created; only the switch-process and
        /// instruments-disconnected handlers ask for delivery on the UI thread, and the others pass
        /// no thread option.
        /// </summary>
        public override void Initialize()
        {
            SubscribeToEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged);
            SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggestedEvent);
            SubscribeToEvent<IsActiveViewBusyChangedEvent>(OnIsActiveViewBusyChanged);
            SubscribeToEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged);
            SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
            SubscribeToEvent<NoahSwitchProcessStatusChangedEvent>(OnNoahSwitchProcessStatusChanged, EventThread.UIThread);
            SubscribeToEvent<InstrumentsDisconnectedEvent>(OnInstrumentsDisconnectedEvent,EventThread.UIThread);
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The UICommand takes execute, can-execute and is-available delegates, and Create then
            // wraps it into a detect-connect command.
            var detectConnectCommandPrototypeConnect =
                new UICommand(
                    () =>
                    {
                        detectConnectCommandWrapper.Value.ExecuteConnect(SessionId);
                    },
                    () =>
                    {
                        // All three checks must hold: the wrapper allows connect, the menu checks
                        // pass (idle view, instrument selected, remote assistance not blocking),
                        // and no switch is in progress.
                        return detectConnectCommandWrapper.Value.CanExecuteConnect() && CanExecuteConnectMenu() &&
                            !switchRequestFromNoahIsInProgress;
                    },
                    () => detectConnectCommandWrapper.Value.IsConnectAvailable() && IsAvailableConnectMenu());

            Connect = Create("MenuAndToolBar.Connect", detectConnectCommandPrototypeConnect);

            var detectConnectCommandPrototypeDetect =
                new UICommand(
                    () =>
                    {
                        detectConnectCommandWrapper.Value.ExecuteDetect();
                    },
                    () =>
                    {
                        return detectConnectCommandWrapper.Value.CanExecuteDetect() && CanExecuteDetectMenu() &&
                            !switchRequestFromNoahIsInProgress;
                    },
                    () => detectConnectCommandWrapper.Value.IsDetectAvailable() && IsAvailableDetectMenu());

            Detect = Create("MenuAndToolBar.Detect", detectConnectCommandPrototypeDetect);

            var detectConnectCommandPrototypeDisconnect =
                new UICommand(
                    () =>
                    {
                        detectConnectCommandWrapper.Value.ExecuteDisconnect(SessionId);
                    },
                    () =>
                    {
                        return detectConnectCommandWrapper.Value.CanExecuteDisconnect() &&
                               CanExecuteDisconnect();
                    },
                    () => detectConnectCommandWrapper.Value.IsDisconnectAvailable() && IsAvailableDisconnect());

            // Unlike Connect and Detect, Disconnect is created with isAwareOfCommunicationDevices
            // set to false, and it is not gated by the switch-in-progress flag.
            Disconnect = Create("MenuAndToolBar.Disconnect", detectConnectCommandPrototypeDisconnect,false);

            // Remote-assistance Connect uses the same can-execute and availability checks as the
            // menu Connect, but it runs the wrapper call through UiSynchronizationContext.Send at
            // normal dispatcher priority.
            remoteAssistanceConnectCommand = new PhoenixCommand(
                _ =>
                {
                    UiSynchronizationContext.Send(()=>detectConnectCommandWrapper.Value.ExecuteConnect(SessionId), DispatcherPriority.Normal);
                },
                _ =>
                    detectConnectCommandWrapper.Value.CanExecuteConnect() && CanExecuteConnectMenu() &&
                    !switchRequestFromNoahIsInProgress,
                _ => detectConnectCommandWrapper.Value.IsConnectAvailable() && IsAvailableConnectMenu())
            {
                Id = "RemoteAssistance.Connect"
            };

            remoteAssistanceDetectCommand = new PhoenixCommand(
                _ =>
                {
                    UiSynchronizationContext.Send(()=>detectConnectCommandWrapper.Value.ExecuteDetect(), DispatcherPriority.Normal);
                },
                _ =>
                    detectConnectCommandWrapper.Value.CanExecuteDetect() && CanExecuteDetectMenu() &&
                    !switchRequestFromNoahIsInProgress,
                _ => detectConnectCommandWrapper.Value.IsDetectAvailable() && IsAvailableDetectMenu())
            {
                Id = "RemoteAssistance.Detect"
            };

            // The two remote-assistance commands are plain PhoenixCommands registered directly,
            // without passing through Create.
            RegisterCommand(Connect);
            RegisterCommand(Detect);
            RegisterCommand(Disconnect);
            RegisterCommand(remoteAssistanceDetectCommand);
            RegisterCommand(remoteAssistanceConnectCommand);
        }

        private bool IsAvailableConnectMenu()
        {
            return IsAvailable("MenuAndToolBar.Connect");
        }

        private bool CanExecuteConnectMenu()
        {
            // Returns false early on the command manager's own check or a busy view, before the
            // instrument-selected condition is evaluated.
            if (!CanExecute("MenuAndToolBar.Connect") || IsCurrentViewBusy)
            {
                return false;
            }

            return EvaluateCondition("InstrumentSelected") && CanExecuteDetectConnectIfRemoteAssistanceVisitStarted();
        }

        private bool IsAvailableDetectMenu()
        {
            return IsAvailable("MenuAndToolBar.Detect");
        }

        private bool CanExecuteDetectMenu()
        {
            // Detect is also blocked while the wireless detection view is active.
            if (!CanExecute("MenuAndToolBar.Detect") || IsCurrentViewBusy || isDetectionViewActive)
            {
                return false;
            }

            // Example: after a ConnectDetectStateChangedEvent carrying Connected or
            // ConnectedNoise, Detect can become enabled; any other state keeps it disabled.
            var isDetectPossible = connectDetectState == ConnectDetectState.Connected ||
                                   connectDetectState == ConnectDetectState.ConnectedNoise;
            return isDetectPossible && CanExecuteDetectConnectIfRemoteAssistanceVisitStarted();
        }

        private bool IsAvailableDisconnect()
        {
            return IsAvailable("MenuAndToolBar.Disconnect");
        }

        /// <summary>
        /// Unlike Connect, Disconnect does not require the InstrumentSelected condition.
        /// </summary>
        private bool CanExecuteDisconnect()
        {
            return CanExecute("MenuAndToolBar.Disconnect") && !IsCurrentViewBusy
                                                                   && CanExecuteDetectConnectIfRemoteAssistanceVisitStarted();
        }

        private void OnInstrumentConnectionStateChanged(object sender, InstrumentConnectionStateChangedEventArgs e)
        {
            RefreshCommandState();
        }

        private void OnRemoteAssistanceBlockingExecutionChanged(RemoteAssistanceBlockingExecutionChangedEvent e)
        {
            RefreshCommandState();
        }

        private void OnToolBarCommandsRequerySuggestedEvent(ToolBarCommandsRequerySuggestedEvent e)
        {
            RefreshCommandState();
        }

        private void OnIsActiveViewBusyChanged(IsActiveViewBusyChangedEvent obj)
        {
            RefreshCommandState();
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            // The state is stored before the refresh, so the checks asked again already see the
            // new state.
            connectDetectState = e.NewState;
            RefreshCommandState();
        }

        private void OnAfterNewViewActivated(AfterNewViewActivated e)
        {
            // Only the wireless detection view matters here; activation of any other view is
            // ignored.
            if (e.ViewName == WirelessDetectionViewName)
            {
                isDetectionViewActive = true;
                RefreshCommandState();
            }
        }

        private void OnViewDeactivatedEvent(ViewDeactivatedEvent e)
        {
            if (e.ViewName == WirelessDetectionViewName)
            {
                isDetectionViewActive = false;
                RefreshCommandState();
            }
        }

        private void OnNoahSwitchProcessStatusChanged(NoahSwitchProcessStatusChangedEvent e)
        {
            // Only the flag is updated here, with no refresh, so the commands' enabled state
            // changes at the next event that calls RefreshCommandState.
            switchRequestFromNoahIsInProgress = e.IsSwitchInProgress();
        }

        private void OnInstrumentsDisconnectedEvent(InstrumentsDisconnectedEvent e)
        {
            // Clears the flag whatever the last switch status was, so Connect and Detect can be
            // enabled again after instruments disconnect.
            switchRequestFromNoahIsInProgress = false;
        }

        /// <summary>
        /// RefreshCommands is the base-class refresh; the two remote-assistance commands also get
        /// CanExecuteChanged raised directly, and the null checks cover calls made before
        /// Initialize has created them.
        /// </summary>
        private void RefreshCommandState()
        {
            RefreshCommands();
            remoteAssistanceDetectCommand?.RaiseCanExecuteChanged();
            remoteAssistanceConnectCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Creates the base command from the prototype, wraps it through the injected factory with
        /// the device-awareness flag, fills its properties for the id, and initializes the wrapper
        /// before returning it for registration.
        /// </summary>
        private IDetectConnectCommand Create(string id, IPhoenixCommand prototype, bool isAwareOfCommunicationDevices = true)
        {
            var command = CreateCommand(id, prototype);
            var detectConnect = detectConnectFactory.Invoke(command, isAwareOfCommunicationDevices);
            FillCommandProperties(detectConnect, id);
            detectConnect.Initialize();
            return detectConnect;
        }

        /// <summary>
        /// True when remote assistance is not blocking execution; all three menu can-execute checks
        /// use it.
        /// </summary>
        private bool CanExecuteDetectConnectIfRemoteAssistanceVisitStarted()
        {
            return !remoteAssistanceStatus.Value.IsBlockingExecution;
        }
    }
}
