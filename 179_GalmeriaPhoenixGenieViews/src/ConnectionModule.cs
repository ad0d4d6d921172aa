/*
 * Coordinates the user-interface side of instrument detection and connection for a fitting session
 * by reacting to events from the event aggregator. Detected instruments are collected into an
 * observable list and deduplicated by communication channel and serial number. After each
 * detection the list is pruned against a backup of what that detection reported, and each entry
 * gets a beep command and per-side select commands. Connection status changes are handled on the
 * dispatcher, where they move the connect/detect state, close entertainment and the one-window
 * view, and open communication-error dialogs that offer a retry. Conflict resolution is exposed as
 * a task that waits for any running detection and completes on a decision or an abort, so the
 * three completion sources and the flags below tie these handlers to the order in which events
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.CommunicationError;
using Galmeria.Phoenix.GenieViews.Connection.Connection;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;
using Galmeria.Phoenix.GenieViews.InstrumentImage;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI.Support.Notification;
// The class the calls below mean (171 and 174 hold one each; 202's is the fuller copy of 171's, its methods RemovableSpeaker, FittingLevel, SetProperty)
using HipcConfigurationExtensions = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions;
using static Galmeria.Phoenix.BusinessLogic.SmartSpeakerStateExtensions;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Exported as a singleton under seven contracts, so every importer of any of these interfaces
    /// receives this same instance and shares its lists, flags and completion sources.
    /// </summary>
    [Export(new[] { typeof(IKnowConnectedSides), typeof(IKnowDetectedInstruments), typeof(Detection.IKnowReplacementInstruments), typeof(ISettingsDecisionCollector), typeof(ICanNotifyConnectionFlow), typeof(ICanRetryConnection), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class ConnectionModule : ConnectionModuleBase, ISettingsDecisionCollector, ICanNotifyConnectionFlow, ICanRetryConnection, IKnowDetectedInstruments, Detection.IKnowReplacementInstruments, IDisposable
    {
        // Guards each read and write of detectedInstrumentsBackup, which the detection handlers
        // fill and clear while RemoveNotDetectedInstruments reads a snapshot of it.
        private readonly object detectedInstrumentsBackupLocker = new object();

        // Every instrument reported for a valid session since the last DetectionStarted, in
        // arrival order. It is added to before any channel or serial-number check, so unlike
        // instruments it keeps entries that were skipped or replaced. It is the reference list
        // when stale entries are pruned.
        private readonly List<InstrumentData> detectedInstrumentsBackup = new List<InstrumentData>();

        private readonly Lazy<IEventAggregator> eventAggregator;

        private readonly Lazy<Connection.Connection.IBeepService> beepService;

        private readonly Lazy<Galmeria.Phoenix.Application.RemoteAssistance.StateController.IRemoteAssistanceStatus> remoteAssistanceStatus;

        private readonly Lazy<IInstrumentHelpers> instrumentHelpers;

        private readonly Lazy<IPreselector> preselector;

        private readonly Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator;

        private readonly Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager;

        private readonly Lazy<IViewController> viewController;

        private readonly Lazy<CommunicationError.ICommunicationErrorSupport> communicationErrorSupport;

        private readonly Lazy<IPerformanceEventLogging> performanceEventLogging;

        private readonly NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory;

        private readonly Lazy<IShouldCloseEntertainmentFactory> shouldCloseEntertainmentFactory;

        private readonly Lazy<Galmeria.Phoenix.CommonUI.NotificationCenter.INotificationCenter> notificationCenter;

        private readonly Lazy<IInstrumentImageManager> imageManager;

        // Non-null only while a Collect is running. Collect refuses to start while it is set, and
        // TrySetConflictsCompletionResult completes it and sets it back to null.
        private TaskCompletionSource<ConflictDecision> conflictsCompletionSource;

        // Created when a connection flow starts and completed and cleared on ConnectCompleted.
        // RetryConnectAsync awaits it, so a retry reopens the one-window view only after the
        // running flow has finished.
        private TaskCompletionSource<bool> connectFlowCompletionSource;

        // Created on every DetectionStarted, whatever its session, and completed on
        // DetectionCompleted. CollectAsync awaits it so that conflicts are resolved against a
        // finished detection list.
        private TaskCompletionSource<bool> detectionCompletionSource;

        private readonly Lazy<IConnectionConflictManager> conflictManager;

        private readonly Lazy<Galmeria.Phoenix.BusinessLogic.DetectConnectManager.IConnectManager> connectManager;

        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;

        private readonly Lazy<Galmeria.Phoenix.CommonUI.Support.TransferSettings.ITransferSettingsSourceSessionManager> transferSettingsSourceSessionManager;

        private readonly Lazy<Galmeria.Phoenix.CommonUI.Support.ICommunicationDevicesProvider> communicationDevicesProvider;

        private readonly Lazy<Galmeria.Phoenix.CommonUI.Support.ITemporarySessionManager> temporarySessionManager;

        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IPhoenixCommand> openCommunicationErrorCommand;

        private readonly Lazy<Galmeria.Phoenix.Application.ApplicationCore.IPhoenixCommand> openDisconnectingEntertainmentCommand;

        private readonly Lazy<Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration> featureToggles;

        private readonly Lazy<IUsageLogger> usageLogger;

        // Backing list for DetectedInstruments. Each item added through AddToCollection gets a
        // PropertyChanged subscription, and clearing the list removes those subscriptions again.
        private readonly ClearAwareObservableCollection<InstrumentData> instruments;

        // Rebuilt from scratch by RefreshReplacementInstruments. It holds the same InstrumentData
        // objects as instruments, not copies made for it.
        private readonly ClearAwareObservableCollection<InstrumentData> replacementInstruments;

        // Set when detection starts, or when an instrument arrives without a prior start, and
        // cleared when this session's detection completes.
        private bool isDetecting = false;

        // Set when a communication error dialog is about to open and cleared by ClearPendingFlags.
        // While it is set, disconnecting opens no entertainment and status changes take the error
        // branch in OnConnectionStatusChanged.
        private bool hasError = false;

        // Set by AutoConnectFailedEvent and consumed once by ShowAutoConnectFailed, so the
        // registered command of that name shows the failure view at most once per event.
        private bool pendingAutoConnectFailedConfirmation = false;

        // Copied from the last AutoConnectFailedEvent. It decides whether ShowAutoConnectFailed
        // offers the replacement view, and it is reset once that view has been chosen.
        private bool anyReplacementCandidates = false;

        // Set by Retry and cleared on disconnect, on detection completion and on the first
        // Connecting status. While it is set, Disconnected statuses do not reset the state to
        // NotApplicable and do not close entertainment.
        private bool isRetrying = false;

        // Set when the resolved connection conflicts start a new fitting on a side; the connect that
        // completes them starts it.
        private bool isNewFittingRequested = false;

        // Kept as an int so that Interlocked can switch it atomically. A value of 1 means a medium
        // error dialog is open and 0 means none is.
        private int isMediumErrorDialogOpened = 0;

        // The three navigation wrappers are created in Initialize and stay null until it runs. The
        // notification buttons built in OnSharedEndUserSettingsChanged execute them.
        private INavigateToStateCommandWrapper navigateToButtonsAndIndicatorsCommand;
        
        private INavigateToStateCommandWrapper navigateToDataLoggingCommand;

        private INavigateToStateCommandWrapper navigateAudibleIndicatorCommand;

        private bool IsMediumErrorDialogOpened => isMediumErrorDialogOpened == 1;

        // Read from the temporary session manager on every access, so it follows changes of which
        // session owns the medium connection.
        private string SessionThatOwnsMediumConnection => temporarySessionManager.Value.SessionThatOwnsMediumConnection;

        // Read-only view over instruments for other modules. Changes always go through the private
        // collection.
        public IReadOnlyNotifiableObservableCollection<InstrumentData> DetectedInstruments { get; }

        public IReadOnlyNotifiableObservableCollection<InstrumentData> ReplacementInstruments { get; }

        public void ClearDetectedInstruments()
        {
            // Clearing raises ItemsCleared, whose handler detaches OnInstrumentDataPropertyChanged
            // from every removed item. The detection backup is left untouched.
            this.instruments.Clear();
            this.Log().Debug("ClearDetectedInstruments");
        }

        // Only stores dependencies. Nearly all of them are Lazy, so none is resolved here except
        // the event aggregator and feature toggles taken from moduleSupport. Event subscriptions
        // and command registration happen later, in Initialize.
        [ImportingConstructor]
        public ConnectionModule(
            Lazy<IShouldCloseEntertainmentFactory> shouldCloseEntertainmentFactory,
            Lazy<IConnectionConflictManager> conflictManager,
            Lazy<INotificationCenter> notificationCenter,
            Lazy<IConnectManager> connectManager,
            Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSessionManager,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IModuleSupport moduleSupport,
            Lazy<IInstrumentImageManager> imageManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<Connection.Connection.IBeepService> beepService,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<Galmeria.Phoenix.Application.RemoteAssistance.StateController.IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IInstrumentHelpers> instrumentHelpers,
            Lazy<IPreselector> preselector,
            [Instance("NonBlinkingDetectConnectOneWindowActivator")] Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator,
            Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager,
            Lazy<IViewController> viewController,
            Lazy<Galmeria.Phoenix.GenieViews.CommunicationError.ICommunicationErrorSupport> communicationErrorSupport,
            Lazy<Galmeria.Phoenix.CommonUI.IPerformanceEventLogging> performanceEventLogging,
            Lazy<Galmeria.Phoenix.CommonUI.Support.ConnectDetect.ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<Galmeria.Phoenix.CommonUI.Support.IUsageLoggingCommon> usageLoggingCommon,
            IDispatcher dispatcher,
            Galmeria.Phoenix.CommonUI.Support.Notification.NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory,

            [Instance(IsOptional = true)]
            Lazy<ILogging<ConnectionModule>> logging = null
        ) : base(
            connectManager,
            fittingSupport,
            selectionSupport,
            smartSpeakerModuleEventHandler,
            usageLoggingCommon,
            instrumentSelectionManager,
            stringResolver,
            moduleSupport,
            logging?.Value
        )
        {
            this.connectManager = connectManager;
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            this.transferSettingsSourceSessionManager = transferSettingsSourceSessionManager;

            this.shouldCloseEntertainmentFactory = shouldCloseEntertainmentFactory;
            this.notificationCenter = notificationCenter;
            this.conflictManager = conflictManager;
            // Wrapped in Lazy so that the command lookup by id runs at first use rather than
            // during construction.
            this.openCommunicationErrorCommand = new Lazy<IPhoenixCommand>(() => this.GetCommand("OpenCommunicationError"));
            this.openDisconnectingEntertainmentCommand = new Lazy<IPhoenixCommand>(() => this.GetCommand("OpenDisconnectingEntertainment"));
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.temporarySessionManager = temporarySessionManager;
            this.imageManager = imageManager;
            this.usageLogger = usageLogger;
            this.beepService = beepService;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.instrumentHelpers = instrumentHelpers;
            this.preselector = preselector;
            this.detectConnectOneWindowActivator = detectConnectOneWindowActivator;
            this.menuAndToolBarCommandManager = menuAndToolBarCommandManager;
            this.viewController = viewController;
            this.communicationErrorSupport = communicationErrorSupport;
            this.performanceEventLogging = performanceEventLogging;
            this.navigateToStateCommandWrapperFactory = navigateToStateCommandWrapperFactory;

            this.eventAggregator = moduleSupport.EventAggregator;
            this.featureToggles = moduleSupport.FeatureToggle;
            // Both lists are given the dispatcher at construction.
            this.instruments = new ClearAwareObservableCollection<InstrumentData>(dispatcher);
            this.replacementInstruments = new ClearAwareObservableCollection<InstrumentData>(dispatcher);
            this.DetectedInstruments = new ReadOnlyNotifiableObservableCollection<InstrumentData>(this.instruments);
            this.ReplacementInstruments = new ReadOnlyNotifiableObservableCollection<InstrumentData>(this.replacementInstruments);
        }

        // Must run before any of the handlers below can fire, because this is where they are
        // subscribed and where the navigation wrappers are created.
        public override void Initialize()
        {
            this.Log().Debug("Initialize");
            base.Initialize();

            SubscribeToEvent<DisconnectingStartedEvent>(this.OnDisconnectingStarted);
            SubscribeToEvent<CommunicationErrorEvent>(this.OnCommunicationError);
            SubscribeToEvent<InstrumentDetectedEvent>(this.OnInstrumentDetected);
            SubscribeToEvent<DetectionStartedEvent>(this.OnDetectionStarted);
            SubscribeToEvent<DetectionCompletedEvent>(this.OnDetectionCompleted);
            SubscribeToEvent<SettingsSelectedEvent>(this.OnSettingsSelected);
            SubscribeToEvent<ConnectionConflictsResolvedEvent>(this.OnConnectionConflictsResolved);
            SubscribeToEvent<ConnectionConflictsAbortRequestedEvent>(this.OnConnectionConflictsAbortRequested);
            SubscribeToEvent<AutoConnectFailedEvent>(this.OnAutoConnectFailedEvent);
            SubscribeToEvent<InstrumentsDisconnectedEvent>(this.OnInstrumentDisconnected);
            SubscribeToEvent<ConnectCompletedEvent>(this.OnConnectCompleted);
            SubscribeToEvent<InstrumentWithCorruptedFirmwareDetectedEvent>(this.OnInstrumentWithCorruptedFirmwareDetected);
            SubscribeToEvent<TransferSettingsAppliedEvent>(this.OnTransferSettingsApplied);

            ((IItemsClearAware<InstrumentData>)this.DetectedInstruments).ItemsCleared += this.OnDetectedInstrumentsItemsCleared;

            // Always executable. ShowAutoConnectFailed itself returns early when no auto-connect
            // failure is pending, so invoking this command repeatedly is harmless.
            this.RegisterCommand(new PhoenixCommand(_ => this.ShowAutoConnectFailed(), _ => true) { Id = "ShowAutoConnectFailedIfNeeded" });

            // The feature toggle picks the navigation targets. When it is on, the wrappers go to
            // the ButtonsAndTaps, AudibleIndicators and SoundEqualizer states. When it is off,
            // they go to ButtonsAndIndicators or DataLogging and name a specific view.
            if (this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException))
            {
                this.navigateToButtonsAndIndicatorsCommand = navigateToStateCommandWrapperFactory(
                    "ButtonsAndTaps",
                    () => { }
                );
                this.navigateAudibleIndicatorCommand = navigateToStateCommandWrapperFactory(
                    "AudibleIndicators",
                    () => { }
                );
                this.navigateToDataLoggingCommand = navigateToStateCommandWrapperFactory(
                    "SoundEqualizer",
                    () => { }
                );
            }
            else
            {
                this.navigateToButtonsAndIndicatorsCommand = navigateToStateCommandWrapperFactory(
                    "ButtonsAndIndicators",
                    () => { },
                    "PushButtonsOldView"
                );
                this.navigateAudibleIndicatorCommand = navigateToStateCommandWrapperFactory(
                    "ButtonsAndIndicators",
                    () => { },
                    "OldAudibleIndicatorsView"
                );
                this.navigateToDataLoggingCommand = navigateToStateCommandWrapperFactory(
                    "DataLogging",
                    () => { },
                    "SoundEqualizerView"
                );
            }
        }
        
        // The pending flag is consumed before any UI is shown, so a second call does nothing. When
        // the failure had replacement candidates and detection cannot run in the current step, the
        // replacement list is rebuilt and the replacement view is shown. Otherwise the one-window
        // view opens in ExpectedInstrumentsNotFound mode. For example, with candidates present but
        // detection available, the not-found view opens.
        private void ShowAutoConnectFailed()
        {
            if (!this.pendingAutoConnectFailedConfirmation)
            {
                this.Log().Debug("ShowAutoConnectFailed - no confirmation pending");
                return;
            }

            this.pendingAutoConnectFailedConfirmation = false;

            if (this.anyReplacementCandidates && !this.ShouldDetectBeExecutedInCurrentStepAndTool)
            {
                this.RefreshReplacementInstruments();

                this.Log().Debug("ShowAutoConnectFailed - showing replacement");
                this.GetCommand("DetectConnect.OneWindow.ShowReplacement")?.Execute(null);
            }
            else
            {
                this.Log().Debug("ShowAutoConnectFailed - showing OW instruments not found");
                this.detectConnectOneWindowActivator.Value.Activate(
                    new DetectConnectInitParams(DetectConnectInitMode.ExpectedInstrumentsNotFound));
            }

            // The candidate flag is cleared whichever view was chosen, so a later call never
            // reuses it.
            if (this.anyReplacementCandidates)
            {
                this.Log().Debug("ShowAutoConnectFailed - marking no replacement candidates");
                this.anyReplacementCandidates = false;
            }
        }

        // No session filter applies here; the state is always read for this module's own
        // SessionId.
        private void OnInstrumentDisconnected(InstrumentsDisconnectedEvent e)
        {
            this.Log().Debug("OnInstrumentDisconnected");

            var connectInfo = this.connectManager.Value.GetConnectInfo(this.SessionId);
            this.Log().Debug($"InstrumentDisconnected from status Left: {connectInfo.Left?.ConnectionStatus}, Right: {connectInfo.Right?.ConnectionStatus}");

            this.isRetrying = false;

            // If the connect info still reports Connected status, the connected notification is
            // republished with allConnected false. Otherwise the state returns to NotApplicable
            // and the shared end-user-setting notifications are withdrawn.
            if (connectInfo.IsInStatus(InstrumentConnectionStatus.Connected))
            {
                this.NotifyConnected(this.SessionId, false);
            }
            else
            {
                this.ConnectDetectState = ConnectDetectState.NotApplicable;
                this.NotifyConnectedSidesChanged(this.SessionId, true);

                this.RemoveNotification(NotificationCenterMessageConstants.SharedEndUserSettingMessageIds);
            }
        }

        // Accepts this session or the one that owns the medium connection. The entertainment view
        // is opened on the dispatcher and only when no communication error is active.
        private void OnDisconnectingStarted(DisconnectingStartedEvent e)
        {
            this.Log().Debug("OnDisconnectingStarted");

            if (!this.IsValidSessionWithMediumConnection(e.FittingSessionId)) return;

            this.BeginInvoke(() =>
            {
                var shouldOpenDisconnectingEntertainment =
                    !this.hasError;

                if (shouldOpenDisconnectingEntertainment)
                {
                    this.Log().Debug("OnDisconnectingStarted - opening disconnecting entertainment");

                    // The detect info is copied into a list when the action runs. The provider
                    // reads the medium-owning session on each access, so it follows ownership
                    // changes.
                    this.openDisconnectingEntertainmentCommand.Value.Execute(
                        this.shouldCloseEntertainmentFactory.Value.CreateDisconnecting(
                            this.DetectedInstruments.Select(v => v.DetectInfo).ToList(),
                            this.ConnectionInfo, new ConnectionModuleSessionWithMediumConnectionProvider(this)));
                }
            }, DispatcherPriority.Normal);
        }

        private void OnCommunicationError(CommunicationErrorEvent e)
        {
            // Hardware-conflict errors and events for other sessions are ignored here.
            if (e.ErrorInfo?.ErrorCode == CommunicationErrorCode.HardwareConflictDetected ||
                !this.IsValidSessionWithMediumConnection(e.FittingSessionId))
            {
                return;
            }

            // CompareExchange sets the flag to 1 only if it was 0 and returns the old value. For
            // two errors in quick succession, the first sees 0 and opens the dialog, and the
            // second sees 1 and returns. The flag goes back to 0 only through
            // OnMediumErrorDialogClosed.
            if (Interlocked.CompareExchange(ref this.isMediumErrorDialogOpened, 1, 0) != 0)
            {
                this.Log().Debug("OnCommunicationError - there is no need to activate medium error dialog, as it is already active.");
                return;
            }

            // The task is discarded, so this handler returns before the dialog opens.
            _ = this.ShowCommunicationErrorAsync(e);
        }

        // Pending conflict collection is aborted first, so a waiting Collect caller gets an
        // aborted decision rather than hanging behind the dialog. The error flag is then set,
        // entertainment is closed and the one-window view is awaited closed before the dialog
        // opens. The dialog receives Retry and the close callback that clears the open flag.
        private async Task ShowCommunicationErrorAsync(CommunicationErrorEvent e)
        {
            this.Log().Debug($"CommunicationError with error code:{e.ErrorInfo?.ErrorCode}");

            this.CancelConflictsResolution();

            this.hasError = true;

            this.CloseEntertainmentView();
            await this.CloseDetectConnectOneWindowView();

            this.openCommunicationErrorCommand.Value.Execute(
                new CommunicationErrorData(e.ErrorInfo, this.Retry, this.OnMediumErrorDialogClosed));
        }

        // Exposed through ICanRetryConnection and used as a dialog retry action. It marks a retry
        // in progress and aborts pending conflicts. It then repeats full detection when detection
        // can run in the current step, and otherwise repeats the connection.
        public void Retry()
        {
            this.Log().Debug("Retry");

            this.isRetrying = true;

            this.CancelConflictsResolution();

            // after detection, retry is called so it should retry detection
            if (this.ShouldDetectBeExecutedInCurrentStepAndTool)
            {
                this.Log().Debug("Retry - retrying detection");
                this.detectConnectCommandWrapper.Value.ExecuteDetect();
            }
            else
            {
                this.Log().Debug("Retry - retrying connection");
                this.RetryConnect();
            }
        }

        // The completion source is created and the backup cleared for every session, before the
        // session filter. This means CollectAsync also waits on detections started for other
        // sessions.
        private void OnDetectionStarted(DetectionStartedEvent e)
        {
            this.Log().Debug("OnDetectionStarted");

            this.performanceEventLogging.Value.LogEvent("DetectionStarted");

            this.InitializeDetectionCompletionSource();

            lock (this.detectedInstrumentsBackupLocker)
            {
                this.Log().Debug("OnDetectionStarted - clearing detected instruments backup");

                this.detectedInstrumentsBackup.Clear();
            }

            // Only this session or the medium-owning session marks detection as running and moves
            // the state to Detection.
            if (!this.IsValidSessionWithMediumConnection(e.FittingSessionId)) return;

            this.Log().Debug("OnDetectionStarted - setting detection state");
            this.isDetecting = true;
            this.SetDetectingStateIfNeeded();
        }

        private void OnDetectionCompleted(DetectionCompletedEvent e)
        {
            // For a foreign session only the completion source is finished, which matches its
            // unconditional creation in OnDetectionStarted.
            if (!this.IsValidSessionWithMediumConnection(e.FittingSessionId))
            {
                this.SetDetectionCompletionResult();
                return;
            }

            this.Log().Debug("OnDetectionCompleted");

            // Pruning runs first so that preselection sees only instruments reported by this
            // detection. Preselection counts as full only when the detection was not an
            // auto-connect and detection can run in the current step.
            this.RemoveNotDetectedInstruments();
            this.UpdatePreselection(!e.WasDetectingWithAutoConnect && this.ShouldDetectBeExecutedInCurrentStepAndTool);
            var connectCommand = this.GetCommand("MenuAndToolBar.Connect");
            // A missing Connect command, where GetCommand returns null, counts as cannot connect.
            var canConnect = connectCommand?.IsAvailable() == true;

            if (canConnect)
            {
                this.transferSettingsSourceSessionManager.Value.UpdateTemporarySessionsStoringPreviousSelection();
            }

            // Both flags are cleared before the completion source is finished, so code resumed
            // from CollectAsync already sees detection as over.
            this.isDetecting = false;
            this.isRetrying = false;
            this.SetDetectionCompletionResult();
            LoggingExtensions.PerformanceAreasLogging?.OnDetectionCompleted();
        }

        // No session filter applies; every selection is forwarded to the conflict manager.
        private void OnSettingsSelected(SettingsSelectedEvent e)
        {
            this.Log().Debug("OnSettingsSelected");

            this.conflictManager.Value.UpdateSelectedSettings(e.SelectedSettings);
        }

        // Every valid detection is first recorded in the backup. The visible list then keeps at
        // most one instrument per communication channel and replaces non-legacy instruments that
        // have the same serial number on another channel.
        private void OnInstrumentDetected(InstrumentDetectedEvent e)
        {
            if (!this.IsValidSessionWithMediumConnection(e.FittingSessionId)) return;

            this.Log().Debug("OnInstrumentDetected");

            this.performanceEventLogging.Value.LogEvent("InstrumentDetected");

            var instrumentData = this.GetInstrumentData(e.DetectedInstrument);

            lock (this.detectedInstrumentsBackupLocker)
            {
                this.detectedInstrumentsBackup.Add(instrumentData);
            }

            // Covers instruments that arrive without a preceding DetectionStarted for this
            // session.
            if (!this.isDetecting)
            {
                this.Log().Debug("OnInstrumentDetected - setting detecting state");
                this.isDetecting = true;
                this.SetDetectingStateIfNeeded();
            }

            // Single relies on this method keeping one instrument per channel. For example, if SN1
            // sits on channel 3 and SN1 is reported there again, the existing object stays as it
            // is. If SN2 is reported on channel 3, SN1 is removed and SN2 is added.
            if (e.DetectedInstrument != null && this.instruments.Any(x => x.CommunicationChannel == e.DetectedInstrument.CommunicationChannel))
            {
                this.Log().Debug("OnInstrumentDetected - instrument is on occupied port");

                var previousInstrumentOnThisPort = this.instruments.Single(x => x.CommunicationChannel == e.DetectedInstrument.CommunicationChannel);

                if (previousInstrumentOnThisPort.SerialNumber == e.DetectedInstrument.SerialNumber)
                {
                    return;
                }

                this.Log().Debug("OnInstrumentDetected - removing previous instrument on this port");

                // remove previous instrument with identical CommunicationChannel
                RemoveInstrument(this.instruments, previousInstrumentOnThisPort);
            }

            // A value of -1 means no fixed position, so AddToCollection places the instrument by
            // its selection state.
            var insertAt = -1;

            // Legacy and corrupted instruments are exempt from the serial-number check. For
            // others, a same-serial entry is replaced at its old index to keep list order stable.
            // For example, with [SN5 on ch1, SN7 on ch2], SN5 on ch4 gives insertAt 0 and the list
            // [SN5 on ch4, SN7 on ch2].
            if (!instrumentData.IsLegacy && !instrumentData.HasCorruptedData)
            {
                var duplicateHi = this.instruments.FirstOrDefault(instrument => instrument.SerialNumber == instrumentData.SerialNumber);

                if (duplicateHi != null)
                {
                    this.Log().Debug("OnInstrumentDetected - removing duplicate");

                    insertAt = this.instruments.IndexOf(duplicateHi);
                    RemoveInstrument(this.instruments, duplicateHi);
                }
            }

            this.Log().Debug("OnInstrumentDetected - adding detected instrument to collection");
            this.AddToCollection(this.instruments, instrumentData, insertAt);
        }

        // Reacts only to receiver changes. It recomputes the image for the chosen side and the
        // fixed left and right images, then derives ImageToShow from SelectedSide and logs the
        // click.
        private void OnInstrumentDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(InstrumentData.Receiver) && e.PropertyName != nameof(InstrumentData.FittingLevelReceiver))
            {
                // ignore updates of other properties coming from code
                return;
            }

            this.Log().Debug("OnInstrumentDataPropertyChanged");

            var instrumentData = (InstrumentData)sender;

            // With the feature toggle off, the proposed side and the plain receiver are used; with
            // it on, the fitted side and the fitting-level receiver's feature id are used. The
            // side falls back to Left when it is null.
            var selectedSide = (!this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException) ? instrumentData.ProposedSide : instrumentData.FittedSide) ?? StrictSide.Left;

            instrumentData.Image = this.imageManager.Value.GetWirelessConnectionInstrumentImage(
                instrumentData.InstrumentKey,
                !this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException) ? instrumentData.Receiver : instrumentData.FittingLevelReceiver.FeatureId,
                instrumentData.IsSupported,
                selectedSide);

            instrumentData.ImageLeftSide = this.imageManager.Value.GetWirelessConnectionInstrumentImage(
                instrumentData.InstrumentKey,
                !this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException) ? instrumentData.Receiver : instrumentData.FittingLevelReceiver.FeatureId,
                instrumentData.IsSupported,
                StrictSide.Left);

            instrumentData.ImageRightSide = this.imageManager.Value.GetWirelessConnectionInstrumentImage(
                instrumentData.InstrumentKey,
                !this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException) ? instrumentData.Receiver : instrumentData.FittingLevelReceiver.FeatureId,
                instrumentData.IsSupported,
                StrictSide.Right);

            instrumentData.ImageToShow = instrumentData.SetImageToShow(instrumentData.SelectedSide);

            this.usageLogger.Value.ButtonClicked("Receiver", "", instrumentData.InstanceGuid.ToString());
        }

        // The preselector receives the live read-only list, so it works on the entries after
        // pruning.
        private void UpdatePreselection(bool fullDetection)
        {
            this.Log().Debug("UpdatePreselection");

            this.preselector.Value.UpdatePreselection(this.DetectedInstruments, fullDetection);
        }

        // Takes the serial numbers in the visible list that are missing from the backup and
        // removes those instruments. For example, a list with SN1, SN2 and SN3 against a backup
        // with SN2, SN3 and SN4 removes SN1 only. Entries with an empty serial number are never
        // removed.
        private void RemoveNotDetectedInstruments()
        {
            this.Log().Debug($"RemoveNotDetectedInstruments");

            var previousSerialNumbers = this.instruments
                .Where(x => !string.IsNullOrEmpty(x.SerialNumber))
                .Select(x => x.SerialNumber)
                .ToArray();

            string[] currentlyDetectedSerialNumbers;
            // The snapshot is taken under the lock, so detections arriving meanwhile cannot change
            // the array being compared.
            lock (this.detectedInstrumentsBackupLocker)
            {
                currentlyDetectedSerialNumbers = this.detectedInstrumentsBackup.Where(x => !string.IsNullOrEmpty(x.SerialNumber))
                    .Select(x => x.SerialNumber)
                    .ToArray();
            }

            this.Log().Debug($"RemoveNotDetectedInstruments - previous SNs: {String.Join(", ", previousSerialNumbers)}");
            this.Log().Debug($"RemoveNotDetectedInstruments - detected SNs: {String.Join(", ", currentlyDetectedSerialNumbers)}");

            var serialNumbersToRemove = previousSerialNumbers
                .Where(x => !currentlyDetectedSerialNumbers.Contains(x))
                .ToArray();

            if (!serialNumbersToRemove.Any()) return;

            this.Log().Debug($"RemoveNotDetectedInstruments - SNs to remove: {String.Join(", ", serialNumbersToRemove)}");

            foreach (var serialNumber in serialNumbersToRemove)
            {
                // Single expects exactly one visible instrument per serial number being removed.
                var instrumentToRemove = this.instruments.Single(x => x.SerialNumber == serialNumber);
                RemoveInstrument(this.instruments, instrumentToRemove);
            }
        }

        
        // detectInfo must be non-null because it is read for the log at once. The result carries a
        // beep command and both select commands built from the side-assignment info.
        private InstrumentData GetInstrumentData(DetectInformation detectInfo)
            {
                this.Log().Debug("GetInstrumentData - SN " + detectInfo.SerialNumber);

                var instrumentData = this.instrumentHelpers.Value.GetInstrumentData(detectInfo);

                var instrumentSideAssignmentInfo = DetectedSidesHelper.GetInstrumentSideAssignmentInfo(detectInfo);

                this.SetupBeepCommand(instrumentData, detectInfo);
                this.SetupSelectCommands(instrumentData, detectInfo, instrumentSideAssignmentInfo);

                return instrumentData;
            }

        // SelectedSide is cleared before removal, so the removed object no longer claims a side.
        private static void RemoveInstrument(ICollection<InstrumentData> collection, InstrumentData instrument)
        {
            instrument.SelectedSide = null;
            collection.Remove(instrument);
        }

        // Public and throws on null detect information. The can-execute delegate is evaluated on
        // each query. It requires the beep service to accept the channel, a full non-legacy
        // instrument, a working smart speaker if one is present (no module counts as working) and
        // support in the current mode.
        public void SetupBeepCommand(InstrumentData result, Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DetectInformation detectInformation)
        {
            if (detectInformation == null)
            {
                throw new ArgumentNullException(nameof(detectInformation));
            }

            result.BeepCommand = new UICommand(
                () => this.beepService.Value.PlayBeep(detectInformation.CommunicationChannel, result.InstanceGuid.ToString()),
                () => this.beepService.Value.CanBeep(detectInformation.CommunicationChannel) &&
                      !detectInformation.IsPartialPhoenixInstrument &&
                      !detectInformation.IsLegacyInstrument &&
                      (detectInformation.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ?? true) &&
                      this.IsInstrumentSupportedInCurrentMode(detectInformation),
                this.eventAggregator,
                this.UiSynchronizationContext);
        }

        // When remote assistance is not off, platform support alone is not enough and
        // remote-assistance support is also required. Platform false gives false; platform true
        // with remote assistance off gives true; with it on, the remote-assistance flag decides.
        private bool IsInstrumentSupportedInCurrentMode(DetectInformation detectInformation)
        {
            var supported = detectInformation.InstrumentSupportedByPlatformConfiguration;
            if (supported && !this.remoteAssistanceStatus.Value.IsOff)
            {
                supported = detectInformation.InstrumentSupportedInRemoteAssistance;
            }
            return supported;
        }

        // Used for select commands when the feature toggle is on. It needs the side to be
        // selectable, no beep playing and a wireless last device, where a missing device counts as
        // not wireless. A smart speaker must be absent, or present and working on this side: a
        // module that is not working returns false.
        internal bool CheckCanExecuteSetupSelectCommand(InstrumentData result, StrictSide side, bool canSelect)
        {
            var isSmartSpeakerAttachedAndWorking = result.DetectInfo.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking();
            if (canSelect &&
                !this.beepService.Value.IsBeeping() &&
                (this.communicationDevicesProvider.Value.LastCommunicationDevice?.IsWireless ?? false) &&
                (isSmartSpeakerAttachedAndWorking == null ||
                 (isSmartSpeakerAttachedAndWorking == true && result.PhysicalSide == side)))
            {
                return true;
            }
            return false;
        }

        // Swappable instruments may be selected on either side; others only on the sides proposed
        // for them. With the feature toggle on, every check sits in canExecute and the commands
        // are always available. With it off, canExecute checks side, beeping and speaker, while
        // availability checks the wireless device and physical side.
        internal void SetupSelectCommands(InstrumentData result, DetectInformation detectInfo, InstrumentSideAssignmentInfo sideAssignmentInfo)
        {
            var canSelectSide = new Sideable<bool>
            {
                Right = !detectInfo.CanSwapInstrumentSide ? sideAssignmentInfo.IsProposedOnRight : true,
                Left = !detectInfo.CanSwapInstrumentSide ? sideAssignmentInfo.IsProposedOnLeft : true
            };

            Sideable<Func<bool>> canExecute = null;
            Sideable<Func<bool>> isAvailable = null;
            if (featureToggles.Value.IsEnabled(FeatureName.HearingProgramChangesInMultipleException))
            {
                canExecute = new Sideable<Func<bool>>
                {
                    Right = () => CheckCanExecuteSetupSelectCommand(result, StrictSide.Right, canSelectSide.Right),
                    Left = () => CheckCanExecuteSetupSelectCommand(result, StrictSide.Left, canSelectSide.Left)
                };
                isAvailable = new Sideable<Func<bool>>
                {
                    Right = () => true,
                    Left = () => true
                };
            }
            else
            {
                canExecute = new Sideable<Func<bool>>
                {
                    Right = () =>
                        canSelectSide.Right &&
                        !this.beepService.Value.IsBeeping() &&
                        (result.DetectInfo.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ?? true),
                    Left = () =>
                        canSelectSide.Left &&
                        !this.beepService.Value.IsBeeping() &&
                        (result.DetectInfo.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ?? true)
                };
                isAvailable = new Sideable<Func<bool>>
                {
                    Right = () => this.CheckSelectCommandAvailability(result, canSelectSide.Right, StrictSide.Right),
                    Left = () => this.CheckSelectCommandAvailability(result, canSelectSide.Left, StrictSide.Left)
                };
            }

            this.Log().Debug($"SetupSelectCommands: canSelectSide=({canSelectSide.Left}, {canSelectSide.Right}), isAvailable=({isAvailable.Left}, {isAvailable.Right})");

            // The bool parameter tells a remove-button call apart from a checkbox click.
            // canExecute ignores it.
            result.SelectCommand.Left = new UICommand<bool>(
                 isCalledByRemoveButton => this.ExecuteSelectInstrument(result, StrictSide.Left, isCalledByRemoveButton),
                a => canExecute.Left(), isAvailable.Left, this.eventAggregator, this.UiSynchronizationContext
             )
            {
                Id = result.SerialNumber + "Left"
            };

            result.SelectCommand.Right = new UICommand<bool>(
                 isCalledByRemoveButton => this.ExecuteSelectInstrument(result, StrictSide.Right, isCalledByRemoveButton),
                a => canExecute.Right(), isAvailable.Right, this.eventAggregator, this.UiSynchronizationContext
                )
            {
                Id = result.SerialNumber + "Right"
            };

            this.SetSelectCommandResourceDelegates(result);
        }

        // Same rule as CheckCanExecuteSetupSelectCommand except that a playing beep does not
        // matter.
        private bool CheckSelectCommandAvailability(InstrumentData result, bool canSelectSide, StrictSide side)
        {
            var isSmartSpeakerAttachedAndWorking = result.DetectInfo.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking();
            if (canSelectSide &&
                (this.communicationDevicesProvider.Value.LastCommunicationDevice?.IsWireless ?? false) &&
                (isSmartSpeakerAttachedAndWorking == null ||
                 (isSmartSpeakerAttachedAndWorking == true && result.PhysicalSide == side)))
            {
                return true;
            }
            return false;
        }

        // Has to be applied again whenever a select command object is replaced, which is why the
        // replacement-list builders call it after disabling sides.
        private void SetSelectCommandResourceDelegates(IInstrumentData instrumentData)
        {
            ((IUIDataItem)instrumentData.SelectCommand.Left).SetResourceLabelDelegate(this.StringResolver.GetStringResolver("String.ConnectDetect.Wireless.SelectOnLeft.Header"));
            ((IUIDataItem)instrumentData.SelectCommand.Right).SetResourceLabelDelegate(this.StringResolver.GetStringResolver("String.ConnectDetect.Wireless.SelectOnRight.Header"));
        }

        // Reads the command's IsChecked at execution time. A checked side with no remove request
        // takes that side from every other detected instrument and unchecks the opposite side
        // here. Otherwise this instrument loses its side. For example, if A holds Left and B's
        // Left is checked, A is cleared and B becomes Left with Right unchecked.
        private void ExecuteSelectInstrument(
            InstrumentData instrument, 
            StrictSide side, 
            bool isCalledByRemoveButton)
        {
            this.Log().Debug($"ExecuteSelectInstrument for {side}; calledByRemoveButton={isCalledByRemoveButton}");

            if (instrument.SelectCommand[side].IsChecked && !isCalledByRemoveButton)
            {
                foreach (var hi in this.DetectedInstruments.Where(hi => hi != instrument && hi.SelectedSide == side))
                {
                    hi.SelectedSide = null;
                    hi.SelectCommand[side].IsChecked = false;
                }

                instrument.SelectedSide = side;
                instrument.SelectCommand[side.Flip()].IsChecked = false;
            }
            else
            {
                instrument.SelectedSide = null;
                instrument.SelectCommand[side].IsChecked = false;
            }

            // Gives names such as SelectLeft or RemoveSelectionRight for the usage log.
            var callName = (!isCalledByRemoveButton ? "Select" : "RemoveSelection") + (side == StrictSide.Left ? "Left" : "Right");

            this.usageLogger.Value.ButtonClicked(callName, "", instrument.InstanceGuid.ToString());
        }

        // A fixed index wins. A selected instrument goes right after the last selected one, or at
        // the front when none is selected. Anything else is appended. For example, [S1 selected,
        // S2 selected, U1] plus a selected N places N at index 2. Every add also subscribes the
        // receiver handler, including adds to the replacement list.
        private void AddToCollection(ClearAwareObservableCollection<InstrumentData> collection, InstrumentData instrumentData, int insertAt = -1)
        {
            if (insertAt > -1)
            {
                collection.Insert(insertAt, instrumentData);
            }
            else if (instrumentData.IsSelected)
            {
                // add new selected instrument next to the last selected one
                var lastSelectedInstrument = collection.LastOrDefault(instrument => instrument.IsSelected);
                if (lastSelectedInstrument != null)
                {
                    collection.Insert(collection.IndexOf(lastSelectedInstrument) + 1, instrumentData);
                }
                else
                {
                    var firstInstrument = collection.FirstOrDefault();
                    var insertIndex = firstInstrument != null
                        ? collection.IndexOf(firstInstrument)
                        : collection.Count;
                    collection.Insert(insertIndex, instrumentData);
                }
            }
            else
            {
                collection.Add(instrumentData);
            }

            instrumentData.PropertyChanged += this.OnInstrumentDataPropertyChanged;
        }

        // Accepts this module's session or the session that currently owns the medium connection.
        protected override bool IsValidSessionWithMediumConnection(string fittingSessionId)
        {
            return fittingSessionId == this.SessionId || fittingSessionId == this.temporarySessionManager.Value.SessionThatOwnsMediumConnection;
        }

        // The sensor covers only the synchronous part up to scheduling, not the dispatched work.
        // Events for other sessions, and events the base class reports as no change, stop before
        // the connection info is stored.
        protected override void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            using var inspection = ((ISensorLogging)this.Log()).CreatePerformanceSensor("EventHandler", "ConnectionStatusChangedEvent+ConnectionModule");

            if (!this.IsValidSessionWithMediumConnection(e.FittingSessionId))
            {
                return;
            }

            base.OnConnectionStatusChanged(e);
            if (!this.IsConnectionStatusChanged(e.ConnectionInfo))
            {
                return;
            }

            var inspectionMessageContext
                = $"{nameof(this.OnConnectionStatusChanged)} /Left={e.ConnectionInfo.Left?.ConnectionStatus}/Right={e.ConnectionInfo.Right?.ConnectionStatus}/";

            this.performanceEventLogging.Value.LogEvent("ConnectionStatusChanged", $"/Left={e.ConnectionInfo.Left?.ConnectionStatus}/Right={e.ConnectionInfo.Right?.ConnectionStatus}/");

            this.Log().Debug($"{inspectionMessageContext}");

            this.SetConnectionInfo(e.ConnectionInfo);

            this.Log().Debug($"{inspectionMessageContext}BeginInvoke/Schedule/Started/");
            
            // Exceptions, including those raised after the awaits inside, are caught and logged
            // here, because nothing in this method waits for the delegate.
            this.BeginInvoke(async () =>
            {
                try
                {
                    this.Log().Debug($"{inspectionMessageContext}BeginInvoke/Started/");

                    // The branches are tested in order, so earlier ones take priority. Connecting
                    // wins over everything, an active error wins over lost or disconnected
                    // statuses, and a smart speaker disconnect wins over a plain Disconnected
                    // status.
                    if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Connecting))
                    {
                        this.Log().Debug("/BeginInvoke/IF/1/IsInStatus(Connecting)/");

                        if (this.ConnectDetectState != ConnectDetectState.Connection)
                        {
                            this.Log().Debug("/BeginInvoke/IF/1/11/");

                            this.isRetrying = false;

                            this.ConnectDetectState = ConnectDetectState.Connection;
                        }
                    }
                    else if (this.hasError)
                    {
                        this.Log().Debug("/BeginInvoke/IF/2/this.hasError/");

                        // The state is reset only when in Connection, with no retry in progress
                        // and no medium error dialog open, so a retry or an open dialog keeps the
                        // connection view in place.
                        if (this.ConnectDetectState == ConnectDetectState.Connection && !this.isRetrying && !IsMediumErrorDialogOpened)
                        {
                            this.Log().Debug("/BeginInvoke/IF/2/21/");

                            this.ConnectDetectState = ConnectDetectState.NotApplicable;
                        }
                    }
                    else if ((e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.ConnectionLost)
                        || e.ConnectionInfo.HasError()) && !this.SmartSpeakerModuleEventHandler.DisconnectedSides.Any())
                    {
                        // Reached only without an active error and when no smart speaker side has
                        // been reported disconnected. Views are closed before the error dialog
                        // opens.
                        this.Log().Debug("/BeginInvoke/IF/3/IsInStatus(ConnectionLost) || ConnectionInfo.HasError()/");

                        this.Log().Debug($"Error Left - /{e.ConnectionInfo?.Left?.ErrorInfo?.ErrorCode}/, " +
                            $"Error Right - /{e.ConnectionInfo?.Right?.ErrorInfo?.ErrorCode}/, " +
                            $"AdditionalInfo Left - /{e.ConnectionInfo?.Left?.ErrorInfo?.AdditionalInfo}/, " +
                            $"AdditionalInfo Right - /{e.ConnectionInfo?.Right?.ErrorInfo?.AdditionalInfo}/");

                        this.CloseEntertainmentView();
                        await this.CloseDetectConnectOneWindowView();

                        // If any side's error calls for full detection, the dialog retries through
                        // Retry, which may detect again. Otherwise it only reconnects.
                        Action retryAction = e.ConnectionInfo.Any(info =>
                            this.communicationErrorSupport.Value.ShouldCommunicationErrorRetryConsiderFullDetection(info.ErrorInfo))
                                ? this.Retry : this.RetryConnect;

                        this.openCommunicationErrorCommand.Value.Execute(new CommunicationErrorData(e.ConnectionInfo, retryAction,
                            this.OnMediumErrorDialogClosed, this.ConnectionInfo));
                    }
                    else if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Disconnected) &&
                             this.SmartSpeakerModuleEventHandler.DisconnectedSides.Any())
                    {
                        this.CloseEntertainmentView();
                        await this.CloseDetectConnectOneWindowView();

                        // Reports a side only when exactly one module side disconnected; with both
                        // disconnected, side stays null.
                        var connectionError = new CommunicationErrorInfo { ErrorCode = CommunicationErrorCode.SmartSpeakerInstrumentModuleDisconnected };

                        StrictSide? side = null;
                        if (this.SmartSpeakerModuleEventHandler.DisconnectedSides.Length == 1)
                        {
                            side = this.SmartSpeakerModuleEventHandler.DisconnectedSides.First();
                        }

                        this.openCommunicationErrorCommand.Value.Execute(new CommunicationErrorData(connectionError, 
                            this.RetryConnect, 
                            this.OnMediumErrorDialogClosed,
                            side));
                        // Reset after the dialog is requested so the next status change does not
                        // raise it again.
                        this.SmartSpeakerModuleEventHandler.DisconnectedSides = StrictSides.None;
                    }
                    else if (e.ConnectionInfo.AreAllSidesNull() || e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Disconnected))
                    {
                        // A retry keeps both the state and the entertainment view, and an open
                        // error dialog keeps the state.
                        this.Log().Debug("/BeginInvoke/IF/4/ConnectionInfo.AreAllSidesNull() || ConnectionInfo.IsInStatus(Disconnected)/");

                        if (!this.isRetrying && !IsMediumErrorDialogOpened)
                        {
                            this.Log().Debug("/BeginInvoke/IF/4/41");

                            this.ConnectDetectState = ConnectDetectState.NotApplicable;
                        }

                        if (!this.isRetrying)
                        {
                            this.Log().Debug("/BeginInvoke/IF/4/42");

                            this.CloseEntertainmentView();
                        }

                        // Sides that are all null mean nothing was found at all, so the one-window
                        // entertainment step is asked to close if it can.
                        if (e.ConnectionInfo.AreAllSidesNull())
                        {
                            this.Log().Debug("/BeginInvoke/IF/4/43");

                            // Close OW if no HCA are found at all (in Detection step).

                            this.GetCommand("DetectConnect.OneWindow.TryCloseEntertainmentStep")?.Execute(null);
                        }
                    }
                    else
                    {
                        this.Log().Debug("/BeginInvoke/IF/5/else/");

                        if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Connecting))
                        {
                            this.Log().Debug("/BeginInvoke/IF/5/51/ConnectionInfo.IsInStatus(Connecting)/");

                            if (this.IsMediumErrorDialogOpened)
                            {
                                this.Log().Debug("/BeginInvoke/IF/5/51/511/");
                                this.CloseEntertainmentView();
                            }
                        }
                        else
                        {
                            // Reached for statuses that match none of the earlier branches. It
                            // publishes connected with allConnected true only when every side
                            // reports Connected, then closes entertainment.
                            this.Log().Debug("/BeginInvoke/IF/5/52/");

                            var allConnected = e.ConnectionInfo.AreAllSidesInStatus(InstrumentConnectionStatus.Connected);
                            this.NotifyConnected(e.FittingSessionId, allConnected);

                            this.CloseEntertainmentView();
                        }
                    }

                    this.Log().Debug($"{inspectionMessageContext}BeginInvoke/Finished/");
                }
                catch (Exception ex)
                {
                    this.Log().Error($"{inspectionMessageContext}BeginInvoke/Failed/", ex);
                }

            }, DispatcherPriority.Normal);

            this.Log().Debug($"{inspectionMessageContext}BeginInvoke/Schedule/Finished/");
        }

        // Each id is removed separately, as its string form.
        protected override void RemoveNotification(params Guid[] notificationId)
        {
            foreach (var id in notificationId)
            {
                this.notificationCenter.Value.RemoveNotification(id.ToString());
            }
        }

        // Maps a changed shared setting to a notification with a navigation button. The value
        // shown is the left value, or the right one when left is null. For TapCallControl on two
        // sides with different values, the Different label replaces the value-specific one. An
        // IndicatorSEUS unit overrides any setting mapping, and unknown settings with no messageId
        // push nothing.
        protected override void OnSharedEndUserSettingsChanged(EndUserSettingsChangedEvent e)
        {
            // If both sides contain a setting or both sides deviates from the default, same message is shown.
            var navigateCommand = (UICommand)null;
            string stringKey = null;
            string messageId = null;
            var sides = new Sideable<bool>();

            var value = (e.NewValue?.Left ?? e.NewValue?.Right);
            // When only one side carries a value, the other is null, so the two count as
            // different.
            var settingDifferentForBothSides = (e.NewValue?.Left != e.NewValue?.Right);

            switch (e.SettingName)
            {
                case "VolumePersistence":
                    {
                        navigateCommand = new UICommand(
                            () => this.navigateToButtonsAndIndicatorsCommand.Execute(),
                            null, uiSynchronizationContext: this.UiSynchronizationContext)
                        { LabelKey = "String.SharedEndUserSettings.ChangedSettings.ButtonsAndIndicators.Label" };
                        stringKey = $"String.SharedEndUserSettings.ChangedSettings.{e.SettingName}.{value}.Label";
                        messageId = NotificationCenterMessageConstants.VolumeControlPersistenceMessageId.ToString();
                        break;
                    }
                case "TapCallControl":
                    {
                        navigateCommand = new UICommand(
                            () => this.navigateToButtonsAndIndicatorsCommand.Execute(),
                            null, uiSynchronizationContext: this.UiSynchronizationContext)
                        { LabelKey = "String.SharedEndUserSettings.ChangedSettings.ButtonsAndIndicators.Label" };
                        if (e.Sides.Length == 2 && settingDifferentForBothSides)
                        {
                            stringKey = "String.SharedEndUserSettings.ChangedSettings." + e.SettingName + ".Different.Label";
                        }
                        else
                        {
                            stringKey = $"String.SharedEndUserSettings.ChangedSettings.{e.SettingName}.{value}.Label";
                        }
                        messageId = NotificationCenterMessageConstants.TapCallControlMessageId.ToString();
                        break;
                    }
                case "SoundEqualizer":
                {
                    navigateCommand = new UICommand(
                        () => this.navigateToDataLoggingCommand.Execute(),
                        null, uiSynchronizationContext: this.UiSynchronizationContext)
                    { LabelKey = "String.SharedEndUserSettings.ChangedSettings.DataLogging.Label" };
                    stringKey = "String.SharedEndUserSettings.ChangedSettings." + e.SettingName + ".Label";
                    messageId = NotificationCenterMessageConstants.SoundEqualizerMessageId.ToString();
                    break;
                }
            }

            if (e.UnitName == "IndicatorSEUS")
            {
                navigateCommand = new UICommand(
                    () => this.navigateAudibleIndicatorCommand.Execute(),
                    null, uiSynchronizationContext: this.UiSynchronizationContext)
                { LabelKey = "String.SharedEndUserSettings.ChangedSettings.AudibleIndicators.Label" };
                stringKey = "String.SharedEndUserSettings.ChangedSettings.AudibleIndicators.ValueChanged.Label";
                messageId = NotificationCenterMessageConstants.AudibleIndicatorsMessageId.ToString();
            }

            // Marks each side listed in the event; a null list leaves both sides false.
            e.Sides?.ForEach(side => sides.Assign(side, true));

            // Only push message for supported EndUserSettings.
            if (messageId != null)
            {
                var request = new NotificationRequest(messageId, "String.SharedEndUserSettings.ChangedSettings.Header", stringKey, sides, navigateCommand);
                this.notificationCenter.Value.PushNotification(request);
            }
        }

        protected override void SetConnectDetectState(ConnectDetectState value)
        {
            base.SetConnectDetectState(value);

            this.Log().Debug($"{nameof(this.SetConnectDetectState)}: {value}");
        }

        /// <inheritdoc />
        protected override void OnConnectCompleted(ConnectCompletedEvent e)
        {
            // The base handling runs first, then the flow source is completed, which releases any
            // RetryConnectAsync waiting on it. The new-fitting flag is consumed here so the event
            // is published once per resolved decision.
            base.OnConnectCompleted(e);
            this.Log().Debug("OnConnectCompleted");

            this.SetConnectionFlowCompletionResult();

            if (this.isNewFittingRequested)
            {
                this.isNewFittingRequested = false;
                this.PublishEvent(new NewFittingStartedEvent());
            }

            this.performanceEventLogging?.Value.LogEvent("ConnectionFlowEnd");
        }

        // Acts only while connecting with at least one detected instrument marked corrupted. It
        // publishes an empty connection status for the session, resets the state and shows the
        // conflict view.
        private void OnInstrumentWithCorruptedFirmwareDetected(InstrumentWithCorruptedFirmwareDetectedEvent e)
        {
            if (!IsValidSessionWithMediumConnection(e.FittingSessionId))
            {
                return;
            }

            if (this.DetectedInstruments.All(x => !x.HasCorruptedData) || this.ConnectionInfo == null || !this.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Connecting))
            {
                this.Log().Debug("There was no instrument with corrupted data detected or connection info was not in Connecting status.");
                return;
            }

            this.PublishEvent(new ConnectionStatusChangedEvent
            {
                ConnectionInfo = new Sideable<ConnectInfo>(),
                FittingSessionId = e.FittingSessionId
            });

            this.ConnectDetectState = ConnectDetectState.NotApplicable;
            this.Log().Debug("Opening corrupted firmware dialog...");
            this.ShowCorruptFirmwareDialog(this.ConnectionInfo);
        }

        // Uses IsValidSession rather than the medium-connection check, so only this module's own
        // session clears the list.
        private void OnTransferSettingsApplied(TransferSettingsAppliedEvent e)
        {
            if (!this.IsValidSession(e.FittingSessionId))
            {
                return;
            }

            this.ClearDetectedInstruments();
        }

        
        // Sets the Connected state before publishing, so subscribers see the updated state.
        private void NotifyConnected(string sessionId, bool allConnected)
        {
            this.ConnectDetectState = ConnectDetectState.Connected;
            this.PublishEvent(
                new InstrumentsConnectedEvent { FittingSessionId = sessionId, AllSidesConnected = allConnected });
        }

        // No session filter applies. Either side choosing NewFitting arms the flag that
        // OnConnectCompleted turns into NewFittingStartedEvent, and the decision then completes
        // the pending Collect.
        private void OnConnectionConflictsResolved(ConnectionConflictsResolvedEvent e)
        {
            this.ConnectDetectState = ConnectDetectState.Connection;
            var decision = this.conflictManager.Value.Decision();
            this.isNewFittingRequested = new[] { decision.SideDecisions.Left, decision.SideDecisions.Right }.Any(side => side?.Source == SettingSelection.NewFitting);
            TrySetConflictsCompletionResult(decision);
        }

        // Sides present in the connection info are matched to detected instruments by
        // communication channel. With no sides present, each side takes the first detected
        // instrument proposed for it. For example, connect info with only Left on channel 2 yields
        // the instrument on channel 2 for Left and leaves Right empty.
        internal Sideable<DetectInformation> FindDetectInfo(Sideable<ConnectInfo> newConnectionInfo)
        {
            var detectInfo = new Sideable<DetectInformation>();
            if (newConnectionInfo.StrictSides().Any())
            {
                foreach (var side in newConnectionInfo.StrictSides())
                {
                    detectInfo.Assign(side,
                           this.DetectedInstruments.FirstOrDefault(di =>
                                di.CommunicationChannel == newConnectionInfo.Value(side).CommunicationChannel)?.DetectInfo);
                    this.UseFittingLevelFromSession(newConnectionInfo, detectInfo, side);
                    this.Log().Debug($"{nameof(this.FindDetectInfo)}: HI with SN {detectInfo?.Value(side)?.SerialNumber}, on channel {detectInfo?.Value(side)?.CommunicationChannel}");
                }
            }
            else
            {
                foreach (var side in StrictSides.Both)
                {
                    // If there is a partial detection (selected instruments were not detected), don't base side on CommunicationChannel
                    // but on Side from previous detection
                    detectInfo.Assign(side,
                        this.DetectedInstruments.FirstOrDefault(
                                di => di.ProposedSide == side)?.DetectInfo);

                    this.Log().Debug($"{nameof(this.FindDetectInfo)}: first (partial) HI on channel {detectInfo.Value(side)?.CommunicationChannel}");
                }
            }

            return detectInfo;
        }

        // Requires a last communication device, since it is read without a null check. It acts
        // only over a wireless link in fine tuning, for a replacement candidate on this side with
        // a removable speaker and the both-replacement same-physical-side conflict. In that case
        // it overwrites the key's fitting level with the session's non-empty level when the two
        // differ.
        private void UseFittingLevelFromSession(
            Sideable<ConnectInfo> newConnectionInfo,
            Sideable<DetectInformation> detectInfo,
            StrictSide side)
        {
            if (this.communicationDevicesProvider.Value.LastCommunicationDevice.IsWireless && this.FittingSupport.IsInFineTuning)
            {
                this.Log().Debug($"{nameof(this.UseFittingLevelFromSession)}");
                var detectedInstrument = detectInfo.Value(side);

                if (detectedInstrument != null &&
                    detectedInstrument.ReplacementCandidate != null &&
                    detectedInstrument.ReplacementCandidate.Value(side) &&
                    newConnectionInfo.Value(side).Conflicts.Contains(ConnectConflictType.HicBothReplacementWithSamePhysicalSide) &&
                    HipcConfigurationExtensions.RemovableSpeaker(detectedInstrument.InstrumentKey) == "HIPC.RemovableSpeaker.Yes")
                {
                    var fittingLevelFromSessions = detectedInstrument.SessionRemovableSpeakerLevel;
                    if (fittingLevelFromSessions != null && fittingLevelFromSessions.HasSide(side))
                    {
                        var fittingLevelFromSession = fittingLevelFromSessions.Value(side);
                        var fittingLevelFromDetection = HipcConfigurationExtensions.FittingLevel(detectedInstrument.InstrumentKey);
                        if (!string.IsNullOrEmpty(fittingLevelFromSession) && fittingLevelFromDetection != fittingLevelFromSession)
                        {
                            this.Log().Debug($"{nameof(UseFittingLevelFromSession)} - changing fitting level from detected {fittingLevelFromDetection} to {fittingLevelFromSession} from session");
                            HipcConfigurationExtensions.SetProperty(detectedInstrument.InstrumentKey, new StringProperty("HIPC.FittingLevel", fittingLevelFromSession));
                        }
                    }
                }
            }
        }

        // The task is discarded, so callers such as dialog retry actions return at once.
        private void RetryConnect()
        {
            _ = this.RetryConnectAsync();
        }

        // Conflicts are aborted and flags cleared before waiting, so a stale error or auto-connect
        // failure cannot fire while the running flow ends. The one-window view is activated only
        // after that flow's ConnectCompleted.
        private async Task RetryConnectAsync()
        {
            this.Log().Debug("RetryConnect - in async call");

            this.CancelConflictsResolution();
            this.ClearPendingFlags();
            this.transferSettingsSourceSessionManager.Value.UpdateTemporarySessionsStoringPreviousSelection();

            if (this.connectFlowCompletionSource != null)
            {
                await this.connectFlowCompletionSource.Task.ConfigureAwait(false);
                this.Log().Debug("RetryConnect - connectFlowCompletionSource completed");
            }

            this.Log().Debug("RetryConnect - activating OW");
            // The one-window view receives the business-logic retry as its callback, so the actual
            // reconnect runs from that view.
            await this.detectConnectOneWindowActivator.Value.ActivateAsync(
                new DetectConnectInitParams(DetectConnectInitMode.Connection, this.RetryConnectInBusinessLogic)).ConfigureAwait(false);
        }

        private void RetryConnectInBusinessLogic()
        {
            this.Log().Debug("RetryConnect - BL retry");

            this.connectManager.Value.Retry(this.SessionId);
        }

        // Awaited by callers so that error dialogs open only after the one-window view has closed.
        private async Task CloseDetectConnectOneWindowView()
        {
            this.Log().Debug("CloseDetectConnectOneWindowView");

            await this.detectConnectOneWindowActivator.Value.DeactivateAsync(false).ConfigureAwait(false);
        }

        // Only publishes a request; whichever entertainment view listens closes itself.
        private void CloseEntertainmentView()
        {
            this.Log().Debug("Requested to close Entertainment View");

            this.eventAggregator.Value.Publish(new ForceCloseEntertainmentEvent());
        }

        // Nothing is shown when detection can run in the current step or when the last device is
        // wireless. Otherwise the conflict command must exist, because its result is used without
        // a null check, and it receives each side's conflicts.
        private void ShowCorruptFirmwareDialog(Sideable<ConnectInfo> connectInfo)
        {
            this.Log().Debug("ShowCorruptFirmwareDialog");

            if (this.ShouldDetectBeExecutedInCurrentStepAndTool)
            {
                return;
            }

            if (this.communicationDevicesProvider.Value.LastCommunicationDevice.IsWireless)
            {
                this.Log().Error($"{nameof(ShowCorruptFirmwareDialog)}: No handling implemented for wireless connection.");
                return;
            }

            this.Log().Debug("ShowCorruptFirmwareDialog - activating OW");

            var showSelectedInstrumentsConflictCommand = this.GetCommand("DetectConnect.OneWindow.ShowSelectedInstrumentsConflict");

            showSelectedInstrumentsConflictCommand.Execute(
                new ShowSelectedInstrumentsConflictCommandInput
                {
                    Conflicts = connectInfo.Select(x => x.Conflicts).ToReadOnly(),
                    ContinueCallback = () => { }
                });
        }

        // Clears the open flag so the next communication error can open a dialog again.
        private void OnMediumErrorDialogClosed()
        {
            this.Log().Debug("OnMediumErrorDialogClosed");

            Interlocked.Exchange(ref this.isMediumErrorDialogOpened, 0);
        }

        // The detect info for each side comes from FindDetectInfo, which may also adjust the
        // fitting level on wireless replacement candidates.
        private void ResolveConflicts(string fittingSessionId, ConnectionConflicts conflicts)
        {
            this.Log().Debug("ResolveConflicts");

            this.conflictManager.Value.ResolveConflicts(fittingSessionId, conflicts.ConnectInfo, this.FindDetectInfo(conflicts.ConnectInfo));
        }

        private void OnConnectionConflictsAbortRequested(ConnectionConflictsAbortRequestedEvent e)
        {
            this.Log().Debug("OnConnectionConflictsAbortRequested");

            this.CancelConflictsResolution();
        }

        // Does nothing when no Collect is running. Otherwise both sides are completed as aborted,
        // which frees the field for the next Collect.
        private void CancelConflictsResolution()
        {
            if (this.conflictsCompletionSource != null)
            {
                var conflictDecision = new ConflictDecision
                {
                    SideDecisions = new Sideable<SideDecision>
                    {
                        Left = new SideDecision { IsAborted = true },
                        Right = new SideDecision { IsAborted = true }
                    }
                };
                this.TrySetConflictsCompletionResult(conflictDecision);
            }
        }

        // Detection counts as runnable only when the Detect menu command is available and
        // executable and the transfer settings wizard opened from detect/connect is not active.
        private bool ShouldDetectBeExecutedInCurrentStepAndTool
        {
            get
            {
                return this.menuAndToolBarCommandManager.Value.IsAvailable("MenuAndToolBar.Detect") &&
                this.menuAndToolBarCommandManager.Value.CanExecute("MenuAndToolBar.Detect") &&
                !this.viewController.Value.IsInActiveViews("TransferSettingsWizardViewFromDetectConnect");
            }
        }

        // Only one collection may run at a time. The source is created before any await, so a
        // second call after this point throws rather than overwriting it.
        public Task<ConflictDecision> Collect(string fittingSessionId, ConnectionConflicts conflicts)
        {
            if (this.conflictsCompletionSource != null)
            {
                throw new InvalidOperationException("Cannot start new Collect process, when there is already one running.");
            }

            this.Log().Debug($"Collect");

            this.conflictsCompletionSource = new TaskCompletionSource<ConflictDecision>();

            return this.CollectAsync(fittingSessionId, conflicts);
        }

        private async Task<ConflictDecision> CollectAsync(string fittingSessionId, ConnectionConflicts conflicts)
        {
            this.Log().Debug($"Collect - in async call");

            // The task is taken before the detection wait and ResolveConflicts because a cancel
            // may arrive during the wait and a decision may arrive synchronously.
            // TrySetConflictsCompletionResult then nulls the field, but the captured task still
            // carries the result.
            var conflictsTask = this.conflictsCompletionSource.Task;

            if (this.detectionCompletionSource != null)
            {
                await this.detectionCompletionSource.Task.ConfigureAwait(false);
            }

            // Runs after the detection wait, so the detect info lookup sees the list as pruned by
            // that detection.
            this.ResolveConflicts(fittingSessionId, conflicts);

            return await conflictsTask.ConfigureAwait(false);
        }

        // The field is cleared even when TrySetResult fails, so a later Collect can always start.
        // The caller name only labels the warnings.
        private void TrySetConflictsCompletionResult(ConflictDecision conflictDecision, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = null)
        {
            this.Log().Debug($"TrySetConflictsCompletionResult");

            if (this.conflictsCompletionSource == null)
            {
                this.Log().Warn($"({callerMemberName}) Unable to set conflict decision when conflictsCompletionSource does not exist.");
                return;
            }

            if (!this.conflictsCompletionSource.TrySetResult(conflictDecision))
            {
                this.Log().Warn($"({callerMemberName}) Unable to set conflict decision for task completion.");
            }

            this.conflictsCompletionSource = null;
        }

        // Uses IsValidSession, so failures reported for the medium-owning session are ignored
        // here.
        private void OnAutoConnectFailedEvent(AutoConnectFailedEvent e)
        {
            if (!this.IsValidSession(e.FittingSessionId))
            {
                return;
            }

            this.Log().Debug("OnAutoConnectFailedEvent");

            this.pendingAutoConnectFailedConfirmation = true;
            this.anyReplacementCandidates = e.AnyReplacementCandidates;

            this.Log().Debug("OnAutoConnectFailedEvent - activating OW");
            this.ShowAutoConnectFailed();
        }

        // Completes synchronously. It locks the office host, drops stale error and auto-connect
        // flags, and starts a new flow source that ConnectCompleted will finish.
        public Task NotifyConnectionFlowStarted(string fittingSessionId, Sideable<ConnectInfo> info)
        {
            this.Log().Debug("NotifyConnectionFlowStarted");

            this.PublishEvent(new NoahOfficeLockableEvent() { NoahEventAction = NoahEventAction.Connect });

            this.ClearPendingFlags();
            this.InitializeConnectionFlowCompletionSource();
            return Task.CompletedTask;
        }

        // Only releases the lock. The flow source is finished by ConnectCompleted, not here.
        public Task NotifyConnectionFlowEnded(string fittingSessionId)
        {
            this.Log().Debug("NotifyConnectionFlowEnded");

            this.PublishEvent(new NoahOfficeLockableEvent() { NoahEventAction = NoahEventAction.Release });

            return Task.CompletedTask;
        }

        private void InitializeConnectionFlowCompletionSource()
        {
            this.Log().Debug("InitializeConnectionFlowCompletionSource");
            // A source left from an earlier flow is logged and then replaced.
            if (this.connectFlowCompletionSource != null)
            {
                this.Log().Error("Connection flow started while the previous flow has not finished.");
            }

            this.connectFlowCompletionSource = new TaskCompletionSource<bool>();
        }

        private void SetConnectionFlowCompletionResult()
        {
            this.Log().Debug("SetConnectionFlowCompletionResult");
            // Completing and then clearing means a second call finds null and only logs, instead
            // of throwing from a repeated SetResult.
            if (this.connectFlowCompletionSource == null)
            {
                this.Log().Error("Trying to set connection flow result, but the source wasn't initialized.");
                return;
            }

            this.connectFlowCompletionSource.SetResult(true);
            this.connectFlowCompletionSource = null;
        }

        private void InitializeDetectionCompletionSource()
        {
            this.Log().Debug("InitializeDetectionCompletionSource");
            // A source left from an earlier detection is logged and then replaced.
            if (this.detectionCompletionSource != null)
            {
                this.Log().Error("Detection started while a previous one has not finished.");
            }

            this.detectionCompletionSource = new TaskCompletionSource<bool>();
        }

        private void SetDetectionCompletionResult()
        {
            this.Log().Debug("SetDetectionCompletionResult");
            // As with the flow source, clearing after SetResult makes a repeated completion a
            // logged no-op.
            if (this.detectionCompletionSource == null)
            {
                this.Log().Error("Cannot set detection result - the source was not initialized.");
                return;
            }

            this.detectionCompletionSource.SetResult(true);
            this.detectionCompletionSource = null;
        }

        private void SetDetectingStateIfNeeded()
        {
            // Outside a step where detection can run, detection proceeds without moving the state
            // to Detection.
            if (this.ShouldDetectBeExecutedInCurrentStepAndTool)
            {
                this.ConnectDetectState = ConnectDetectState.Detection;
            }
        }

        // Leaves isRetrying untouched; the status and detection handlers clear that flag.
        private void ClearPendingFlags()
        {
            this.pendingAutoConnectFailedConfirmation = false;
            this.anyReplacementCandidates = false;

            this.hasError = false;
        }

        // Detaches the receiver handler from each removed item, pairing with the subscription in
        // AddToCollection.
        private void OnDetectedInstrumentsItemsCleared(object sender, IEnumerable<InstrumentData> oldItems)
        {
            oldItems.ForEach(i => i.PropertyChanged -= this.OnInstrumentDataPropertyChanged);
        }

        // Rebuilt in one batch so listeners get a single change notification. The identical-serial
        // pass runs over all instruments before the candidate pass, because the candidate pass
        // skips channels already in the list and looks back at identical-serial entries.
        private void RefreshReplacementInstruments()
        {
            this.Log().Debug($"RefreshReplacementInstruments");

            this.replacementInstruments.BlockMultipleCollectionChangedEvents(() =>
            {
                this.replacementInstruments.Clear();

                var sessionInstruments = this.InstrumentSelectionManager
                    .GetInstrumentSelectionSnapshot(((IProvideFittingSession)this.FittingSupport).SessionId);


                this.instruments.ForEach(detectedInstrument =>
                {
                    this.AddInstrumentIdenticalSerialNumber(detectedInstrument, sessionInstruments);
                });

                this.instruments.ForEach(detectedInstrument =>
                {
                    this.AddInstrumentReplacementCandidate(detectedInstrument, sessionInstruments);
                });
            });
        }

        // Adds a detected instrument whose serial matches a session instrument, unless its channel
        // is already listed. It records the matching session side, turns off receiver selection,
        // disables sides the session lacks, and disables both sides if any session side is already
        // checked.
        private void AddInstrumentIdenticalSerialNumber(
            InstrumentData detectedInstrument,
            Sideable<InstrumentKey> sessionInstruments)
        {
            this.Log().Debug("AddInstrumentIdenticalSerialNumber");

            var isSerialNumberSameAsNotSelectedPartBeforeStart = this.ReplacementInstruments.All(replacementInstrument =>
                replacementInstrument.CommunicationChannel != detectedInstrument.CommunicationChannel);

            var identicalSerialNumberSide = sessionInstruments.Any(sessionInstrument =>
                sessionInstrument.SerialNumber == detectedInstrument.SerialNumber);

            if (isSerialNumberSameAsNotSelectedPartBeforeStart &&
                identicalSerialNumberSide)
            {
                this.Log().Debug("AddInstrumentIdenticalSerialNumber - SN matches with one in session");

                // First cannot fail here because the serial match was just confirmed over the same
                // session values.
                var notSelectedSide = sessionInstruments.StrictSides().First(s => sessionInstruments.Value(s).SerialNumber == detectedInstrument.SerialNumber);
                detectedInstrument.IdenticalSerialNumberSide = notSelectedSide;
                this.AddToCollection(this.replacementInstruments, detectedInstrument);
                detectedInstrument.HasSelectableReceiver = false;

                foreach (var side in StrictSides.Both)
                {
                    if (!sessionInstruments.HasSide(side))
                    {
                        this.DisableSelection(detectedInstrument, side);
                    }
                    else if (detectedInstrument.SelectCommand[side].IsChecked)
                    {
                        // match instruments will have always both checkboxes disabled to prevent users
                        // selecting another instrument temporarily before match instrument is shown in Entertainment
                        this.DisableSelectionForBothSides(detectedInstrument);
                    }
                }

                this.SetSelectCommandResourceDelegates(detectedInstrument);
            }
        }

        // Skips instruments whose channel is already listed or whose serial matches the session,
        // and requires at least one side flagged as a replacement candidate. If an
        // identical-serial entry is already listed, that entry's side is disabled here and the
        // other is kept. For example, an entry identical on Left with no speaker disables Left and
        // keeps Right, and the instrument is dropped if Right is not a candidate.
        private void AddInstrumentReplacementCandidate(
            InstrumentData detectedInstrument,
            Sideable<InstrumentKey> sessionInstruments)
        {
            this.Log().Debug("AddInstrumentReplacementCandidate");

            var anyReplacementCandidate = this.ReplacementInstruments.All(replacementInstrument =>
                replacementInstrument.CommunicationChannel != detectedInstrument.CommunicationChannel);

            if (anyReplacementCandidate)
            {
                if (sessionInstruments.Any(sessionInstrument =>
                    sessionInstrument.SerialNumber == detectedInstrument.SerialNumber))
                {
                    // either IdenticalSerialNumber scenario, or the side has the same SN, so the rest is skipped,
                    // but the enabled side would be visible on the left one in this OW view, 
                    // which is confusing, because the second possible match is not visible
                    this.Log().Debug("AddInstrumentReplacementCandidate - SN match; skipping");

                    return;
                }

                var isValidReplacementCandidate = detectedInstrument.DetectInfo.ReplacementCandidate.Any(x => x);

                if (isValidReplacementCandidate)
                {
                    this.Log().Debug("AddInstrumentReplacementCandidate - valid replacement candidate");

                    // Without a smart speaker module, any listed entry with an identical-serial
                    // side matches. With one, only an entry whose selected side equals the
                    // module's physical side matches.
                    var previousReplacementCandidateWithSameSerialNumber = this.ReplacementInstruments.FirstOrDefault(
                        i => i.IdenticalSerialNumberSide != null &&
                             (detectedInstrument.DetectInfo.SmartSpeakerModuleData == null ||
                              detectedInstrument.DetectInfo.SmartSpeakerModuleData.PhysicalSide == i.SelectedSide));
                    if (previousReplacementCandidateWithSameSerialNumber != null)
                    {
                        this.Log().Debug("AddInstrumentReplacementCandidate - there's a replacement candidate with matching SN");

                        // if there is a match and smart speaker is attached
                        // and they share the same physical side, don't add the other one either,
                        // but disable sides that are not a replacement candidate

                        var sideToSkipAndDisable =
                            previousReplacementCandidateWithSameSerialNumber.DetectInfo.SmartSpeakerModuleData?.PhysicalSide ??
                            previousReplacementCandidateWithSameSerialNumber.IdenticalSerialNumberSide.Value;
                        var sideToEnable = sideToSkipAndDisable.Flip();

                        if (!detectedInstrument.DetectInfo.ReplacementCandidate.Value(sideToEnable))
                        {
                            this.Log().Debug("AddInstrumentReplacementCandidate - HI being added is a replacement for the side with already matching SN; skipping");
                            return;
                        }

                        this.DisableSelection(detectedInstrument, sideToSkipAndDisable);
                    }
                    else
                    {
                        this.Log().Debug("AddInstrumentReplacementCandidate - there are no replacement candidates with matching SN");

                        foreach (var side in StrictSides.Both)
                        {
                            // always show sides that were found to be replacement candidates
                            if (!detectedInstrument.DetectInfo.ReplacementCandidate.Value(side))
                            {
                                this.Log().Debug("AddInstrumentReplacementCandidate - " +
                                    $"the instrument is not a replacement for side {side}; disabling selection command");
                                this.DisableSelection(detectedInstrument, side);
                            }
                        }
                    }

                    this.SetSelectCommandResourceDelegates(detectedInstrument);
                    detectedInstrument.HasSelectableReceiver = false;
                    this.AddToCollection(this.replacementInstruments, detectedInstrument);
                }
            }
        }

        // Replaces the side's command with one that does nothing and can never execute, and whose
        // availability follows the feature toggle. The checked state carries over so the view
        // keeps showing the current selection.
        private void DisableSelection(InstrumentData instrumentData, StrictSide side)
        {
            instrumentData.SelectCommand[side] =
                new UICommand(
                    () => { }, () => false, () => this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException),
                    this.eventAggregator, this.UiSynchronizationContext)
                {
                    IsChecked = instrumentData.SelectCommand[side].IsChecked
                };
        }

        // Same replacement as DisableSelection, applied to both sides with each side's checked
        // state kept.
        private void DisableSelectionForBothSides(InstrumentData instrumentData)
        {
            instrumentData.SelectCommand[StrictSide.Left] =
                new UICommand(() => { }, () => false, () => this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException), this.eventAggregator, this.UiSynchronizationContext)
                {
                    IsChecked = instrumentData.SelectCommand[StrictSide.Left].IsChecked
                };
            instrumentData.SelectCommand[StrictSide.Right] =
                new UICommand(() => { }, () => false, () => this.IsFeatureEnabled(FeatureName.HearingProgramChangesInMultipleException), this.eventAggregator, this.UiSynchronizationContext)
                {
                    IsChecked = instrumentData.SelectCommand[StrictSide.Right].IsChecked
                };
        }

        // Disposes only the two collections; the event subscriptions made in Initialize are not
        // touched here.
        public void Dispose()
        {
            this.instruments.Dispose();
            this.replacementInstruments.Dispose();
        }

        // Hands entertainment a session provider that always reflects the parent's current
        // medium-owning session, not a copy taken when the provider was created.
        private class ConnectionModuleSessionWithMediumConnectionProvider : IProvideFittingSession
        {
            private readonly ConnectionModule parent;

            public ConnectionModuleSessionWithMediumConnectionProvider(ConnectionModule cm)
            {
                this.parent = cm;
            }

            public string SessionId => this.parent.SessionThatOwnsMediumConnection;
        }
    }
}
