/*
 * Drives the probe-tube placement panel for a real-ear AutoFit measurement: it loads the
 * keep-minimized preference and instruction texts, asks the AutoFit manager to initialize, start,
 * stop and close the probe guide, and forwards bus events to AutoFitProbeGuideStateHelper. The
 * isReady flag is set by the ready event and cleared by connection loss, closing and collapsing
 * the panel, while isExpanded tracks the expander. Together with the cached start-capable and
 * calibrated sides, these fields decide whether the Start and Stop commands are enabled. Most
 * event handlers end in HandleButtons, which re-reads the start-capable sides from the manager and
 * refreshes all four commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
// using Galmeria.Phoenix.FittingAssistantSupport;
// using Galmeria.Phoenix.Navigation;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Each import is created with IsSingleton = false.
    /// </summary>
    [Export(typeof(AutoFitProbeGuideViewModel), IsSingleton = false)]
    public class AutoFitProbeGuideViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Taken from viewModelSupport in the constructor and used by GetInstructions to turn
        /// resource keys into instruction texts.
        /// </summary>
        protected readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        private readonly Lazy<IAutoFitModuleResolver> moduleResolver;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;

        /// <summary>
        /// Stays false while Initialize loads the stored preference, so that loading it into
        /// KeepMinimized does not write it straight back.
        /// </summary>
        private bool allowUpdatingKeepMinimizedPreference;
        /// <summary>
        /// Starts empty, so neither Start command can execute until HandleButtons has asked the
        /// manager.
        /// </summary>
        private StrictSide[] sidesWhereMeasurementCanBeStarted = Array.Empty<StrictSide>();
        /// <summary>
        /// Filled by UpdateCalibratedSides; a side missing here cannot be started even if the
        /// manager allows it.
        /// </summary>
        private StrictSide[] calibratedSides = Array.Empty<StrictSide>();

        /// <summary>
        /// Mirrors the last expander event, so a reconnect re-initializes the guide only while the
        /// panel is open.
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// True only between a ready event and the next connection loss, close or collapse; every
        /// Start needs it.
        /// </summary>
        private bool isReady;

        [ImportingConstructor]
        public AutoFitProbeGuideViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IAutoFitModuleResolver> moduleResolver,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
            Lazy<IAutoFitUsageLogging> usageLogging)
            : base(viewModelSupport)
        {
            phoenixStringResolver = viewModelSupport.StringResolver;

            this.autoFitManager = autoFitManager;
            this.autoFitPreferenceManager = autoFitPreferenceManager;
            this.moduleResolver = moduleResolver;
            this.selectionSupport = selectionSupport;
            this.knowConnectedSides = knowConnectedSides;
            this.remProcedureProvider = remProcedureProvider;

            // The state helper gets the usage logging dependency, and all display state changes
            // below go through it.
            StateHelper = new AutoFitProbeGuideStateHelper(usageLogging, viewModelSupport);
        }

        /// <summary>
        /// Recomputed on every read, so the help topic follows the REM procedure in force at that
        /// moment.
        /// </summary>
        public override string HelpId => remProcedureProvider.Value.GetRemProcedure() == RemProcedure.Speechmapping ? "Help.65B_Fitting_REMAutoFit_Speechmapping_2Unaided_ProbeTubePlacement" : "Help.46B_Fitting_REMAutoFit_2Unaided_InsertionGain_ProbeTubePlacement";

        public AutoFitProbeGuideStateHelper StateHelper
        {
            get => GetBackingValue<AutoFitProbeGuideStateHelper>();
            private set => SetBackingValue(value);
        }
        public ObservableCollection<string> Instructions
        {
            get => GetBackingValue<ObservableCollection<string>>();
            private set => SetBackingValue(value);
        }

        public IUICommand HelpCommand { get; set; }
        public UICommand StartLeft { get; private set; }
        public UICommand StartRight { get; private set; }
        public UICommand StopLeft { get; private set; }
        public UICommand StopRight { get; private set; }

        /// <summary>
        /// Virtual so a subclass can change the button labels; it is read only once, when
        /// AddCommands builds the commands.
        /// </summary>
        protected virtual string StartCommandLabelKey => "String.AutoFit.ProbeGuide.Button.Start";
        protected virtual string StopCommandLabelKey => "String.AutoFit.ProbeGuide.Button.Stop";

        public double ProbeGuideMinDistance
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        public double ProbeGuideMaxDistance
        {
            get => GetBackingValue<double>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Only a change reported by SetBackingValue, made after Initialize has finished, is saved
        /// as the user's preference.
        /// </summary>
        public bool KeepMinimized
        {
            get => GetBackingValue<bool>();
            set
            {
                bool hasChanged = SetBackingValue(value);
                if (allowUpdatingKeepMinimizedPreference && hasChanged)
                {
                    autoFitPreferenceManager.Value.SetKeepMinimizedProbeGuide(value);
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // The flag is toggled around the assignment so the value read from the preference
            // manager is not saved again.
            allowUpdatingKeepMinimizedPreference = false;
            KeepMinimized = autoFitPreferenceManager.Value.GetKeepMinimizedProbeGuide();
            allowUpdatingKeepMinimizedPreference = true;

            Instructions = GetInstructions();

            // The available sides are passed as a snapshot array; later changes reach the helper
            // only through events.
            var availableSides = selectionSupport.Value.AvailableSides.ToArray();

            StateHelper.OnInitialize(availableSides, UpdateCalibratedSides());
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // This is a plain .NET event rather than a bus event, so it has its own removal in
            // UnsubscribeFromEvents.
            moduleResolver.Value.SimulationModeRequested += OnSimulationModeRequested;
            SubscribeToEvent<AutoFitProbeGuideStaleDataEvent>(OnAutoFitProbeGuideStaleData);
            SubscribeToEvent<AutoFitProbeGuideReadyEvent>(OnAutoFitProbeGuideReady);
            SubscribeToEvent<AutoFitProbeGuideStatusEvent>(OnAutoFitProbeGuideStatus);
            SubscribeToEvent<AutoFitProbeGuideValueEvent>(OnAutoFitProbeGuideValue);
            SubscribeToEvent<AutoFitProbeGuideClosedEvent>(OnAutoFitProbeGuideClosed);
            SubscribeToEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
            SubscribeToEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost);
            SubscribeToEvent<AutoFitProbeGuideExpanderStateChangedEvent>(OnAutoFitProbeGuideExpanderStateChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<AutoFitErrorOccurredEvent>(OnAutoFitErrorOccurred);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<AutoFitProbeGuideStaleDataEvent>(OnAutoFitProbeGuideStaleData);
            UnsubscribeFromEvent<AutoFitProbeGuideReadyEvent>(OnAutoFitProbeGuideReady);
            UnsubscribeFromEvent<AutoFitProbeGuideStatusEvent>(OnAutoFitProbeGuideStatus);
            UnsubscribeFromEvent<AutoFitProbeGuideValueEvent>(OnAutoFitProbeGuideValue);
            UnsubscribeFromEvent<AutoFitProbeGuideClosedEvent>(OnAutoFitProbeGuideClosed);
            UnsubscribeFromEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
            UnsubscribeFromEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost);
            UnsubscribeFromEvent<AutoFitProbeGuideExpanderStateChangedEvent>(OnAutoFitProbeGuideExpanderStateChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<AutoFitErrorOccurredEvent>(OnAutoFitErrorOccurred);
            moduleResolver.Value.SimulationModeRequested -= OnSimulationModeRequested;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Each command gets three delegates: execute, can-execute and a third availability
            // check. For a side in AvailableSides, exactly one of its Start and Stop commands is
            // available at a time, because Start needs the side not to be measured and Stop needs
            // it to be measured.
            StartRight = new UICommand(
                () => ExecuteStart(StrictSide.Right),
                () => CanExecuteStart(StrictSide.Right),
                () => IsStartAvailable(StrictSide.Right))
            {
                Id = nameof(StartRight),
                LabelKey = StartCommandLabelKey,
            };
            StartLeft = new UICommand(
                () => ExecuteStart(StrictSide.Left),
                () => CanExecuteStart(StrictSide.Left),
                () => IsStartAvailable(StrictSide.Left))
            {
                Id = nameof(StartLeft),
                LabelKey = StartCommandLabelKey,
            };

            // Both Stop commands call the same ExecuteStop, which stops the session's measurement
            // without naming a side.
            StopLeft = new UICommand(
                ExecuteStop,
                CanExecuteStop,
                () => IsStopAvailable(StrictSide.Left))
            {
                Id = "Stop",
                LabelKey = StopCommandLabelKey,
            };

            StopRight = new UICommand(
                ExecuteStop,
                CanExecuteStop,
                () => IsStopAvailable(StrictSide.Right))
            {
                Id = "Stop",
                LabelKey = StopCommandLabelKey,
            };
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Closes the probe guide whenever the view closes, whether or not isReady is set.
            autoFitManager.Value.CloseProbeGuide(ActiveFittingSessionId);
        }

        private void ExecuteStart(StrictSide side)
        {
            autoFitManager.Value.StartProbeGuideMeasurement(ActiveFittingSessionId, side);
        }

        /// <summary>
        /// Example: ready, manager allows {Left}, calibrated {Left, Right}, nothing measuring:
        /// StartLeft can execute and StartRight cannot; once any side is measuring, neither Start
        /// can execute.
        /// </summary>
        private bool CanExecuteStart(StrictSide side)
        {
            return isReady
                && sidesWhereMeasurementCanBeStarted.Contains(side)
                && calibratedSides.Contains(side)
                && !StateHelper.SideBeingMeasured.HasValue;
        }

        private bool IsStartAvailable(StrictSide side)
        {
            return StateHelper.SideBeingMeasured != side
                   && selectionSupport.Value.AvailableSides.Contains(side);
        }

        private void ExecuteStop()
        {
            autoFitManager.Value.StopProbeGuideMeasurement(ActiveFittingSessionId);
        }

        private bool CanExecuteStop()
        {
            return StateHelper.SideBeingMeasured.HasValue;
        }

        private bool IsStopAvailable(StrictSide side)
        {
            return StateHelper.SideBeingMeasured == side;
        }

        private void RefreshCommands()
        {
            StartLeft.Refresh();
            StartRight.Refresh();
            StopLeft.Refresh();
            StopRight.Refresh();
        }

        /// <summary>
        /// Stale data only matters during a measurement; lag is reported to the helper only then.
        /// </summary>
        private void OnAutoFitProbeGuideStaleData(AutoFitProbeGuideStaleDataEvent e)
        {
            if (!StateHelper.SideBeingMeasured.HasValue)
            {
                return;
            }

            StateHelper.OnLagDetected();
        }

        /// <summary>
        /// Neither this handler nor the status and value handlers check the fitting session id,
        /// unlike the connection, close, side and error handlers.
        /// </summary>
        private void OnAutoFitProbeGuideReady(AutoFitProbeGuideReadyEvent e)
        {
            isReady = true;

            // Calibration is read again here, so sides calibrated since Initialize become
            // startable.
            StateHelper.OnActivate(knowConnectedSides.Value.ConnectedSides, UpdateCalibratedSides(), e.ProperPlacementThreshold);

            HandleButtons();
        }

        private void OnAutoFitProbeGuideStatus(AutoFitProbeGuideStatusEvent e)
        {
            // A measuring status must carry a side, since Side.Value is read without a check.
            if (e.IsMeasuring)
            {
                StateHelper.OnStartedMeasurement(e.Side.Value);
            }
            else
            {
                StateHelper.OnStoppedMeasurement(e.IsFaulted);
            }

            HandleButtons();
        }

        private void OnAutoFitConnectionLost(AutoFitConnectionLostEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            isReady = false;

            StateHelper.OnRemStateChanged(ProbeGuideRemState.ConnectionLost);

            HandleButtons();
        }

        private void OnAutoFitRemConnected(AutoFitConnectedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // After a reconnect the guide is initialized again only if the panel is open and no
            // ready event has arrived yet; otherwise only the state changes.
            if (!isReady && isExpanded)
            {
                autoFitManager.Value.InitializeProbeGuide(ActiveFittingSessionId);
            }

            StateHelper.OnRemStateChanged(ProbeGuideRemState.Connected);

            HandleButtons();
        }

        private void OnAutoFitProbeGuideExpanderStateChanged(AutoFitProbeGuideExpanderStateChangedEvent e)
        {
            isExpanded = e.IsExpanded;
            // Opening asks the manager to initialize the guide; isReady is set later by the ready
            // event, not here.
            if (e.IsExpanded)
            {
                StateHelper.OnProbeGuideOpen();

                if (!isReady)
                {
                    autoFitManager.Value.InitializeProbeGuide(ActiveFittingSessionId);
                }

                HandleButtons();
            }
            else
            {
                // Collapsing closes the guide only if it was ready, and the buttons are not
                // refreshed on this branch.
                if (isReady)
                {
                    autoFitManager.Value.CloseProbeGuide(ActiveFittingSessionId);
                    isReady = false;
                }
            }
        }

        /// <summary>
        /// Switching to simulation is shown to the user as a lost REM connection.
        /// </summary>
        private void OnSimulationModeRequested(object sender, EventArgs e)
        {
            StateHelper.OnRemStateChanged(ProbeGuideRemState.ConnectionLost);
            HandleButtons();
        }

        /// <summary>
        /// Distance samples go straight to the helper without refreshing the commands.
        /// </summary>
        private void OnAutoFitProbeGuideValue(AutoFitProbeGuideValueEvent e)
        {
            StateHelper.OnValueReceived(e.Distance, e.IsPlacementCorrect);
        }

        private void OnAutoFitProbeGuideClosed(AutoFitProbeGuideClosedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            isReady = false;

            StateHelper.OnDeactivate();

            HandleButtons();
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // The helper gets isReady so it can react to hearing-instrument connection changes
            // according to whether the guide is active.
            StateHelper.OnHiConnectionChanged(e, isReady);

            HandleButtons();
        }

        private void OnAutoFitErrorOccurred(AutoFitErrorOccurredEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            StateHelper.OnRemError();

            HandleButtons();
        }

        /// <summary>
        /// The start-capable sides must be re-read before the refresh, because CanExecuteStart
        /// checks the cached array.
        /// </summary>
        private void HandleButtons()
        {
            sidesWhereMeasurementCanBeStarted = autoFitManager.Value.CanStartProbeGuideMeasurement(ActiveFittingSessionId);
            RefreshCommands();
        }

        private StrictSide[] UpdateCalibratedSides()
        {
            // The manager result is filtered to the sides whose flag is true; a null result gives
            // an empty array. The field is updated as a side effect, and the same array is
            // returned.
            calibratedSides = autoFitManager.Value.IsCalibrationAcquired(ActiveFittingSessionId)
                              ?.SidesWhere(x => x)
                              .ToArray()
                           ?? Array.Empty<StrictSide>();
            return calibratedSides;
        }

        protected virtual ObservableCollection<string> GetInstructions()
        {
            // Builds six texts from the keys Point1 to Point6; i runs 0..5 and is shifted by one.
            // Subclasses can override this to supply other instructions.
            return new ObservableCollection<string>(Enumerable.Range(0, 6).Select(i => phoenixStringResolver.Value.GetString($"String.AutoFit.ProbeGuide.Instruction.Point{i + 1}")));
        }
    }
}
