/*
 * Runs a feedback measurement tool. It enables the Start, Stop and Clear commands based on the
 * selected and connected ear sides, a busy flag for each side, and the remote-assistance and
 * off-site flags, and it passes the real work to the measurement, limit, undo/redo and
 * task-completion services. StartMeasurement marks the chosen sides busy and starts the manager.
 * Timer ticks and state events then update the view until a finished or aborted event clears the
 * busy flags. Finished results are accepted under an undo action before gain is reduced.
 * Measurement events that arrive while the remote flags forbid measuring are logged and dropped.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    /// <summary>
    /// Feedback Manager ViewModel
    /// </summary>
    [Export(new[] { typeof(FeedbackManagerViewModel) }, IsSingleton = false)]
    public class FeedbackManagerViewModel : PhoenixViewModelBase, ILoggable
    {
        // Localization keys for MeasurementDetailsKey. OnFeedbackMeasurementStateChanged also
        // builds keys by appending the status name to the same
        // "String.FeedbackManager.Measurement." prefix, so new status keys must use that prefix.
        protected const string ReadyMessage = "String.FeedbackManager.Measurement.Ready";
        private const string NotReadyMessage = "String.FeedbackManager.Measurement.NotReady";
        private const string RemoteAssistanceOnMessage = "String.FeedbackManager.Measurement.DisabledForRemoteAssistance";
        private const string TelririaProgammerInRemoteMessage = "String.FeedbackManager.Measurement.DisabledForTelririaProgrammer";
        private const string SuccessfulKey = "String.FeedbackManager.Measurement.Successful";
        private const string NoiseTooHighKey = "String.FeedbackManager.Measurement.NoiseTooHigh";
        private const string CancelledKey = "String.FeedbackManager.Measurement.Cancelled";
        // OnUndoRedoActionsChanged matches these keys by substring against undo and redo action
        // names. The names built by CreateUndoRedoAction must therefore keep the key text inside
        // them.
        private const string StartMeasurementUndoRedoKey = "String.UndoRedo.FeedbackManager.StartMeasurement";
        private const string ClearMeasurementUndoRedoKey = "String.UndoRedo.FeedbackManager.Clear";

        // Each dependency is lazy and resolved on its first .Value access, not at construction.
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        // Optional import that may be null. The Logging property guards it with a null-conditional
        // access.
        private readonly Lazy<ILogging<FeedbackManagerViewModel>> logging;
        private readonly Lazy<CommonUI.Support.ISelectionSupport> selectionSupport;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IFeedbackManagerTaskCompletionSource> taskCompletionSource;
        private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;
        private readonly Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition;
        // Filled in Initialize from selectionSupport. The abort handler, the smart-speaker handler
        // and CleanupAfterClosing iterate it, so those paths depend on Initialize having run.
        private StrictSide[] availableSides;

        // Cached results of the manager queries, recomputed by UpdateCommandStates.
        // StopMeasurement and ClearMeasurement force them to false so the buttons turn off before
        // any service call returns. The Can* predicates read these caches and do not query the
        // services themselves.
        private bool canStartMeasurement;
        private bool canStopMeasurement;
        private bool canClearMeasurement;
        // Written only by UpdateIsRemoteAssistanceModeSupported, which runs only when the
        // RemoteSupportGracefulDegradation feature is on. With the feature off it stays false, so
        // IsRemoteAssistanceModeActive is always false.
        private bool isRemoteAssistanceModeSupported;
        // True when selectionSupport reports the selection at generation 7.1 or later; see
        // UpdateTelririaProgrammerSettings.
        private bool isSupportedGenerationInRemote;

        // One busy flag per side. It is set by StartMeasurement and ClearMeasurement and cleared
        // by the result, abort and cleanup paths. IsBusy is true while either side is busy.
        private readonly Sideable<bool> isBusy = new Sideable<bool>();

        // Only stores dependencies and builds helpers; subscriptions and state come later in
        // SubscribeToEvents and Initialize. The timers receive the session id as a lambda, so each
        // tick reads the current ActiveFittingSessionId rather than the one at construction.
        [ImportingConstructor]
        public FeedbackManagerViewModel(Lazy<IBatteryManager> batteryManager,
            Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager, Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IUndoRedoManager> undoRedoManager, Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IUsageLogger> usageLogger, 
            Lazy<IProgramManager> programManager, Lazy<IFeedbackManagerTaskCompletionSource> taskCompletionSource, Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler, Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition, ITimerProvider dispatcherTimerProvider, [Instance(IsOptional = true)]Lazy<ILogging<FeedbackManagerViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.batteryManager = batteryManager;
            this.feedbackMeasurementManager = feedbackMeasurementManager;
            this.ConnectedSidesInfo = connectedSidesInfo;
            this.undoRedoManager = undoRedoManager;
            this.feedbackLimitManager = feedbackLimitManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.selectionSupport = selectionSupport;
            this.usageLogger = usageLogger;
            this.programManager = programManager;
            this.taskCompletionSource = taskCompletionSource;
            this.logging = logging;
            this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
            this.isFeedbackAnalyzerMeasuringCondition = isFeedbackAnalyzerMeasuringCondition;

            // The last argument is the tick interval handed to each timer. The noise timer uses
            // 300 and the progress timer uses 100.
            NoiseLevelIndicatorTimer = new NoiseLevelIndicatorTimer(this.feedbackMeasurementManager, () => ActiveFittingSessionId, dispatcherTimerProvider, 300);
            MeasurementProgressTimer = new MeasurementProgressTimer(this.feedbackMeasurementManager, () => ActiveFittingSessionId, dispatcherTimerProvider, 100);

            // The selector calls back into CanSelectSide and IsSideAvailable. The
            // MultipleProgramSupport flag is read once here and not re-read later.
            EarSideSelector = new EarSideSelectorData(CanSelectSide, IsSideAvailable, IsFeatureEnabled(FeatureName.MultipleProgramSupport));
        }

        // Source of the connected sides, used for command states, side availability and
        // IsAnyInstrumentConnected.
        protected Lazy<IKnowConnectedSides> ConnectedSidesInfo { get; }

        /// <summary>
        /// Stores whether the measurement was aborted by the user (true) or it ended normally (false)
        /// </summary>
        protected bool IsAborted { get; set; }

        // True when the remote-assistance status is not off. It is set in Initialize and updated
        // in OnRemoteAssistanceOnOffChange.
        protected bool IsRemoteAssistanceEnabled { get; set; }

        // Set from the "IsTelririaProgrammerInOffsiteSession" condition in
        // UpdateTelririaProgrammerSettings, which runs only from Initialize.
        protected bool IsTelririaProgrammerInRemote { get; set; }

        // Set through GetValueForPropertyRelatedToRemoteAssistance: true when a measurement starts
        // or changes state, false after results are processed.
        public bool ShowSilenceIcon
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public virtual bool IsCrosReceiver
        {
            get { return GetBackingValue<bool>(); }
            protected set { SetBackingValue(value); }
        }

        //Ears
        /// <summary>
        /// Gets the ear side.
        /// </summary>
        public EarSideSelectorData EarSideSelector { get; }

        /// <summary>
        /// Gets the start measurement command.
        /// </summary>
        /// <value>
        /// The start measurement command.
        /// </value>
        public IUICommand StartMeasurementCommand { get; private set; }

        /// <summary>
        /// Gets the stop measurement command.
        /// </summary>
        /// <value>
        /// The stop measurement command.
        /// </value>
        public IUICommand StopMeasurementCommand { get; private set; }

        /// <summary>
        /// Gets the clear measurement command.
        /// </summary>
        /// <value>
        /// The clear measurement command.
        /// </value>
        public IUICommand ClearMeasurementCommand { get; private set; }

        /// <summary>
        /// Gets or sets the measurement severity indicator.
        /// </summary>
        /// <value>
        /// The measurement severity indicator.
        /// </value>
        public Severity MeasurementSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the measurement progress.
        /// </summary>
        /// <value>
        /// From 0 to 100.
        /// </value>
        public double MeasurementProgress
        {
            // Only raised by SetMeasurementProgress. It is reset to 0 on start, stop, clear and
            // undo, and set to 100 when results arrive.
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        private NoiseLevelIndicatorTimer NoiseLevelIndicatorTimer { get; }

        private MeasurementProgressTimer MeasurementProgressTimer { get; }

        /// <summary>
        /// Gets or sets the measurement details key.
        /// </summary>
        /// <value>
        /// The measurement details key.
        /// </value>
        [LanguageChangeAwareAttribute]
        public string MeasurementDetailsKey
        {
            // Usually assigned through GetMeasurementDetailsKeyValue, so remote and off-site
            // messages take priority over the requested key.
            get { return GetBackingValue<string>(); }
            protected set { SetBackingValue(value); }
        }

        public bool IsInstrumentConnected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsNoiseLevelIndicatorEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public double NoiseLevelSafeValue
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        public double NoiseValue
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        public Severity NoiseLevelSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        public double MinimumNoiseValue
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        public double MaximumNoiseValue
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        // False while any instrument reports charging, but only when the
        // "IsFittingInTheChargerSupported" condition holds; otherwise always true.
        public bool ToolEnabled
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        // Refreshed from the measurement manager on Initialize, on undo/redo changes and on
        // program manager state changes.
        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public Sideable<string> GraphViewNames
        {
            get
            {
                return this.GetBackingValue<Sideable<string>>();
            }
            set
            {
                this.SetBackingValue<Sideable<string>>(value);
            }
        }

        #region Base class overrides

        public override string HelpId
        {
            get { return "Help.21_Fitting_FeedbackManager"; }
        }

        public ILogging Logging
        {
            // Null when the optional logging import was not supplied.
            get { return logging?.Value; }
        }

        #endregion

        #region ToolViewModelBase methods

        // Checks run in order and the first failure wins. Example: with graceful degradation on,
        // remote enabled but the mode not supported, it returns false before the busy check is
        // reached.
        private bool CanClearMeasurement()
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                return false;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    return false;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                return false;
            }

            if (IsBusy())
            {
                return false;
            }

            // An empty selection disables Clear even if the cached flag is set.
            return EarSideSelector.SelectedSides.Any() && canClearMeasurement;
        }

        // Turns off all three cached flags and refreshes the commands before the awaits, so no
        // command can be retriggered while the discard runs. The selected sides are marked busy,
        // which also blocks side selection through CanSelectSide. The snapshot of the sides is
        // reused for the usage log.
        public async void ClearMeasurement()
        {
            canClearMeasurement = canStopMeasurement = canStartMeasurement = false;
            RefreshCommands();
            EarSideSelector.SelectedSides.ForEach(s => SetBusy(s, true));
            ToggleFeedbackMargin(false);
            var selectedSides = EarSideSelector.SelectedSides.ToArray();

            // The undo action created below would otherwise reach OnUndoRedoActionsChanged, which
            // re-shows the margin and resets progress in the middle of the clear. The finally
            // block restores the subscription even when a call throws.
            UnsubscribeFromEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);
            try
            {
                // The undo action is created before the discard and the gain restore.
                CreateUndoRedoAction(ClearMeasurementUndoRedoKey, selectedSides);
                // The discard targets the LimitTelriria limit type, the same type that
                // UpdateCommandStates checks for CanDiscardMeasurement.
                await taskCompletionSource.Value.DiscardMeasurementAsync(ActiveFittingSessionId, selectedSides, MeasuredLimitType.LimitTelriria);
                await taskCompletionSource.Value.RestoreOriginalGainAsync(ActiveFittingSessionId, selectedSides);
            }
            finally
            {
                SubscribeToEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);
            }

            // The busy flags are cleared before the commands are recomputed, so the Start and Stop
            // availability predicates see the idle state.
            EarSideSelector.SelectedSides.ForEach(s => SetBusy(s, false));

            UpdateAndRefreshCommands();
            RequeryToolBarAndTaskPaneCommands();

            MeasurementProgress = 0;
            // Both flags were recomputed just above by UpdateAndRefreshCommands, so Ready or
            // NotReady reflects the state after the clear.
            MeasurementDetailsKey = CanStartMeasurement() ? ReadyMessage : NotReadyMessage;
            usageLogger.Value.FeedbackMeasurementCleared(selectedSides, "FeedbackManager");
        }

        // Builds the display name from the key and the sides, then registers an undo point for the
        // active session.
        private void CreateUndoRedoAction(string undoRedoKey, StrictSide[] sides)
        {
            var undoDescription = UndoRedoActionHelper.GetUndoRedoActionName(undoRedoKey, sides);
            undoRedoManager.Value.CreateUndoAction(ActiveFittingSessionId, undoDescription);
        }

        // Start is available only when not busy and Stop only when busy, so the two commands swap
        // in the UI. Clear is always available but is enabled only by CanClearMeasurement.
        protected override void AddCommands()
        {
            base.AddCommands();

            StartMeasurementCommand = new UICommand(StartMeasurement, CanStartMeasurement, IsStartMeasurementAvailable)
            {
                Id = "StartFeedbackMeasurement",
                LabelKey = "String.FeedbackManager.Command.StartMeasurement.Label",
                DescriptionKey = "String.FeedbackManager.Command.StartMeasurement.Description",
            };

            StopMeasurementCommand = new UICommand(StopMeasurement, CanStopMeasurement, IsStopMeasurementAvailable)
            {
                Id = "StopFeedbackMeasurement",
                LabelKey = "String.FeedbackManager.Command.StopMeasurement.Label",
                DescriptionKey = "String.FeedbackManager.Command.StopMeasurement.Description",
            };

            ClearMeasurementCommand = new UICommand(ClearMeasurement, CanClearMeasurement, () => true)
            {
                Id = "ClearFeedbackMeasurement",
                LabelKey = "String.FeedbackManager.Command.ClearMeasurement.Label",
                DescriptionKey = "String.FeedbackManager.Command.ClearMeasurement.Description",
            };
        }

        // The remote and generation flags are set first because CanStartMeasurement,
        // GetValueForPropertyRelatedToRemoteAssistance and SetupNoiseLevelIndicator read them. The
        // ear selection is set before UpdateAndRefreshCommands because UpdateCommandStates filters
        // by the selected sides.
        public override void Initialize()
        {
            base.Initialize();

            // Default value. UpdateTelririaProgrammerSettings on the next lines may overwrite it
            // through SetupNoiseLevelIndicator.
            IsNoiseLevelIndicatorEnabled = true;
            IsRemoteAssistanceEnabled = !remoteAssistanceStatus.Value.IsOff;
            UpdateTelririaProgrammerSettings();

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                UpdateIsRemoteAssistanceModeSupported();
            }

            IsAvailable = feedbackMeasurementManager.Value.IsAvailable(ActiveFittingSessionId);
            // Snapshot taken once. Later changes to the available sides are not picked up.
            availableSides = selectionSupport.Value.AvailableSides.ToArray();

            if (IsAnyInstrumentConnected)
            {
                TryStartNoiseLevelIndicatorTimer();
            }

            CalibrateNoiseLevelIndicator();

            EarSideSelector.SetSelectedEar();

            IsInstrumentConnected = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);

            // Runs before the commands are recomputed, so CanStart, CanAbort and CanDiscard are
            // asked after the refresh.
            feedbackMeasurementManager.Value.RefreshState(ActiveFittingSessionId);

            UpdateAndRefreshCommands();

            MeasurementDetailsKey = GetMeasurementDetailsKeyValue(CanStartMeasurement() ? ReadyMessage : NotReadyMessage);

            // Paired with RemoveRestorePoint in CleanupAfterClosing.
            feedbackLimitManager.Value.SetRestorePoint(ActiveFittingSessionId);

            programManager.Value.SetProgramLinking(ActiveFittingSessionId, linkPrograms: true);

            UpdateToolEnabledBasedOnBatteryChargingState();

            // With multiple program support on, any active program other than Program2 triggers
            // the command registered under "SwitchToP1". The cast assumes GetCommand returns an
            // ICommand.
            if (IsFeatureEnabled(FeatureName.MultipleProgramSupport) && programManager.Value.GetActiveProgram(ActiveFittingSessionId) != ProgramSlot.Program2)
            {
                var command = (ICommand)GetCommand("SwitchToP1");
                command.Execute(null);
            }
        }

        // Stops the noise timer but not the progress timer. It also removes the restore point set
        // in Initialize and disables the analyzer measuring condition.
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            this.NoiseLevelIndicatorTimer.Stop();

            var appliedSides = availableSides.Where(
                side =>
                false); // no limit source of this version is Nahm (219 holds Predicted and Measured)

            feedbackLimitManager.Value.RemoveRestorePoint(ActiveFittingSessionId);

            usageLogger.Value.LeaveFeedbackManagerTool(appliedSides.ToArray());

            isFeedbackAnalyzerMeasuringCondition.Value.Disable();
        }

        #endregion

        #region Events

        // Every subscription here has a matching removal in UnsubscribeFromEvents. A handler added
        // here without one would keep receiving events after the view closes.
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Subscribe for events.
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            this.SubscribeToEvent<FeedbackMeasurementFinishedEvent>(OnFeedbackMeasurementFinished);
            this.SubscribeToEvent<FeedbackMeasurementAbortedEvent>(OnFeedbackMeasurementAborted);
            this.SubscribeToEvent<FeedbackMeasurementStateChangedEvent>(OnFeedbackMeasurementStateChanged);
            this.SubscribeToEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);
            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChange);
            this.SubscribeToEvent<ResponseChangedEvent>(OnResponseChangedEvent);
            this.SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            this.SubscribeToEvent<InstrumentsDisconnectedEvent>(OnInstrumentsDisconnected);

            //Notify viewmodel of changes in time and react on those
            this.NoiseLevelIndicatorTimer.NoiseLevelChanged += NoiseLevelChanged;
            this.MeasurementProgressTimer.OnMeasurementProgressChanged += OnMeasurementProgressChanged;

            this.EarSideSelector.SelectedEarChanged += OnSelectedEarChanged;
            this.smartSpeakerModuleEventHandler.Value.Subscribe(OnSmartSpeakerModuleChangedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            // Unsubscribe for events.
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<FeedbackMeasurementFinishedEvent>(OnFeedbackMeasurementFinished);
            UnsubscribeFromEvent<FeedbackMeasurementStateChangedEvent>(OnFeedbackMeasurementStateChanged);
            UnsubscribeFromEvent<FeedbackMeasurementAbortedEvent>(OnFeedbackMeasurementAborted);
            UnsubscribeFromEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChange);
            UnsubscribeFromEvent<ResponseChangedEvent>(OnResponseChangedEvent);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            UnsubscribeFromEvent<InstrumentsDisconnectedEvent>(OnInstrumentsDisconnected);

            this.NoiseLevelIndicatorTimer.NoiseLevelChanged -= NoiseLevelChanged;
            this.MeasurementProgressTimer.OnMeasurementProgressChanged -= OnMeasurementProgressChanged;

            this.EarSideSelector.SelectedEarChanged -= OnSelectedEarChanged;
            this.smartSpeakerModuleEventHandler.Value.Unsubscribe(OnSmartSpeakerModuleChangedEvent);
        }

        // After a disconnect the manager state is refreshed first, then the ear selection is reset
        // against the new connection.
        private void OnInstrumentsDisconnected(InstrumentsDisconnectedEvent obj)
        {
            feedbackMeasurementManager.Value.RefreshState(ActiveFittingSessionId);
            EarSideSelector.SetSelectedEar();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Events for other sessions are ignored.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateToolEnabledBasedOnBatteryChargingState();
            }
        }

        private void OnRemoteAssistanceOnOffChange(RemoteAssistanceOnOffChangedEvent e)
        {
            // The left operand reads the old value before the assignment stores the new one.
            // Example: old true and IsRemoteAssistanceOff false gives new true, so they are equal
            // and nothing else runs. Only a real on/off change continues.
            if (IsRemoteAssistanceEnabled == (IsRemoteAssistanceEnabled = !e.IsRemoteAssistanceOff))
            {
                return;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                UpdateIsRemoteAssistanceModeSupported();
            }

            // Each of these values is routed through the remote rules, so switching remote
            // assistance on hides the connection state, the silence icon and the ready message
            // together.
            IsInstrumentConnected = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);
            MeasurementDetailsKey = GetMeasurementDetailsKeyValue(CanStartMeasurement() ? ReadyMessage : NotReadyMessage);
            ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);

            // The timer is only started here, not stopped, when the instrument appears
            // disconnected.
            if (IsInstrumentConnected)
            {
                TryStartNoiseLevelIndicatorTimer();
            }

            UpdateAndRefreshCommands();
        }

        // A new ear selection changes which sides UpdateCommandStates considers, so all flags are
        // recomputed.
        protected virtual void OnSelectedEarChanged(object sender, EventArgs e)
        {
            UpdateAndRefreshCommands();
        }

        private void OnUndoRedoActionsChanged(UndoRedoActionsChangedEvent e)
        {
            // Only reacts to actions for the active session. ClearMeasurement and
            // ProcessAllMeasurementResults unsubscribe while they create their own undo actions.
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                var undoRedoKeys = new[] { ClearMeasurementUndoRedoKey, StartMeasurementUndoRedoKey };
                // Substring match. Example: any undo or redo name containing the clear key or the
                // start key re-shows the feedback margin curves.
                if (e.UndoActionNames.Concat(e.RedoActionNames).ToArray().Any(s => undoRedoKeys.Any(s.Contains)))
                {
                    ToggleFeedbackMargin(true);
                }

                UpdateAndRefreshCommands();
                UpdateIsAvailable();
                // Progress is reset so a value from an undone measurement is not left on screen.
                MeasurementProgress = 0;
                
                MeasurementDetailsKey = GetMeasurementDetailsKeyValue(CanStartMeasurement() ? ReadyMessage : NotReadyMessage);
            }
        }

        public override bool IsBusy()
        {
            return isBusy.Left || isBusy.Right;
        }

        // The ear selector offers the connected sides; the selection changes while no measurement runs.
        private bool IsSideAvailable(StrictSide[] sides)
        {
            // All returns true for an empty array, so an empty selection counts as available.
            return sides.All(side => ConnectedSidesInfo.Value.ConnectedSides.Contains(side));
        }

        private bool CanSelectSide(StrictSide[] sides)
        {
            // Side selection is locked while either side is busy.
            return !IsBusy() && IsSideAvailable(sides);
        }

        #endregion

        #region Private and protected methods

        private void UpdateAndRefreshCommands()
        {
            UpdateCommandStates();
            RefreshCommands();
        }

        // Only connected sides that are also selected count. Example: connected {Left, Right} and
        // selected {Left} gives [Left]. When none remain, Any() short-circuits, the managers are
        // not called, and all three flags become false.
        private void UpdateCommandStates()
        {
            var sessionId = ActiveFittingSessionId;
            var connectedSides = ConnectedSidesInfo.Value.ConnectedSides.Where(s => EarSideSelector.SelectedSides.Contains(s)).ToArray();
            canStartMeasurement = connectedSides.Any() && feedbackMeasurementManager.Value.CanStart(sessionId, connectedSides);
            canStopMeasurement = connectedSides.Any() && feedbackMeasurementManager.Value.CanAbort(sessionId);
            canClearMeasurement = connectedSides.Any()
                                  && feedbackLimitManager.Value.CanDiscardMeasurement(ActiveFittingSessionId, connectedSides, MeasuredLimitType.LimitTelriria);
        }

        // Re-queries only the command predicates and the ear selector. The cached flags are not
        // recomputed here.
        private void RefreshCommands()
        {
            StartMeasurementCommand.Refresh();
            StopMeasurementCommand.Refresh();
            ClearMeasurementCommand.Refresh();
            EarSideSelector.Refresh();
        }

        private bool IsStartMeasurementAvailable()
        {
            return !IsBusy();
        }

        // Off-site mode with an unsupported generation blocks first. With graceful degradation on,
        // remote assistance blocks only when its mode is not active. Example: remote enabled and
        // the mode supported gives the cached flag. With the feature off, any remote assistance
        // blocks.
        protected bool CanStartMeasurement()
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                return false;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                return (!IsRemoteAssistanceEnabled || IsRemoteAssistanceModeActive()) && canStartMeasurement;
            }
            return !IsRemoteAssistanceEnabled && canStartMeasurement;
        }

        private bool IsStopMeasurementAvailable()
        {
            return IsBusy();
        }

        // Reads only the cached flag. The Stop command is shown only while busy through
        // IsStopMeasurementAvailable.
        private bool CanStopMeasurement()
        {
            return canStopMeasurement;
        }

        // The Normal rating supplies the gauge range and the Safe rating supplies its upper bound
        // as the safe threshold. Later noise ticks overwrite all three values.
        private void CalibrateNoiseLevelIndicator()
        {
            var sessionId = ActiveFittingSessionId;
            var minimumNoiseConfiguration = feedbackMeasurementManager.Value.GetNoiseLevelConfiguration(sessionId, NoiseRating.Normal);
            MinimumNoiseValue = minimumNoiseConfiguration.MinLevel;
            MaximumNoiseValue = minimumNoiseConfiguration.MaxLevel;

            var safeNoiseConfiguration = feedbackMeasurementManager.Value.GetNoiseLevelConfiguration(sessionId, NoiseRating.Safe);
            NoiseLevelSafeValue = safeNoiseConfiguration.MaxLevel;
        }

        // Uses the same guard chain as the other measurement handlers, so ticks blocked by remote
        // or off-site mode are logged and dropped without changing the gauge.
        private void NoiseLevelChanged(object sender, NoiseLevelEventArgs e)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                LogNotAllowedEventDuringOffSiteSession(e);
                return;
            }


            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    LogNotAllowedEventDuringRemoteSession(e);
                    return;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                LogNotAllowedEventDuringRemoteSession(e);
                return;
            }

           NoiseLevelSeverity = e.NoiseLevelSeverity;
           NoiseLevelSafeValue = e.NoiseLevelSafeValue;
           NoiseValue = e.NoiseValue;
           MaximumNoiseValue = e.MaximumNoiseValue;
           MinimumNoiseValue = e.MinimumNoiseValue;
        }

        // Same guards as NoiseLevelChanged. Progress that passes goes through
        // SetMeasurementProgress, so it never moves backwards.
        protected virtual void OnMeasurementProgressChanged(object sender, MeasurementProgressEventArgs measurementProgressEventArgs)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                LogNotAllowedEventDuringOffSiteSession(measurementProgressEventArgs);
                return;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    LogNotAllowedEventDuringRemoteSession(measurementProgressEventArgs);
                    return;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                LogNotAllowedEventDuringRemoteSession(measurementProgressEventArgs);
                return;
            }

            SetMeasurementProgress(measurementProgressEventArgs.Progress);
        }

        // Only increases. Example: current 40 and a tick of 35 is ignored. Callers reset it to 0
        // directly before a new measurement.
        protected void SetMeasurementProgress(double progress)
        {
            if (MeasurementProgress < progress)
            {
                MeasurementProgress = progress;
            }
        }

        private bool IsAnyInstrumentConnected
        {
            // Calls the extension on the lazy wrapper itself, not on its Value.
            get { return ConnectedSidesInfo.IsAnySideConnected(); }
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateIsAvailable();
            }
        }

        // Refreshes the manager state and the remote-mode support first, so the later CanStart
        // checks and messages use the new connection.
        protected virtual void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            feedbackMeasurementManager.Value.RefreshState(ActiveFittingSessionId);

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                UpdateIsRemoteAssistanceModeSupported();
            }

            // Re-selects when a side gained connection, or when a selected side is missing from
            // the new connected set.
            if (e.GainedConnection() || EarSideSelector.SelectedSides.Any(s => !e.NewSides.Contains(s)))
            {
                EarSideSelector.SetSelectedEar();
            }

            // With multiple program support on, this runs before the early return below, so it
            // also reflects a full disconnect. With the feature off it is updated only while a
            // side remains connected.
            if (IsFeatureEnabled(FeatureName.MultipleProgramSupport))
            {
                IsInstrumentConnected = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);
            }

            // With nothing connected, any running measurement is aborted. Cleanup uses the
            // previously connected sides so their busy flags are cleared.
            if (!e.IsAnySideConnected())
            {
                StopMeasurement();
                CleanUpAfterStopMeasurement(e.OldSides.ToArray());
                return;
            }

            if (!IsFeatureEnabled(FeatureName.MultipleProgramSupport))
            {
                IsInstrumentConnected = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);
            }

            ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => IsAnyInstrumentConnected);
            MeasurementProgress = 0;

            UpdateAndRefreshCommands();
            MeasurementDetailsKey = GetMeasurementDetailsKeyValue(CanStartMeasurement() ? ReadyMessage : NotReadyMessage);

            // Connected gives a running noise timer. Otherwise both timers stop, which also halts
            // progress updates.
            if (IsInstrumentConnected)
            {
                TryStartNoiseLevelIndicatorTimer();
            }
            else
            {
                this.NoiseLevelIndicatorTimer.Stop();
                this.MeasurementProgressTimer.Stop();
            }
        }

        // For each side, publishes a request to add the margin and feedback curves to
        // "FeedbackManagerGraph" and a request to update them.
        private void RefreshFeedbackCurves(IEnumerable<StrictSide> sides)
        {
            sides.ForEach(s =>
            {
                var curveList = new[] { GetFeedbackMarginType(s), UiCurveType.FeedbackCurve };
                this.PublishEvent(new AddUiCurveToGraphRequestedEvent { FittingSessionId = ActiveFittingSessionId, CurveTypes = curveList, Side = s, GraphId = "FeedbackManagerGraph"});
                this.PublishEvent(new UiCurvesUpdateSuggestedEvent { FittingSessionId = ActiveFittingSessionId, Side = s, CurvesToUpdate = curveList });

            });
        }

        // After the remote guards, it handles only the active session. The Measuring status starts
        // the progress timer, and Idle publishes the unlock event matching the lock in
        // StartMeasurement.
        private void OnFeedbackMeasurementStateChanged(FeedbackMeasurementStateChangedEvent e)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                LogNotAllowedEventDuringOffSiteSession(e);
                return;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    LogNotAllowedEventDuringRemoteSession(e);
                    return;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                LogNotAllowedEventDuringRemoteSession(e);
                return;
            }

            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                if (e.State.Status == MeasurementStatus.Measuring)
                {
                    this.MeasurementProgressTimer.Start();
                }

                // Example: status Measuring gives "String.FeedbackManager.Measurement.Measuring".
                // After a user abort the Cancelled message stays in place.
                if (!IsAborted)
                {
                    MeasurementDetailsKey = GetMeasurementDetailsKeyValue("String.FeedbackManager.Measurement." + e.State.Status);
                }

                if (e.State.Status != MeasurementStatus.WarmingUp)
                {
                    ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => true);
                }

                if (e.State.Status == MeasurementStatus.Idle)
                {
                    this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.UnlockFromView });
                }

                UpdateAndRefreshCommands();
            }
        }

        // Clears the busy flag of every available side, not just the measured ones, then stops
        // progress, recomputes commands, disables the analyzer condition and unlocks.
        protected virtual void OnFeedbackMeasurementAborted(FeedbackMeasurementAbortedEvent e)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                LogNotAllowedEventDuringOffSiteSession(e);
                return;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    LogNotAllowedEventDuringRemoteSession(e);
                    return;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                LogNotAllowedEventDuringRemoteSession(e);
                return;
            }

            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => true);

                var changed = false;
                // |= does not short-circuit, so every side is cleared. A single
                // IsMeasuringChangedEvent fires if any side changed.
                availableSides.ForEach(side => changed |= SetBusy(side, false));
                if (changed) FireIsMeasuringChanged();

                this.MeasurementProgressTimer.Stop();

                UpdateAndRefreshCommands();
                RequeryToolBarAndTaskPaneCommands();
                isFeedbackAnalyzerMeasuringCondition.Value.Disable();

                this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.UnlockFromView });
            }
        }

        /// <summary>
        /// Sets the busyness of the specified ear.
        /// </summary>
        private bool SetBusy(StrictSide side, bool busy)
        {
            // Returns whether the flag actually changed, so callers publish
            // IsMeasuringChangedEvent only on a real change.
            if (isBusy.Value(side) != busy)
            {
                isBusy.Assign(side, busy);
                return true;
            }
            return false;
        }

        private void FireIsMeasuringChanged()
        {
            // Reports measuring as true while either side is still busy.
            this.PublishEvent(new IsMeasuringChangedEvent { FittingSessionId = ActiveFittingSessionId, IsMeasuring = isBusy.Left || isBusy.Right });
        }

        private void OnResponseChangedEvent(ResponseChangedEvent e)
        {
            // Shows the margins only when a side that is not busy had a ResponseMargins or
            // SfmResponseMargins curve change. Sides still measuring keep their curves hidden.
            if (e.ChangedCurves.StrictSides().Where(s => e.ChangedCurves.Value(s).Any(ct => ct.CurveType == CurveType.ResponseMargins || ct.CurveType == CurveType.SfmResponseMargins) && !isBusy.Value(s)).Any())
            {
                ToggleFeedbackMargin(true);
            }
        }

        // Same guards as the other handlers, then only the active session is processed.
        protected virtual void OnFeedbackMeasurementFinished(FeedbackMeasurementFinishedEvent e)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                LogNotAllowedEventDuringOffSiteSession(e);
                return;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    LogNotAllowedEventDuringRemoteSession(e);
                    return;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                LogNotAllowedEventDuringRemoteSession(e);
                return;
            }

            if (e.FittingSessionId != ActiveFittingSessionId) return;

            // The returned task is not awaited. Disable runs as soon as
            // ProcessAllMeasurementResults first yields at an incomplete await, or once it
            // returns.
            ProcessAllMeasurementResults(e.Results);
            isFeedbackAnalyzerMeasuringCondition.Value.Disable();
        }

        protected async Task ProcessAllMeasurementResults(MeasurementResult[] results)
        {
            // Stops progress and clears busy flags for the sides present in the results before
            // deciding how to handle them.
            MeasurementProgressTimer.Stop();

            var changed = false;
            foreach (var result in results)
            {
                changed |= SetBusy(result.Side, false);
            }
            if (changed) FireIsMeasuringChanged();

            // A user abort skips acceptance. Only the ear selection and the manager state are
            // refreshed.
            if (IsAborted)
            {
                EarSideSelector.SetSelectedEar();
                feedbackMeasurementManager.Value.RefreshState(ActiveFittingSessionId);
                return;
            }

            MeasurementProgress = 100;
            var sessionId = ActiveFittingSessionId;
            // Results with Error quality are dropped. Example: Left Good and Right Error gives
            // [Left Good], and only Left appears in the undo name.
            var potentialResults = results.Where(r => r.Quality != MeasurementQuality.Error)
                                          .Select(r => new { r.Side, r.Quality }).ToList();

            if (potentialResults.Any() && feedbackMeasurementManager.Value.CanAccept(sessionId))
            {

                // Unlike the undo name, this takes the sides of all results, including Error ones,
                // for gain limiting and the usage log.
                var sides = results.Select(r => r.Side).ToArray();

                // The subscription is suspended so the undo action created below does not
                // re-trigger OnUndoRedoActionsChanged; finally restores it.
                UnsubscribeFromEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);

                try
                {
                    CreateUndoRedoAction(StartMeasurementUndoRedoKey, potentialResults.Select(m => m.Side).ToArray());
                    ToggleFeedbackMargin(false);

                    feedbackMeasurementManager.Value.Accept(sessionId);

                    // All Good gives Success. Otherwise any NoiseTooHigh gives Warning. Other
                    // mixes leave the key and severity from the last state event.
                    if (potentialResults.All(m => m.Quality == MeasurementQuality.Good))
                    {
                        MeasurementDetailsKey = GetMeasurementDetailsKeyValue(SuccessfulKey);
                        MeasurementSeverity = Severity.Success;
                    }
                    else if (potentialResults.Any(m => m.Quality == MeasurementQuality.NoiseTooHigh))
                    {
                        MeasurementDetailsKey = GetMeasurementDetailsKeyValue(NoiseTooHighKey);
                        MeasurementSeverity = Severity.Warning;
                    }

                    // Awaited inside the try, so the undo subscription is restored only after gain
                    // reduction finishes.
                    await LimitGain(sides);
                }
                finally
                {
                    SubscribeToEvent<UndoRedoActionsChangedEvent>(OnUndoRedoActionsChanged);
                }

                usageLogger.Value.FeedbackMeasurementLimitAccepted(sides, "FeedbackManager");
                // The accepted limit is shown in the fitting graphs.
                this.PublishEvent(new ShowFeedbackLimitEvent { SessionId = sessionId });
            }
            else
            {

                // Reached when every result was Error or the manager refuses acceptance. Connected
                // sides are checked here regardless of the current selection.
                MeasurementSeverity = Severity.Warning;

                var canStart = feedbackMeasurementManager.Value.CanStart(sessionId, ConnectedSidesInfo.Value.ConnectedSides);
                MeasurementDetailsKey = GetMeasurementDetailsKeyValue(canStart ? ReadyMessage : NotReadyMessage);
            }

            // The final UI reset and unlock run on both the accept and reject paths.
            ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => false);
            UpdateAndRefreshCommands();
            RequeryToolBarAndTaskPaneCommands();
            this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.UnlockFromView });
        }

        // Limits gain on Program2 to Program5 for the given sides using the LimitTelriria limit
        // type.
        private Task LimitGain(StrictSide[] sides)
        {
            ProgramSlot[] programs = { ProgramSlot.Program2, ProgramSlot.Program3, ProgramSlot.Program4, ProgramSlot.Program5 };
            var scope = new ActionScope { Programs = programs, Sides = sides };
            return taskCompletionSource.Value.ReduceGainAsync(ActiveFittingSessionId, scope, MeasuredLimitType.LimitTelriria);
        }

        // Derived classes can change which sides are measured through GetSidesForMeasurement.
        protected virtual void StartMeasurement()
        {
            var sidesToStart = GetSidesForMeasurement();

            StartMeasurement(sidesToStart);
        }

        // Does nothing if the manager refuses CanStart. Otherwise it locks, marks the sides busy,
        // hides the margins and clears IsAborted before StartSidesMeasurement, so later state
        // events are not treated as aborted.
        protected void StartMeasurement(StrictSide[] sidesToStart)
        {
            var sessionId = ActiveFittingSessionId;

            if (feedbackMeasurementManager.Value.CanStart(sessionId, sidesToStart))
            {
                this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.LockFromView });
                var changed = false;
                sidesToStart.ForEach(side => changed |= SetBusy(side, true));
                if (changed) FireIsMeasuringChanged();

                ToggleFeedbackMargin(false);

                IsAborted = false;

                OnMeasurementStarted(sidesToStart);

                ShowSilenceIcon = GetValueForPropertyRelatedToRemoteAssistance(() => true);
                MeasurementProgress = 0;
                MeasurementSeverity = Severity.Info;

                StartSidesMeasurement(sessionId, sidesToStart);

                RequeryToolBarAndTaskPaneCommands();
            }
        }

        // Extension hook called after the busy flags are set and before the manager is started;
        // empty here.
        protected virtual void OnMeasurementStarted(StrictSide[] sidesToStart)
        {

        }

        // Runs at most once per measurement: IsAborted stays true until the next StartMeasurement.
        // While it is true, status keys are not overwritten and finished results are not accepted.
        private void StopMeasurement()
        {
            var sessionId = ActiveFittingSessionId;

            if (!IsAborted && feedbackMeasurementManager.Value.CanAbort(sessionId))
            {
                IsAborted = true;
                canStartMeasurement = false;
                canStopMeasurement = false;
                canClearMeasurement = false;
                MeasurementDetailsKey = GetMeasurementDetailsKeyValue(CancelledKey);
                this.MeasurementProgressTimer.Stop();
                MeasurementProgress = 0;
                feedbackMeasurementManager.Value.Abort(sessionId);
                ToggleFeedbackMargin(true);
            }
        }

        // Asks the toolbar and task pane to re-evaluate their commands after busy state changes.
        private void RequeryToolBarAndTaskPaneCommands()
        {
            var toolBarCommandsRefreshSuggestedEvent = new ToolBarCommandsRequerySuggestedEvent();
            this.PublishEvent(toolBarCommandsRefreshSuggestedEvent);

            var taskPaneCommandsRefreshSuggestedEvent = new TaskPaneCommandsRefreshSuggestedEvent();
            this.PublishEvent(taskPaneCommandsRefreshSuggestedEvent);
        }

        // Applies to the selected sides only. Curves of unselected sides are left as they are.
        private void ToggleFeedbackMargin(bool showCurve)
        {
            EarSideSelector.SelectedSides.ForEach(side =>
            {
                var curveType = GetFeedbackMarginType(side);

                ToggleFeedbackMargin(side, curveType, showCurve);
            });
        }

        // Always acts on the pair of margin curve and FeedbackCurve on "FeedbackManagerGraph";
        // showCurve chooses an add or a remove request.
        private void ToggleFeedbackMargin(StrictSide side, UiCurveType curveType, bool showCurve)
        {
            var curveTypes = new[] { curveType, UiCurveType.FeedbackCurve};
            
            if (showCurve)
            {
                var toggleGraphEvent = new AddUiCurveToGraphRequestedEvent { FittingSessionId = ActiveFittingSessionId, CurveTypes = curveTypes, Side = side, GraphId = "FeedbackManagerGraph"};
                this.PublishEvent(toggleGraphEvent);
            }
            else
            {
                var toggleGraphEvent = new RemoveUiCurveFromGraphRequestedEvent { FittingSessionId = ActiveFittingSessionId, CurveTypes = curveTypes, Side = side, GraphId = "FeedbackManagerGraph"};
                this.PublishEvent(toggleGraphEvent);
            }
        }

        // Off-site mode returns the value only when the generation is supported. An active remote
        // mode returns it directly. Otherwise remote assistance forces false. Example: remote on
        // but mode unsupported gives false.
        private bool GetValueForPropertyRelatedToRemoteAssistance(Func<bool> value)
        {
            if (IsTelririaProgrammerInRemote)
            {
                return isSupportedGenerationInRemote && value();
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation) && IsRemoteAssistanceModeActive())
            {
                return value();
            }

            return !IsRemoteAssistanceEnabled && value();
        }

        // Priority: off-site with an unsupported generation, then remote assistance that is not
        // allowed, then the requested key.
        protected virtual string GetMeasurementDetailsKeyValue(string defaultKey)
        {
            if (IsTelririaProgrammerInRemote && !isSupportedGenerationInRemote)
            {
                return TelririaProgammerInRemoteMessage;
            }

            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsRemoteAssistanceEnabled && !IsRemoteAssistanceModeActive())
                {
                    return RemoteAssistanceOnMessage;
                }
            }
            else if (IsRemoteAssistanceEnabled)
            {
                return RemoteAssistanceOnMessage;
            }

            return defaultKey;
        }

        // Called per side by ToggleFeedbackMargin and RefreshFeedbackCurves. The returned type is
        // the first curve of each pair they publish.
        private UiCurveType GetFeedbackMarginType(StrictSide side)
        {
            var source = feedbackLimitManager.Value.GetSource(ActiveFittingSessionId, side, ProgramSlot.Program2);
            // no limit source of this version is Nahm (219 holds Predicted and Measured): the response margins are shown
            return UiCurveType.ResponseMargins;
        }

        protected void LogNotAllowedEventDuringRemoteSession(object e)
        {
            // e must not be null, because its runtime type name is read.
            this.Log().Warn("An unexpected event occurred during a remote assistance session: " + e.GetType().FullName);
        }

        protected void LogNotAllowedEventDuringOffSiteSession(object e)
        {
            this.Log().Warn("An unexpected event occurred during an off-site session: " + e.GetType().FullName);
        }

        // Defaults to the current selection; copied so later selection changes do not affect the
        // started measurement.
        protected virtual StrictSide[] GetSidesForMeasurement()
        {
            return EarSideSelector.SelectedSides.ToArray();
        }

        // Enables the analyzer measuring condition. It is disabled again when the measurement
        // finishes or is aborted, and on closing.
        protected virtual void StartSidesMeasurement(string sessionId, StrictSide[] sidesToStart)
        {
            feedbackMeasurementManager.Value.Start(sessionId, sidesToStart);

            isFeedbackAnalyzerMeasuringCondition.Value.Enable();
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            if (ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                UpdateToolEnabledBasedOnBatteryChargingState();
            }
        }

        // A smart speaker module change for the active session aborts any measurement and clears
        // the busy flags of all available sides.
        private void OnSmartSpeakerModuleChangedEvent(SmartSpeakerModuleChangedEvent e)
        {
            if (ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                StopMeasurement();
                CleanUpAfterStopMeasurement(availableSides);
            }
        }

        private void UpdateToolEnabledBasedOnBatteryChargingState()
        {
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                ToolEnabled = true;
                return;
            }

            // Example: charging states [false, true] gives ToolEnabled false; an empty result
            // gives true.
            ToolEnabled = !batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId).Any(charging => charging);
        }

        private void UpdateIsAvailable()
        {
            IsAvailable = feedbackMeasurementManager.Value.IsAvailable(ActiveFittingSessionId);
        }

        // Clears busy flags, redraws the curves for the given sides, then recomputes commands and
        // requeries the toolbar.
        private void CleanUpAfterStopMeasurement(StrictSide[] oldSides)
        {
            var changed = false;
            oldSides.ForEach(side => changed |= SetBusy(side, false));
            if (changed) FireIsMeasuringChanged();
            RefreshFeedbackCurves(oldSides);
            UpdateAndRefreshCommands();
            RequeryToolBarAndTaskPaneCommands();
        }

        private void TryStartNoiseLevelIndicatorTimer()
        {
            // With graceful degradation on, IsNoiseLevelIndicatorEnabled can block the start. With
            // it off, the timer always starts.
            if (IsFeatureEnabled(FeatureName.RemoteSupportGracefulDegradation))
            {
                if (IsNoiseLevelIndicatorEnabled)
                {
                    this.NoiseLevelIndicatorTimer.Start();
                }
            }
            else
            {
                this.NoiseLevelIndicatorTimer.Start();
            }
        }

        // Reads the "IsFeedbackMeasurementInRemoteFittingSupported" condition, then re-evaluates
        // the noise indicator, which depends on it.
        private void UpdateIsRemoteAssistanceModeSupported()
        {
            isRemoteAssistanceModeSupported = EvaluateCondition("IsFeedbackMeasurementInRemoteFittingSupported");
            SetupNoiseLevelIndicator();
        }

        // Remote assistance takes precedence: the indicator turns off when the remote mode is
        // active. Off-site alone turns it off for a supported generation. With neither, the
        // previous value is kept.
        private void SetupNoiseLevelIndicator()
        {
            if (IsRemoteAssistanceEnabled)
            {
                IsNoiseLevelIndicatorEnabled = !IsRemoteAssistanceModeActive();
            }
            else if (IsTelririaProgrammerInRemote)
            {
                IsNoiseLevelIndicatorEnabled = !isSupportedGenerationInRemote;
            }
        }

        private void UpdateTelririaProgrammerSettings()
        {
            // The minimum generation is 7.1; IsSelectedHiGenerationOrLater compares the selection
            // against it.
            var minimimSupportedGeneration = new Version(7, 1);
            var userInfo = selectionSupport.Value.IsSelectedHiGenerationOrLater(minimimSupportedGeneration);
            IsTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            isSupportedGenerationInRemote = userInfo;
            SetupNoiseLevelIndicator();
        }

        // Requires both remote assistance being on and the support flag, which graceful
        // degradation alone can set.
        private bool IsRemoteAssistanceModeActive()
        {
            return IsRemoteAssistanceEnabled && isRemoteAssistanceModeSupported;
        }

        #endregion
    }
}
