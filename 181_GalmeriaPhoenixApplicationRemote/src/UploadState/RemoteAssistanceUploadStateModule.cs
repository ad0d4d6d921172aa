/*
 * Works out whether remote-assistance settings can be uploaded to the instruments, and drives the
 * upload confirmation dialog. UI-thread handlers for connection, connect, disconnect, selection
 * and remote-assistance events drop events from other fitting sessions. They then rebuild
 * flushState from the latest connection info and recompute CanExecuteUpload, which publishes
 * RemoteAssistanceUploadStateChangedEvent when it changes. Registered commands and named
 * conditions expose this state to the UI. The check command opens the confirmation dialog when an
 * upload is possible, and the dialog's Upload and Cancel actions record the outcome in
 * remoteAssistanceUploadRequestStatus. RequestSettingsUpload runs that check and reports the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UploadState.Flush;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState
{
    [Export(typeof(IRemoteAssistanceUploadState), typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistanceUploadStateModule : Module, IRemoteAssistanceUploadState, ILoggable
    {
        private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IRemoteAssistanceConnectionStatus> remoteAssistanceConnectionStatus;
        private readonly Lazy<IRemoteAssistanceManager> raManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;
        /// <summary>
        /// Reset to NotConnected on disconnect, marked connected by OnConnectCompleted, and
        /// replaced through OnConnectionStateChanged in UpdateUploadState.
        /// </summary>
        private RemoteAssistanceFlushState flushState;
        /// <summary>
        /// Written only by ExecuteCheckRemoteAssistanceUploadState; read by the registered
        /// conditions and by RequestSettingsUpload.
        /// </summary>
        private RemoteAssistanceUploadStateCheckStatus remoteAssistanceUploadStateCheckStatus;
        /// <summary>
        /// Set to Waiting by the clear command, and to Confirmed or Canceled by the dialog actions
        /// built in ConfirmUpload.
        /// </summary>
        private UploadRequestStatus remoteAssistanceUploadRequestStatus;
        /// <summary>
        /// One-shot flag: a smart-speaker module change sets it, and the next
        /// DisconnectingStartedEvent clears it and is otherwise skipped completely.
        /// </summary>
        private bool shouldIgnoreDisconnectingEvent;
        /// <summary>
        /// Null until the first ConnectionStatusChangedEvent for this session; while it is null,
        /// UpdateUploadState returns early and IsAnyHisConnected is false.
        /// </summary>
        private Sideable<ConnectInfo> latestConnectInfo;
        private bool IsAnyHisConnected => latestConnectInfo?.IsInStatus(InstrumentConnectionStatus.Connected) ?? false;
        private readonly Lazy<ILogging<RemoteAssistanceUploadStateModule>>? logging;
        public ILogging? Logging => logging?.Value;


        [ImportingConstructor]
        public RemoteAssistanceUploadStateModule(Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IRemoteAssistanceConnectionStatus> remoteAssistanceConnectionStatus,
            IModuleSupport moduleSupport,
            Lazy<IRemoteAssistanceManager> raManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            [Instance(IsOptional = true)]Lazy<ILogging<RemoteAssistanceUploadStateModule>>? logging = null) : base(moduleSupport)
        {
            this.logging = logging;
            this.remoteAssistanceFittingSessionIdProvider = remoteAssistanceFittingSessionIdProvider;
            this.selectionSupport = selectionSupport;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.remoteAssistanceConnectionStatus = remoteAssistanceConnectionStatus;
            this.raManager = raManager;
            this.fittingSupport = fittingSupport;
            this.confirmationService = confirmationService;
            this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
            // Starts not connected, so the flush-state queries have an object to work on before
            // any event arrives.
            this.flushState = RemoteAssistanceFlushState.NotConnected();
        }

        private bool canExecuteUpload;
        public bool CanExecuteUpload
        {
            get { return canExecuteUpload; }
            private set
            {
                // Publishes only on a real change: false to true sends one event, and setting true
                // again sends none.
                if (canExecuteUpload == value) return;

                canExecuteUpload = value;
                PublishEvent(new RemoteAssistanceUploadStateChangedEvent { CanExecuteUpload = value });
            }
        }
        /// <summary>
        /// Force upload ignores connection and flush state; it needs only a started visit.
        /// </summary>
        public bool CanExecuteForceUpload(object parameter) => remoteAssistanceStatus.Value.IsVisitStarted;

        /// <summary>
        /// All four checks must hold. Because &amp;&amp; short-circuits, the flush-state and
        /// instrument checks run only when the visit is started and the connection is OK.
        /// </summary>
        private void UpdateCanExecuteUpload()
            => CanExecuteUpload = remoteAssistanceStatus.Value.IsVisitStarted
                               && remoteAssistanceConnectionStatus.Value.IsConnectionOk
                               && this.flushState.CanFlush()
                               && IsAnyHisConnected;

        public bool IsUploadInProgress => this.flushState.IsFlushInProgress();
        /// <summary>
        /// Programs may change when remote assistance is off, or when there is nothing left to
        /// flush and no flush is running.
        /// </summary>
        public bool CanChangePrograms => remoteAssistanceStatus.Value.IsOff || (!this.flushState.CanFlush() && !this.flushState.IsFlushInProgress());

        /// <summary>
        /// Returns Waiting when no upload is possible. Otherwise it returns the request status,
        /// which stays Waiting unless a dialog action has already run by the time
        /// RequestConfirmation returns.
        /// </summary>
        public UploadRequestStatus RequestSettingsUpload()
        {
            // Clearing first stops a Confirmed or Canceled value from an earlier dialog being
            // reported for this request.
            ClearRemoteAssistanceUploadConfirmationDialogStatus(null);

            ExecuteCheckRemoteAssistanceUploadState(null);

            if (remoteAssistanceUploadStateCheckStatus == RemoteAssistanceUploadStateCheckStatus.NoChanges)
            {
                return UploadRequestStatus.Waiting;
            }

            return this.remoteAssistanceUploadRequestStatus;
        }

        public override void Initialize()
        {
            // The event-bus handlers all run on the UI thread, while the smart-speaker
            // subscription only sets a flag.
            SubscribeToEvent<DisconnectingStartedEvent>(OnDisconnectingStarted, EventThread.UIThread);
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectStatusChanged, EventThread.UIThread);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompleted, EventThread.UIThread);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectedInstrumentChanged, EventThread.UIThread);
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent, EventThread.UIThread);
            SubscribeToEvent<RemoteAssistanceIsConnectionOkChangedEvent>(OnRemoteAssistanceIsConnectionOkChangedEvent, EventThread.UIThread);
            smartSpeakerModuleEventHandler.Value.Subscribe(OnSmartSpeakerModuleChangedEvent);

            // The name registered here matches the nameof(SettingsUploadConfirmationView) that
            // ConfirmUpload passes to the confirmation service.
            RegisterViewFactory<SettingsUploadConfirmationView, SettingsUploadConfirmationViewModel>(
                "SettingsUploadConfirmationView", "ModalDialogRegion");

            InitializeConditions();
            InitializeCommands();
        }

        private void InitializeConditions()
        {
            RegisterCondition(RemoteAssistanceUploadStateCheckStatus.NoChanges.FullName(), o =>
            {
                bool result = remoteAssistanceUploadStateCheckStatus == RemoteAssistanceUploadStateCheckStatus.NoChanges;
                this.Log().Debug($"Evaluating {RemoteAssistanceUploadStateCheckStatus.NoChanges.FullName()} condition; it is {result}");
                return result;
            });

            RegisterCondition(RemoteAssistanceUploadStateCheckStatus.ChangesDetected.FullName(), o =>
            {
                bool result = remoteAssistanceUploadStateCheckStatus == RemoteAssistanceUploadStateCheckStatus.ChangesDetected;
                this.Log().Debug($"Evaluating {RemoteAssistanceUploadStateCheckStatus.ChangesDetected.FullName()} condition; it is {result}");
                return result;
            });

            // Unlike the two check-status conditions, this name carries a RemoteAssistance prefix
            // in front of the enum's full name.
            RegisterCondition($"RemoteAssistance{UploadRequestStatus.Canceled.FullName()}", o =>
            {
                bool result = remoteAssistanceUploadRequestStatus == UploadRequestStatus.Canceled;
                this.Log().Debug($"Evaluating {UploadRequestStatus.Canceled.FullName()} condition; it is {result}");
                return result;
            });
        }

        private void InitializeCommands()
        {
            RegisterCommand(new PhoenixCommand(ExecuteCheckRemoteAssistanceUploadState, o => true)
            { Id = "CheckRemoteAssistanceUploadState" });

            // ConfirmUpload only opens the dialog, whereas RemoteAssistance.UploadSettings uploads
            // straight away under the same can-execute rule.
            RegisterCommand(new PhoenixCommand(ExecuteConfirmUpload, o => CanExecuteUpload) { Id = "ConfirmUpload" });
            RegisterCommand(new PhoenixCommand(o => raManager.Value.UploadSettingsToInstrument(this.fittingSupport.Value.SessionId), o => CanExecuteUpload) { Id = "RemoteAssistance.UploadSettings" });
            RegisterCommand(new PhoenixCommand(o => raManager.Value.UploadSettingsToInstrument(this.fittingSupport.Value.SessionId), CanExecuteForceUpload) { Id = "RemoteAssistance.ForceUploadSettings" });
            RegisterCommand(new PhoenixCommand(ClearRemoteAssistanceUploadConfirmationDialogStatus, o => true)
            { Id = "RemoteAssistance.CleanUploadConfirmationDialogState" });
        }

        private void ExecuteCheckRemoteAssistanceUploadState(object? o)
        {
            this.Log().Debug("Checking for upload state");
            // ConfirmUpload runs while the status is still Started, so a condition evaluated
            // during RequestConfirmation matches neither NoChanges nor ChangesDetected.
            remoteAssistanceUploadStateCheckStatus = RemoteAssistanceUploadStateCheckStatus.Started;
            this.Log().Debug($"Setting RemoteAssistanceUploadStateCheckStatus condition to {remoteAssistanceUploadStateCheckStatus.FullName()}");

            if (CanExecuteUpload)
            {
                this.Log().Debug($"Settings changes detected, waiting for upload confirmation");
                ConfirmUpload(o);
                remoteAssistanceUploadStateCheckStatus = RemoteAssistanceUploadStateCheckStatus.ChangesDetected;
                this.Log().Debug($"Setting RemoteAssistanceUploadStateCheckStatus condition to {remoteAssistanceUploadStateCheckStatus.FullName()}");
                return;
            }

            this.Log().Debug($"No settings changes");
            remoteAssistanceUploadStateCheckStatus = RemoteAssistanceUploadStateCheckStatus.NoChanges;
            this.Log().Debug($"Setting RemoteAssistanceUploadStateCheckStatus condition to {remoteAssistanceUploadStateCheckStatus.FullName()}");
        }

        private void ExecuteConfirmUpload(object? o)
            => ConfirmUpload(o);

        private (string PopupTitle, string PopupMessage, Severity Severity) DetermineConfirmUploadPopupOptions(object? popupOptions)
        {
            // A command parameter typed as (string, string, Severity) overrides the dialog texts;
            // null or any other value falls back to the default string keys with Warning.
            if (popupOptions is ValueTuple<string, string, Severity> options)
            {
                return options;
            }

            return (
                "String.Ra.SaveSettingsView.UnuploadedSettingsConfirmationDialog.Title",
                "String.Ra.SaveSettingsView.UnuploadedSettingsConfirmationDialog.Message",
                Severity.Warning);
        }

        private void ConfirmUpload(object? popupOptions)
        {
            var (title, message, severity) = DetermineConfirmUploadPopupOptions(popupOptions);

            // Upload records Confirmed before it starts the upload; Cancel only records Canceled,
            // which the Canceled condition then reports.
            Dictionary<string, Action> options = new Dictionary<string, Action>
            {
                { "Upload", () => { remoteAssistanceUploadRequestStatus = UploadRequestStatus.Confirmed; raManager.Value.UploadSettingsToInstrument(this.fittingSupport.Value.SessionId); } },
                { "Cancel", () => { remoteAssistanceUploadRequestStatus = UploadRequestStatus.Canceled; } },
            };

            confirmationService.Value.RequestConfirmation(
                    nameof(SettingsUploadConfirmationView),
                    options, title, message, severity: severity);
        }

        private void ClearRemoteAssistanceUploadConfirmationDialogStatus(object? obj)
            => this.remoteAssistanceUploadRequestStatus = UploadRequestStatus.Waiting;

        private void OnRemoteAssistanceIsConnectionOkChangedEvent(RemoteAssistanceIsConnectionOkChangedEvent obj)
            => this.UpdateCanExecuteUpload();

        private void OnSmartSpeakerModuleChangedEvent(SmartSpeakerModuleChangedEvent obj)
            => this.shouldIgnoreDisconnectingEvent = true;

        private void OnRemoteAssistanceStateChangedEvent(RemoteAssistanceStateChangedEvent obj)
            => this.UpdateCanExecuteUpload();

        private void OnSelectedInstrumentChanged(SelectionChangedEvent e)
        {
            if (!this.IsCorrectFittingSession(e.FittingSessionId))
            {
                this.Log().Debug($"IGNORED OnDisconnectingStarted. [RAFittingSessionId={this.RemoteFittingSessionId}; EventFittingSessionId={e.FittingSessionId}] ");
                return;
            }

            this.UpdateUploadState();
        }

        private void OnDisconnectingStarted(DisconnectingStartedEvent e)
        {
            // This flag check comes before the session check, so the next disconnect event from
            // any session consumes the flag.
            if (this.shouldIgnoreDisconnectingEvent)
            {
                this.shouldIgnoreDisconnectingEvent = false;
                return;
            }

            if (!this.IsCorrectFittingSession(e.FittingSessionId))
            {
                this.Log().Debug($"IGNORED OnDisconnectingStarted. [RAFittingSessionId={this.RemoteFittingSessionId}; EventFittingSessionId={e.FittingSessionId}] ");
                return;
            }

            // Read before the reset, because the event below is published only when a flush was
            // running beforehand.
            var wasInProgress = this.flushState.IsFlushInProgress();
            this.flushState = RemoteAssistanceFlushState.NotConnected();

            UpdateCanExecuteUpload();

            if (wasInProgress)
                PublishEvent(new RemoteAssistanceFlushStateComputedEvent());
        }

        private void OnConnectCompleted(ConnectCompletedEvent e)
        {
            if (!this.IsCorrectFittingSession(e.FittingSessionId))
            {
                this.Log().Debug($"IGNORED OnConnectCompleted. [RAFittingSessionId={this.RemoteFittingSessionId}; EventFittingSessionId={e.FittingSessionId}] ");
                return;
            }

            // SetConnectCompleted marks the existing object connected and keeps its per-side
            // states for UpdateUploadState to refresh.
            this.flushState = this.flushState.SetConnectCompleted();

            this.UpdateUploadState();
        }

        private void OnConnectStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (!this.IsCorrectFittingSession(e.FittingSessionId))
            {
                return;
            }

            // Copied so that UpdateUploadState can null out unselected sides without altering the
            // event's own object.
            this.latestConnectInfo = ShallowCopy(e.ConnectionInfo); 

            this.UpdateUploadState();
        }

        /// <summary>
        /// Only the Left and Right references are copied; the ConnectInfo objects are still shared
        /// with the source.
        /// </summary>
        private static Sideable<T>? ShallowCopy<T>(Sideable<T>? src)
        {
            if (src == null)
            {
                return null;
            }

            return new Sideable<T>
            {
                Left = src.Left,
                Right = src.Right
            };
        }

        private void UpdateUploadState()
        {
            // Same object as latestConnectInfo, so nulling unselected sides below also changes
            // what IsAnyHisConnected sees.
            var connectionInfo = this.latestConnectInfo;

            if (connectionInfo == null)
                return;

            // Erase remembered connectInfos if corresponding instruments got unselected
            foreach (var side in Enum.GetValues(typeof(StrictSide)).Cast<StrictSide>())
                if (!this.selectionSupport.Value.HasInstrument(side))
                    connectionInfo.Assign(side, null);

            // Snapshots taken before the update. The computed event fires only if either value
            // changes, for example CanFlush going from false to true.
            var wasInProgress = this.flushState.IsFlushInProgress();
            var wasCouldBeFlushed = this.flushState.CanFlush();

            this.flushState = this.flushState.OnConnectionStateChanged(connectionInfo);

            UpdateCanExecuteUpload();

            if (this.flushState.CanFlush() != wasCouldBeFlushed
                || this.flushState.IsFlushInProgress() != wasInProgress)
                PublishEvent(new RemoteAssistanceFlushStateComputedEvent());
        }

        private bool IsCorrectFittingSession(string fittingSessionId)
        {
            // Plain string equality, so events carrying a different or null id are ignored, unless
            // the provider's id is also null.
            return this.remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId == fittingSessionId;
        }

        /// <summary>
        /// Used only in the log messages of the ignored-event branches.
        /// </summary>
        private string RemoteFittingSessionId => this.remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId;
    }
}
