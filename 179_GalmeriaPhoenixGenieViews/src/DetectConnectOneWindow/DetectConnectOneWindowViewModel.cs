/*
 * Runs a multi-step dialog that detects left and right instruments over the selected communication
 * device and then hands them over for connection. The detected-instrument list is kept in step
 * with a two-sided Selection, and both sides plus a sideless list carry notifications worked out
 * by the notification helper. The view model is itself the detection step; every other step is
 * built by the step creator and installed through SetCurrentStep, which cleans up the previous
 * step, refreshes notifications and rebuilds the command bar. Registered command ids let other
 * components switch steps, and each step's continuation checks the current step type before moving
 * on to the entertainment step or closing. Temporary sessions are opened when detection starts and
 * closed when detection finishes or the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.BusinessTierFacade.Messages; // namespace no part holds, nothing of it used
// using Galmeria.Phoenix.Application.CommonUI.Support.Bridge; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.BasicSettings; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.BusinessLogic.ProgramManager.Messages; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Composition.ImportAllocationPolicies; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CommonUI.Support.TelririaProgrammer.Events; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
// using Galmeria.Phoenix.CommonUI.Support.DataExchange.FirmwareUpgradeApplication; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
// using Galmeria.Phoenix.CommonUI.Support.MeasurementSetup; // namespace no part holds, nothing of it used
// using Galmeria.Phoenix.CommonUI.Support.ProgramData; // namespace no part holds, nothing of it used
// using Galmeria.Phoenix.CommonUI.Support.ProgramData.Hybrid; // namespace no part holds, nothing of it used
// using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.RemoteAssistanceSupport.Events; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.CommonUI.Support.Selection.Notifications;
// using Galmeria.Phoenix.CommonUI.Support.GenieSupport.GeniePreferences; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.GenieViews.Connection.Connection;
using Galmeria.Phoenix.GenieViews.CrossCutting;
using Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;
using Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
// using Galmeria.Phoenix.BusinessLogic.OperationControl.Events; // namespace no part holds, nothing of it used
using System.Runtime.CompilerServices;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    /// <summary>
    /// Exported as non-singleton, so each resolution gets its own instance with its own selection,
    /// sessions and command objects.
    /// </summary>
    [Export(typeof(DetectConnectOneWindowViewModel), IsSingleton = false)]
    public class DetectConnectOneWindowViewModel : PhoenixViewModelBase, IDetectionStepViewModel, IOneWindowMediumDependentStepViewModel, ILoggable
    {
        // Lazy dependencies
        private readonly Lazy<IEventAggregator> eventAggregator;
        /// <summary>
        /// Every Lazy dependency is resolved on its first Value access, not at construction.
        /// </summary>
        private readonly Lazy<IDetectManager> detectManager;
        /// <summary>
        /// Supplies the Instruments collection and is cleared both before each detection and when
        /// the dialog closes with clearDetectedInstruments set.
        /// </summary>
        private readonly IKnowDetectedInstruments knowDetectedInstruments;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly Lazy<ISmartSpeakerModuleInfoProvider> smartSpeakerModuleInfoProvider;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<IBusinessLogicOrchestrator> businessLogicOrchestrator;
        private readonly Lazy<IHattoriIntegration> hattoriIntegration;
        private readonly Lazy<IBeepService> beepService;
        private readonly Lazy<IInstrumentNotificationHelper> instrumentNotificationHelper;
        private readonly Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingEntertainmentStep;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IPerformanceEventLogging> performanceLogging;
        private readonly Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition;
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<IUsageLoggingCommon> usageLogger;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<INavigationControl> navigationControl;
        /// <summary>
        /// Built in the constructor from the injected factory, keyed by the view's type name; it
        /// records button clicks and displayed notifications.
        /// </summary>
        private readonly IDetectConnectUsageLogger detectConnectUsageLogger;
        /// <summary>
        /// Receives the presented conflict keys in SavePresentedConflicts and is reset whenever
        /// CloseDialog clears the detected instruments.
        /// </summary>
        private readonly IOneWindowConflictResolutionHelper oneWindowConflictResolutionHelper;

        // Non-lazy dependencies
        private readonly IStepCreator stepCreator;
        /// <summary>
        /// FinishDetection does its orchestration and event publishing through this service rather
        /// than inline on the caller's thread.
        /// </summary>
        private readonly ITaskService taskService;
        /// <summary>
        /// Read only in Initialize, to find out whether an external measurement view is active.
        /// </summary>
        private readonly IViewController viewController;

        // Fields
        private UICommand helpCommand;
        /// <summary>
        /// The update, DemoFlex update and continue commands set each other's IsPreferred flags
        /// from inside their predicates, so which button is preferred depends on the order in which
        /// they are evaluated.
        /// </summary>
        private UICommand updateCommand;
        private UICommand demoFlexUpdateCommand;
        private UICommand demoFlexHelpCommand;
        private UICommand continueCommand;
        private UICommand detectCommand;
        private UICommand stopCommand;
        /// <summary>
        /// Detection session, opened in StartTemporarySession; SessionId reads it, and
        /// ClearTemporarySession closes it and sets it to null.
        /// </summary>
        private TemporarySessionId temporarySessionId;
        /// <summary>
        /// Second session opened together with the detection session; CloseDialog closes it only
        /// while it is still listed as active.
        /// </summary>
        private TemporarySessionId temporarySessionIdDemoFlexCount;
        /// <summary>
        /// Set by Continue when detection is still running; OnDetectionCompleted reads it once,
        /// resets it and then finishes detection.
        /// </summary>
        private bool continueAfterDetection;
        /// <summary>
        /// Recomputed from scratch on each HandleMixedInstruments call and read by the DemoFlex
        /// update availability check and HasRepairableDemoFlexInstrument.
        /// </summary>
        private bool isDemoFlexUpdateBlockedByMixedCase;
        /// <summary>
        /// Set in Initialize; while true, the DemoFlex update command cannot execute.
        /// </summary>
        private bool isExternalMeasurementTool;
        /// <summary>
        /// Set in Initialize before the mode is applied, because ShouldLocalTelririaProgramerBeUsed
        /// and the DemoFlex update predicate both read it.
        /// </summary>
        private bool isTelririaProgrammerInRemote;

        /// <summary>
        /// Performance sensors for one step change, created in StartStepChangeSensors and disposed
        /// either by the posted callbacks in FinishStepChangeSensors or by
        /// CleanUpStepChangeSensors.
        /// </summary>
        private IPerformanceSensor stepChangeRenderSensor;
        private IPerformanceSensor stepChangeInputSensor;
        private IPerformanceSensor stepChangeIdleSensor;

        // Properties
        public ILogging Logging { get; }

        /// <summary>
        /// Valid only between StartTemporarySession and ClearTemporarySession, because it
        /// dereferences temporarySessionId.
        /// </summary>
        private string SessionId => temporarySessionId.SessionId;
        /// <summary>
        /// Help id used when this view model is itself the current step; it is reached through the
        /// interface, so the public override below does not call itself.
        /// </summary>
        string IOneWindowStepViewModel.HelpId => "Help.7_Detection";
        /// <summary>
        /// Resolves through CurrentStepViewModel; when the current step is this instance, the
        /// interface call lands on the explicit implementation above and yields the detection help
        /// id.
        /// </summary>
        public override string HelpId => CurrentStepViewModel.HelpId;
        /// <summary>
        /// Fixed capabilities the detection step reports to the one-window host; SetCurrentStep and
        /// SetCurrentStepCommands read them like those of any other step.
        /// </summary>
        public bool CanCancel => true;
        public bool CanPreviewSelectedInstruments => true;
        public bool DisplaySelectedInstrumentDetails => true;
        public bool CanChangeFittingLevel => true;
        public ReadOnlySideable<bool> CanChangeSelection { get; private set; }
        public bool CanDisplayNotifications => true;
        /// <summary>
        /// Stays false, so SetCurrentStep does not refresh the DemoFlex button description on
        /// entering detection; UpdateSide does that while selection changes.
        /// </summary>
        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;
        public string FooterLabel => null;
        /// <summary>
        /// False when no communication device has been recorded yet; GetAndSaveMediumData and the
        /// programmer branch in InitializeInMode set the last device.
        /// </summary>
        public bool IsWireless => communicationDevicesProvider.Value.LastCommunicationDevice?.IsWireless ?? false;
        /// <summary>
        /// Built once per instance by reflection: every public field of InstrumentNotificationKeys
        /// must be a string constant, because GetRawConstantValue works only on literal fields and
        /// the result is cast to string.
        /// </summary>
        IReadOnlyCollection<string> IOneWindowStepViewModel.NotificationsFilter { get; } =
            typeof(Notifications.InstrumentNotificationKeys).GetFields().Select(key => (string)key.GetRawConstantValue()).ToArray();

        /// <summary>
        /// Enum twin of CurrentStepViewModel; SetCurrentStep compares against it and ignores a
        /// request for the step that is already current.
        /// </summary>
        public DetectConnectStepEnum Step
        {
            get => GetBackingValue<DetectConnectStepEnum>();
            private set => SetBackingValue(value);
        }

        public IReadOnlyNotifiableObservableCollection<InstrumentData> Instruments
        {
            get => GetBackingValue<IReadOnlyNotifiableObservableCollection<InstrumentData>>();
            private set => SetBackingValue(value);
        }

        public UICollection<Message> Messages
        {
            get => GetBackingValue<UICollection<Message>>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Invalidating requery makes WPF re-ask every command's CanExecute, because Stop, Detect,
        /// Continue, Cancel and both update commands depend on IsBusy or IsDetecting.
        /// </summary>
        public bool IsDetecting
        {
            get => GetBackingValue<bool>();
            private set
            {
                SetBackingValue(value);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Each side always holds either a detected instrument or a NoneInstrumentData placeholder
        /// for that side, so side members are read without null checks in most places.
        /// </summary>
        public ObservableSideable<IInstrumentData> Selection { get; }

        /// <summary>
        /// Notifications that belong to the pair rather than to one side;
        /// UpdateSidelessNotifications replaces its contents, and the update availability checks
        /// search it by status key.
        /// </summary>
        public ClearAwareObservableCollection<ConnectDetectStatus> SidelessStatusList
        {
            get => GetBackingValue<ClearAwareObservableCollection<ConnectDetectStatus>>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Either this instance, during detection, or a step view model from the step creator; it
        /// is replaced only through SetCurrentStep.
        /// </summary>
        public IOneWindowStepViewModel CurrentStepViewModel
        {
            get => GetBackingValue<IOneWindowStepViewModel>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Kept as a property so SetCurrentStepCommands can re-add the same command to another
        /// step's command set.
        /// </summary>
        public IUICommand CancelCommand { get; private set; }

        // Static
        private readonly ReadOnlySideable<ConnectConflictType[]> emptyConnectionConflicts;
        /// <summary>
        /// A single shared status instance; AddReceiverWarning and RemoveReceiverWarning look for
        /// this exact object in a side's status list.
        /// </summary>
        private readonly ConnectDetectStatus changedReceiverWarning;

        /// <summary>
        /// Stores the dependencies and builds the collections and placeholders; events, commands
        /// and initial mode are set up later by the base class lifecycle and Initialize.
        /// </summary>
        [ImportingConstructor]
        public DetectConnectOneWindowViewModel(
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IDetectManager> detectManager,
            IKnowDetectedInstruments knowDetectedInstruments,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IBusinessLogicOrchestrator> businessLogicOrchestrator,
            Lazy<IHattoriIntegration> hattoriIntegration,
            Lazy<IBeepService> beepService,
            Lazy<IInstrumentNotificationHelper> instrumentNotificationHelper,
            Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingEntertainmentStep,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IPerformanceEventLogging> performanceLogging,
            Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<IUsageLoggingCommon> usageLogger,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<INavigationControl> navigationControl,
            Lazy<ISmartSpeakerModuleInfoProvider> smartSpeakerModuleInfoProvider,
            DetectConnectUsageLogger.Factory detectConnectUsageLoggerFactory,
            IOneWindowConflictResolutionHelper oneWindowConflictResolutionHelper,
            IStepCreator stepCreator,
            ITaskService taskService,
            IViewController viewController,
            IDispatcher dispatcher,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<DetectConnectOneWindowViewModel>> logger = null)
            : base(viewModelSupport)
        {
            this.eventAggregator = eventAggregator;
            this.detectManager = detectManager;
            this.knowDetectedInstruments = knowDetectedInstruments;
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.smartSpeakerModuleInfoProvider = smartSpeakerModuleInfoProvider;
            this.temporarySessionManager = temporarySessionManager;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.businessLogicOrchestrator = businessLogicOrchestrator;
            this.hattoriIntegration = hattoriIntegration;
            this.beepService = beepService;
            this.instrumentNotificationHelper = instrumentNotificationHelper;
            this.allowClosingEntertainmentStep = allowClosingEntertainmentStep;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.clinicalDataManager = clinicalDataManager;
            this.performanceLogging = performanceLogging;
            this.demoFlexForceUpdateRequestedCondition = demoFlexForceUpdateRequestedCondition;
            this.demoFlexSupport = demoFlexSupport;
            this.usageLogger = usageLogger;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.navigationControl = navigationControl;
            // Calls the factory with the view's type name, which becomes the context of every
            // usage-log entry this instance writes.
            detectConnectUsageLogger = detectConnectUsageLoggerFactory(nameof(DetectConnectOneWindowView));
            this.oneWindowConflictResolutionHelper = oneWindowConflictResolutionHelper;
            this.stepCreator = stepCreator;
            this.taskService = taskService;
            this.viewController = viewController;

            // Keeps the collection reference from the detected-instrument store; the element and
            // clear events subscribed later are raised on this object.
            Instruments = knowDetectedInstruments.DetectedInstruments;
            Messages = new UICollection<Message>();
            // Gets the dispatcher so the sideless list can be changed from the detection-completed
            // handler and still notify the UI.
            SidelessStatusList = new ClearAwareObservableCollection<ConnectDetectStatus>(dispatcher);
            // Starts with placeholders for both sides so later code can read side members before
            // anything is detected.
            Selection = new ObservableSideable<IInstrumentData>
            {
                Left = new NoneInstrumentData(StrictSide.Left),
                Right = new NoneInstrumentData(StrictSide.Right)
            };
            // Two empty arrays, one per side, meaning no connection conflicts.
            emptyConnectionConflicts = new ReadOnlySideable<ConnectConflictType[]>(Array.Empty<ConnectConflictType>(), Array.Empty<ConnectConflictType>());
            changedReceiverWarning = new ConnectDetectStatus
            {
                StatusKey = Notifications.InstrumentNotificationKeys.DifferentReceiversKey,
                StatusType = ConnectDetectStatusType.Warning
            };

            // Logging stays null when no logger is injected, since the parameter is optional.
            Logging = logger?.Value;
        }

        /// <summary>
        /// Runs base initialization first, then sets the flags that mode handling and command
        /// predicates read, and only then applies the mode and refreshes the buttons.
        /// </summary>
        public override void Initialize(object state)
       {
            this.Log().Debug(nameof(Initialize));

            base.Initialize(state);

            // Must come before InitializeInMode, because the programmer-step decision reads this
            // flag.
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            // A null state, or a state that is not DetectConnectInitParams, falls back to plain
            // Detection with no entertainment callback.
            DetectConnectInitParams normalizedParams = state as DetectConnectInitParams ?? new DetectConnectInitParams(DetectConnectInitMode.Detection);
            // True when either named measurement view is active; the DemoFlex update command then
            // cannot execute.
            isExternalMeasurementTool = viewController.IsInActiveViews("AutoFitView") ||
                                        viewController.IsInActiveViews("VerifitView");

            InitializeInMode(normalizedParams.Mode, normalizedParams.EntertainmentStepEnterCallback);

            // Calls Refresh on demoFlexUpdateCommand without a null check, so the commands must
            // already exist here.
            RefreshUpdateButtons();
        }

        /// <summary>
        /// Shared by Initialize and the ShowInMode command; after the mode branch it sets the title
        /// and whether sides can be reselected, both from the wireless state.
        /// </summary>
        private void InitializeInMode(DetectConnectInitMode mode, Action entertainmentStepEnterCallback)
        {
            this.Log().Debug($"{nameof(InitializeInMode)} {mode}");

            switch (mode)
            {
                case DetectConnectInitMode.Detection:
                    // With the programmer feature on and a local programmer selected, the
                    // programmer step is shown first and GoToDetection is its continuation.
                    if (ShouldLocalTelririaProgramerBeUsed())
                    {
                        IsDetecting = false;
                        // Records the selected device as the last one now, so IsWireless and the
                        // title below already reflect it before any detection runs.
                        communicationDevicesProvider.Value.LastCommunicationDevice = communicationDevicesProvider.Value.SelectedCommunicationDevice;
                        SetCurrentStep(DetectConnectStepEnum.TelririaProgrammer, stepCreator.CreateTelririaProgrammerStep(GoToDetection));
                    }
                    else
                    {
                        GoToDetection();
                    }
                break;
                case DetectConnectInitMode.Connection:
                    // Connection goes through the programmer step only when a callback was passed;
                    // without one it connects directly.
                    if (entertainmentStepEnterCallback != null && ShouldLocalTelririaProgramerBeUsed())
                    {
                        IsDetecting = false;
                        // The lambda keeps the callback, so it still runs after the programmer
                        // step continues.
                        SetCurrentStep(DetectConnectStepEnum.TelririaProgrammer, stepCreator.CreateTelririaProgrammerStep(() =>  GoToConnection(entertainmentStepEnterCallback)));
                        break;
                    }
                    GoToConnection(entertainmentStepEnterCallback);
                    break;
                // Skips the programmer check in every case and connects straight away.
                case DetectConnectInitMode.ImmediateConnection:
                    GoToConnection(entertainmentStepEnterCallback);
                    break;
                case DetectConnectInitMode.ExpectedInstrumentsNotFound:
                    IsDetecting = false;
                    SetCurrentStep(DetectConnectStepEnum.ExpectedInstrumentsNotFound, stepCreator.CreateExpectedInstrumentsNotFoundStep());
                    break;
                default:
                    // Any other mode value throws, so callers cannot leave the view without a
                    // current step.
                    throw new InvalidOperationException($"It is not possible to initialize the view in '{mode}' mode.");
            }

            // Read after the mode branch, so in Detection mode it reflects the device saved by
            // GetAndSaveMediumData or by the programmer branch.
            bool isWireless = IsWireless;
            string titleKey = isWireless ? "String.ConnectDetect.Wireless.Title" : "String.ConnectDetect.Wired.Title";
            Title = GetLocalizedString(titleKey);
            this.Log().Debug($"{nameof(InitializeInMode)} - title set to {Title}");
            // Both sides get the same flag: for a wireless device each side's selection can
            // change, for a wired one neither can.
            CanChangeSelection = new ReadOnlySideable<bool>(isWireless, isWireless);
        }

        /// <summary>
        /// The session must start before Detect, because Detect passes SessionId to the detect
        /// manager; the step is set last so notifications see the running detection.
        /// </summary>
        private void GoToDetection()
        {
            IsDetecting = true;
            StartTemporarySession();
            Detect();
            SetCurrentStep(DetectConnectStepEnum.Detection, this);
        }

        /// <summary>
        /// Assigns the selection from the instruments' chosen sides before entering the
        /// entertainment step, then runs the callback once the step is in place.
        /// </summary>
        private void GoToConnection(Action entertainmentStepEnterCallback)
        {
            IsDetecting = false;
            AssignSelectedInstruments();
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
            entertainmentStepEnterCallback?.Invoke();
        }

        /// <summary>
        /// Busy exactly while detecting; Continue, Cancel, Detect and the update predicates read
        /// this value.
        /// </summary>
        public override bool IsBusy()
        {
            return IsDetecting;
        }

        /// <summary>
        /// Cleans up the child step before closing the session, then the commands and sensors, and
        /// calls the base last.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            this.Log().Debug(nameof(CleanupAfterClosing));
            CleanupCurrentStep();
            ClearTemporarySession();

            EnsureCommandsCleanUp();
            CleanUpStepChangeSensors();

            base.CleanupAfterClosing();
        }

        /// <summary>
        /// Hooks every instrument already in the collection; instruments added later are hooked in
        /// OnInstrumentAdded and unhooked on removal or clear.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<DetectionCompletedEvent>(OnDetectionCompleted);
            SubscribeToEvent<InstrumentsConnectedEvent>(OnInstrumentsConnected);
            // The close request is handled on the UI thread because it sets DialogResult.
            SubscribeToEvent<DetectConnectOneWindowCloseRequestedEvent>(OnDetectConnectOneWindowCloseRequested, EventThread.UIThread);

            Selection.PropertyChanged += OnPropertyChanged;

            Instruments.ElementAdded += OnInstrumentAdded;
            Instruments.ElementRemoved += OnInstrumentRemoved;
            Instruments.ItemsCleared += OnInstrumentsCleared;

            foreach (InstrumentData instrument in Instruments)
            {
                instrument.PropertyChanged += OnInstrumentPropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors SubscribeToEvents handler for handler, so instruments still in the list are
        /// unhooked too.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<DetectionCompletedEvent>(OnDetectionCompleted);
            UnsubscribeFromEvent<InstrumentsConnectedEvent>(OnInstrumentsConnected);
            UnsubscribeFromEvent<DetectConnectOneWindowCloseRequestedEvent>(OnDetectConnectOneWindowCloseRequested);

            Selection.PropertyChanged -= OnPropertyChanged;

            Instruments.ElementAdded -= OnInstrumentAdded;
            Instruments.ElementRemoved -= OnInstrumentRemoved;
            Instruments.ItemsCleared -= OnInstrumentsCleared;

            foreach (InstrumentData instrument in Instruments)
            {
                instrument.PropertyChanged -= OnInstrumentPropertyChanged;
            }
        }

        /// <summary>
        /// Builds the detection step's command bar; SetCurrentStepCommands calls it again whenever
        /// detection becomes the current step, and each call creates new command objects.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // The application's help command is looked up once here; the lambda below passes it
            // the HelpId that is current at click time.
            var applicationHelpCommand = GetCommand("OpenHelp");
            // Availability and can-execute both depend on whether the current step has a help id.
            helpCommand = new UICommand(() => applicationHelpCommand.Execute(HelpId), () => IsHelpAvailable(), () => IsHelpAvailable())
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Right
            };
            helpCommand.Executing += OnHelpCommandExecuting;
            Commands.Add(helpCommand);

            updateCommand = CreateUpdateCommand();
            Commands.Add(updateCommand);

            demoFlexUpdateCommand = CreateDemoFlexUpdateCommand();
            Commands.Add(demoFlexUpdateCommand);

            demoFlexHelpCommand = CreateDemoFlexHelpCommand();
            Commands.Add(demoFlexHelpCommand);

            // No availability function is passed, so CreateUICommand treats Continue as always
            // available and only its can-execute varies.
            continueCommand = CreateUICommand(ExecuteContinue, CanExecuteContinue, null, "Continue", "String.ConnectDetect.Continue.Label");
            Commands.Add(continueCommand);

            detectCommand = CreateUICommand(ExecuteDetect, CanExecuteDetect, CanExecuteDetect, "Detect", "String.ConnectDetect.DetectAgain.Label");
            Commands.Add(detectCommand);

            stopCommand = CreateUICommand(ExecuteStop, CanExecuteStop, CanExecuteStop, "Stop", "String.ConnectDetect.Stop.Label");
            Commands.Add(stopCommand);

            // Always available, but enabled only when not busy and the current step allows
            // cancelling.
            var cancelCommand = CreateUICommand(LogAndExecuteCancel, CanExecuteCancel, () => true, "Cancel", "String.Common.Command.Cancel.Label");
            CancelCommand = cancelCommand;

            Commands.Add(CancelCommand);
        }

        /// <summary>
        /// The condition is unregistered in CloseDialog, except on the DemoFlex wizard path, which
        /// keeps it registered.
        /// </summary>
        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            demoFlexForceUpdateRequestedCondition.Value.Register();
        }

        /// <summary>
        /// Registers command ids that other components call to switch this dialog's step, set its
        /// result or cancel it.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            // Reruns the mode switch without Initialize's null-state fallback, so the parameters
            // must not be null here.
            RegisterCommand(new UICommand<DetectConnectInitParams>(initializationParams =>
            {
                InitializeInMode(initializationParams.Mode, initializationParams.EntertainmentStepEnterCallback);
            })
            {
                Id = "DetectConnect.OneWindow.ShowInMode"
            });

            RegisterCommand(new UICommand<ConnectionData>(connectionData =>
            {
                this.Log().Debug("ShowSelectSettings");
                // The step's PropertyChanged handler keeps receiver warnings current;
                // SelectSettingsContinue removes it on the normal continue path.
                ISelectSettingsStepViewModel selectSettingsStepViewModel = stepCreator.CreateSelectSettingsStep(connectionData, SelectSettingsContinue);
                selectSettingsStepViewModel.PropertyChanged += OnSettingsSelectionChanged;
                SetCurrentStep(DetectConnectStepEnum.SelectSettings, selectSettingsStepViewModel);
                // Applies the step's current warning flags at once instead of waiting for its
                // first property change.
                UpdateSelectSettingsWarnings(selectSettingsStepViewModel.ShouldShowReceiverWarning);
            })
            {
                Id = "DetectConnect.OneWindow.ShowSelectSettings"
            });

            RegisterCommand(new UICommand<ShowTechnicalSettingsCommandInput>(input =>
            {
                this.Log().Debug("ShowTechnicalSettings");

                // The continuation moves to the entertainment step first and then runs the
                // caller's callback.
                ITechnicalSettingsStepViewModel technicalSettingsStepViewModel = stepCreator.CreateTechnicalSettingsStep(() =>
                {
                    SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
                    input.ContinueCallback.Invoke();
                }, input.ContentKey);
                SetCurrentStep(DetectConnectStepEnum.TechnicalSettings, technicalSettingsStepViewModel);
            })
            {
                Id = "DetectConnect.OneWindow.ShowTechnicalSettings"
            });

            RegisterCommand(new UICommand(() =>
            {
                this.Log().Debug("ShowReplacement");
                // Passes the shared Selection and the two update commands so the replacement step
                // shows the same instruments and buttons.
                IReplacementStepViewModel replacementStepViewModel = stepCreator.CreateReplacementStep(ReplacementContinue, Selection, updateCommand, demoFlexUpdateCommand);
                SetCurrentStep(DetectConnectStepEnum.Replacement, replacementStepViewModel);
            })
            {
                Id = "DetectConnect.OneWindow.ShowReplacement"
            });

            RegisterCommand(new UICommand<ShowSelectedInstrumentsConflictCommandInput>(input =>
            {
                this.Log().Debug("ShowSelectedInstrumentsConflict");
                // The conflict step gets the shared sideless list, and GetConnectionConflicts
                // reads its ConnectionConflicts while it is current.
                ISelectedInstrumentsConflictStepViewModel selectedInstrumentsConflictStepViewModel = stepCreator.CreateSelectedInstrumentsConflictStep(Selection, SidelessStatusList, updateCommand, demoFlexUpdateCommand, input.Conflicts,
                    () =>
                    {
                        this.Log().Debug("ContinueCallback - going to entertainment");
                        SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
                        input.ContinueCallback.Invoke();
                    });
                SetCurrentStep(DetectConnectStepEnum.SelectedInstrumentsConflict, selectedInstrumentsConflictStepViewModel);
            })
            {
                Id = "DetectConnect.OneWindow.ShowSelectedInstrumentsConflict"
            });

            RegisterCommand(new UICommand<Incompatibility>(incompatibility =>
            {
                this.Log().Debug("OpenIncompatibleSettings");
                IIncompatibleSettingsStepViewModel incompatibleSettingsStepViewModel = stepCreator.CreateIncompatibleSettingsStep(incompatibility, IncompatibleSettingsContinue);
                // Incompatible settings use the ConflictSelection step value, and the confirmation
                // below uses ConflictConfirmation.
                SetCurrentStep(DetectConnectStepEnum.ConflictSelection, incompatibleSettingsStepViewModel);
            })
            {
                Id = "OpenIncompatibleSettings"
            });

            RegisterCommand(new UICommand<Incompatibility>(incompatibility =>
            {
                this.Log().Debug("OpenIncompatibleSettingsConfirmation");
                IIncompatibleSettingsConfirmationStepViewModel incompatibleSettingsConfirmationStepViewModel = stepCreator.CreateIncompatibleSettingsConfirmationStep(incompatibility, IncompatibleSettingsConfirmationStepContinue);
                SetCurrentStep(DetectConnectStepEnum.ConflictConfirmation, incompatibleSettingsConfirmationStepViewModel);
            })
            {
                Id = "OpenIncompatibleSettingsConfirmation"
            });

            // Closes with the given result and always clears the detected instruments.
            RegisterCommand(new UICommand<bool>(value =>
            {
                CloseDialog(value, true);
            })
            {
                Id = "DetectConnect.OneWindow.SetDialogResult"
            });

            RegisterCommand(new UICommand(() =>
            {
                this.Log().Debug("TryCloseEntertainmentStep");
                // Closes only when the entertainment step is showing and the entertainment gate
                // allows it; otherwise nothing happens.
                if (CurrentStepViewModel is IEntertainmentStepViewModel && allowClosingEntertainmentStep.Value.CanClose)
                {
                    CloseDialog(false, true);
                }
            })
            {
                Id = "DetectConnect.OneWindow.TryCloseEntertainmentStep"
            });

            // A communication device detection (the programming device upgrade's) takes the device over: the instrument
            // detection of this window is cancelled as its Cancel button does.
            RegisterCommand(new UICommand(() =>
            {
                this.Log().Debug("CancelHiDetectionOnMediumDetection");
                ExecuteCancel();
            })
            {
                Id = "CancelHiDetectionOnMediumDetection"
            });
        }

        /// <summary>
        /// When detection is current the whole bar is rebuilt; for any other step Help is kept, the
        /// step's own commands replace the rest, and Cancel is appended when allowed.
        /// </summary>
        private void SetCurrentStepCommands()
        {
            this.Log().Debug("SetCurrentStepCommands");
            if (CurrentStepViewModel == this)
            {
                Commands.Clear();
                AddCommands();
            }
            else
            {
                // Removes every command except Help, so Help keeps its place and the step's
                // commands follow it.
                Commands.RemoveRange(Commands.Except(new[] { helpCommand }).ToArray());
                Commands.AddRange(CurrentStepViewModel.Commands);

                // Refreshed so both buttons re-evaluate against the new step's help id and
                // CanCancel.
                helpCommand.Refresh();
                CancelCommand.Refresh();

                // For example, a replacement step that can cancel gets Cancel appended, unless it
                // already offers a command with id Cancel; the success step never gets it.
                if (CurrentStepViewModel.CanCancel && Step != DetectConnectStepEnum.Success)
                {
                    if (Commands.All(x => x.Id != "Cancel"))
                    {
                        Commands.Add(CancelCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Detection itself is not cleaned up here; its cleanup happens in CleanupAfterClosing.
        /// </summary>
        private void CleanupCurrentStep()
        {
            this.Log().Debug("CleanupCurrentStep");
            if (CurrentStepViewModel != this)
            {
                CurrentStepViewModel.CleanupAfterClosing();
            }
        }

        /// <summary>
        /// Opens two sessions for the same owner area; the first is the one SessionId reads and
        /// FinishDetection closes.
        /// </summary>
        private void StartTemporarySession()
        {
            temporarySessionId = temporarySessionManager.Value.StartTemporarySession(GenieTemporarySessionOwner.Detection, true);
            temporarySessionIdDemoFlexCount = temporarySessionManager.Value.StartTemporarySession(GenieTemporarySessionOwner.Detection2, false);
        }

        /// <summary>
        /// PerformanceAreasLogging may be null, in which case the call is skipped.
        /// </summary>
        private void ExecuteContinue()
        {
            this.Log().Debug(nameof(ExecuteContinue));
            detectConnectUsageLogger.LogButtonClicked("Continue");
            LoggingExtensions.PerformanceAreasLogging?.OnContinueConnection();
            Continue();
        }

        /// <summary>
        /// Conflicts are saved and the entertainment step shown first. A running detection is
        /// stopped and finishing is left to OnDetectionCompleted through the flag; otherwise
        /// detection finishes at once.
        /// </summary>
        private void Continue()
        {
            SavePresentedConflicts();
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());

            if (IsDetecting)
            {
                continueAfterDetection = true;
                Stop();
            }
            else
            {
                FinishDetection();
            }
        }

        /// <summary>
        /// Runs on the task service. It takes the legalized selection from the orchestrator, closes
        /// the detection session, works out whether this is a hybrid switch and publishes two
        /// events.
        /// </summary>
        private void FinishDetection()
        {
            this.Log().Debug(nameof(FinishDetection));
            taskService.Run(() =>
            {
                this.Log().Debug($"{nameof(FinishDetection)} - on worker thread");

                // Snapshot of both sides, taken once, so both receiver variants below work from
                // the same selection.
                Sideable<IInstrumentData> selectedInstruments = Selection.ToSideable;
                // With hybrid dispensing on, each side passes its fitting-level receiver feature
                // id; otherwise it passes the receiver string. Sides without a selectable receiver
                // pass null either way.
                Sideable<InstrumentKey> instrumentKeys = IsFeatureEnabled(FeatureName.HybridProgramDispensing)
                    ? businessLogicOrchestrator.Value.GetLegalizedWirelessInstrumentSelection(SessionId, selectedInstruments.Select(instrument => instrument.InstrumentKey), selectedInstruments.Select(instrument => instrument.CommunicationChannel), selectedInstruments.Select(hi => hi.HasSelectableReceiver ? hi.FittingLevelReceiver.FeatureId : null))
                    : businessLogicOrchestrator.Value.GetLegalizedWirelessInstrumentSelection(SessionId, selectedInstruments.Select(instrument => instrument.InstrumentKey), selectedInstruments.Select(instrument => instrument.CommunicationChannel), selectedInstruments.Select(hi => hi.HasSelectableReceiver ? hi.Receiver : null));

                // The session is closed only after the orchestrator call above, which needs
                // SessionId.
                temporarySessionManager.Value.CloseTemporarySession(temporarySessionId);

                Sideable<InstrumentKey> detectedInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId);

                // True when the fitting session already has instrument ids on both sides but the
                // new selection has an id on exactly one side; for example, Left with an id and
                // Right none gives true.
                bool switchedToHybridSession = detectedInstruments.HasBoth() && detectedInstruments.All(x => x.InstrumentId != null) && (Selection.Left?.InstrumentKey.InstrumentId != null && Selection.Right?.InstrumentKey.InstrumentId == null || Selection.Left?.InstrumentKey.InstrumentId == null && Selection.Right?.InstrumentKey.InstrumentId != null);

                // The warnings-checked event goes out before the applying event, both with the
                // same legalized keys.
                PublishEvent(new NotifyWarningsHaveBeenCheckedEvent { CurrentInstruments = instrumentKeys, SwitchedToHybridSession = switchedToHybridSession, AgeInMonths = clinicalDataManager.Value.GetClientAgeInMonths(ActiveFittingSessionId) });
                PublishEvent(new ApplyingDetectedInstrumentsEvent { DetectedInstruments = instrumentKeys });
            });
        }

        /// <summary>
        /// Continue is allowed only when every rule below holds. The method also sets
        /// continueCommand.IsPreferred, so evaluating it changes which button is preferred.
        /// </summary>
        private bool CanExecuteContinue()
        {
            // While detecting, only a wireless device lets the user continue early.
            bool result = !IsBusy() || IsWireless;

            // At least one side must hold a present instrument; two placeholders fail here.
            result &= Selection.Any(hi => hi.IsPresent);

            // Each side's communication channel must be able to beep, placeholders included.
            result &= Selection.All(hi => beepService.Value.CanBeep(hi.CommunicationChannel));

            result &= !Selection.Any(hi => hi.HasCorruptedData);
            result &= !Selection.Any(hi => hi.HasConflicts);
            result &= !Selection.Any(hi => hi.IsLegacy);
            // Absent sides pass; a present side must be supported.
            result &= Selection.All(hi => hi.IsSupported || !hi.IsPresent);
            result &= !Selection.Any(hi => hi.IsInUpdateProcess);
            result &= !Selection.Any(hi => hi.CustomStyleWrongSide());

            // A side offering a receiver choice blocks Continue until a receiver is set.
            result &= !Selection.Any(hi => hi.HasSelectableReceiver && string.IsNullOrEmpty(hi.Receiver));
            result &= AreHIsCofittable();

            result &= !Selection.Any(hi => hi.StatusList.Any(status => status.StatusType == ConnectDetectStatusType.Error));

            // Continue is preferred only when it can run and neither update button is preferred,
            // so a preferred update button wins.
            if (continueCommand != null)
            {
                bool isAnyUpdateButtonPreferred = (updateCommand?.IsPreferred ?? false) || (demoFlexUpdateCommand?.IsPreferred ?? false);
                continueCommand.IsPreferred = result && !isAnyUpdateButtonPreferred;
            }

            return result;
        }

        /// <summary>
        /// One absent side counts as cofittable; only two present instruments are checked with the
        /// selection support.
        /// </summary>
        private bool AreHIsCofittable()
        {
            if (!Selection.Left.IsPresent || !Selection.Right.IsPresent)
            {
                return true;
            }

            return instrumentSelectionSupport.Value.AreCofittable(Selection.Left.InstrumentKey, Selection.Right.InstrumentKey) == CofittableStatus.Cofittable;
        }

        private void OnHelpCommandExecuting(object sender, EventArgs e)
        {
            detectConnectUsageLogger.LogButtonClicked("Help");
        }

        /// <summary>
        /// A step with a null or empty help id disables and hides Help.
        /// </summary>
        private bool IsHelpAvailable()
        {
            return !string.IsNullOrEmpty(CurrentStepViewModel.HelpId);
        }

        private void ExecuteDetect()
        {
            this.Log().Debug(nameof(ExecuteDetect));
            detectConnectUsageLogger.LogButtonClicked("Detect");
            Detect();
        }

        /// <summary>
        /// Resets both sides to placeholders and clears messages and detected instruments before
        /// starting, so results from an earlier run do not remain.
        /// </summary>
        private void Detect()
        {
            performanceLogging.Value.LogEvent("DetectionStarted");
            this.Log().Debug(nameof(Detect));
            IsDetecting = true;
            Selection.Left = new NoneInstrumentData(StrictSide.Left);
            Selection.Right = new NoneInstrumentData(StrictSide.Right);
            Messages.Clear();
            // Also records the device as the last one, which IsWireless and the no-instrument
            // messages read later.
            CommunicationMediumData communicationMediumData = GetAndSaveMediumData();
            knowDetectedInstruments.ClearDetectedInstruments();

            detectManager.Value.StartDetection(SessionId, communicationMediumData.Medium, communicationMediumData.IsHighSpeed, false);
        }

        /// <summary>
        /// Returns not-busy, and as a side effect decides whether Detect is the preferred button.
        /// </summary>
        private bool CanExecuteDetect()
        {
            // detectCommand is created after both update commands in AddCommands, so this guard
            // also covers their IsPreferred reads below.
            if (detectCommand != null)
            {
                // With hybrid dispensing, Detect is preferred when Continue cannot run and neither
                // update button is preferred; otherwise it is preferred only when a DemoFlex
                // counter has expired.
                if (IsFeatureEnabled(FeatureName.HybridProgramDispensing) && !CanExecuteContinue() && !demoFlexUpdateCommand.IsPreferred && !updateCommand.IsPreferred)
                {
                    detectCommand.IsPreferred = true;
                }
                else
                {
                    detectCommand.IsPreferred = IsEitherSideExpired();
                }
            }

            return !IsBusy();
        }

        private void LogAndExecuteCancel()
        {
            detectConnectUsageLogger.LogButtonClicked("Cancel");
            ExecuteCancel();
        }

        /// <summary>
        /// Used by the Cancel button and by the medium-detection command. The step's own cancel
        /// runs first; a success step continues instead and returns without publishing a
        /// disconnect.
        /// </summary>
        private void ExecuteCancel()
        {
            this.Log().Debug($"{nameof(ExecuteCancel)} from step {CurrentStepViewModel}");

            switch (CurrentStepViewModel)
            {
                case ISelectSettingsStepViewModel selectSettingsStepViewModel:
                    selectSettingsStepViewModel.Cancel();
                    break;

                case IExpectedInstrumentsNotFoundStepViewModel expectedInstrumentsNotFoundStepViewModel:
                    expectedInstrumentsNotFoundStepViewModel.Cancel();
                    break;

                case ISuccessStepViewModel _:
                    SuccessStepContinue();
                    return;
            }

            // Detection results are cleared only when cancelling from the detection step.
            if (Step == DetectConnectStepEnum.Detection)
            {
                detectManager.Value.ClearDetection(SessionId);
            }

            // Closes with a false result and clears detected instruments before telling listeners
            // the instruments are disconnected.
            CloseDialog(false, true);

            PublishEvent(new InstrumentsDisconnectedEvent { UpgradeHiRequested = false });
        }

        private bool CanExecuteCancel()
        {
            return !IsBusy() && CurrentStepViewModel.CanCancel;
        }

        private void ExecuteStop()
        {
            detectConnectUsageLogger.LogButtonClicked("Stop");
            this.Log().Debug(nameof(ExecuteStop));
            Stop();
        }

        /// <summary>
        /// Takes the selection from the instruments' chosen sides before stopping, so it reflects
        /// the state at the moment Stop is pressed.
        /// </summary>
        private void Stop()
        {
            AssignSelectedInstruments();
            detectManager.Value.StopDetection(SessionId);
        }

        private bool CanExecuteStop()
        {
            return IsDetecting;
        }

        /// <summary>
        /// Fixes the selection, leaves the busy state, then shows either the no-instrument messages
        /// or the sideless conflicts, and finishes a deferred Continue.
        /// </summary>
        private void OnDetectionCompleted(DetectionCompletedEvent e)
        {
            this.Log().Debug(nameof(OnDetectionCompleted));
            AssignSelectedInstruments();
            IsDetecting = false;

            if (Instruments.Count == 0)
            {
                this.Log().Debug($"{nameof(OnDetectionCompleted)} - no instruments detected");
                AddNoInstrumentDetectedMessages();
            }
            else
            {
                this.Log().Debug($"{nameof(OnDetectionCompleted)} - some instruments detected");
                UpdateSidelessNotifications(GetConnectionConflicts());
            }

            // The flag is cleared before FinishDetection so a later completion does not finish
            // twice.
            if (continueAfterDetection)
            {
                this.Log().Debug($"{nameof(OnDetectionCompleted)} - continue after detection");
                continueAfterDetection = false;
                FinishDetection();
            }

            // Wired selections are logged once here; wireless ones are logged on each selection
            // change in OnPropertyChanged.
            if (!IsWireless)
            {
                LogInstruments();
            }

            // Recomputes the mixed DemoFlex block for the final selection.
            HandleMixedInstruments();
            detectConnectUsageLogger.LogDetectedInstrumentsDisplayed();
        }

        private void OnInstrumentsConnected(InstrumentsConnectedEvent e)
        {
            this.Log().Debug(nameof(OnInstrumentsConnected));

            // A partial connection does nothing; only both connected sides move on to the success
            // step.
            if (e.AllSidesConnected)
            {
                GoToSuccessStep();
            }
        }

        private void OnDetectConnectOneWindowCloseRequested(DetectConnectOneWindowCloseRequestedEvent e)
        {
            CloseDialog(e.Result, true);
        }

        private void OnSettingsSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Log().Debug(nameof(OnSettingsSelectionChanged));
            // Only select-settings steps are handled, and only changes to the receiver warning
            // flag.
            if (sender is ISelectSettingsStepViewModel selectSettingsStepViewModel)
            {
                if (e.PropertyName == nameof(ISelectSettingsStepViewModel.ShouldShowReceiverWarning))
                {
                    this.Log().Debug($"{nameof(OnSettingsSelectionChanged)} - update receiver warning");
                    UpdateSelectSettingsWarnings(selectSettingsStepViewModel.ShouldShowReceiverWarning);
                }
            }
        }

        /// <summary>
        /// A request for the current step value is ignored even when it carries a new view model;
        /// for example, a second entertainment request while already in Entertainment keeps the
        /// existing one.
        /// </summary>
        private void SetCurrentStep(DetectConnectStepEnum step, IOneWindowStepViewModel stepViewModel)
        {
            if (step == Step)
            {
                return;
            }

            this.Log().Debug($"{nameof(SetCurrentStep)} to {step}");

            // Sensors start before the old step is cleaned up, so teardown counts toward the
            // measured step change.
            StartStepChangeSensors(step);

            CleanupCurrentStep();

            CurrentStepViewModel = stepViewModel;

            // Notifications are refreshed after the new step is in place, because the filters and
            // connection conflicts come from CurrentStepViewModel.
            if (CurrentStepViewModel.CanDisplayNotifications)
            {
                this.Log().Debug($"{nameof(SetCurrentStep)} - updating notifications");
                UpdateNotifications();
            }

            if(CurrentStepViewModel.ShallUpdateDemoFlexUpdateButtonDescription)
            {
                UpdateDemoFlexUpdateButtonDescription();
            }

            // Smart speaker status is recalculated on entering replacement; during detection it is
            // updated per added instrument.
            if (step == DetectConnectStepEnum.Replacement)
            {
                UpdateSmartSpeakerNotificationsInReplacement();
            }

            // Step is assigned after notifications and before the commands, because
            // SetCurrentStepCommands checks it against Success.
            Step = step;
            SetCurrentStepCommands();
            FinishStepChangeSensors();
        }

        private void UpdateSmartSpeakerNotificationsInReplacement()
        {
            // Each instrument is updated against the full list and the sides valid in the active
            // fitting session's snapshot.
            InstrumentData[] instruments = Instruments.ToArray();
            StrictSide[] validSides = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId).StrictSides().ToArray();
            foreach (InstrumentData instrument in instruments)
            {
                instrumentNotificationHelper.Value.UpdateSmartSpeakerStatusInReplacement(instrument, instruments, validSides);
            }
        }

        /// <summary>
        /// Hooks the new instrument's property changes and clears the no-instrument messages; smart
        /// speaker status is updated only during detection.
        /// </summary>
        private void OnInstrumentAdded(object sender, InstrumentData e)
        {
            this.Log().Debug(nameof(OnInstrumentAdded));

            e.PropertyChanged += OnInstrumentPropertyChanged;

            if (Step == DetectConnectStepEnum.Detection)
            {
                instrumentNotificationHelper.Value.UpdateSmartSpeakerStatusInDetection(e);
            }

            Messages.Clear();
        }

        private void OnInstrumentRemoved(object sender, InstrumentData e)
        {
            this.Log().Debug(nameof(OnInstrumentRemoved));
            e.PropertyChanged -= OnInstrumentPropertyChanged;
        }

        /// <summary>
        /// Unhooks every cleared instrument, then re-derives the selection from the collection.
        /// </summary>
        private void OnInstrumentsCleared(object sender, IEnumerable<InstrumentData> e)
        {
            this.Log().Debug(nameof(OnInstrumentsCleared));

            foreach (InstrumentData instrument in e)
            {
                instrument.PropertyChanged -= OnInstrumentPropertyChanged;
            }

            AssignSelectedInstruments();
        }

        /// <summary>
        /// A sender that is not IInstrumentData throws; a side change and a receiver change are
        /// handled independently.
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Log().Debug(nameof(OnInstrumentPropertyChanged));
            // Sender must be an instrument, since only instruments are subscribed.
            IInstrumentData instrumentData = sender as IInstrumentData ?? throw new ArgumentNullException(nameof(sender));

            if (e.PropertyName == nameof(IInstrumentData.SelectedSide))
            {
                this.Log().Debug($"{nameof(OnInstrumentPropertyChanged)} - updating selected side");
                OnSelectedSideChanged(instrumentData);
            }
            // A receiver change refreshes notifications for both sides and the sideless list, not
            // only for this instrument.
            if (e.PropertyName == nameof(IInstrumentData.Receiver) || e.PropertyName == nameof(IInstrumentData.FittingLevelReceiver))
            { 
                this.Log().Debug($"{nameof(OnInstrumentPropertyChanged)} - receiver changed");
                UpdateNotifications();
            }
        }

        /// <summary>
        /// Reacts to either side of Selection being replaced and logs the wireless selection after
        /// every change.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case nameof(Selection.Left):
                    UpdateSide(Selection.Left);
                    break;

                case nameof(Selection.Right):
                    UpdateSide(Selection.Right);
                    break;
            }

            if (IsWireless)
            {
                LogInstruments();
            }
        }

        /// <summary>
        /// A side change recomputes all notifications and the DemoFlex description; the firmware
        /// mismatch log runs only when both sides are present.
        /// </summary>
        private void UpdateSide(IInstrumentData instrumentData)
        {
            UpdateNotifications();
            UpdateDemoFlexUpdateButtonDescription();
            LogIfDemoFlexInFirmwareUpdateProcessDetected(instrumentData);
            if (Selection.Left?.IsPresent == true && Selection.Right?.IsPresent == true)
            {
                LogIfDemoFlexFirmwareMismatchDetected(Selection.ToSideable);
            }
        }

        private void LogIfDemoFlexInFirmwareUpdateProcessDetected(IInstrumentData instrumentData)
        {
            if (instrumentData.IsDemoFlexInstrument && instrumentData.IsInUpdateProcess)
            {
                usageLogger.Value.LogDemoFlexIsInstrumentInFirmwareUpdateProcessDetected();
            }
        }

        private void LogIfDemoFlexFirmwareMismatchDetected(Sideable<IInstrumentData> selectedInstruments)
        {
            // Sanity checks. No need to run the log if DemoFlex is not involved, both sides
            // are not present and there is no firmware mismatch.
            if (selectedInstruments.Any(instr => instr.IsDemoFlexInstrument) == false)
            {
                return;
            }

            if (selectedInstruments.All(instr => instr.IsPresent && instr.IsSupported) == false)
            {
                return;
            }

            // Uses the selection support; only the firmware mismatch status is logged.
            if (instrumentSelectionSupport.Value.AreCofittable(Selection.Left.InstrumentKey, Selection.Right.InstrumentKey) != CofittableStatus.FirmwareMismatch)
            {
                return;
            }

            // Per-side values are collected so both sides go into one log call.
            Sideable<bool> isDemoFlex = selectedInstruments.Select(instr => instr.IsDemoFlexInstrument);
            Sideable<string> firmwareVersionList = selectedInstruments.Select(instr => instr.FirmwareVersion);
            Sideable<string> familyList = selectedInstruments.Select(instr => instr.Family);

            usageLogger.Value.LogDemoFlexFirmwareVersionMismatch(isDemoFlex, familyList, firmwareVersionList);
        }

        private void GoToSuccessStep()
        {
            this.Log().Debug($"{nameof(GoToSuccessStep)}");
            // SuccessStepContinue is the step's continuation; it closes the dialog with a true
            // result.
            SetCurrentStep(DetectConnectStepEnum.Success, stepCreator.CreateSuccessStep(SuccessStepContinue));
        }

        /// <summary>
        /// Only real detected instruments get the warning; placeholders are skipped, and a null
        /// flag set removes the warning from both sides.
        /// </summary>
        private void UpdateSelectSettingsWarnings(Sideable<bool> sidesToShow)
        {
            if (Selection.Left is InstrumentData leftInstrument)
            {
                if (sidesToShow?.Left == true)
                {
                    AddReceiverWarning(leftInstrument);
                }
                else
                {
                    RemoveReceiverWarning(leftInstrument);
                }
            }

            if (Selection.Right is InstrumentData rightInstrument)
            {
                if (sidesToShow?.Right == true)
                {
                    AddReceiverWarning(rightInstrument);
                }
                else
                {
                    RemoveReceiverWarning(rightInstrument);
                }
            }
        }

        /// <summary>
        /// Appends the shared warning only when it is missing, so repeated calls do not duplicate
        /// it.
        /// </summary>
        private void AddReceiverWarning(IInstrumentData instrument)
        {
            if (!instrument.StatusList.Contains(changedReceiverWarning))
            {
                // Assigns a new sequence instead of changing the existing list.
                instrument.StatusList = instrument.StatusList.Concat(new[] { changedReceiverWarning });
            }
        }

        /// <summary>
        /// Filters the shared warning out of the list and leaves other statuses as they were.
        /// </summary>
        private void RemoveReceiverWarning(IInstrumentData instrument)
        {
            if (instrument.StatusList.Contains(changedReceiverWarning))
            {
                instrument.StatusList = instrument.StatusList.Where(s => s != changedReceiverWarning);
            }
        }

        /// <summary>
        /// Builds the help text shown when detection found nothing; wireless and wired devices get
        /// different keys, and the hybrid feature changes the spacers and the last lines.
        /// </summary>
        private void AddNoInstrumentDetectedMessages()
        {
            // Needs a recorded last device; Detect records one before any completion can arrive.
            CommunicationMedium medium = communicationDevicesProvider.Value.LastCommunicationDevice.Medium;
            // The medium's localized name comes from a key built from the enum name, as
            // String.CommunicationMedium. followed by the value's name.
            string mediumName = ("String.CommunicationMedium." + medium.ToString()).GetString();
            if (IsWireless)
            {
                this.Log().Debug($"{nameof(AddNoInstrumentDetectedMessages)} - wireless");
                // Level 1 is a main line and level 2 an indented detail; Message.Empty inserts
                // blank spacer lines.
                Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wireless.NoInstrumentDetected.Message.1", Level = 1 });
                if (!IsFeatureEnabled(FeatureName.HybridProgramDispensing))
                {
                    Messages.Add(Message.Empty);
                }
                if (medium == CommunicationMedium.TelririaProgrammer)
                {
                    Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wireless.NoInstrumentDetected.Message.1.1.Telriria", Level = 2 });
                }
                else
                {
                    Messages.Add(new Message { Label = string.Format(CultureInfo.InvariantCulture, "String.ConnectDetect.Wireless.NoInstrumentDetected.Message.1.1.Format(Medium)".GetString(), mediumName), Level = 2 });
                }
                // Smart speaker hints are appended after the medium line for wireless devices
                // only.
                foreach (Message message in smartSpeakerModuleInfoProvider.Value.GetSmartSpeakerMessages())
                {
                    Messages.Add(message);
                }
                Messages.Add(Message.Empty);
                if (!IsFeatureEnabled(FeatureName.HybridProgramDispensing))
                {
                    Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wireless.NoInstrumentDetected.Message.2", Level = 1 });
                    Messages.Add(Message.Empty);
                    Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wireless.NoInstrumentDetected.Message.3", Level = 1 });
                }
                else
                {
                    Messages.Add(new Message { LabelKey = "String.ZENTATRA.ConnectDetect.Wireless.NoInstrumentDetected.Message.2", Level = 1 });
                    Messages.Add(new Message { LabelKey = "String.ZENTATRA.ConnectDetect.Wireless.NoInstrumentDetected.Message.3", Level = 1 });                   
                }
            }
            else
            {
                this.Log().Debug($"{nameof(AddNoInstrumentDetectedMessages)} - wire");
                Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wired.NoInstrumentDetected.Message.1", Level = 1 });
                if (!IsFeatureEnabled(FeatureName.HybridProgramDispensing))
                {
                    Messages.Add(Message.Empty);
                }
                Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wired.NoInstrumentDetected.Message.1.1", Level = 2 });
                Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wired.NoInstrumentDetected.Message.1.2", Level = 2 });
                Messages.Add(new Message {  LabelKey = "String.ConnectDetect.Wired.NoInstrumentDetected.Message.1.3", Level = 2 });
                Messages.Add(Message.Empty);
                Messages.Add(new Message { LabelKey = "String.ConnectDetect.Wired.NoInstrumentDetected.Message.2", Level = 1 });
            }
        }

        /// <summary>
        /// The cast makes both operands of ?? IInstrumentData, so a side without a selected
        /// instrument falls back to its placeholder.
        /// </summary>
        private void AssignSelectedInstruments()
        {
            Selection.Left = (IInstrumentData)Instruments.GetSelectedInstrument(StrictSide.Left) ?? new NoneInstrumentData(StrictSide.Left); // both as IInstrumentData
            Selection.Right = (IInstrumentData)Instruments.GetSelectedInstrument(StrictSide.Right) ?? new NoneInstrumentData(StrictSide.Right);
        }

        /// <summary>
        /// Places the instrument on its new side and empties the other side if it held this
        /// instrument. For example, Left to Right sets Right and resets Left; a null side removes
        /// it from both.
        /// </summary>
        private void OnSelectedSideChanged(IInstrumentData instrument)
        {
            this.Log().Debug($"{nameof(OnSelectedSideChanged)} - side {instrument.SelectedSide}");

            switch (instrument.SelectedSide)
            {
                case StrictSide.Left:
                    Selection.Left = instrument;
                    RemoveInstrumentFromSelection(StrictSide.Right, instrument);
                    break;

                case StrictSide.Right:
                    Selection.Right = instrument;
                    RemoveInstrumentFromSelection(StrictSide.Left, instrument);
                    break;

                case null:
                    RemoveInstrumentFromSelection(StrictSide.Left, instrument);
                    RemoveInstrumentFromSelection(StrictSide.Right, instrument);
                    break;

                // Only Left, Right or null are accepted; any other value throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(instrument), "instrument.SelectedSide not in range");
            }

            // The mixed-case block and the update buttons depend on the selection, so both are
            // re-evaluated after each change.
            HandleMixedInstruments();
            RefreshUpdateButtons();
        }

          /// <summary>
          /// Blocks the DemoFlex update only when both sides hold detected instruments, exactly one
          /// of them is DemoFlex, and the support says the price point cannot be upgraded for these
          /// keys.
          /// </summary>
          private void HandleMixedInstruments()
        {
            isDemoFlexUpdateBlockedByMixedCase = false;

            if (Selection.All(x => x is InstrumentData) &&
                Selection.Left.IsDemoFlexInstrument != Selection.Right.IsDemoFlexInstrument)
            {

                // The decision uses the session that owns the medium connection, not the detection
                // session.
                string sessionThatOwnsMediumConnection = temporarySessionManager.Value.SessionThatOwnsMediumConnection;

                Sideable<InstrumentKey> selectedInstrumentKeys = new Sideable<InstrumentKey>()
                {
                    Left = Selection.Left.InstrumentKey,
                    Right = Selection.Right.InstrumentKey
                };

                isDemoFlexUpdateBlockedByMixedCase = !demoFlexSupport.Value.CanUpgradeDemoPricePointToCommercial(sessionThatOwnsMediumConnection, selectedInstrumentKeys);
            }
        }

         private void UpdateDemoFlexUpdateButtonDescription()
        {
            // The description is changed only while the command is available.
            if(demoFlexUpdateCommand.IsAvailable())
            {
                demoFlexUpdateCommand.DescriptionKey = GetDemoFlexUpdateButtonDescription();
            }
        }

        /// <summary>
        /// A missing or wrong-side second instrument gets its own explanation; otherwise the
        /// support's standard key is used.
        /// </summary>
        private string GetDemoFlexUpdateButtonDescription()
        {
            if(IsSecondInstrumentNotConnected())
            {
                return "String.DemoFlex.CannotOpenWizard.SecondExpectedInstrumentNotConnected";
            }

            return demoFlexSupport.Value.DemoFlexUpdateCommandDescriptionKey;
        }

        /// <summary>
        /// demoFlexUpdateCommand is used without a null check, so AddCommands must have run before
        /// this.
        /// </summary>
        private void RefreshUpdateButtons()
        {
            demoFlexUpdateCommand.Refresh();
            updateCommand?.Refresh();
            continueCommand?.Refresh();
        }

        private void RemoveInstrumentFromSelection(StrictSide side, IInstrumentData instrumentData)
        {
            // Clears the side only when it holds this instrument, so another instrument already
            // placed there stays.
            if (Selection[side].Equals(instrumentData))
            {
                Selection[side] = new NoneInstrumentData(side);
            }
        }

        /// <summary>
        /// Reads the selected device and stores it as the last one in one step, so IsWireless
        /// follows the device the detection uses.
        /// </summary>
        private CommunicationMediumData GetAndSaveMediumData()
        {
            CommunicationMediumData communicationMediumData = communicationDevicesProvider.Value.SelectedCommunicationDevice;
            communicationDevicesProvider.Value.LastCommunicationDevice = communicationMediumData;
            return communicationMediumData;
        }

        /// <summary>
        /// Wraps the delegates in a UICommand bound to the event aggregator and UI context; a
        /// missing availability function means always available.
        /// </summary>
        private UICommand CreateUICommand(Action execute, Func<bool> canExecute, Func<bool> isAvailable = null, string id = null,
            string labelKey = null, string descriptionKey = null)
        {
            Action specifiedExecute = execute;
            Func<bool> specifiedCanExecute = canExecute;
            Func<bool> specifiedIsAvailable = isAvailable ?? (() => true);

            return new UICommand(specifiedExecute, specifiedCanExecute, specifiedIsAvailable, eventAggregator, UiSynchronizationContext)
            {
                Id = id,
                LabelKey = labelKey,
                DescriptionKey = descriptionKey
            };
        }

        /// <summary>
        /// Takes one conflicts snapshot and uses it for the sideless list and both sides, so all
        /// three see the same conflicts.
        /// </summary>
        private void UpdateNotifications()
        {
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts = GetConnectionConflicts();
            UpdateSidelessNotifications(connectionConflicts);
            UpdateNotifications(Selection.Left, connectionConflicts);
            UpdateNotifications(Selection.Right, connectionConflicts);
        }

        /// <summary>
        /// Replaces a side's status list only when the sets differ, ignoring order: old A,B and new
        /// B,A cause no assignment and no log entry. A null list is always replaced.
        /// </summary>
        private void UpdateNotifications(IInstrumentData instrumentData, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            ConnectDetectStatus[] newStatusList = instrumentNotificationHelper.Value.GetNotifications(instrumentData, Selection.ToReadOnlySideable, Instruments, CurrentStepViewModel.NotificationsFilter, connectionConflicts).ToArray();

            if (instrumentData.StatusList == null || instrumentData.StatusList.Any(status => !newStatusList.Contains(status)) || newStatusList.Any(status => !instrumentData.StatusList.Contains(status)))
            {
                instrumentData.StatusList = newStatusList;
                detectConnectUsageLogger.LogNotificationsDisplayed(instrumentData.StatusList, instrumentData.SelectedSide);
            }
        }

        /// <summary>
        /// While detecting, the two cross-help keys are left out of the step's filter, so those
        /// hints appear only after detection stops.
        /// </summary>
        private void UpdateSidelessNotifications(ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            var currentNotificationsFilter = IsDetecting
                ? CurrentStepViewModel.NotificationsFilter.Except(new[] { "String.ConnectDetect.DetectionStep.Message.CrosHelp", "String.Zentatra.ConnectDetect.DetectionStep.Message.CrosHelp" })
                : CurrentStepViewModel.NotificationsFilter;

            ConnectDetectStatus[] newStatusList = instrumentNotificationHelper.Value.GetSidelessNotifications(Selection.ToReadOnlySideable, Instruments, currentNotificationsFilter, connectionConflicts).ToArray();

            // Rebuilds the list only when membership changed, running the clear and refill through
            // BlockMultipleCollectionChangedEvents, and logs the displayed notifications once.
            if (this.SidelessStatusList.Any(status => !newStatusList.Contains(status)) || newStatusList.Any(status => !this.SidelessStatusList.Contains(status)))
            {
                this.SidelessStatusList.BlockMultipleCollectionChangedEvents(() =>
                {
                    this.SidelessStatusList.Clear();
                    foreach (ConnectDetectStatus status in newStatusList)
                    {
                        this.SidelessStatusList.Add(status);
                    }
                });
                detectConnectUsageLogger.LogNotificationsDisplayed(this.SidelessStatusList);
            }
        }

        /// <summary>
        /// Creates the firmware update command. Its predicates are local functions that capture the
        /// global force-launch command, and the update description is set only when remote fitting
        /// was on at creation time.
        /// </summary>
        private UICommand CreateUpdateCommand()
        {
            IPhoenixCommand forceHattoriCommand = GetHattoriForceLaunchCommand();
            UICommand command = CreateUICommand(ExecuteUpdate, CanExecuteUpdate, CanExecuteUpdateAvailable, "ConnectDetect.Hattori.UpgradeFirmware", "String.ConnectDetect.UpdateInstrument.Label", IsRemoteFittingEnabled() ? "String.ConnectDetect.UpdateInstrument.DisabledInRemoteFitting.Description" : null);
            // Registering the global command ties this command's can-execute to it;
            // EnsureCommandsCleanUp unregisters it.
            command.RegisterCanExecute(forceHattoriCommand);

            return command;

            void ExecuteUpdate()
            {
                this.Log().Debug(nameof(ExecuteUpdate));
                detectConnectUsageLogger.LogButtonClicked("ConnectDetect.Hattori.UpgradeFirmware");

                // Listeners learn of the disconnect with an upgrade request before the dialog
                // closes and the updater starts.
                PublishEvent(new InstrumentsDisconnectedEvent { UpgradeHiRequested = true });

                // Absent sides are passed as null, so the updater gets only present instruments.
                Sideable<IInstrumentData> selectedInstruments = new Sideable<IInstrumentData>
                {
                    Left = Selection.Left.IsPresent ? Selection.Left : null,
                    Right = Selection.Right.IsPresent ? Selection.Right : null
                };

                CloseDialog(false, true);
                hattoriIntegration.Value.ForceLaunchInstrumentFirmwareUpdater(selectedInstruments);
            }

            // Requires the global force-launch command and no remote fitting; then it runs when
            // idle or wireless, and never while an instrument is beeping.
            bool CanExecuteUpdate()
            {
                if (forceHattoriCommand.CanExecute(null) && !IsRemoteFittingEnabled())
                {
                    if (IsBusy() == false || IsWireless == true)
                    {
                        return !beepService.Value.IsBeeping();
                    }
                }

                return false;
            }

            // Available when a non-DemoFlex side carries corrupted or in-progress firmware, or the
            // pair is flagged incompatible. Differing wireless-upgrade support, family or
            // price-point mismatches, and the no-update and one-instrument keys block it.
            bool CanExecuteUpdateAvailable()
            {
                Sideable<bool> hasUpdateableInstruments = new Sideable<bool>();

                foreach (StrictSide side in StrictSides.Both)
                {
                    bool isNotDemoFlex = !Selection[side].IsDemoFlexInstrument;
                    bool isContainingFirmware = Selection[side].HasCorruptedData || Selection[side].IsInUpdateProcess;
                    // For example, a commercial left side in the middle of an update with a
                    // healthy right side gives Left true, which is enough for the any-side
                    // condition.
                    hasUpdateableInstruments.Assign(side, isNotDemoFlex && isContainingFirmware);
                }

                bool result = (!Selection.Left.IsPresent || !Selection.Right.IsPresent || Selection.Left.DetectInfo?.SupportsWirelessUpgrade == Selection.Right.DetectInfo?.SupportsWirelessUpgrade)
                            && !SidelessStatusList.Any(x => x.StatusKey == "String.ConnectDetect.Message.DifferentFamilyGroups"
                                                            || x.StatusKey == "String.ConnectDetect.Message.DifferentPricePoints"
                                                            || x.StatusKey == "String.ConnectDetect.Message.DifferentPricePoints.DemoFlexFixable")
                            && (SidelessStatusList.Any(x => x.StatusKey == "String.ConnectDetect.Message.IncompatibleInstruments")
                                || hasUpdateableInstruments.Any(x => x))
                            && !SidelessStatusList.Any(x => x.StatusKey == "String.ConnectDetect.Message.IncompatibleInstruments.NoUpdate")
                            && !SidelessStatusList.Any(x => x.StatusKey == "String.ConnectDetect.Conflict.OneInstrumentInBinauralFittingDetected.Message1");

                // As a side effect, Update is preferred whenever it is available and remote
                // fitting is off.
                if (updateCommand != null)
                {
                    updateCommand.IsPreferred = result && !IsRemoteFittingEnabled();
                }

                return result;
            }
        }
        /// <summary>
        /// Creates the DemoFlex update command, whose predicates are also local functions; its
        /// description starts as the support's key and UpdateDemoFlexUpdateButtonDescription can
        /// change it.
        /// </summary>
        private UICommand CreateDemoFlexUpdateCommand()
        {
            return CreateUICommand(ExecuteUpdate, CanExecuteUpdate, CanExecuteUpdateAvailable, "DemoFlexUpdate", "String.ConnectDetect.DemoFlexUpdate.Label", demoFlexSupport.Value.DemoFlexUpdateCommandDescriptionKey);

            void ExecuteUpdate()
            {
                this.Log().Debug("ExecuteDemoFlexUpdate");
                detectConnectUsageLogger.LogButtonClicked("DemoFlexUpdate");

                PublishEvent(new InstrumentsDisconnectedEvent { UpgradeHiRequested = true });

                Sideable<IInstrumentData> selectedInstruments = new Sideable<IInstrumentData>
                {
                    Left = Selection.Left.IsPresent ? Selection.Left : null,
                    Right = Selection.Right.IsPresent ? Selection.Right : null
                };

                // The third argument keeps the DemoFlex condition registered while the wizard is
                // launched.
                CloseDialog(false, true, false);
                hattoriIntegration.Value.ForceLaunchDemoFlexWizard(selectedInstruments);
            }

            // Checks run in order and the first failing one disables the button: wizard
            // launchable, idle or wireless, not beeping, second instrument present, no external
            // tool, no remote programmer, no expired counter, and a present DemoFlex side.
            bool CanExecuteUpdate()
            {
                if (!hattoriIntegration.Value.CanForceLaunchDemoFlexWizard())
                {
                    return false;
                }

                if (IsBusy() == true && IsWireless == false)
                {
                    return false;
                }

                if (beepService.Value.IsBeeping())
                {
                    return false;
                }

                if(IsSecondInstrumentNotConnected())
                {
                    return false;
                }

                if (isExternalMeasurementTool)
                {
                    return false;
                }

                if (isTelririaProgrammerInRemote)
                {
                    return false;
                }

                if (IsEitherSideExpired())
                {
                    return false;
                }

                return Selection.Any(x => x.IsPresent && x.IsDemoFlexInstrument);
            }

            // Requires a DemoFlex side, no mixed-case block unless a side is repairable, no
            // available firmware update, nothing newer than supported, no expired counter and no
            // quick tools overlay.
            bool CanExecuteUpdateAvailable()
            {
                bool result = HasDemoFlexInstrument()
                              && (!isDemoFlexUpdateBlockedByMixedCase || HasRepairableDemoFlexInstrument())
                              && updateCommand?.IsAvailable() == false
                              && !HasInstrumentNewerThanSupported()
                              && !IsEitherSideExpired()
                              && !IsQuickToolsOverlayActive();

                if (demoFlexUpdateCommand != null)
                {
                    // Preferred only when available outside remote fitting and there is either a
                    // DemoFlex-fixable price point difference or a repairable DemoFlex side.
                    demoFlexUpdateCommand.IsPreferred = result && !IsRemoteFittingEnabled() && (HasDemoFlexFixablePricePointDifference() || HasRepairableDemoFlexInstrument());
                }

                return result;
            }
        }

        private UICommand CreateDemoFlexHelpCommand()
        {
            var applicationHelpCommand = GetCommand("OpenHelp");
            
            // Both availability and can-execute are the expiry check, so the DemoFlex help button
            // appears only when a counter has expired.
            return new UICommand(() => applicationHelpCommand.Execute("Help.9_DemoFlex"), IsEitherSideExpired, IsEitherSideExpired)
            {
                Id = "DemoFlexHelp",
                LabelKey = "String.ConnectDetect.DemoFlexHelp.Label",
            };
        }

        /// <summary>
        /// Clears detection state when requested, unregisters the DemoFlex condition unless told
        /// not to, closes the second session if it is still active, and sets DialogResult last.
        /// </summary>
        private void CloseDialog(bool result, bool clearDetectedInstruments, bool unregisterDFAvailabilityCondition = true)
        {
            this.Log().Debug($"{nameof(CloseDialog)} with clearDetectedInstruments {clearDetectedInstruments}");

            if (clearDetectedInstruments)
            {
                knowDetectedInstruments.ClearDetectedInstruments();
                oneWindowConflictResolutionHelper.Reset();
            }

            if(unregisterDFAvailabilityCondition)
            {
                demoFlexForceUpdateRequestedCondition.Value.Unregister();
            }

            // The null-conditional makes a never-started second session compare against null, so
            // nothing is closed.
            if (temporarySessionManager.Value.ActiveTemporarySessions.Any(session => session.SessionId == temporarySessionIdDemoFlexCount?.SessionId))
            {
                temporarySessionManager.Value.CloseTemporarySession(temporarySessionIdDemoFlexCount);
            }

            DialogResult = result;
        }

        /// <summary>
        /// Returns without doing anything when no detection session is held, and nulls the field
        /// after closing so a second call is a no-op.
        /// </summary>
        private void ClearTemporarySession()
        {
            if (temporarySessionId == null)
            {
                return;
            }

            temporarySessionManager.Value.CloseTemporarySession(temporarySessionId);
            temporarySessionId = null;
        }

        /// <summary>
        /// Stores each side's displayed status keys; both sides' status lists must be non-null
        /// here.
        /// </summary>
        private void SavePresentedConflicts()
        {
            oneWindowConflictResolutionHelper.SavePresentedConflicts(new Sideable<IEnumerable<string>>
            {
                Left = Selection.Left.StatusList.Select(x => x.StatusKey).ToArray(),
                Right = Selection.Right.StatusList.Select(x => x.StatusKey).ToArray()
            });
        }

        private ReadOnlySideable<ConnectConflictType[]> GetConnectionConflicts()
        {
            // Conflicts come only from the selected-instruments conflict step; any other step
            // yields the empty pair.
            return CurrentStepViewModel is ISelectedInstrumentsConflictStepViewModel selectedInstrumentsConflictStepViewModel
                ? selectedInstrumentsConflictStepViewModel.ConnectionConflicts
                : emptyConnectionConflicts;
        }

        private bool IsRemoteFittingEnabled()
        {
            // Remote fitting counts as on when a visit has started or the status is anything other
            // than off.
            return remoteAssistanceStatus.Value.IsVisitStarted || !remoteAssistanceStatus.Value.IsOff;
        }

        private bool IsSecondInstrumentNotConnected()
        {
            // Either a simulated missing side or a wrong speaker-side warning on a selected
            // instrument counts as the second instrument not being connected.
            return IsOneInstrumentMissingInReplacement() || ReplacementsHasWrongSpeakerSide();
        }


        private bool IsOneInstrumentMissingInReplacement()
        {
            return Selection.Any(hi => hi.StatusList != null && hi.StatusList.Any(w =>
                w.StatusKey == "String.ConnectDetect.Message.MissingSide.Simulated"));
        }

        private bool ReplacementsHasWrongSpeakerSide()
        {
             return Selection.Any(hi => hi.StatusList != null && hi.StatusList.Any(w =>
                        w.StatusKey == "String.ConnectDetect.Warning.ReceiverSideInstrumentIssueKey"));
        }

        private bool IsQuickToolsOverlayActive()
        {
            // Compares the active overlay name with the quick tools view.
            return navigationControl?.Value.ActiveOverlay == "QuickToolsView";
        }

        private bool HasDemoFlexInstrument()
        {
            // A side counts only when present in the sideable and flagged as DemoFlex.
            return Selection.HasLeft && Selection.Left.IsDemoFlexInstrument || Selection.HasRight && Selection.Right.IsDemoFlexInstrument;
        }

        private bool HasDemoFlexFixablePricePointDifference()
        {
            return SidelessStatusList.Any(x => x.StatusKey == "String.ConnectDetect.Message.DifferentPricePoints.DemoFlexFixable");
        }

        /// <summary>
        /// A DemoFlex side with corrupted or in-progress firmware is repairable, unless the
        /// mixed-case block applies and the pair is not cofittable.
        /// </summary>
        private bool HasRepairableDemoFlexInstrument()
        {
            if (isDemoFlexUpdateBlockedByMixedCase && instrumentSelectionSupport.Value.AreCofittable(Selection.Left.InstrumentKey, Selection.Right.InstrumentKey) != CofittableStatus.Cofittable)
            {
                return false;
            }

            Sideable<bool> hasRepairableInstruments = new Sideable<bool>();

            foreach (StrictSide side in StrictSides.Both)
            {
                bool isDemoFlex = Selection[side].IsDemoFlexInstrument;
                bool isContainingFirmware = Selection[side].HasCorruptedData || Selection[side].IsInUpdateProcess;
                hasRepairableInstruments.Assign(side, isDemoFlex && isContainingFirmware);
            }

            return hasRepairableInstruments.Any(x => x);
        }

        private bool HasInstrumentNewerThanSupported()
        {
            // Every side's status list must be non-null, placeholders included.
            return Selection.Any(x => x.StatusList.Any(status => status.StatusKey == "String.ConnectDetect.IsNewerThanSupported.Message"));
        }
        
        /// <summary>
        /// Unregisters the global force-launch link before cleaning up the update command, then
        /// cleans up each remaining command that exists.
        /// </summary>
        private void EnsureCommandsCleanUp()
        {
            updateCommand?.UnregisterCanExecute(GetHattoriForceLaunchCommand());
            updateCommand?.Cleanup();
            continueCommand?.Cleanup();
            helpCommand?.Cleanup();
            demoFlexUpdateCommand?.Cleanup();
            detectCommand?.Cleanup();
            stopCommand?.Cleanup();
            CancelCommand?.Cleanup();
        }

        private IPhoenixCommand GetHattoriForceLaunchCommand()
        {
            return GetCommand("MenuAndToolBar.Hattori.ForceLaunch");
        }

        /// <summary>
        /// A local programmer is used only with its feature enabled, the programmer medium
        /// selected, and the programmer not in an offsite session.
        /// </summary>
        private bool ShouldLocalTelririaProgramerBeUsed()
        {
            if (!IsFeatureEnabled(FeatureName.TelririaProgrammer))
            {
                return false;
            }
            return communicationDevicesProvider.Value.SelectedCommunicationDevice.Medium == CommunicationMedium.TelririaProgrammer && !isTelririaProgrammerInRemote;
        }

        /// <summary>
        /// Passes serial numbers, DemoFlex flags and counters per side to the support and returns
        /// true if either side has exceeded its limit.
        /// </summary>
        private bool IsEitherSideExpired()
        {
            Sideable<string> serialNumbers = new Sideable<string>()
            {
                Left = Selection.Left?.SerialNumber,
                Right = Selection.Right?.SerialNumber
            };

            Sideable<bool?> isDemo = new Sideable<bool?>
            {
                Left = Selection.Left?.IsDemoFlexInstrument,
                Right = Selection.Right?.IsDemoFlexInstrument
            };

            Sideable<uint?> demoCounters = new Sideable<uint?>
            {
                Left = Selection.Left?.DetectInfo?.DemoFlexCounter,
                Right = Selection.Right?.DetectInfo?.DemoFlexCounter
            };

            return demoFlexSupport.Value.HasDemoCounterExceededMaxLimit(serialNumbers, isDemo, demoCounters).Any(x => x);
        }

        private void SelectSettingsContinue()
        {
            this.Log().Debug(nameof(SelectSettingsContinue));
            var step = EnsureCorrectContinuationStep<ISelectSettingsStepViewModel>();

            // Logs the chosen resolution source for each side whose choice is not Other, together
            // with that side's DemoFlex flag.
            step.SelectedSettings.SidesWhere(settingsSide => settingsSide != SettingSelection.Other)
                .ForEach(x => usageLogger.Value.LogConflictResolutionSource(step.SelectedSettings.Value(x), Selection[x].IsDemoFlexInstrument));

            // Any side choosing transfer closes with a true result and keeps the detected
            // instruments, skipping the entertainment step.
            if (step.SelectedSettings.Any(x => x == SettingSelection.TransferSettings))
            {
                this.Log().Debug($"{nameof(SelectSettingsContinue)} - going to Transfer Settings");
                CloseDialog(true, false);
                return;
            }

            // Unhooks the step before the last warning update so later changes on the step no
            // longer reach this view model.
            step.PropertyChanged -= OnSettingsSelectionChanged;
            UpdateSelectSettingsWarnings(step.ShouldShowReceiverWarning);
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
        }

        private void IncompatibleSettingsContinue()
        {
            this.Log().Debug(nameof(IncompatibleSettingsContinue));
            // Checks only that the current step is the incompatible settings step before moving
            // on.
            EnsureCorrectContinuationStep<IIncompatibleSettingsStepViewModel>();
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
        }

        private void IncompatibleSettingsConfirmationStepContinue()
        {
            this.Log().Debug(nameof(IncompatibleSettingsConfirmationStepContinue));
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
        }

        private void ReplacementContinue()
        {
            this.Log().Debug(nameof(ReplacementContinue));
            // Conflicts are saved again here because the user may have changed the selection in
            // the replacement step.
            EnsureCorrectContinuationStep<IReplacementStepViewModel>();
            SavePresentedConflicts();
            SetCurrentStep(DetectConnectStepEnum.Entertainment, stepCreator.CreateEntertainmentStep());
        }

        private void SuccessStepContinue()
        {
            this.Log().Debug(nameof(SuccessStepContinue));
            EnsureCorrectContinuationStep<ISuccessStepViewModel>();

            // The fitting session id is read before CloseDialog so the completion event carries
            // it.
            string sessionId = ActiveFittingSessionId;
            CloseDialog(true, true);
            PublishEvent(new UiConnectFlowCompletedEvent { FittingSessionId = sessionId, Success = true });
        }

        /// <summary>
        /// Returns the current step as the expected type and throws when a continuation runs while
        /// a different step is current.
        /// </summary>
        private T EnsureCorrectContinuationStep<T>() where T : IOneWindowStepViewModel
        {
            if (CurrentStepViewModel is T step)
            {
                return step;
            }

            throw new InvalidOperationException(
                $"{typeof(T)}'s continuation invoked from an incorrect step - {CurrentStepViewModel.GetType()}.");
        }

        private void LogInstruments()
        {
            // Placeholders are skipped; for each real side the debug log records its commercial,
            // corrupted and in-update flags.
            foreach (IInstrumentData sideInstrument in Selection)
            {
                if (sideInstrument is NoneInstrumentData)
                {
                    continue;
                }

                StrictSide? side = sideInstrument.SelectedSide;
                bool isCommercial = sideInstrument.IsDemoFlexInstrument == false;
                bool isCorrupted = sideInstrument.HasCorruptedData;
                bool isInUpdate = sideInstrument.IsInUpdateProcess;

                this.Log().Debug($"{side} side - is commercial {isCommercial}, corrupted {isCorrupted}, in update {isInUpdate}");

            }
        }

        /// <summary>
        /// Disposes any sensor still open from a previous step change before creating three new
        /// ones labelled with the target step.
        /// </summary>
        private void StartStepChangeSensors(DetectConnectStepEnum step)
        {
            stepChangeIdleSensor?.Dispose();
            stepChangeIdleSensor = this.Log().CreatePerformanceSensor("UIPerformance:DetectConnectOneWindowStepChange", FormattableString.Invariant($"{step}: Create-To-ContextIdle."));
            stepChangeInputSensor?.Dispose();
            stepChangeInputSensor = this.Log().CreatePerformanceSensor("UIPerformance:DetectConnectOneWindowStepChange", FormattableString.Invariant($"{step}: Create-To-Input"));
            stepChangeRenderSensor?.Dispose();
            stepChangeRenderSensor = this.Log().CreatePerformanceSensor("UIPerformance:DetectConnectOneWindowStepChange", FormattableString.Invariant($"{step}: Create-To-FirstRender."));
        }

        /// <summary>
        /// Each sensor is disposed by a callback posted at its own dispatcher priority, so each one
        /// stops when the UI queue reaches first render, input or context idle.
        /// </summary>
        private void FinishStepChangeSensors()
        {
            UiSynchronizationContext.Post(() =>
            {
                stepChangeRenderSensor?.Dispose();
                stepChangeRenderSensor = null;
            }, System.Windows.Threading.DispatcherPriority.Render);
            UiSynchronizationContext.Post(() =>
            {
                stepChangeInputSensor?.Dispose();
                stepChangeInputSensor = null;
            }, System.Windows.Threading.DispatcherPriority.Input);
            UiSynchronizationContext.Post(() =>
            {
                stepChangeIdleSensor?.Dispose();
                stepChangeIdleSensor = null;
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Disposes and nulls all three sensors at once, for a close that happens before the posted
        /// callbacks run.
        /// </summary>
        private void CleanUpStepChangeSensors()
        {
            stepChangeIdleSensor?.Dispose();
            stepChangeIdleSensor = null;
            stepChangeInputSensor?.Dispose();
            stepChangeInputSensor = null;
            stepChangeRenderSensor?.Dispose();
            stepChangeRenderSensor = null;
        }

        /// <summary>
        /// Exposes the base class command collection through the step interface, so this view
        /// model's commands serve when it is the current step.
        /// </summary>
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;
    }
}
