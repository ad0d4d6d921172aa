namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Galmeria.Phoenix.ApplicationService.LoggingService;

    using IOfficeEventHandler = Galmeria.Phoenix.Application.ApplicationCore.IOfficeEventHandler;
    using IOfficeSystemManager = Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemManager;
    using ILogging = Galmeria.Phoenix.ApplicationService.LoggingService.ILogging;
    using ILoggable = Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable;

    /// <summary>
    /// Module that will handle the generic task of communicating with Noah.
    /// </summary>
    public abstract partial class OfficeIntegrationModuleBase : Module, IOfficeIntegrationModule, IOfficeEventHandler, ILoggable {
        /// <summary>
        /// Published as a system event string suffixed with the current client switch status, for
        /// example "ClientSwitchFinishedEvent.Canceled".
        /// </summary>
        private const string SwitchClientProcessStatusEventName = "ClientSwitchFinishedEvent";

        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IConfirmationService> confirmationService;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<BusinessLogic.Office.IOfficeErrorManager> officeErrorManager;
        private readonly IActiveViewProvider activeViewProvider;
        private readonly Lazy<IBringApplicationToFront> bringApplicationToFront;
        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IViewController> viewController;

        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IPhoenixCommand> toEndCommand;
        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IPhoenixCommand> toSwitchClientCommand;

        private readonly Lazy<IUsageLoggingCommon> usageLogger;

        /// <summary>
        /// Exactly one handler must accept each office error, because the error handler uses Single
        /// and throws when none or several match.
        /// </summary>
        private IEnumerable<IOfficeErrorHandler> officeErrorHandlers;
        private SwitchClientProcessStatus switchClientProcessStatus;
        private SwitchModuleProcessStatus switchModuleProcessStatus;
        private bool isConnectDetecting;
        /// <summary>
        /// Set by user flow transitions whose state name contains "EndGroup"; while it is true,
        /// every switch or disconnect request is refused at once.
        /// </summary>
        private bool applicationIsInSaveAndQuitState;

        /// <summary>Gets or sets the status of the client switch process.</summary>
        protected SwitchClientProcessStatus SwitchClientProcessStatus {
            // The setter notifies only on a real change, so assigning the same status twice
            // publishes one status event, not two.
            get => this.switchClientProcessStatus;
            set {
                if (value != this.switchClientProcessStatus) {
                    this.switchClientProcessStatus = value;
                    this.NotifyStateChange();
                }
            }
        }

        private SwitchModuleProcessStatus SwitchModuleProcessStatus {
            get => this.switchModuleProcessStatus;
            set {
                if (value != this.switchModuleProcessStatus) {
                    this.switchModuleProcessStatus = value;
                    this.NotifyStateChange();
                }
            }
        }

#if WINDOWS
        private bool IsActiveViewDialog => this.activeViewProvider.ActiveView is PhoenixDialogBase;
#else
        // The plain build holds no WPF views: no active view is a dialog.
        private bool IsActiveViewDialog => false;
#endif

        private bool IsAnyPopupActive => this.viewController.Value.IsAnyPopupActive();

        private bool IsActiveViewBusy => this.viewController.Value.IsActiveViewBusy();

        #region ILoggable implementation

        /// <inheritdoc />
        public ILogging Logging { get; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeIntegrationModuleBase" /> class.
        /// </summary>
        protected OfficeIntegrationModuleBase(
            IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<Galmeria.Phoenix.Application.ApplicationCore.IConfirmationService> confirmationService,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<BusinessLogic.Office.IOfficeErrorManager> officeErrorManager,
            IActiveViewProvider activeViewProvider,
            Lazy<IBringApplicationToFront> bringApplicationToFront,
            Lazy<Galmeria.Phoenix.Application.ApplicationCore.IViewController> viewController,
            IEnumerable<IOfficeErrorHandler> officeErrorHandlers,
            Lazy<IUsageLoggingCommon> usageLogger,
            ILogging logging = null
            ) : base(moduleSupport)
        {
            this.fittingSupport = fittingSupport;
            this.confirmationService = confirmationService;
            this.officeSystemManager = officeSystemManager;
            this.officeErrorManager = officeErrorManager;
            this.activeViewProvider = activeViewProvider;
            this.viewController = viewController;
            this.officeErrorHandlers = officeErrorHandlers;
            this.usageLogger = usageLogger;

            this.bringApplicationToFront = bringApplicationToFront;

            // Resolved lazily because GetCommand may only be called once the module's commands
            // exist, not during construction.
            this.toEndCommand = new Lazy<Application.ApplicationCore.IPhoenixCommand>(() => this.GetCommand("To_End"));
            this.toSwitchClientCommand = new Lazy<Application.ApplicationCore.IPhoenixCommand>(() => this.GetCommand("To_SwitchClient"));

            this.Logging = logging;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            this.SubscribeToEvent<Application.ApplicationCore.UserFlowStateTransitionEvent>(this.OnUserFlowStateTransition);
            this.SubscribeToEvent<Application.BusinessTierFacade.NotifyNavigationFlowStartedEvent>(this.OnNotifyNavigationFlowStarted);
            this.SubscribeToEvent<Application.BusinessTierFacade.NotifyNavigationFlowFinishedEvent>(this.OnNotifyNavigationFlowFinished);
            this.SubscribeToEvent<ConnectDetectStateChangedEvent>(this.OnConnectDetectStateChanged);
            this.SubscribeToEvent<Application.BusinessTierFacade.OfficeErrorOccuredEvent>(this.OnOfficeErrorOccured);

            // The registered condition is true only while the client switch status is Canceled,
            // which lets flow logic branch on a refused switch.
            this.RegisterCondition(SwitchClientProcessStatus.Canceled.FullName(), o => {
                bool isCanceled = this.SwitchClientProcessStatus == SwitchClientProcessStatus.Canceled;
                this.Log().Debug($"Evaluating {SwitchClientProcessStatus.Canceled.FullName()} condition; it is {isCanceled}");
                return isCanceled;

            });

            this.RegisterCommand(new PhoenixCommand(_ => this.ReplyShouldSwitchPatient(true), _ => true) { Id = "ConfirmSwitchClient" });
            this.RegisterCommand(new PhoenixCommand(_ => this.ReplyShouldSwitchPatient(false), _ => true) { Id = "BlockClientSwitch" });
        }

        private void OnOfficeErrorOccured(Application.BusinessTierFacade.OfficeErrorOccuredEvent e) {
            this.usageLogger.Value.OfficeErrorOccured(e.Error.ToString(), e.Source);

            // Usage is logged before dispatch, so the error is recorded even when handler lookup
            // throws.
            this.officeErrorHandlers.Single(h => h.CanHandle(e.Error)).Execute(e.Error, e.ConnectionKey, e.CanRecover, e.RetryId, e.Source);
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e) {
            // Only the first Connecting or Detecting state locks the office; the flag stops
            // repeated lock events while detection continues.
            if (!this.isConnectDetecting && (e.NewState == ConnectDetectState.Connecting || e.NewState == ConnectDetectState.Detecting)) {
                this.isConnectDetecting = true;
                this.PublishEvent(new Galmeria.Phoenix.Application.BusinessTierFacade.NoahOfficeLockableEvent() { FittingSessionId = this.fittingSupport.Value.SessionId, NoahEventAction = Galmeria.Phoenix.Application.BusinessTierFacade.NoahEventAction.Disable });
                return;
            }

            // Unlocks only if a lock was published first, so a Connected or Error state with no
            // earlier detection sends nothing.
            if (this.isConnectDetecting && (e.NewState == ConnectDetectState.Connected || e.NewState == ConnectDetectState.Error)) {
                this.isConnectDetecting = false;
                this.PublishEvent(new Galmeria.Phoenix.Application.BusinessTierFacade.NoahOfficeLockableEvent() { FittingSessionId = this.fittingSupport.Value.SessionId, NoahEventAction = Galmeria.Phoenix.Application.BusinessTierFacade.NoahEventAction.Enable });
            }
        }

        private void OnNotifyNavigationFlowFinished(Application.BusinessTierFacade.NotifyNavigationFlowFinishedEvent obj) => this.PublishEvent(this.GetNoahOfficeLockableEvent(Application.BusinessTierFacade.NoahEventAction.Enable));

        private void OnNotifyNavigationFlowStarted(Application.BusinessTierFacade.NotifyNavigationFlowStartedEvent obj) => this.PublishEvent(this.GetNoahOfficeLockableEvent(Application.BusinessTierFacade.NoahEventAction.Disable));

        // The office lock event of this fitting session (as the connect/detect handler above publishes it)
        private Application.BusinessTierFacade.NoahOfficeLockableEvent GetNoahOfficeLockableEvent(Application.BusinessTierFacade.NoahEventAction action) =>
            new Application.BusinessTierFacade.NoahOfficeLockableEvent() { FittingSessionId = this.fittingSupport.Value.SessionId, NoahEventAction = action };

        private void OnUserFlowStateTransition(Application.ApplicationCore.UserFlowStateTransitionEvent e) => this.applicationIsInSaveAndQuitState = e.UserFlowState.Contains("EndGroup");

        /// <summary>
        /// Reply to the Noah request with an ok or a not ok
        /// </summary>
        public virtual void ReplyShouldSwitchPatient(bool shouldSwitch) => this.officeSystemManager.Value.NoahSwitchPatientRequestReply(this.fittingSupport.Value.Connection, shouldSwitch);

        /// <summary>
        /// React on the disconnect request from Noah
        /// </summary>
        public void ReplyShouldDisconnect(bool shouldDisconnect) {
            // The status is set before replying, so listeners see Confirmed or Canceled before the
            // manager learns the answer.
            this.SwitchModuleProcessStatus = shouldDisconnect ? SwitchModuleProcessStatus.Confirmed : SwitchModuleProcessStatus.Canceled;
            this.officeSystemManager.Value.NoahDisconnectRequestReply(this.fittingSupport.Value.Connection, shouldDisconnect);
        }

        private void OnCanDeactivateActiveViewResult(CanDeactivateActiveViewResultEvent e) {
            if (!e.CanDeactivateView) {
                // A refused deactivation ends the attempt: the handler unsubscribes itself and a
                // negative reply is sent for whichever request is pending.
                this.UnsubscribeFromEvent<CanDeactivateActiveViewResultEvent>(this.OnCanDeactivateActiveViewResult);
                this.CheckForNegativeReply();
            }
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e) {
            // Retries only when neither a dialog nor a popup remains; otherwise it stays
            // subscribed for the next deactivation.
            if (!this.IsActiveViewDialog && !this.IsAnyPopupActive) {
                this.UnsubscribeFromEvent<ViewDeactivatedEvent>(this.OnViewDeactivated);
                this.CheckForInternalRequestRecall();
            }
        }

        private void OnIsActiveViewBusyChanged(Application.ApplicationCore.IsActiveViewBusyChangedEvent e) {
            // Any busy change ends the wait, even one to busy; the recall runs the checks again
            // and can subscribe once more.
            this.UnsubscribeFromEvent<Application.ApplicationCore.IsActiveViewBusyChangedEvent>(this.OnIsActiveViewBusyChanged);
            this.CheckForInternalRequestRecall();
        }

        private void CheckForInternalRequestRecall() {
            // A pending client switch takes priority; a pending disconnect is retried only when no
            // switch is requested.
            if (this.SwitchClientProcessStatus == SwitchClientProcessStatus.Requested) {
                this.OnNoahSwitchPatientRequestInternal();
                return;
            }
            if (this.SwitchModuleProcessStatus == SwitchModuleProcessStatus.Requested) {
                this.OnNoahDisconnectRequestInternal();
            }
        }

        private void CheckForNegativeReply() {
            if (this.SwitchClientProcessStatus == SwitchClientProcessStatus.Requested) {
                this.ReplyShouldSwitchPatient(false);
                return;
            }
            if (this.SwitchModuleProcessStatus == SwitchModuleProcessStatus.Requested) {
                this.ReplyShouldDisconnect(false);
            }
        }

        /// <summary>Event handler for Noah message events</summary>
        /// <exception cref="ArgumentException">Unsupported event was given</exception>
        public void ProcessNoahEvent<T>(T officeEvent) where T: Application.ApplicationCore.PhoenixEvent<T> {
            switch (officeEvent) {
                case Application.BusinessTierFacade.NoahSwitchPatientRequestEvent requestEvent:
                    this.OnNoahSwitchPatientRequest(requestEvent);
                    break;
                case Application.BusinessTierFacade.NoahSwitchPatientCompletedEvent switchPatientEvent:
                    this.OnNoahSwitchPatientCompleted(switchPatientEvent);
                    break;
                case Application.BusinessTierFacade.NoahDisconnectRequestEvent disconnectEvent:
                    this.OnNoahDisconnectRequest(disconnectEvent);
                    break;
                default:
                    // Only the three request and completion event types are accepted; anything
                    // else, including null, throws.
                    throw new ArgumentException($"Event type {officeEvent?.GetType()} not allowed.", nameof(officeEvent));
            }
        }

        private void OnNoahSwitchPatientRequest(Application.BusinessTierFacade.NoahSwitchPatientRequestEvent e) {
            if (e == null) {
                return;
            }

            // A save and quit in progress refuses the switch outright instead of queuing it.
            if (this.applicationIsInSaveAndQuitState) {
                this.ReplyShouldSwitchPatient(false);
                return;
            }

            if (this.SwitchClientProcessStatus == SwitchClientProcessStatus.Requested) {
                // ignore multiple requests by Noah
                return;
            }

            // A pending disconnect and a switch cannot run together, so the new switch is refused
            // rather than queued.
            if (this.SwitchModuleProcessStatus == SwitchModuleProcessStatus.Requested) {
                // current module says disconnect; Noah wants to switch; this event must be negative
                this.ReplyShouldSwitchPatient(false);
                return;
            }

            this.OnNoahSwitchPatientRequestInternal();
        }

        /// <summary>
        /// Brings the window forward first, then defers by subscribing while a dialog, popup or
        /// busy view is active. A false result leaves the request pending for a later recall.
        /// </summary>
        private bool NoahSwitchRequestCommonChecksForInternalCall() {
            this.bringApplicationToFront.Value.RequestApplicationToForeground();

            if (this.IsActiveViewDialog || this.IsAnyPopupActive) {
                this.SubscribeToEvent<ViewDeactivatedEvent>(this.OnViewDeactivated);
                return false;
            }

            if (this.IsActiveViewBusy) {
                this.SubscribeToEvent<Application.ApplicationCore.IsActiveViewBusyChangedEvent>(this.OnIsActiveViewBusyChanged);
                return false;
            }

            return true;
        }

        protected virtual bool OnNoahSwitchPatientRequestInternal() {
            // The status is set to Requested before the checks, so a deferred request is
            // recognised when CheckForInternalRequestRecall runs.
            this.SwitchClientProcessStatus = SwitchClientProcessStatus.Requested;

            if (!this.NoahSwitchRequestCommonChecksForInternalCall()) {
                return false;
            }

            this.SubscribeToEvent<CanDeactivateActiveViewResultEvent>(this.OnCanDeactivateActiveViewResult);

            return true;
        }

        protected virtual void OnNoahSwitchPatientCompleted(Application.BusinessTierFacade.NoahSwitchPatientCompletedEvent e) {
            if (e == null) {
                return;
            }

            // Stops listening for deactivation results once the switch completes, so a late result
            // cannot send a second reply.
            this.UnsubscribeFromEvent<CanDeactivateActiveViewResultEvent>(this.OnCanDeactivateActiveViewResult);

            // The published status is the one current at completion, such as Requested or
            // Canceled.
            this.PublishEvent<Application.ApplicationCore.PhoenixSystemEvent, string>($"{SwitchClientProcessStatusEventName}.{this.SwitchClientProcessStatus}");
        }

        private void OnNoahDisconnectRequest(Application.BusinessTierFacade.NoahDisconnectRequestEvent e) {
            if (e == null) {
                return;
            }

            if (this.applicationIsInSaveAndQuitState) {
                this.ReplyShouldDisconnect(false);
                return;
            }

            // A second disconnect request while one is pending is ignored, giving no reply.
            if (this.SwitchModuleProcessStatus == SwitchModuleProcessStatus.Requested) {
                // module currently is in switching process; ignore Noah disconnect request
                return;
            }

            if (this.SwitchClientProcessStatus == SwitchClientProcessStatus.Requested) {
                // current module is requesting to switch client; Noah wants to disconnect; this event must be negative
                this.ReplyShouldDisconnect(false);
                return;
            }

            this.OnNoahDisconnectRequestInternal();
        }

        private void OnNoahDisconnectRequestInternal() {
            // Set before the checks so a deferred disconnect can be resumed by the recall
            // handlers.
            this.SwitchModuleProcessStatus = SwitchModuleProcessStatus.Requested;

            if (!this.NoahSwitchRequestCommonChecksForInternalCall()) {
                return;
            }

            // Asked asynchronously; "Yes" runs the end command and lets a refused view
            // deactivation turn into a negative reply, while "No" refuses at once.
            this.BeginInvoke(() => this.confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>() { { "Yes", () => {
                this.SubscribeToEvent<CanDeactivateActiveViewResultEvent>(this.OnCanDeactivateActiveViewResult);
                this.toEndCommand.Value.Execute(null);
            } },
            { "No", () => this.ReplyShouldDisconnect(false) } }, "String.Confirmation.Title.Warning", "String.OfficeIntegration.Warning.NoahDisconnectRequest", Application.ApplicationCore.Severity.Warning));
        }

        protected void ExecuteSwitchClient() => this.toSwitchClientCommand.Value.Execute(null);

        /// <summary>
        /// Reads the backing fields, so the event reflects both statuses right after either one
        /// changes.
        /// </summary>
        private void NotifyStateChange() => this.PublishEvent(new Application.BusinessTierFacade.NoahSwitchProcessStatusChangedEvent() {
            IsClientSwitchRequested = switchClientProcessStatus == SwitchClientProcessStatus.Requested,
            IsModuleSwitchRequested = switchModuleProcessStatus == SwitchModuleProcessStatus.Requested
        });
    }
}
