/*
 * Runs an AutoFit session that measures and fits connected instruments through a real-ear
 * measurement module. Initialize saves the mute state and locks the office, registers commands and
 * conditions, then opens the session: it selects program slot 2, snapshots a temporary session,
 * activates REM mode and shows a communicating entertainment. After that, progress is driven by
 * events: a session-opened event starts the module connection, and connect, disconnect and loss
 * events update shared flags. Those flags gate closing and step navigation, and RefreshAll pushes
 * them to commands and panels. Close rolls back or deactivates REM data, and the later disconnect
 * event completes the close.
 */
namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.CommonUI.Support.Entertainment;
    using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
    using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
    using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using ISelectedFrequencyCurveSupport = Galmeria.Phoenix.CommonUI.Support.AutoFit.ISelectedFrequencyCurveSupport;

    /// <summary>
    /// The AutoFitViewModel.
    /// </summary>
    [Export(typeof(AutoFitViewModel), IsSingleton = false)]
    public class AutoFitViewModel : ViewCollectionViewModelBase, IDeferredCloseable, ILoggable
    {
        /// <summary>
        /// First part of every performance sensor name created by Sensor; the calling method's name
        /// is the second part.
        /// </summary>
        private const string PerformanceSensorName = "AutoFitViewModel";

        /// <summary>
        /// Token of the AutoFitInitial temporary session started by this instance. It stays null
        /// when such a session already existed at open, and it is cleared after the disconnect
        /// event closes it. Close uses it to choose between restoring session data and plain
        /// deactivation.
        /// </summary>
        private TemporarySessionId temporarySessionTokenId;

        /// <summary>
        /// Set by StartMeasurementCommand and by a reported Started state. While true,
        /// CanExecuteClose blocks closing and step navigation, and StopOrRefresh stops the
        /// measurement instead of reconnecting.
        /// </summary>
        private bool measurementInProgress;
        /// <summary>
        /// True only after a Started state arrived with no pending stop; a mute click stops the
        /// measurement directly only in this state.
        /// </summary>
        private bool measurementStarted;
        /// <summary>
        /// Records a mute click made after a measurement was requested but before Started was
        /// reported, so OnMeasurementStarted stops it instead of marking it started;
        /// OnMeasurementStopped clears it.
        /// </summary>
        private bool shouldStopMeasurement;
        /// <summary>
        /// Once true, nothing in this class sets it back to false; it keeps OpenAutoFit and
        /// ConnectToRemIfNeeded from connecting to the module.
        /// </summary>
        private bool simulationMode;
        /// <summary>
        /// Backing field for IsConnectingToRem; write through the property so connecting-aware
        /// panels are notified.
        /// </summary>
        private bool isConnectingToRem;
        /// <summary>
        /// Set by the connected event and cleared on connection loss; ConnectToRemIfNeeded skips
        /// connecting while it is true.
        /// </summary>
        private bool isConnectedToRem;
        /// <summary>
        /// Backing field for IsConnectingToHi; write through the property so connecting-aware
        /// panels are notified.
        /// </summary>
        private bool isConnectingToHi;
        /// <summary>
        /// Set by Close so OnConnectedSidesChanged ignores side changes during shutdown; connection
        /// loss resets it so the retry path reacts to sides again.
        /// </summary>
        private bool isClosing;
        
        /// <summary>
        /// Created anew by each TryCloseAsync call. The disconnect event completes it with true and
        /// connection loss with false. It is null when closing started through a command, which is
        /// why completions use ?. access.
        /// </summary>
        private TaskCompletionSource<bool> isDeferredClosingSuccessful;
        /// <summary>
        /// Mirrors the probe guide expander; while expanded, HelpCommand cannot execute.
        /// </summary>
        private bool isProbeGuideExpanded;

        /// <summary>
        /// Supplied through SetConfigurationFactory; it is only invoked by ReloadConfiguration.
        /// </summary>
        private Func<AutoFitConfiguration> configurationFactory;
        /// <summary>
        /// LoadPanels, IsPrintAvailable and ReconfigurePanels read this without a null check, so it
        /// must be loaded before they run.
        /// </summary>
        private AutoFitConfiguration configuration;
        /// <summary>
        /// Most dependencies are lazy, so each service is resolved only on its first .Value access.
        /// </summary>
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IAutoFitDataManager> autoFitDataManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IRealEarMeasurementManager> remManager;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;

        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;

        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IAutoFitModuleResolver> moduleResolver;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IAutoFitUsageLogging> usageLogging;
        private readonly Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler;
        private readonly Lazy<IMuteSupport> muteSupport;
        private readonly Lazy<ISelectedFrequencyCurveSupport> selectedFrequencyCurveSupport;
        private readonly IRemSessionSupport remSessionSupport;
        /// <summary>
        /// One instance, created in the constructor and reused for every entertainment opened by
        /// SetIsConnectingToRem. This class sets ShouldClose to false when it opens the
        /// entertainment, and to true when connecting ends or an error or dialog appears.
        /// </summary>
        private readonly ShouldManuallyCloseEntertainment shouldCloseEntertainment;
        /// <summary>
        /// Optional import, so it can be null; Logging reads it through ?. for that reason.
        /// </summary>
        private readonly Lazy<ILogging<AutoFitViewModel>> logging;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoFitViewModel"/> class.
        /// </summary>
        /// <param name="confirmationService">The confirmation service.</param>
        /// <param name="autoFitDataManager">The data manager.</param>
        /// <param name="autoFitManager">The manager.</param>
        /// <param name="remManager">The REM manager.</param>
        /// <param name="preferenceManager">The AutoFit preference manager.</param>
        /// <param name="remProcedureProvider">The REM procedure provider.</param>
        /// <param name="programManager">The program manager.</param>
        /// <param name="connectedSidesInfo">The connected sides information.</param>
        /// <param name="viewFactoryCatalog">The view factory catalog.</param>
        /// <param name="autoFitModuleResolver">The module resolver.</param>
        /// <param name="temporarySessionManager">The temporary session manager.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="usageLogging">The usage logging.</param>
        /// <param name="nonMatchingInstrumentsConnectionConflictHandler">The connection conflict dialog processor/handler.</param>
        /// <param name="muteSupport">The mute support.</param>
        /// <param name="selectedFrequencyCurveSupport">The selected frequency curve support.</param>
        /// <param name="remSessionSupport">REM closed session for a hearing instrument.</param>
        /// <param name="shouldCloseEntertainmentFactory">The closable entertainment factory.</param>
        /// <param name="logging">Optional diagnostics logger for performance and messages.</param>
        [ImportingConstructor]
        public AutoFitViewModel(
            Lazy<IConfirmationService> confirmationService,
            Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IRealEarMeasurementManager> remManager,
            Lazy<IAutoFitPreferenceManager> preferenceManager,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
            Lazy<IProgramManager> programManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<IAutoFitModuleResolver> autoFitModuleResolver,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitUsageLogging> usageLogging,
            Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
            Lazy<IMuteSupport> muteSupport,
            Lazy<ISelectedFrequencyCurveSupport> selectedFrequencyCurveSupport,
            IRemSessionSupport remSessionSupport,
            ShouldManuallyCloseEntertainment.Factory shouldCloseEntertainmentFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<AutoFitViewModel>> logging = null)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.logging = logging;
            this.confirmationService = confirmationService;
            this.autoFitDataManager = autoFitDataManager;
            this.autoFitManager = autoFitManager;
            this.remManager = remManager;
            this.preferenceManager = preferenceManager;
            this.remProcedureProvider = remProcedureProvider;
            this.programManager = programManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.moduleResolver = autoFitModuleResolver;
            this.temporarySessionManager = temporarySessionManager;
            this.fittingSupport = fittingSupport;
            this.usageLogging = usageLogging;
            this.nonMatchingInstrumentsConnectionConflictHandler = nonMatchingInstrumentsConnectionConflictHandler;
            this.muteSupport = muteSupport;
            this.selectedFrequencyCurveSupport = selectedFrequencyCurveSupport;
            this.remSessionSupport = remSessionSupport;
            // The factory is called once, so every open and close cycle of this view model shares
            // the same entertainment flag object.
            this.shouldCloseEntertainment = shouldCloseEntertainmentFactory();
        }

        /// <summary>
        /// Only stores the factory; the configuration changes only when ReloadConfiguration is
        /// called next.
        /// </summary>
        internal void SetConfigurationFactory(Func<AutoFitConfiguration> configurationFactory)
        {
            this.configurationFactory = configurationFactory;
        }

        internal void ReloadConfiguration()
        {
            // Leaves configuration null when no factory was set.
            this.configuration = this.configurationFactory?.Invoke();
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            // Removes the selected panel's name from the configured steps before loading. For
            // example, steps [A, B, C] with B selected load only A and C; with no selection all
            // three load.
            var filteredPanelNames = this.configuration.Steps.Where(x => x != this.SelectedPanel?.Name).ToList();
            return LoadPanelsByName(filteredPanelNames);
        }

        /// <summary>
        /// The setter notifies connecting-aware panels on every assignment, even when the value
        /// does not change.
        /// </summary>
        private bool IsConnectingToRem
        {
            get
            {
                return this.isConnectingToRem;
            }

            set
            {
                this.isConnectingToRem = value;
                IsConnectingToRemChanged();
            }
        }

        /// <summary>
        /// The setter notifies connecting-aware panels on every assignment, even when the value
        /// does not change.
        /// </summary>
        private bool IsConnectingToHi
        {
            get
            {
                return this.isConnectingToHi;
            }

            set
            {
                this.isConnectingToHi = value;
                IsConnectingToHIsChanged();
            }
        }

        /// <summary>
        /// Null when no logger was imported.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        /// <summary>
        /// Filled in AddCommands with the right mute command first, then the left.
        /// </summary>
        public UICollection<IUICommand> TopBarCommands { get; } = new UICollection<IUICommand>();

        public IUICommand CancelCommand { get; private set; }

        public IUICommand CloseCommand { get; private set; }

        public IUICommand FinishCommand { get; private set; }

        public IUICommand StartMeasurementCommand { get; private set; }

        public UICommand MuteLeftCommand { get; private set; }

        public UICommand MuteRightCommand { get; private set; }

        public IUICommand HelpCommand { get; private set; }

        public UICommand PrintCommand { get; private set; }

        /// <summary>
        /// Inserted into resource keys. For example, "String.{prefix}AutoFitClose.Title" becomes
        /// "String.ZENTATRA.AutoFitClose.Title" with the feature on, and
        /// "String.AutoFitClose.Title" with it off.
        /// </summary>
        private string ZentatraStringPrefix => this.IsFeatureEnabled(FeatureName.Zentatra) ? "ZENTATRA." : string.Empty;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The whole initialization is timed as one performance sensor.
            using (var s = Sensor(nameof(Initialize)))
            {
                // Locks the office for the session; Close publishes the matching unlock event.
                PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.NoahOfficeLock });

                // Saves the current mute state before anything can change it; Close restores it
                // through RestoreMuteState.
                this.muteSupport.Value.StoreMuteState(this.ActiveFittingSessionId);

                // Input levels from preferences go to the data manager here, and OpenAutoFit
                // pushes them again.
                this.SetSelectedInputLevelsInManager();

                // Other views can set the hearing-instrument connecting flag through this command
                // id; each call also clears the measurement flags.
                this.RegisterCommand(
                    new UICommand<bool>(this.SetIsConnectingToHi)
                        {
                            Id = "AutoFitIsConnecting"
                        });

                base.Initialize();
                // The print command is built separately from AddCommands. In ZENTATRA mode it
                // joins Commands as an additional option; otherwise it takes its properties from
                // the toolbar print command.
                AddPrintCommand();

                // Registered for the lifetime of the session; Close unregisters it.
                this.nonMatchingInstrumentsConnectionConflictHandler.Value.Register();
                // Resolves a REM module up front, so SelectedRemModule is already set when
                // ConnectToRem later passes it on.
                this.ResolveModule();

                // Logs the launch with true when no side is connected.
                this.usageLogging.Value.LogAutoFitLaunch(!this.connectedSidesInfo.IsAnySideConnected());
                this.OpenAutoFit();
                // CleanupAfterClosing reverts the curve again and then shows the selected
                // frequency range.
                this.selectedFrequencyCurveSupport.Value.RevertFrequencyRangeCurve();
                // Needs configuration to be loaded; it configures the panels and resolves their
                // step properties.
                ReconfigurePanels();

                // Views query these condition names; the last two read the properties, so they
                // reflect the current connecting state.
                this.RegisterCondition("AutoFit.IsInSimulationMode", this.IsInSimulationMode);
                this.RegisterCondition("AutoFit.IsConnectingToRemModule", arg => this.IsConnectingToRem);
                this.RegisterCondition("AutoFit.IsConnectingToHis", arg => this.IsConnectingToHi);
            }
        }
        
        /// <summary>
        /// Restores the frequency curve display after the views close, then tries to run the
        /// command that closes the SII table.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            this.selectedFrequencyCurveSupport.Value.RevertFrequencyRangeCurve();
            this.selectedFrequencyCurveSupport.Value.ShowSelectedFrequencyRangeCurve(true);
            this.TryExecuteCommand("CloseSiiTable");
        }

        /// <summary>
        /// The properties and ids cross over. CancelCommand has the id CloseAutoFit and asks for
        /// confirmation when changes exist. CloseCommand has the id CancelAutoFit and discards
        /// changes without asking.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Guarded by CanExecuteClose, so it is disabled during a measurement or while
            // connecting.
            CancelCommand = new UICommand(ExecuteClose, CanExecuteClose) { Id = "CloseAutoFit" };
            RegisterCommand(CancelCommand);

            // Has no CanExecute guard and discards changes through Close(true).
            CloseCommand = new UICommand(CloseDiscardingChanges) { Id = "CancelAutoFit" };
            RegisterCommand(CloseCommand);

            // Keeps changes: Close(false) deactivates REM instead of restoring the temporary
            // session data.
            FinishCommand = new UICommand(CloseApplyingChanges) { Id = "FinishAutoFit" };
            RegisterCommand(FinishCommand);

            // Marks a measurement in progress for the active session, and the refresh that follows
            // disables close and navigation.
            StartMeasurementCommand = new UICommand(() => this.SetMeasurementInProgress(this.ActiveFittingSessionId, true)) { Id = "StartMeasurementAutoFit" };
            this.RegisterCommand(StartMeasurementCommand);

            // Reuses the shared menu mute commands and casts them to the concrete UICommand. The
            // Executed handlers added here are removed in UnsubscribeFromEvents.
            this.MuteLeftCommand = (UICommand)this.GetCommand("MenuAndToolBar.MuteLeft");
            this.MuteLeftCommand.Executed += this.OnMuteCommandExecuted;

            this.MuteRightCommand = (UICommand)this.GetCommand("MenuAndToolBar.MuteRight");
            this.MuteRightCommand.Executed += this.OnMuteCommandExecuted;

            this.TopBarCommands.Reset(new []{ this.MuteRightCommand, this.MuteLeftCommand });

            var helpCommand = this.GetCommand("MenuAndToolBar.ContextHelp") as UICommand;
            // Wraps the global context help command. It executes the same way, but cannot execute
            // while the probe guide is expanded. The expander event refreshes it.
            this.HelpCommand = new UICommand(() => helpCommand.Execute(null), () => helpCommand.CanExecute(null) && !this.isProbeGuideExpanded, () => helpCommand.IsAvailable())
            {
                Id = helpCommand.Id,
                GraphicKey = helpCommand.GraphicKey,
                LabelKey = helpCommand.LabelKey,
                DescriptionKey = helpCommand.DescriptionKey
            };

            // ZENTATRA mode adds wizard-style navigation over the panel list. Both step commands
            // need CanExecuteClose and a not-busy state, and are hidden at the list's ends.
            if (this.IsFeatureEnabled(FeatureName.Zentatra))
            {
                var previousStepCommand = new UICommand(ExecutePreviousStep, CanExecutePreviousStep, IsAvailablePreviousStep)
                {
                    Id = "PreviousStep",
                    LabelKey = "String.ZENTATRA.AutoFit.PreviousStep"
                };

                var nextStepCommand = new UICommand(ExecuteNextStep, CanExecuteNextStep, IsAvailableNextStep)
                {
                    Id = "NextStep",
                    LabelKey = "String.ZENTATRA.AutoFit.NextStep",
                    IsPreferred = true
                };

                // In ZENTATRA mode Finish is available only on the last step and can be used under the
                // same conditions as closing.
                var finishCommand = new UICommand(CloseApplyingChanges, () => this.CanExecuteClose(), IsLastStep)
                {
                    Id = "FinishAutoFit",
                    LabelKey = "String.ZENTATRA.AutoFit.Finish",
                    IsPreferred = true
                };

                // Added to Commands, so RefreshAll re-evaluates them after every flag change.
                this.Commands.Add(previousStepCommand);
                this.Commands.Add(nextStepCommand);
                this.Commands.Add(finishCommand);
            }
        }

        /// <summary>
        /// Both branches wrap the shared AutoFitPrint command together with IsPrintAvailable; only
        /// the ZENTATRA branch adds the result to Commands.
        /// </summary>
        private void AddPrintCommand()
        {
            if (this.IsFeatureEnabled(FeatureName.Zentatra))
            {
                this.PrintCommand = new UICommand(
                    (ICommand)this.GetCommand("AutoFitPrint"),
                    IsPrintAvailable)
                {
                    Id = "AdditionalOption",
                    LabelKey = "String" + ".ZENTATRA." + "AutoFit.PrintReport",
                    GraphicKey = "Icon.Print"
                };

                this.Commands.Add(this.PrintCommand);
            }
            else
            {
                this.PrintCommand = new UICommand(
                    (ICommand)this.GetCommand("AutoFitPrint"),
                    IsPrintAvailable);
                // Copies id, label and icon keys from the toolbar print command instead of setting
                // them here.
                MenuAndToolBarCommandModule.FillCommandProperties(this.PrintCommand, "MenuAndToolBar.PrintFromToolbar");
            }
        }

        private bool IsPrintAvailable()
        {
            // Print applies only on the configured finish step; with no selected panel it is
            // false.
            return this.SelectedPanel != null && this.SelectedPanel.Name == this.configuration.AutoFitFinishStepName;
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The resolver's simulation request is a .NET event, and the rest come through the
            // event aggregator. Each subscription here has a matching removal in
            // UnsubscribeFromEvents.
            this.moduleResolver.Value.SimulationModeRequested += OnSimulationModeRequested;
            this.SubscribeToEvent<MeasurementStateChangedEvent>(this.OnMeasurementStateChanged);
            this.SubscribeToEvent<AutoFitSessionOpenedEvent>(OnAutoFitSessionOpened);
            this.SubscribeToEvent<AutoFitErrorOccurredEvent>(OnAutoFitErrorOccured);
            this.SubscribeToEvent<AutoFitMaxSoundLevelExceededEvent>(OnAutoFitMaxSoundLevelExceeded);
            this.SubscribeToEvent<AutoFitCapabilityChangedEvent>(OnAutoFitCapabilityChanged);
            this.SubscribeToEvent<AutoFitDisconnectedEvent>(OnAutoFitRemDisconnected);
            this.SubscribeToEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost);
            this.SubscribeToEvent<AutoFitModuleAlreadyRunningEvent>(OnAutoFitModuleAlreadyRunning);
            this.SubscribeToEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
            this.SubscribeToEvent<AutoConnectFailedEvent>(OnAutoConnectFailed);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            this.SubscribeToEvent<CommunicationErrorEvent>(OnCommunicationError);
            this.SubscribeToEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged);
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.SubscribeToEvent<AutoFitMeasurementMethodChangedEvent>(OnAutoFitMeasurementMethodChanged);
            this.SubscribeToEvent<AutoFitProbeGuideStatusEvent>(OnAutoFitProbeGuideStatus);
            this.SubscribeToEvent<AutoFitProbeGuideExpanderStateChangedEvent>(OnAutoFitProbeGuideExpanderStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
            this.UnsubscribeFromEvent<AutoFitSessionOpenedEvent>(OnAutoFitSessionOpened);
            this.UnsubscribeFromEvent<AutoFitErrorOccurredEvent>(OnAutoFitErrorOccured);
            this.UnsubscribeFromEvent<AutoFitCapabilityChangedEvent>(OnAutoFitCapabilityChanged);
            this.UnsubscribeFromEvent<AutoFitMaxSoundLevelExceededEvent>(OnAutoFitMaxSoundLevelExceeded);
            this.UnsubscribeFromEvent<AutoFitDisconnectedEvent>(OnAutoFitRemDisconnected);
            this.UnsubscribeFromEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost);
            this.UnsubscribeFromEvent<AutoFitModuleAlreadyRunningEvent>(OnAutoFitModuleAlreadyRunning);
            this.UnsubscribeFromEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
            this.UnsubscribeFromEvent<AutoConnectFailedEvent>(OnAutoConnectFailed);
            this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            this.UnsubscribeFromEvent<CommunicationErrorEvent>(OnCommunicationError);
            this.UnsubscribeFromEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged);
            this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.UnsubscribeFromEvent<AutoFitMeasurementMethodChangedEvent>(OnAutoFitMeasurementMethodChanged);
            this.UnsubscribeFromEvent<AutoFitProbeGuideStatusEvent>(OnAutoFitProbeGuideStatus);
            this.UnsubscribeFromEvent<AutoFitProbeGuideExpanderStateChangedEvent>(OnAutoFitProbeGuideExpanderStateChanged);

            // These handlers were attached outside the aggregator, so they are detached by hand,
            // including the mute handlers added in AddCommands.
            this.moduleResolver.Value.SimulationModeRequested -= OnSimulationModeRequested;
            this.MuteLeftCommand.Executed -= this.OnMuteCommandExecuted;
            this.MuteRightCommand.Executed -= this.OnMuteCommandExecuted;
        }

        public Task<bool> TryCloseAsync()
        {
            // A new completion source per call. RunContinuationsAsynchronously keeps awaiting code
            // from running inline inside the event handler that completes it.
            this.isDeferredClosingSuccessful = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Closes discarding changes. The returned task finishes only when a disconnect event
            // (true) or connection-loss event (false) arrives, and otherwise stays pending.
            Close(true);
            return this.isDeferredClosingSuccessful.Task;
        }

        protected override void OnSelectedPanelChanged()
        {
            base.OnSelectedPanelChanged();
            // Each step change is logged to usage logging, except navigation panels.
            LogAutoFitStepChanged();
        }

        private void OnSimulationModeRequested(object sender, EventArgs e)
        {
            SetIsSimulationMode();
        }

        private void ExecuteClose()
        {
            // Asks for confirmation only when the manager reports changes. Ok discards them and
            // Cancel does nothing; with no changes it closes at once.
            if (this.autoFitManager.Value.WereAnyChangesDone(this.ActiveFittingSessionId))
            {
                this.confirmationService.Value.Builder()
                    .WithTitleAndContentKeys($"String.{this.ZentatraStringPrefix}AutoFitClose.Title", "String.AutoFitClose.Information")
                    .WithSeverity(Severity.Warning)
                    .WithCommands(new Dictionary<string, Action>
                        {
                            ["Ok"] = () => this.CloseDiscardingChanges(),
                            ["Cancel"] = () => { },
                        })
                    .MakePrimary("Ok")
                    .ShowModal();
            }
            else
            {
                CloseDiscardingChanges();
            }
        }

        private bool CanExecuteClose()
        {
            // Shared guard for closing, step navigation and the ZENTATRA finish command: no
            // measurement and no connection attempt may be running.
            return !this.measurementInProgress
                   && !this.IsConnectingToRem
                   && !this.IsConnectingToHi;
        }

        private void ExecuteNextStep()
        {
            // CanExecuteNextStep excludes the last step, so the index stays in range. For example,
            // with four panels, index 2 moves to index 3.
            var currentIndex = this.Panels.IndexOf(this.SelectedPanel);
            this.SelectedPanel = this.Panels[currentIndex + 1];
        }

        private bool CanExecuteNextStep()
        {
            return !IsLastStep() && !IsBusy() && CanExecuteClose();
        }

        private bool IsAvailableNextStep()
        {
            return !IsLastStep();
        }

        private void ExecutePreviousStep()
        {
            // CanExecutePreviousStep excludes the first step, so currentIndex - 1 is never
            // negative when guarded.
            var currentIndex = this.Panels.IndexOf(this.SelectedPanel);
            this.SelectedPanel = this.Panels[currentIndex - 1];
        }

        private bool CanExecutePreviousStep()
        {
            return !IsFirstStep() && !IsBusy() && CanExecuteClose();
        }

        private bool IsAvailablePreviousStep()
        {
            return !IsFirstStep();
        }

        private bool IsFirstStep()
        {
            // IndexOf gives -1 when the selected panel is not in Panels, so that case never counts
            // as the first step.
            return this.Panels.IndexOf(this.SelectedPanel) == 0;
        }

        private bool IsLastStep()
        {
            // With an empty Panels list and no selection, -1 equals Count - 1, so this returns
            // true.
            return this.Panels.IndexOf(this.SelectedPanel) == this.Panels.Count - 1;
        }

        private void CloseApplyingChanges()
        {
            // Keeps changes: Close deactivates REM instead of restoring data.
            Close(false);
        }

        private void CloseDiscardingChanges()
        {
            // Discards changes: Close restores the temporary session data when a token exists.
            Close(true);
        }

        private void Close(bool cancelChanges)
        {
            // From here on, OnConnectedSidesChanged ignores side changes until a connection loss
            // resets the flag.
            this.isClosing = true;

            // Tells closing-aware panel view models before any teardown, so they can react during
            // it.
            this.Panels.OfType<TabPanelViewBase>().ForEach(panel =>
            {
                if (panel.ViewModel is IIsClosingAware viewModel)
                {
                    viewModel.IsClosing = true;
                }
            });

            // Discarding with no token, because the temporary session predates this instance,
            // falls through to Deactivate, so no data is restored here.
            if (cancelChanges && this.temporarySessionTokenId != null)
            {
                this.remManager.Value.RestoreSessionData(this.temporarySessionTokenId.SessionId, this.ActiveFittingSessionId);
            }
            else
            {
                this.remManager.Value.Deactivate(this.ActiveFittingSessionId);
            }

            // Teardown order: restore mute, disconnect from the module, clean up the resolver,
            // unregister the conflict handler, and finally unlock the office. DialogResult and the
            // deferred close result are set later by the disconnect event.
            this.muteSupport.Value.RestoreMuteState(this.ActiveFittingSessionId);
            this.autoFitManager.Value.Disconnect(this.ActiveFittingSessionId);
            this.moduleResolver.Value.Cleanup();
            this.nonMatchingInstrumentsConnectionConflictHandler.Value.Unregister();

            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.NoahOfficeUnlock });
        }

        private void SetIsConnectingToHi(bool value)
        {
            IsConnectingToHi = value;
            // Any change of the hearing-instrument connecting state also clears the measurement
            // flags and refreshes every command and panel.
            SetMeasurementInProgress(this.ActiveFittingSessionId, false);
        }

        private void OpenAutoFit()
        {
            // Switches to program slot 2 before the temporary session starts, so the snapshot is
            // taken with that program active.
            EnsureInitialProgram(ProgramSlot.Slot2);
            StartTemporarySessionIfNeeded();
            SetSelectedInputLevelsInManager();
            // REM mode is activated only when a side is connected; otherwise
            // OnConnectedSidesChanged activates it later.
            this.remSessionSupport.EnteredRemTool();

            if (this.connectedSidesInfo.IsAnySideConnected())
            {
                ActivateRemMode(this.ActiveFittingSessionId);
            }

            var procedure = this.remProcedureProvider.Value.GetRemProcedure();

            // Opening the session leads to an AutoFitSessionOpenedEvent, whose handler starts the
            // module connection.
            this.autoFitManager.Value.OpenSession(this.ActiveFittingSessionId, procedure);

            if (!this.simulationMode)
            {
                // Shows the communicating entertainment and marks the connection as pending unless
                // simulation was already chosen.
                SetIsConnectingToRem(true);
            }
        }

        private void EnsureInitialProgram(ProgramSlot program)
        {
            // Writes the program only when it differs, to avoid a needless program change.
            if (this.programManager.Value.GetActiveProgram(this.ActiveFittingSessionId) != program)
            {
                this.programManager.Value.SetActiveProgram(this.ActiveFittingSessionId, program);
            }
        }

        private void StartTemporarySessionIfNeeded()
        {
            // Starts a snapshot only when no active temporary session is owned by AutoFitInitial;
            // otherwise the token keeps its previous value.
            if (this.temporarySessionManager.Value.ActiveTemporarySessions.All(s =>
                    s.Owner != TemporarySessionOwner.CommonOwners.AutoFitInitial))
            {
                this.temporarySessionTokenId = this.temporarySessionManager.Value.StartTemporarySession(
                    TemporarySessionOwner.CommonOwners.AutoFitInitial);
            }
        }

        private void ActivateRemMode(string fittingSessionId)
        {
            // REM is activated on program slot 1 with the speech default setting, whatever program
            // OpenAutoFit selected.
            this.remManager.Value.Activate(fittingSessionId, ProgramSlot.Slot1, RealEarMeasurementDefaultSetting.Speech);
        }

        private void ConnectToRemIfNeeded()
        {
            // Connects only outside simulation, with at least one side connected and no module
            // connection yet.
            if (!this.simulationMode
                && this.connectedSidesInfo.IsAnySideConnected()
                && !this.isConnectedToRem)
            {
                ResolveModule();

                // Re-checked after ResolveModule, so a switch to simulation made during resolution
                // skips connecting and only refreshes.
                if (!this.simulationMode)
                {
                    ConnectToRem();
                }
                else
                {
                    this.RefreshAll();
                }
            }
            else
            {
                // Every case that does not connect, including an existing connection, clears the
                // connecting flag, which also closes the entertainment.
                this.SetIsConnectingToRem(false);
            }
        }

        private void ResolveModule()
        {
            // Resolves only when no module is selected yet; the two command ids are handed to the
            // resolver for the selection and cancel paths.
            if (this.moduleResolver.Value.SelectedRemModule == null)
            {
                this.moduleResolver.Value.ResolveModuleName(
                    this.fittingSupport.Value.Connection,
                    "SetModuleId", 
                    "CancelAutoFitRemModuleSelection",
                    IsStandalone);
            }
        }

        /// <summary>
        /// Also the Retry action of the communication error dialog. It turns on session-data
        /// conflict resolution, which the disconnect event turns off again.
        /// </summary>
        private void ConnectToRem()
        {
            SetIsConnectingToRem(true);
            this.nonMatchingInstrumentsConnectionConflictHandler.Value.UseSessionDataConflictResolution = true;

            var procedure = this.remProcedureProvider.Value.GetRemProcedure();

            this.autoFitManager.Value.Connect(
                this.ActiveFittingSessionId,
                this.moduleResolver.Value.SelectedRemModule,
                procedure);
        }

        private void SetIsSimulationMode()
        {
            // Also the Simulate action of the communication error dialog; clearing the connecting
            // flag closes the entertainment.
            this.simulationMode = true;
            SetIsConnectingToRem(false);
        }

        private bool IsInSimulationMode(object arg)
        {
            return this.simulationMode;
        }

        private void SetMeasurementInProgress(string fittingSessionId, bool value)
        {
            // Events for other fitting sessions are ignored. Setting false also clears
            // measurementStarted, and every accepted call refreshes everything.
            if (fittingSessionId == this.ActiveFittingSessionId)
            {
                this.measurementInProgress = value;

                if (!value)
                {
                    this.measurementStarted = false;
                }

                RefreshAll();
            }
        }

        private void RefreshAll()
        {
            // Refreshes own commands and CancelCommand, then each tab panel's header command and
            // view model, one level of nested panels, and finally asks graphs to refresh.
            this.Commands.ForEach(x => x.Refresh());
            this.CancelCommand?.Refresh();
            this.Panels.OfType<TabPanelViewBase>().ForEach(panel =>
            {
                panel.TabHeaderCommand?.Refresh();
                (panel.ViewModel as IRefreshable)?.Refresh();
                if (panel.ViewModel is ViewCollectionViewModelBase innerViewCollectionViewModelBase)
                {
                    innerViewCollectionViewModelBase.Panels.OfType<TabPanelViewBase>().ForEach((subPanel) => { (subPanel.ViewModel as IRefreshable)?.Refresh(); });
                }
            });

            this.PublishEvent(new GraphSelectorCommandsRefreshSuggestedEvent());
            this.PublishEvent(new GraphSelectionChangedEvent());
        }

        private void OnMuteCommandExecuted(object sender, EventArgs e)
        {
            // Three cases: a started measurement is stopped now, a requested but unreported one is
            // marked for stopping once Started arrives, and otherwise the click is not acted on
            // here.
            if (this.measurementStarted)
            {
                this.autoFitManager.Value.StopMeasurement(this.ActiveFittingSessionId);
            }
            else if (this.measurementInProgress)
            {
                this.shouldStopMeasurement = true;
            }
        }

        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // States not listed in this switch are ignored.
                switch (e.MeasurementState)
                {
                    // Calibrating changes nothing. Stopped, Finished and Failed clear the flags
                    // and a pending stop request.
                    case RemMeasurementState.Calibrating:
                        break;
                    case RemMeasurementState.Started:
                        this.OnMeasurementStarted();
                        break;
                    case RemMeasurementState.Stopped:
                    case RemMeasurementState.Finished:
                    case RemMeasurementState.Failed:
                        this.OnMeasurementStopped();
                        break;
                }
            }
        }

        private void OnMeasurementStarted()
        {
            // A stop requested by mute before the start was reported. The flags are not set, and
            // the pending request stays set until Stopped, Finished or Failed clears it.
            if (this.shouldStopMeasurement)
            {
                this.autoFitManager.Value.StopMeasurement(this.ActiveFittingSessionId);
            }
            else
            {
                this.measurementStarted = true;
                this.measurementInProgress = true;
            }
        }

        private void OnMeasurementStopped()
        {
            // Clears a pending mute stop before clearing the flags, so the next measurement starts
            // normally.
            this.shouldStopMeasurement = false;
            this.SetMeasurementInProgress(this.ActiveFittingSessionId, false);
        }

        private void OnAutoFitErrorOccured(AutoFitErrorOccurredEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Closes any open entertainment before opening the error dialog with the manager's
                // last error description.
                this.shouldCloseEntertainment.ShouldClose = true;
                ((ICommand)this.GetCommand("OpenAutoFitErrorDialog"))
                    .Execute(this.autoFitManager.Value.GetLastErrorInfo(e.FittingSessionId).ErrorDescription);
            }
        }

        private void OnAutoFitSessionOpened(AutoFitSessionOpenedEvent e)
        {
            // Fires for any session; ConnectToRemIfNeeded decides whether to connect.
            this.ConnectToRemIfNeeded();
        }

        private void OnAutoFitCapabilityChanged(AutoFitCapabilityChangedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Forwards the capability change to each panel view model that implements the
                // capability-aware interface.
                this.Panels
                    .Select(panel => panel.ViewModel)
                    .OfType<IAutoFitCapabilityStatusChangedAware>()
                    .ForEach(p => p.CapabilityStatusChanged(e));
            }
        }

        private void OnAutoFitMaxSoundLevelExceeded(AutoFitMaxSoundLevelExceededEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // The warning text depends on whether the module supports the delivered max SPL
                // limit; the title follows the ZENTATRA prefix.
                var capabilityStatus = this.autoFitManager.Value.GetAutoFitCapabilityValue(e.FittingSessionId, AutoFitCapability.IsRemDeliveredMaxSplLimitSupported);
                this.confirmationService.Value.Builder()
                    .WithPrimaryOk()
                    .WithTitleAndContentKeys(
                        $"String.{this.ZentatraStringPrefix}AutoFit.Confirmation.MaxSplExceeded.Title",
                        capabilityStatus == AutoFitCapabilityValue.Supported 
                            ? "String.AutoFit.Confirmation.MaxSplExceeded.Supported.Message" 
                            : "String.AutoFit.Confirmation.MaxSplExceeded.NotSupported.Message")
                    .WithSeverity(Severity.Warning)
                    .ShowModal();
            }
        }

        private void OnAutoFitRemDisconnected(AutoFitDisconnectedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Last step of closing: turn off conflict resolution, close the manager session,
                // then close the temporary session and clear its token.
                this.nonMatchingInstrumentsConnectionConflictHandler.Value.UseSessionDataConflictResolution = false;
                this.autoFitManager.Value.CloseSession(this.ActiveFittingSessionId);

                if (this.temporarySessionTokenId != null)
                {
                    this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionTokenId);
                    this.temporarySessionTokenId = null;
                }

                // DialogResult is false on every disconnect, whether changes were kept or
                // discarded.
                this.DialogResult = false;
                this.isDeferredClosingSuccessful?.TrySetResult(true);
            }
        }

        private void OnAutoFitConnectionLost(AutoFitConnectionLostEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Clears the connection and closing flags, so the Retry and Simulate choices in
                // the dialog work and side changes are handled again.
                this.isConnectedToRem = false;
                this.isClosing = false;
                this.ShowCommunicationErrorDialog(true);
                // A pending TryCloseAsync reports failure, because the disconnect event will not
                // follow.
                this.isDeferredClosingSuccessful?.TrySetResult(false);
            }
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId)
            {
                return;
            }

            switch (e.NewState)
            {
                case ConnectDetectState.Detecting:
                    this.SetIsConnectingToHi(true);
                    break;

                case ConnectDetectState.Idle:
                    this.SetIsConnectingToHi(false);
                    break;

                case ConnectDetectState.Finished:
                {
                    // After detection finishes, the old snapshot is closed and a new one is taken,
                    // so a later cancel restores to the state after detection.
                    if (this.temporarySessionTokenId != null)
                    {
                        this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionTokenId);
                    }

                    this.temporarySessionTokenId = this.temporarySessionManager.Value.StartTemporarySession(
                        TemporarySessionOwner.CommonOwners.AutoFitInitial);

                    this.SetIsConnectingToHi(false);
                }

                break;
            }
        }

        private void OnAutoFitModuleAlreadyRunning(AutoFitModuleAlreadyRunningEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Shows the same Retry/Simulate dialog with the already-running message.
                this.ShowCommunicationErrorDialog(false);
            }
        }

        private void OnAutoFitRemConnected(AutoFitConnectedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Marks the module as connected, closes the entertainment and enables the
                // commands.
                this.isConnectedToRem = true;
                this.SetIsConnectingToRem(false);
                this.RefreshAll();
            }
        }

        private void OnAutoConnectFailed(AutoConnectFailedEvent e)
        {
            // Applies to every session, because the event is not filtered by fitting session id.
            this.SetIsConnectingToHi(false);
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Side changes caused by Close's teardown must not reconnect or reactivate REM.
            if (this.isClosing)
            {
                return;
            }

            // Stops a running measurement; otherwise it may start the module connection.
            this.StopOrRefresh();

            if (e.IsAnySideConnected())
            {
                // When any side is connected, REM is deactivated and then activated again for the
                // new set of sides.
                this.remManager.Value.Deactivate(this.ActiveFittingSessionId);
                ActivateRemMode(this.ActiveFittingSessionId);
            }

            this.SetIsConnectingToHi(false);
        }

        private void OnCommunicationError(CommunicationErrorEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Closes the entertainment, then stops any measurement or tries to connect again.
                this.shouldCloseEntertainment.ShouldClose = true;
                this.StopOrRefresh();
            }
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Forwarded for any session to every program-manager-aware panel view model.
            this.Panels
                .Select(panel => panel.ViewModel)
                .OfType<IProgramManagerStateChangedAware>()
                .ForEach(p => p.ProgramManagerStateChanged());
        }

        private void OnAutoFitMeasurementMethodChanged(AutoFitMeasurementMethodChangedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                // Reloads configuration and every panel except the selected one, so the current
                // step stays in place.
                this.ReloadPanels(x => x != this.SelectedPanel);
            }
        }

        private void OnAutoFitProbeGuideStatus(AutoFitProbeGuideStatusEvent e)
        {
            if (e.IsMeasuring)
            {
                ((ICommand)this.StartMeasurementCommand).Execute(null);
                OnMeasurementStarted();
            }
            else
            {
                OnMeasurementStopped();
            }
        }

        private void OnAutoFitProbeGuideExpanderStateChanged(AutoFitProbeGuideExpanderStateChangedEvent e)
        {
            this.isProbeGuideExpanded = e.IsExpanded;

            // Refreshes so the help command's CanExecute sees the new expander state.
            this.HelpCommand.Refresh();
        }

        private void StopOrRefresh()
        {
            // Stops a measurement in progress; otherwise it tries to connect to the module.
            if (this.measurementInProgress)
            {
                this.autoFitManager.Value.StopMeasurement(this.ActiveFittingSessionId);
            }
            else
            {
                this.ConnectToRemIfNeeded();
            }
        }

        private void SetIsConnectingToRem(bool enable)
        {
            this.IsConnectingToRem = enable;
            // Any change of the connecting state also clears the measurement flags and refreshes
            // the commands.
            this.SetMeasurementInProgress(this.ActiveFittingSessionId, false);

            if (enable)
            {
                // Resets the flag before opening the entertainment, so the same shared object can
                // be shown again.
                this.shouldCloseEntertainment.ShouldClose = false;
                ExecuteCommand("OpenAutoFitCommunicatingEntertainment", this.shouldCloseEntertainment);
            }
            else
            {
                this.shouldCloseEntertainment.ShouldClose = true;
            }
        }

        private void ShowCommunicationErrorDialog(bool isConnectionLost)
        {
            // Closes any open entertainment first, so the modal dialog is not hidden behind it.
            this.shouldCloseEntertainment.ShouldClose = true;

            var confirmationBuilder = this.confirmationService.Value.Builder()
                .WithCommands(new Dictionary<string, Action>
                                  {
                                      ["Retry"] = this.ConnectToRem,
                                      ["Simulate"] = this.SetIsSimulationMode,
                                  });
            confirmationBuilder.WithTitleAndContentKeys(
                    $"String.{this.ZentatraStringPrefix}AutoFit.Confirmation.CommunicationError.Title",
                    isConnectionLost
                        ? "String.AutoFit.Confirmation.CommunicationError.Message.ConnectionLost"
                        : "String.AutoFit.Confirmation.CommunicationError.Message.AlreadyRunning")
                .MakePrimary("Retry")
                .ShowModal();
        }

        /// <summary>
        /// Evaluated on each read for the active session; ResolveModule passes it to the resolver.
        /// </summary>
        private bool IsStandalone => this.EvaluateCondition("IsStandalone", this.ActiveFittingSessionId);

        private void ResolveStepsProperties()
        {
            // View models without IStepPropertiesResolver yield null and are skipped by the ?.
            // call.
            foreach (var resolver in this.Panels.OfType<TabPanelViewBase>().Select(c => c.ViewModel as IStepPropertiesResolver))
            {
                resolver?.ResolveProperties();
            }
        }

        /// <summary>
        /// Returns a disposable sensor, meant for a using block as in Initialize.
        /// </summary>
        private IDisposable Sensor(string name) => this.Log().CreatePerformanceSensor(PerformanceSensorName, name);

        private void ReloadPanels(Func<PhoenixViewBase, bool> filter = null)
        {
            // The configuration reloads before the panels are reinitialized and configured,
            // because ReconfigurePanels reads the new steps.
            this.ReloadConfiguration();
            this.ReinitializePanels(filter);
            this.ReconfigurePanels();
        }

        private void ReconfigurePanels()
        {
            // The sequence holds null for panels whose view model is not IViewModelConfigurable;
            // the runner receives them unchanged.
            this.configuration.SetupRunner(Panels
                .OfType<TabPanelViewBase>()
                .Select(c => c.ViewModel as IViewModelConfigurable));

            this.ResolveStepsProperties();
        }

        private void IsConnectingToRemChanged()
        {
            // Calls IsConnectingToRemChanged on every panel view model that implements
            // IIsConnectingChangedAware.
            this.Panels
                .Select(panel => panel.ViewModel)
                .OfType<IIsConnectingChangedAware>()
                .ForEach(p => p.IsConnectingToRemChanged());
        }

        private void IsConnectingToHIsChanged()
        {
            // Calls IsConnectingToHIsChanged on every panel view model that implements
            // IIsConnectingChangedAware.
            this.Panels
                .Select(panel => panel.ViewModel)
                .OfType<IIsConnectingChangedAware>()
                .ForEach(p => p.IsConnectingToHIsChanged());
        }

        private void LogAutoFitStepChanged()
        {
            // Nothing is logged when no panel is selected or the selected panel has no name.
            if (this.SelectedPanel?.Name != null)
            {
                // Don't log if step changed as result of navigating between step panels.
                if (!this.SelectedPanel.Name.Contains(AutoFitStep.AutoFitNavigatingSteps.ToString()))
                {
                    this.usageLogging.Value.LogAutoFitStepChanged(this.SelectedPanel.Name);
                }
            }
        }

        private void SetSelectedInputLevelsInManager()
        {
            // Reads the preferred input levels and stores them as the selected levels in the data
            // manager.
            var inputLevels = this.preferenceManager.Value.GetInputLevels();
            this.autoFitDataManager.Value.SetSelectedInputLevels(inputLevels);
        }
    }
}
