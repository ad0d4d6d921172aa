/*
 * Runs a three-step device measurement workflow for the active fitting session and owns the device
 * connection and the close path. Initialize opens the workflow. It resets gain state, makes PC2
 * the active program, takes a temporary session snapshot, activates REM and starts a CLFS
 * connection whose result comes back later as a connected or error event. Event handlers and
 * registered commands update a shared set of flags: connected, connecting, measuring, equalizing,
 * deferred stop and pending stop after mute. RefreshAll then re-evaluates the commands, panels and
 * conditions that read those flags. Closing always disconnects, then either restores the snapshot
 * (cancel) or deactivates REM (finish). TryCloseAsync returns a task that the disconnect or
 * connection-lost event completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.Service;
// using Galmeria.Phoenix.Application.Service.VisualComposition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
// using Galmeria.Phoenix.CommonUI.Support.GraphSelectorUsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.CommonUI.Core;
// using Galmeria.Phoenix.Core.Extensions;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration;
using Galmeria.Phoenix.GenieViews.VerifitBinauralSoundFieldAssist;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview;
// using Galmeria.Phoenix.Logging;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    [Export(new[] { typeof(VerifitViewModel) }, IsSingleton = false)]
    public class VerifitViewModel : ViewCollectionViewModelBase, IDeferredCloseable, ILoggable
    {
        // Snapshot handle taken in OpenVerifit. Close(true) restores the session from it and a
        // device disconnect closes it, so it must be set before either of those runs.
        private TemporarySessionId? initialSessionId;
        // Written only through SetMeasurementInProgress, by the start and stop commands and
        // whenever the connecting state changes. While true it blocks finishing, step navigation
        // and cancelling.
        private bool measurementInProgress;
        private bool hasPrintData;
        // Write through the IsConnectingToRem property rather than this field so that panel view
        // models are told about each change.
        private bool isConnectingToRem;
        // Set when the connected event arrives and cleared when the connection is lost. It decides
        // whether configuration may be sent and which retry command an error dialog offers.
        private bool isConnectedToRem;
        // Set by the uncalibrated-signal command. While true it disables cancel and stops
        // RequestStopMeasurementIfNeeded from stopping a measurement.
        private bool isVerifitDeviceUncalibratedSignaled;
        // Set at the start of Close and never reset, so device errors raised during or after
        // closing produce no dialogs.
        private bool isClosing;

        // Panel names used to find and compare steps. Their order in desiredViews fixes the panel
        // index of each step: setup is 0 and step 3 is 2.
        private const string VerifitSetupView = nameof(VerifitSetupView);
        private const string VerifitStep2View = nameof(VerifitStep2View);
        private const string VerifitStep3View = nameof(VerifitStep3View);

        // Deferred stop request. It is set when a stop is wanted during equalization and is acted
        // on and cleared when EqualizingCompleted arrives.
        private bool shouldMeasurementBeStoped;
        // True between the Equalizing and EqualizingCompleted states. SetMeasurementInProgress
        // also clears it on every start or stop.
        private bool equalizationInProgress;
        // Set when a mute happens during a measurement. It is cleared on HiMuteStarted or
        // MeasuringStopped and keeps a second mute from issuing another stop.
        private bool stopPendingAferHiMute;
        
        // Services are lazy, so each one is resolved on its first .Value access, which may happen
        // inside an event handler instead of at construction.
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IRealEarMeasurementManager> remManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IVerifitSupport> verifitSupport;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurator; 
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IVerifitUsageLogging> usageLogging;
        private readonly Lazy<IPdfTaskGenerator> pdfTaskGenerator;
        private readonly Lazy<IViewController> viewController;
        // Produces a fresh entertainment token for each opening of the communicating overlay.
        // Callers invoke it every time rather than reusing one token.
        private readonly ShouldCloseVerifitEntertainment.Factory shouldCloseVerifitEntertainmentFactory;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly IRemSessionSupport remSessionSupport;
        private readonly Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler;

        // The constructor only stores its dependencies. Logging is optional, and when it is absent
        // the Logging property yields null.
        [ImportingConstructor]
        public VerifitViewModel(
            Lazy<IConfirmationService> confirmationService,
            Lazy<IVerifitStateManager> stateManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<IRealEarMeasurementManager> remManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProgramManager> programManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IPdfTaskGenerator> pdfTaskGenerator,
            IViewModelSupport viewModelSupport,
            Lazy<IVerifitUsageLogging> usageLogging,
            Lazy<IViewController> viewController,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            ShouldCloseVerifitEntertainment.Factory shouldCloseVerifitEntertainmentFactory,
            Lazy<IReprescriptionModule> represcriptionModule,
            IRemSessionSupport remSessionSupport,
            Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
            [Instance(IsOptional = true)] Lazy<ILogging<VerifitViewModel>>? logging = null)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.logging = logging;
            this.confirmationService = confirmationService;
            this.stateManager = stateManager;
            this.clfsManager = clfsManager;
            this.remManager = remManager;
            this.preferenceManager = preferenceManager;
            this.programManager = programManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.verifitConfigurator = verifitConfigurator;
            this.temporarySessionManager = temporarySessionManager;
            this.usageLogging = usageLogging;
            this.pdfTaskGenerator = pdfTaskGenerator;
            this.viewController = viewController;
            this.fittingSupport = fittingSupport;
            this.verifitSupport = verifitSupport;
            this.shouldCloseVerifitEntertainmentFactory = shouldCloseVerifitEntertainmentFactory;
            this.represcriptionModule = represcriptionModule;
            this.remSessionSupport = remSessionSupport;
            this.nonMatchingInstrumentsConnectionConflictHandler = nonMatchingInstrumentsConnectionConflictHandler;
        }

        // Filled in AddCommands with the right mute command first and then the left.
        public UICollection<IUICommand> TopBarCommands { get; } = new();

        // Panels are built in desiredViews order, so the list index equals the step number minus
        // one.
        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(desiredViews);
        }

        protected override void SelectDefaultPanel()
        {
            // First throws when no panel is named as the setup view. A null panel list gives a
            // null selection instead.
            SelectedPanel = Panels?.First(p => p.Name == VerifitSetupView);
        }

        protected override void OnSelectedPanelChanged()
        {
            base.OnSelectedPanelChanged();
            // Runs after the base class has applied the new selection, so the logger sees the new
            // panel's name.
            LogVerifitStepChanged();
        }

        public IUICommand? CancelCommand { get; private set; }

        public IUICommand? FinishCommand { get; private set; }

        public UICommand? PrintCommand { get; private set; }

        public UICommand? PreviousStepCommand { get; private set; }

        public UICommand? NextStepCommand { get; private set; }

        public UICommand? MuteLeftCommand { get; private set; }

        public UICommand? MuteRightCommand { get; private set; }

        public IUICommand? HelpCommand { get; private set; }

        public override void Initialize()
        {
            // The disposable sensor measures the whole of Initialize until the method returns;
            // CallerMemberName supplies "Initialize" as its name.
            using var _ = Sensor();
            // Stop here is paired with a Start published at the end of Close.
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Stop });
            // The registered bool command below writes into this captured local. Any execution of
            // that command before the final check, including one triggered during base
            // initialization or OpenVerifit, decides whether the APTP disclaimer is updated at the
            // end.
            var willBeConnectingToHI = true;
            nonMatchingInstrumentsConnectionConflictHandler.Value.Register();
            RegisterCommand(new UICommand<bool>(
                value => willBeConnectingToHI = value)
                {
                    Id = "DelayAPTPDisclaimerDialog"
                });

            // Logs the launch with true when no side is connected.
            usageLogging.Value.LogVerifitLaunch(!connectedSidesInfo.IsAnySideConnected());
            // The preference levels are merged into state before any panel is built, so panels
            // start from the synchronized selection.
            SynchronizeSelectedInputLevelsWithPreferences();
            base.Initialize();
            // OpenVerifit runs only after base initialization has completed.
            OpenVerifit();
            // When a caller reported false through the registered command, no HI connection is
            // expected, so the APTP disclaimer is handled now rather than after a device connect.
            if (!willBeConnectingToHI)
            {
                UpdateStatusOfDisclaimerAPTP();
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Captured once. The start and stop commands pass this id, and
            // SetMeasurementInProgress ignores them after the fitting session id has changed.
            var fittingSessionId = fittingSupport.Value.SessionId;
            CancelCommand = new UICommand(() => ExecuteCancel(), () => CanExecuteCancel())
            {
                Id = "CancelVerifit"
            };
            RegisterCommand(CancelCommand);

            var startMeasurementVerifit = new UICommand(() => SetMeasurementInProgress(fittingSessionId, true))
            {
                Id = "StartMeasurementVerifit"
            };
            RegisterCommand(startMeasurementVerifit);

            var stopMeasurementVerifit = new UICommand(() => SetMeasurementInProgress(fittingSessionId, false))
            {
                Id = "StopMeasurementVerifit"
            };
            RegisterCommand(stopMeasurementVerifit);

            // The non-forced send only goes through when the configurator cache is invalid. The
            // forced variant below skips that check but still requires a connection, no simulation
            // and a valid setup.
            var sendConfigurationToVerifit = new UICommand(() => SendConfigurationToVerifit(fittingSessionId, false))
            {
                Id = "SendConfigurationToVerifit"
            };
            RegisterCommand(sendConfigurationToVerifit);

            var sendConfigurationToVerifitForced = new UICommand(() => SendConfigurationToVerifit(fittingSessionId, true))
            {
                Id = "ForceSendConfigurationToVerifit"
            };
            RegisterCommand(sendConfigurationToVerifitForced);

            // Invalidating the cache makes the next non-forced send actually configure the device.
            var invalidateVerifitConfiguration = new UICommand(InvalidateVerifitConfiguration)
            {
                Id = "InvalidateVerifitConfiguration"
            };
            RegisterCommand(invalidateVerifitConfiguration);

            // The parameter is cast straight to bool, so the command must be executed with a boxed
            // bool; null or any other type throws on the cast.
            var signalVerifitDeviceUncalibrated = new PhoenixCommand(
                isSignaled => SignalVerifitDeviceUncalibrated((bool)isSignaled!),
                _ => true)
            {
                Id = "SignalVerifitDeviceUncalibrated"
            };
            RegisterCommand(signalVerifitDeviceUncalibrated);

            // The mute commands are shared menu commands looked up by id. A handler is attached
            // only when the lookup returns a UICommand.
            MuteLeftCommand = GetCommand("MenuAndToolBar.MuteLeft") as UICommand;
            if (MuteLeftCommand != null)
            {
                MuteLeftCommand.Executed += OnMuteCommandExecuted;
            }

            MuteRightCommand = GetCommand("MenuAndToolBar.MuteRight") as UICommand;
            if (MuteRightCommand != null)
            {
                MuteRightCommand.Executed += OnMuteCommandExecuted;
            }

            TopBarCommands.Reset(new[] { MuteRightCommand, MuteLeftCommand });
            HelpCommand = GetCommand("MenuAndToolBar.ContextHelp") as IUICommand;
            // Exposes the flags by name so other views and modules can evaluate them. Each
            // callback ignores its argument.
            RegisterCondition("Verifit.IsMeasuring", IsMeasuring);
            RegisterCondition("Verifit.IsConnecting", IsConnecting);
            RegisterCondition("Verifit.IsConnected", IsConnected);
            RegisterCondition("Verifit.IsMuteHiStopPending", IsMuteHiStopPending);
            RegisterCondition("Verifit.IsInSimulationMode", IsInSimulationMode);
            RegisterCondition("Verifit.CanConfigureVerifit", CanConfigureVerifit);
            // With global navigation buttons, the print, previous, next and finish commands go
            // into Commands and the method returns, so the branch after this block runs only when
            // the feature is off.
            if (IsFeatureEnabled(FeatureName.GlobalNavigationButtons))
            {
                // Enabled only when a gain adjustment exists and print data is present. It is
                // shown only on the third step.
                PrintCommand = new UICommand(
                        ExecutePrintPreview,
                        () => AnyGainAdjustmentMade() && hasPrintData,
                        IsPrintAvailable)
                    {
                        Id = "AdditionalOption",
                        LabelKey = "String.ZENTATRA.AutoFit.PrintReport",
                        GraphicKey = "Icon.Print"
                    };
                Commands.Add(PrintCommand);
                PreviousStepCommand = new UICommand(
                    ExecutePreviousStep,
                    CanExecutePreviousStep,
                    IsAvailablePreviousStep)
                {
                    Id = "PreviousStep",
                    LabelKey = "String.ZENTATRA.AutoFit.PreviousStep"
                };

                NextStepCommand = new UICommand(
                        ExecuteNextStep,
                        CanExecuteNextStep,
                        IsAvailableNextStep)
                    {
                        Id = "NextStep",
                        LabelKey = "String.ZENTATRA.AutoFit.NextStep",
                        IsPreferred = true
                    };

                // Enabled while nothing is measuring or connecting, and shown only on the last
                // step.
                FinishCommand = new UICommand(
                        ExecuteFinish,
                        () => CanExecuteClose(),
                        () => IsLastStep())
                    {
                        Id = "FinishVerifit",
                        LabelKey = "String.ZENTATRA.AutoFit.Finish",
                        IsPreferred = true
                    };
                RegisterCommand(FinishCommand);
                Commands.Add(PreviousStepCommand);
                Commands.Add(NextStepCommand);
                Commands.Add(FinishCommand);
                return;
            }

            // Without the feature, finish has no enable check, and print only takes its properties
            // from the toolbar print command instead of being added to Commands.
            FinishCommand = new UICommand(ExecuteFinish)
            {
                Id = "FinishVerifit"
            };
            RegisterCommand(FinishCommand);
            PrintCommand = new UICommand(
                ExecutePrintPreview, 
                () => AnyGainAdjustmentMade() && hasPrintData, 
                IsPrintAvailable);
            MenuAndToolBarCommandModule.FillCommandProperties(PrintCommand, "MenuAndToolBar.PrintFromToolbar");
        }


        private bool IsConnectingToRem
        {
            get => isConnectingToRem; 
            // Notifies panels on every assignment, even when the value does not change.
            set
            {
                isConnectingToRem = value; 
                IsConnectingToRemChanged();
            }
        }

        private bool CanConfigureVerifit(object? arg)
        {
            return verifitConfigurator.Value.CanConfigureVerifit();
        }

        private void InvalidateVerifitConfiguration()
        {
            verifitConfigurator.Value.InvalidateCache();
        }

        private void SignalVerifitDeviceUncalibrated(bool isSignaled)
        {
            isVerifitDeviceUncalibratedSignaled = isSignaled;
        }

        private void SendConfigurationToVerifit(string sessionId, bool forceConfigure)
        {
            // Configuration is never sent without a live connection or while in simulation mode.
            // Because simulationMode starts true, this also holds until the first connected event
            // clears it.
            if (!isConnectedToRem || IsInSimulationMode(null))
            {
                return;
            }

            if (forceConfigure || verifitConfigurator.Value.IsCacheInvalid)
            {
                // An invalid setup leaves verifitConfigurationRequired unchanged, so a later
                // connected event tries a forced send again.
                if (verifitConfigurator.Value.IsSetupValid(sessionId))
                {
                    ShouldCloseVerifitEntertainment shouldCloseVerifitEntertainment = shouldCloseVerifitEntertainmentFactory();
                    // The overlay is opened before ConfigureVerifit is called.
                    ExecuteCommand("OpenVerifitCommunicatingEntertainment", shouldCloseVerifitEntertainment);
                    verifitConfigurator.Value.ConfigureVerifit(sessionId);
                    // Cleared only after a successful configure call path. For example, the
                    // connect flow sets it to true, the next connected event forces a send, and
                    // that send clears it.
                    verifitConfigurationRequired = false;
                }
            }
        }

        private void SynchronizeSelectedInputLevelsWithPreferences()
        {
            // Level 65 is always added and Union drops duplicates. A preference of [50, 65, 80]
            // stays {50, 65, 80}, while [50] becomes {50, 65}.
            IEnumerable<int> preferenceInputLevels = preferenceManager.Value.GetPreference<int[]>(inputLevelsPath);
            stateManager.Value.SetInputLevels(preferenceInputLevels.Union(new []{65}));

            PreferencePath preferenceLevelsPath = VerifitSupport.VerifitInputLevelsPreferencePath;
            // The selected levels held in state are converted to their numeric values and written
            // to a second preference path, which keeps the two stores matching.
            double[] values = stateManager.Value.State.SelectedInputLevels
                .Select(c => c.Key)
                .Select(VerifitLevelConverter.ToValue)
                .ToArray();

            preferenceManager.Value.SetPreference(preferenceLevelsPath, values);
        }

        private void ExecutePrintPreview()
        {
            var reportPreviewParams = new ReportPreviewParameters()
            {
                GenerationTask = pdfTaskGenerator.Value.CreateGenerationTask(PrintoutId.VeriFitReport),
            };
            // The null-forgiving operator assumes the report preview command is registered.
            var command = GetCommand("OpenReportsPreviewDialog")!;
            command.Execute(reportPreviewParams);
            usageLogging.Value.LogVerifitPrintReport(typeof(ReportPreviewView).FullName, typeof(VerifitViewModel).FullName);
        }

        private bool IsPrintAvailable()
        {
            // Print is visible only on the third step.
            return SelectedPanel?.Name == VerifitStep3View;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Each subscription here has a matching removal in UnsubscribeFromEvents. Add or
            // remove both together, or handlers leak or miss events.
            SubscribeToEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);
            SubscribeToEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost);
            SubscribeToEvent<DeviceConnectedEvent>(OnDeviceConnected);
            SubscribeToEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
            SubscribeToEvent<MeasurementResponseChangedEvent>(OnMeasurementResponseChanged);
            SubscribeToEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccuredEvent);
            SubscribeToEvent<CommunicationErrorEvent>(OnCommunicationError);
            SubscribeToEvent<DeviceConfigurationRequiredEvent>(OnDeviceConfigurationRequired);
            SubscribeToEvent<BinauralSoundFieldAssistRequiredEvent>(OnVerifitBinarualSoundFieldAssistRequired);
            SubscribeToEvent<DeviceConfigurationChangedEvent>(OnDeviceConfigurationChanged);
            SubscribeToEvent<UiConnectFlowCompletedEvent>(OnUiConnectFlowCompleted);
            SubscribeToReprescriptionModule();
            // The configurator handles its own events, and this view model additionally listens
            // for flow completion and mode changes.
            verifitConfigurator.Value.SubscribeToEvents();
            verifitConfigurator.Value.ConfigurationFlowCompleted += OnVerifitConfigurationFlowCompleted;
            verifitConfigurator.Value.SelectedMeasurementModeChanged += OnSelectedModeChanged;
        }

        private void SubscribeToReprescriptionModule()
        {
            // Registers for unknown changes only, with the show-fitting method. Unsubscribing is
            // keyed by the same subscriber value.
            var subscription = new Subscription()
            {
                Subscriber = Subscriber.Verifit,
                ReprescriptionMethod = ReprescriptionMethod.ShowFitting,
                KnownCauses = new[] { ReprescriptionCause.UnknownChanges },
                ReprescriptionCause = ReprescriptionCause.UnknownChanges
            };

            represcriptionModule.Value.Subscribe(subscription);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // TryExecuteCommand is used to close the SII table after the base cleanup.
            TryExecuteCommand("CloseSiiTable");
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);
            UnsubscribeFromEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost);
            UnsubscribeFromEvent<DeviceConnectedEvent>(OnDeviceConnected);
            UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
            UnsubscribeFromEvent<MeasurementResponseChangedEvent>(OnMeasurementResponseChanged);
            UnsubscribeFromEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccuredEvent);
            UnsubscribeFromEvent<CommunicationErrorEvent>(OnCommunicationError);
            UnsubscribeFromEvent<DeviceConfigurationRequiredEvent>(OnDeviceConfigurationRequired);
            UnsubscribeFromEvent<BinauralSoundFieldAssistRequiredEvent>(OnVerifitBinarualSoundFieldAssistRequired);
            UnsubscribeFromEvent<DeviceConfigurationChangedEvent>(OnDeviceConfigurationChanged);
            UnsubscribeFromEvent<UiConnectFlowCompletedEvent>(OnUiConnectFlowCompleted);
            represcriptionModule.Value.Unsubscribe(Subscriber.Verifit);
            // Uses the mute commands found in AddCommands, so both are expected to exist by the
            // time events are removed.
            MuteLeftCommand!.Executed -= OnMuteCommandExecuted;
            MuteRightCommand!.Executed -= OnMuteCommandExecuted;
            verifitConfigurator.Value.UnsubscribeFromEvents();
            verifitConfigurator.Value.ConfigurationFlowCompleted -= OnVerifitConfigurationFlowCompleted;
            verifitConfigurator.Value.SelectedMeasurementModeChanged -= OnSelectedModeChanged;
        }

        public Task<bool> TryCloseAsync()
        {
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside the
            // device event handler that calls TrySetResult.
            isDeferredClosingSuccessful = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Closes with cancellation. The task then completes with true on the disconnected
            // event or false on connection lost, and stays pending until one of them arrives.
            Close(true);
            return isDeferredClosingSuccessful.Task;
        }

        private void IsConnectingToRemChanged()
        {
            // Only panel view models that implement the connecting-aware interface are notified.
            Panels?
                .Select(panel => panel.ViewModel)
                .OfType<IIsConnectingChangedAware>()
                .ForEach(p => p.IsConnectingToRemChanged());
        }

        private bool CanExecuteClose()
        {
            // Closing and step navigation both require that no measurement and no connection
            // attempt is in progress.
            return !measurementInProgress && !IsConnectingToRem;
        }

        private void ExecuteNextStep()
        {
            // CanExecuteNextStep excludes the last step, so index + 1 stays within the panel list.
            int index = Panels.IndexOf(SelectedPanel);
            SelectedPanel = Panels[index + 1];
        }

        private bool CanExecuteNextStep()
        {
            // Also blocked while busy or while closing is not allowed, and is false on the last
            // step.
            return !IsLastStep() && !IsBusy() && CanExecuteClose();
        }

        private bool IsAvailableNextStep()
        {
            return !IsLastStep();
        }

        private void ExecutePreviousStep()
        {
            // CanExecutePreviousStep excludes the first step, so index - 1 is never negative.
            int index = Panels.IndexOf(SelectedPanel);
            SelectedPanel = Panels[index - 1];
        }

        private bool CanExecutePreviousStep()
        {
            return !IsFirstStep() && !IsBusy() && CanExecuteClose();
        }

        private bool IsAvailablePreviousStep()
        {
            // Visibility depends only on the index. The enable check additionally requires the
            // busy and close conditions.
            return Panels.IndexOf(SelectedPanel) > 0;
        }

        private bool IsFirstStep()
        {
            // Both the index and the name must match. If index 0 held another panel, this would be
            // false and the previous command would stay enabled.
            return Panels.IndexOf(SelectedPanel) == 0 && SelectedPanel?.Name == VerifitSetupView;
        }

        private bool IsLastStep()
        {
            // With three panels, this is true only at index 2 when that panel is the third step.
            return Panels.IndexOf(SelectedPanel) == Panels.Count - 1 && SelectedPanel?.Name == VerifitStep3View;
        }

        private bool CanExecuteCancel()
        {
            // Cancel is disabled during measuring or connecting and after the device has been
            // signaled as uncalibrated.
            return !IsMeasuring(null) && !IsConnecting(null) && !isVerifitDeviceUncalibratedSignaled;
        }

        private bool IsMeasuring(object? arg)
        {
            return measurementInProgress;
        }

        private bool IsConnecting(object? arg)
        {
            return isConnectingToRem;
        }

        private bool IsConnected(object? arg)
        {
            return isConnectedToRem;
        }

        private bool IsMuteHiStopPending(object? arg)
        {
            return stopPendingAferHiMute;
        }

        private bool IsInSimulationMode(object? arg)
        {
            return simulationMode;
        }

        private void ExecuteFinish()
        {
            // Finishing completes the link in CLFS for the active session and then closes while
            // keeping changes, which deactivates REM instead of restoring the snapshot.
            clfsManager.Value.FinishVerifitLink(ActiveFittingSessionId);
            Close(false);
        }

        private void ExecuteCancel()
        {
            // With no sides selected for applying gain, there is nothing to lose, so the workflow
            // closes with restore and no confirmation.
            if (!AnyGainAdjustmentMade())
            {
                Close(true);
                return;
            }

            if (IsFeatureEnabled(FeatureName.GlobalNavigationButtons))
            {
                // Ok closes with restore and Cancel does nothing, which leaves the workflow open.
                confirmationService.Value.Builder()
                    .WithTitleAndContent(() => GetLocalizedString("String.AutoFitClose.Title"), 
                        () => GetLocalizedString("String.AutoFitClose.Information"))
                    .WithCommands(new IPhoenixCommand[] {
                        new UICommand(() => Close(true))
                        {
                            Id = "Ok",
                            LabelKey = "String.Common.Command.Ok.Label",
                            IsPreferred = true,
                        },
                        new UICommand(() => {}) 
                        {
                            Id = "Cancel",
                            LabelKey = "String.Common.Command.Cancel.Label",
                        } })
                    .ShowModal();
                return;
            }

            // The legacy dialog offers the same Ok and Cancel choices through an id-to-action
            // dictionary.
            confirmationService.Value.RequestConfirmation(
                new Dictionary<string, Action>
                {
                    ["Ok"] = () => Close(true),
                    ["Cancel"] = () => { }
                },
                () => GetLocalizedString("String.AutoFitClose.Title"), 
                () => GetLocalizedString("String.AutoFitClose.Information"),
                Severity.Error,
                true);
        }

        private void Close(bool cancelChanges)
        {
            // Set first, so device errors raised by the steps below are ignored.
            isClosing = true;
            Panels.OfType<TabPanelViewBase>()
                .ForEach(panel =>
                    {
                        if (panel.ViewModel is IIsClosingAware isClosingAware)
                        {
                            isClosingAware.IsClosing = true;
                        }
                    });
            // Disconnects before the session data is restored or deactivated.
            clfsManager.Value.Disconnect(fittingSupport.Value.SessionId);
            if (cancelChanges)
            {
                // Restores the fitting session from the snapshot taken in OpenVerifit. The
                // null-forgiving operator requires that OpenVerifit has already run.
                remManager.Value.RestoreSessionData(initialSessionId!.SessionId, fittingSupport.Value.SessionId);
            }
            else
            {
                remManager.Value.Deactivate(fittingSupport.Value.SessionId);
            }

            if (IsFeatureEnabled(FeatureName.GlobalNavigationButtons))
            {
                verifitSupport.Value.CloseFloatingGraphs("ClfsGraph");
            }
            nonMatchingInstrumentsConnectionConflictHandler.Value.Unregister();
            // The lockable Start event pairs with the Stop event published in Initialize.
            PublishEvent(new RestoreDefaultGraphSelectionEvent() { Context = "Clfs" });
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Start });
        }

        private void OpenVerifit()
        {
            // An empty list means no gain adjustment counts as made, so cancelling right after
            // opening needs no confirmation.
            stateManager.Value.SetSidesToApply(Array.Empty<StrictSide>());
            stateManager.Value.ResetGainLimitedToFeedback(Side.Both);
            // PC2 is made active before the snapshot, so the snapshot is taken with PC2 active.
            EnsureInitialProgram(ProgramSlot.PC2);
            initialSessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.VerifitInitial);
            remSessionSupport.EnteredRemTool();

            // REM is activated on PC1 only when a side is already connected. Otherwise the
            // connect-flow event activates it later.
            if (connectedSidesInfo.IsAnySideConnected())
            {
                ActivateRemMode(fittingSupport.Value.SessionId);
            }

            clfsManager.Value.OpenSession(fittingSupport.Value.SessionId);
            // Connects when a side is connected and no link exists yet; otherwise it only
            // refreshes.
            ConnectToRemIfNeeded();   
        }

        private void EnsureInitialProgram(ProgramSlot program)
        {
            // Only switches when the active program differs, so no change is requested when the
            // right program is already active.
            if (programManager.Value.GetActiveProgram(fittingSupport.Value.SessionId) != program)
            {
                programManager.Value.SetActiveProgram(fittingSupport.Value.SessionId, program);
            }
        }

        private void ConnectToRemIfNeeded()
        {
            if (connectedSidesInfo.IsAnySideConnected() && !isConnectedToRem)
            {
                ConnectToRem();
            }
            else
            {
                RefreshAll();
            }
        }
        
        private void ConnectToRem()
        {
            // Starting the connection also clears the measuring flag and refreshes commands.
            SetIsConnectingToRem(true);
            var networkAddressType = preferenceManager.Value.GetPreference<NetworkAddressType>(VerifitSupport.VerifitAddressTypePreferencePath);
            // The address type preference chooses between the IP and hostname preferences. A
            // missing value becomes an empty string.
            string address = preferenceManager.Value.GetPreference<string>(networkAddressType == NetworkAddressType.IpAddress
                    ? VerifitSupport.VerifitIpAddressPreferencePath
                    : VerifitSupport.VerifitHostnamePreferencePath)
                ?? string.Empty;

            if (string.IsNullOrEmpty(address))
            {
                // Only warns. The connection is still attempted, and any failure comes back as a
                // device error event.
                this.Log().Warn("Starting Verifit device connection with null or empty network address!");
            }

            int maxSPL = preferenceManager.Value.GetPreference<int>(VerifitSupport.MaxSPLPreferencePath);
            var deviceConfiguration = new VerifitDeviceConfiguration()
            {
                Address = address,
                MaxSPL = maxSPL
            };
            ExecuteCommand("OpenVerifitCommunicatingEntertainment", shouldCloseVerifitEntertainmentFactory());
            // The result arrives asynchronously as a connected event or as an error event.
            clfsManager.Value.Connect(fittingSupport.Value.SessionId, deviceConfiguration);
        }

        private void ActivateRemMode(string fittingSessionId)
        {
            // REM always uses PC1 with the default drip-tip setting.
            const ProgramSlot connectionProgramSlot = ProgramSlot.PC1;
            const RealEarMeasurementDefaultSetting realEarMeasurementDefaultSetting = RealEarMeasurementDefaultSetting.DefaultDripTip;
            remManager.Value.Activate(fittingSessionId, connectionProgramSlot, realEarMeasurementDefaultSetting);
        }

        private void SetIsSimulationMode(bool isSet)
        {
            simulationMode = isSet;
            if (isSet == true)
            {
                // Gain is discarded only on the sides where CLFS reports it can be discarded, and
                // no discard call is made when neither side qualifies.
                StrictSide[] sidesToDiscard = new[] { StrictSide.Left, StrictSide.Right }
                    .Where(s => clfsManager.Value.CanDiscardGain(fittingSupport.Value.SessionId, s))
                    .ToArray();
                if (sidesToDiscard.Length != 0)
                {
                    clfsManager.Value.DiscardGain(fittingSupport.Value.SessionId, sidesToDiscard);
                }

                // Any running measurement is stopped when switching to simulation.
                if (clfsManager.Value.CanStopMeasurement(fittingSupport.Value.SessionId))
                {
                    clfsManager.Value.StopMeasurement(fittingSupport.Value.SessionId);
                }
            }
            // Both entering and leaving simulation end the connecting state and refresh.
            SetIsConnectingToRem(false);
            RefreshAll();
        }

        private void SetMeasurementInProgress(string fittingSessionId, bool value)
        {
            // Calls from commands created for an earlier session id are ignored.
            if (fittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }

            // Every start or stop also clears the equalizing flag.
            equalizationInProgress = false;
            measurementInProgress = value;
            RefreshAll();
        }

        private void RefreshAll()
        {
            // Re-evaluates everything that reads the shared flags: cancel, tab headers,
            // refreshable panels, navigation, graph selector commands and print availability.
            CancelCommand?.Refresh();
            Panels?
                .OfType<TabPanelViewBase>()
                .ForEach(panel =>
                {
                    panel?.TabHeaderCommand?.Refresh();
                    (panel?.ViewModel as IRefreshable)?.Refresh();
                });
            PreviousStepCommand?.Refresh();
            NextStepCommand?.Refresh();
            FinishCommand?.Refresh();
            var graphSelectorCommandsRefreshSuggestedEvent = new GraphSelectorCommandsRefreshSuggestedEvent();
            PublishEvent(graphSelectorCommandsRefreshSuggestedEvent);
            UpdateHasPrintData();
        }

        private void OnMuteCommandExecuted(object? sender, EventArgs e)
        {
            // During equalization the stop is deferred until EqualizingCompleted arrives.
            // Otherwise it stops at once, but only if a measurement runs and no stop is already
            // pending. For example, a second mute before HiMuteStarted issues no second stop.
            if (equalizationInProgress)
            {
                shouldMeasurementBeStoped = true;
            }
            else if (measurementInProgress && !stopPendingAferHiMute)
            {
                clfsManager.Value.StopMeasurement(fittingSupport.Value.SessionId);
            }

            // Marks the pending stop whenever a measurement is running, whether the stop was
            // deferred or issued at once.
            if (measurementInProgress)
            {
                stopPendingAferHiMute = true;
            }
        }

        private void OnDeviceDisconnected(DeviceDisconnectedEvent e)
        {
            // Events for other sessions are ignored.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                clfsManager.Value.CloseSession(fittingSupport.Value.SessionId);
                // The snapshot is closed here, so it cannot be restored after a disconnect.
                temporarySessionManager.Value.CloseTemporarySession(initialSessionId);
                GetCommand("To_PreviousState")?.Execute(null);
                // Reports a negative dialog result and completes a pending TryCloseAsync with
                // true.
                DialogResult = false;
                isDeferredClosingSuccessful?.TrySetResult(true);
            }
        }

        private void OnDeviceConnectionLost(DeviceConnectionLostEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // Only marks the link as down. The deferred close task completes with false.
                isConnectedToRem = false;
                isDeferredClosingSuccessful?.TrySetResult(false);
            }
        }

        private void OnDeviceConnected(DeviceConnectedEvent e)
        {
            // Reads the same session id that the comparison below uses.
            string sessionId = fittingSupport.Value.SessionId;
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                DeviceInfo deviceInfo = clfsManager.Value.GetDeviceInfo(sessionId);
                // Device info is stored before anything that reads it, such as the venting dialog
                // check.
                stateManager.Value.SetDeviceInfo(deviceInfo);
                isConnectedToRem = true;
                SetIsConnectingToRem(false);
                // Leaving simulation mode lets configuration be sent on the line that follows.
                SetIsSimulationMode(false);
                if (verifitConfigurationRequired)
                {
                    // Forced, so the configurator cache is not consulted.
                    SendConfigurationToVerifit(fittingSupport.Value.SessionId, true);
                }
                UpdateStatusOfDisclaimerAPTP();
            }
        }

        private void SetIsConnectingToRem(bool enable)
        {
            IsConnectingToRem = enable;
            // Passes the current session id, so this always clears the measuring flag and
            // refreshes commands.
            SetMeasurementInProgress(fittingSupport.Value.SessionId, false);
        }

        private bool AnyGainAdjustmentMade()
        {
            // Null or empty sides count as no adjustment.
            return stateManager.Value.State.SidesToApply?.Any() ?? false;
        }

        private void OnMeasurementResponseChanged(MeasurementResponseChangedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // The changed side comes from the response. The curve types are gathered across
                // all responses and de-duplicated, so spectrum types A, A and B give curves [A,
                // B].
                StrictSide? changedSide = UiCurveTypeConverter.ToNullableStrictSide(e.MeasurementResponse);
                UiCurveType[] curvesToUpdate = e.MeasurementResponse
                                                .SelectMany(x => x.SpectrumTypes)
                                                .Select(t => UiCurveTypeConverter.ToUiCurveType(t))
                                                .Distinct()
                                                .ToArray();

                var uiCurvesUpdateSuggestedEvent = new UiCurvesUpdateSuggestedEvent()
                {
                    FittingSessionId = e.FittingSessionId,
                    Side = changedSide,
                    CurvesToUpdate = curvesToUpdate
                };
                PublishEvent(uiCurvesUpdateSuggestedEvent);
            }
        }

        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            // Only the five states listed are handled, and other states leave the flags as they
            // are.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                switch (e.MeasurementState)
                {
                    case RemMeasurementState.Equalizing:
                        equalizationInProgress = true;
                        break;
                    case RemMeasurementState.EqualizingCompleted:
                        equalizationInProgress = false;
                        // Carries out a stop that was requested during equalization and then
                        // clears the request either way.
                        if (shouldMeasurementBeStoped)
                        {
                            clfsManager.Value.StopMeasurement(fittingSupport.Value.SessionId);
                        }

                        shouldMeasurementBeStoped = false;
                        break;
                    case RemMeasurementState.HiMuteStarted:
                        // The mute has taken effect, so a later mute may stop again.
                        stopPendingAferHiMute = false;
                        break;
                    case RemMeasurementState.Measuring:
                        UpdateHasPrintData();
                        NextStepCommand?.Refresh();
                        PreviousStepCommand?.Refresh();
                        break;
                    case RemMeasurementState.MeasuringStopped:
                        stopPendingAferHiMute = false;
                        UpdateHasPrintData();
                        break;
                }
            }
        }

        private void UpdateHasPrintData()
        {
            // Print data counts only while the device support reports a connection and CLFS
            // returns non-null data.
            hasPrintData = verifitSupport.Value.IsConnected
                           && clfsManager.Value.GetPrintData(fittingSupport.Value.SessionId) != null;

            PrintCommand?.Refresh();
        }

        private void OnDeviceErrorOccuredEvent(DeviceErrorOccurredEvent e)
        {
            // Errors raised while closing produce no dialog.
            if (isClosing)
            {
                return;
            }

            string fittingSessionId = fittingSupport.Value.SessionId;
            if (e.FittingSessionId == fittingSessionId)
            {
                if (e.ErrorData.DeviceErrorType == DeviceErrorType.BusyDevice)
                {
                    // A busy device gets the dedicated network error view, with its buttons built
                    // by AddErrorCommands.
                    BeginInvoke(() => confirmationService.Value.RequestConfirmation("VerifitNetworkErrorDialogView", AddErrorCommands(fittingSessionId, e.ErrorData), Severity.Error, true));
                }
                else
                {
                    // The resource keys end with the error type's enum name, so each error type
                    // needs both a title and a message entry.
                    string errorTitle = GetLocalizedString("String.Verifit.Confirmation.Error.Title." + e.ErrorData.DeviceErrorType);
                    string errorMessage = GetLocalizedString("String.Verifit.Confirmation.Error.Message." + e.ErrorData.DeviceErrorType);
                    string errorDescription;
                    // Actuator errors with a non-blank details text combine the message and the
                    // details through a localized format string; every other case shows the plain
                    // message.
                    if (e.ErrorData.DeviceErrorType == DeviceErrorType.ActuatorError
                        && !string.IsNullOrWhiteSpace(e.ErrorData.DetailsMessage))
                    {
                        errorDescription = 
                            string.Format(GetLocalizedString("String.Verifit.Confirmation.Error.Message.Format(ErrorMessage.Details)"), 
                                errorMessage, e.ErrorData.DetailsMessage);
                    }
                    else
                    {
                        errorDescription = errorMessage;
                    }
    
                    // BeginInvoke defers the dialog. The title and description are computed before
                    // it runs.
                    BeginInvoke(() =>
                    {
                        if (IsFeatureEnabled(FeatureName.GlobalNavigationButtons))
                        {
                            confirmationService.Value.Builder()
                                .WithTitleAndContent(() => errorTitle, 
                                    () => errorDescription)
                                .WithCommands(GetErrorCommands(fittingSessionId, e.ErrorData))
                                .WithSeverity(Severity.Error)
                                .ShowModal();
                            return;
                        }

                        confirmationService.Value.RequestConfirmation(
                            AddErrorCommands(fittingSessionId, e.ErrorData),
                            () => errorTitle, 
                            () => errorDescription,
                            Severity.Error, 
                            true);
                    });
                }
            }
        }

        private IEnumerable<IUICommand> GetErrorCommands(string fittingSessionId, DeviceErrorInfo deviceErrorInfo)
        {
            // Builds the ordered button list for the builder dialog, using the same decision tree
            // as AddErrorCommands.
            var cmds = new List<IUICommand>();

            void Cmd(string id, string labelKey, Action action, bool isPreferred = false)
            {
                var command = new UICommand(action)
                {
                    Id = id,
                    LabelKey = labelKey,
                    IsPreferred = isPreferred
                };
                cmds.Add(command);
            }

            // A retryable error while unconnected offers a new connection attempt, and that button
            // is preferred.
            if (deviceErrorInfo.CanRetry && !isConnectedToRem)
            {
                Cmd("ConnectVerifit",
                    "String.Common.Command.ConnectVerifit.Label",
                    ConnectToRem,
                    isPreferred: true);
            }
            else if (deviceErrorInfo.CanRetry && isConnectedToRem)
            {
                // A busy device reuses the connect id and label. Any other retryable error shows
                // Retry.
                string id = deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                    ? "ConnectVerifit"
                    : "Retry";
                string labelKey = deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                    ? "String.Common.Command.ConnectVerifit.Label"
                    : "String.Common.Command.Retry.Label";
                // When the probe guide condition holds, the retry button opens the probe tube
                // placement view instead, and it is not preferred.
                if (EvaluateCondition("IsProbeGuideOpeningWhenVerifitIsUncalibrated", false))
                {
                    Cmd(id,
                        labelKey,
                        () => GetCommand("OpenVerifitAssistedProbeTubePlacementView")!.Execute(null));
                }
                else
                {
                    Cmd(id,
                        labelKey,
                        () => clfsManager.Value.Retry(fittingSupport.Value.SessionId),
                        isPreferred: true);
                }
            }

            // A continuable error gets Ok. Example: retryable, connected, not busy, condition
            // false and continuable gives [Retry (preferred), Ok (not preferred)].
            if (deviceErrorInfo.CanContinue)
            {
                Cmd("Ok",
                    "String.Common.Command.Ok.Label",
                    () =>
                    {
                        // measurement could be stopped by device - we need to make sure its stopped
                        if (measurementInProgress)
                        {
                            clfsManager.Value.StopMeasurement(fittingSessionId);
                        }
                    },
                    isPreferred: cmds.Count == 0);
            }
            else
            {
                // A non-continuable error offers Cancel for a busy device and Simulate otherwise.
                // Either choice enters simulation mode.
                Cmd(deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                        ? "Cancel"
                        : "Simulate",
                    deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                        ? "String.Common.Command.Cancel.Label"
                        : "String.Common.Command.Simulate.Label",
                    () =>
                    {
                        SetIsSimulationMode(true);
                        if (EvaluateCondition("IsProbeGuideOpeningWhenVerifitIsUncalibrated", false))
                        {
                            GetCommand("OpenVerifitAssistedProbeTubePlacementView")!.Execute(null);
                        }
                        else
                        {
                            UpdateStatusOfDisclaimerAPTP();
                        }
                    });
            }

            return cmds;
        }

        private Dictionary<string, Action> AddErrorCommands(string fittingSessionId, DeviceErrorInfo deviceErrorInfo)
        {
            // The keys cannot collide: the first block adds at most one of ConnectVerifit or
            // Retry, and the second adds exactly one of Ok, Cancel or Simulate.
            var errorCommands = new Dictionary<string, Action>();

            // Same choice as in GetErrorCommands, but a dictionary holds no preferred flag.
            if (deviceErrorInfo.CanRetry && !isConnectedToRem)
            {
                errorCommands.Add(
                    "ConnectVerifit",
                    () => ConnectToRem());
            }            
            else if (deviceErrorInfo.CanRetry && isConnectedToRem)
            {
                string id = deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                    ? "ConnectVerifit"
                    : "Retry";
                if (EvaluateCondition("IsProbeGuideOpeningWhenVerifitIsUncalibrated", false))
                {
                    errorCommands.Add(id,
                        () =>
                        {
                            var commad = GetCommand("OpenVerifitAssistedProbeTubePlacementView");
                            commad!.Execute(null);
                        });
                }
                else
                {
                    errorCommands.Add(id,
                        () => clfsManager.Value.Retry(fittingSupport.Value.SessionId));
                }
            }

            
            if (deviceErrorInfo.CanContinue)
            {
                Action okAction = () =>
                    {
                        // measurement could be stopped by device - we need to make sure its stopped
                        if (measurementInProgress)
                        {
                            clfsManager.Value.StopMeasurement(fittingSessionId);
                        }
                    };
                errorCommands.Add("Ok", okAction);
            }
            else
            {
                string id = deviceErrorInfo.DeviceErrorType == DeviceErrorType.BusyDevice
                    ? "Cancel"
                    : "Simulate";
                // Cancel and Simulate run the same action, which enters simulation and then opens
                // either the placement view or the APTP disclaimer.
                errorCommands.Add(id,
                    () =>
                    {
                        SetIsSimulationMode(true);
                        if (EvaluateCondition("IsProbeGuideOpeningWhenVerifitIsUncalibrated", false))
                        {
                            var commad = GetCommand("OpenVerifitAssistedProbeTubePlacementView");
                            commad!.Execute(null);
                        }
                        else
                        {
                            UpdateStatusOfDisclaimerAPTP();
                        }
                    });
            }

            return errorCommands;
        }

        private void OnUiConnectFlowCompleted(UiConnectFlowCompletedEvent e)
        {
            ReactOnConnectedInstruments();
        }

        private void ReactOnConnectedInstruments()
        {
            // Stops or defers any running measurement before the connection and REM state change.
            RequestStopMeasurementIfNeeded(fittingSupport.Value.SessionId);

            // Starts a connection first if a side is now connected and no link exists.
            ConnectToRemIfNeeded();

            if (connectedSidesInfo.IsAnySideConnected())
            {
                // REM is deactivated and re-activated for the new instruments. The flag set on the
                // line after forces configuration on the next connected event.
                remManager.Value.Deactivate(fittingSupport.Value.SessionId);
                ActivateRemMode(fittingSupport.Value.SessionId);
                verifitConfigurationRequired = true;
            }

            PreviousStepCommand?.Refresh();
            NextStepCommand?.Refresh();
            FinishCommand?.Refresh();
        }

        private void OnCommunicationError(CommunicationErrorEvent e)
        {
            string fittingSessionId = fittingSupport.Value.SessionId;
            if (e.FittingSessionId == fittingSessionId)
            {
                // Stops or defers the measurement and then refreshes so the commands reflect the
                // error.
                RequestStopMeasurementIfNeeded(fittingSessionId);
                RefreshAll();
            }
        }

        private void RequestStopMeasurementIfNeeded(string sessionId)
        {
            // Skipped entirely once the device is signaled as uncalibrated. During equalization
            // the stop is deferred rather than issued.
            if (measurementInProgress && !isVerifitDeviceUncalibratedSignaled)
            {
                if (equalizationInProgress)
                {
                    shouldMeasurementBeStoped = true;
                }
                else
                {
                    clfsManager.Value.StopMeasurement(sessionId);
                }
            }
        }

        private void OnVerifitConfigurationFlowCompleted(object? sender, EventArgs e)
        {
            // Validates the setup before clearing the sides, so an invalid setup first returns to
            // the setup step, and the refresh then sees no gain adjustment.
            ValidateSetupAndChangeStepIfNeeded();
            ClearSidesToApply();
            RefreshAll();
        }

        private void OnSelectedModeChanged(object? sender, EventArgs e)
        {
            // A mode change may show the APTP disclaimer once. Switching to VC re-arms the venting
            // dialog.
            UpdateStatusOfDisclaimerAPTP();
            if(verifitConfigurator.Value.CurrentMode == MeasurementMethod.VC)
            {
                shouldDisplayVentingDisclaimer = true;
                UpdateStatusVerifitLinkVentingAutoselectionDialogs();
            }
        }

        private void ValidateSetupAndChangeStepIfNeeded()
        {
            //When setup is changed by user -> move to 1st page
            if (!verifitConfigurator.Value.IsSetupValid(fittingSupport.Value.SessionId))
            {
                // Moves to the setup step only when the setup is invalid and another step is
                // showing. It does nothing when no setup panel exists.
                if (SelectedPanel == null || SelectedPanel?.Name != VerifitSetupView)
                {
                    var setupView = Panels?.FirstOrDefault(c => c.Name == VerifitSetupView);
                    if (setupView != null)
                    {
                        SelectedPanel = setupView;
                    }
                }
            }
        }

        private void OnDeviceConfigurationRequired(DeviceConfigurationRequiredEvent e)
        {
            // Only opens the communicating overlay. The configuration itself is driven elsewhere.
            ExecuteCommand("OpenVerifitCommunicatingEntertainment", shouldCloseVerifitEntertainmentFactory());
        }

        private void OnVerifitBinarualSoundFieldAssistRequired(BinauralSoundFieldAssistRequiredEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // Activates the binaural sound field assist view only for this session's event.
                viewController.Value.ActivateView(nameof(VerifitBinauralSoundFieldAssistView));
            }
        }

        private void OnDeviceConfigurationChanged(DeviceConfigurationChangedEvent e)
        { 
            // Refreshes device info before the venting check, which reads it.
            stateManager.Value.SetDeviceInfo(clfsManager.Value.GetDeviceInfo(fittingSupport.Value.SessionId));
            UpdateStatusVerifitLinkVentingAutoselectionDialogs();
        }

        private void ClearSidesToApply()
        {
            stateManager.Value.SetSidesToApply(Array.Empty<StrictSide>());
        }

        private void LogVerifitStepChanged()
        {
            // Step 2 changes are not logged, and neither is a panel without a name.
            if (SelectedPanel?.Name != null && SelectedPanel.Name != VerifitStep2View)
            {
                usageLogging.Value.LogVerifitStepChanged(SelectedPanel.Name);
            }
        }

        private void UpdateStatusOfDisclaimerAPTP()
        {
            // Shown at most once per view model instance. The flag is set before the command
            // executes, so re-entrant calls return early.
            if (suppressAPTPDisclaimer)
            {
                return;
            }
            if(verifitConfigurator.Value.CurrentMode == MeasurementMethod.APTP)
            {
                suppressAPTPDisclaimer = true;  
                // The command id equals this method's name.
                GetCommand(nameof(UpdateStatusOfDisclaimerAPTP))!.Execute(null);
            }
        }

        private void UpdateStatusVerifitLinkVentingAutoselectionDialogs()
        {
            // Armed at start and on each switch to VC, and disarmed only after the dialog has been
            // shown.
            if (!shouldDisplayVentingDisclaimer)
            {
                return;
            }

            if (verifitConfigurator.Value.CurrentMode == MeasurementMethod.VC)
            {
                // Device info must already be stored, from a connected or configuration-changed
                // event. A VentingNotSupported result leaves the dialog armed for a later check.
                SupportedVentings supportedVentings = stateManager.Value.State.DeviceInfo!.SupportedVentings;
                if (supportedVentings != SupportedVentings.VentingNotSupported)
                {
                    GetCommand("UpdateStatusOfVerifitLinkVentingAutoselectionDialog")!.Execute(supportedVentings);
                    shouldDisplayVentingDisclaimer = false;
                }
            }
        }

        private IDisposable Sensor([System.Runtime.CompilerServices.CallerMemberName] string? callerName = null)
        {
            // CallerMemberName fills in the calling method's name, which is "Initialize" when
            // called from Initialize.
            return this.Log()
                .CreatePerformanceSensor(PerformanceSensorName, callerName);
        }

        private const string PerformanceSensorName = "VerifitViewModel";
        // Null when no logger was supplied to the constructor.
        public ILogging Logging => logging?.Value!;
        private readonly Lazy<ILogging<VerifitViewModel>>? logging;
        // Starts true, so configuration sending stays off until the first connected event leaves
        // simulation.
        private bool simulationMode = true;
        // Starts true, so the first connected event forces a configuration send.
        private bool verifitConfigurationRequired = true;
        // Source of the integer input levels merged with 65 in
        // SynchronizeSelectedInputLevelsWithPreferences.
        private readonly PreferencePath inputLevelsPath = new PreferencePath { Category = "MeasurementModules", Element = "AutoFitInputLevels" };
        private bool shouldDisplayVentingDisclaimer = true;
        // Null until TryCloseAsync runs. The disconnect and connection-lost handlers complete it
        // with ?. when present.
        private TaskCompletionSource<bool>? isDeferredClosingSuccessful;
        private bool suppressAPTPDisclaimer;

        // This order defines the steps: setup at index 0, step 2 at index 1 and step 3 at index 2.
        // IsFirstStep and IsLastStep check both index and name.
        private static readonly string[] desiredViews =
        {
            VerifitSetupView,
            VerifitStep2View,
            VerifitStep3View,
        };
    }
}
