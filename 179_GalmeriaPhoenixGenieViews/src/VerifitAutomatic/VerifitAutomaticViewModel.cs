/*
 * Drives the automatic Verifit measurement step. It builds left, right and both start and stop
 * commands plus a turbo check command, and starts a measurement through ClfsManager with the
 * selected input levels and sides. Two fields drive the command state: sideMeasurementStarted,
 * which is None while idle, and sidesMeasurementCanBeStarted, which is emptied at start, narrowed
 * to the running sides when the base reports the start, and refilled from
 * GetAvailableMeasurementSides when a measurement stops or completes. Before each start the
 * per-side gain-limited-to-feedback flags are saved and then reset, and a stop writes the saved
 * copy back. RefreshAllCommands dereferences every command property, so the commands must be built
 * by AddCommands before it runs.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using AdaptationManager = Galmeria.Phoenix.GenieViews.RemSettings.AdaptationManager; // the class (its Factory), not a namespace
using AntiFeedbackSystem = Galmeria.Phoenix.GenieViews.RemSettings.AntiFeedbackSystem; // the class (its Factory), not a namespace
// using Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // a class; aliased inside the namespace
using NoiseSuppressionTrimmer = Galmeria.Phoenix.GenieViews.RemSettings.NoiseSuppressionTrimmer; // the class (its Factory), not a namespace
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.VerifitAutomatic
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
    [Export(typeof(VerifitAutomaticViewModel))]
    public class VerifitAutomaticViewModel : VerifitMeasurementStepViewModelBase
    {
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IVerifitAutomaticCore> verifitAutomaticCore;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurationFlow;

        /// <summary>
        /// Set in Initialize from the "Verifit.IsMuteHiStopPending" condition and called with null
        /// by CanStopMeasurement, so Initialize must run before any stop command is evaluated.
        /// </summary>
        private Func<object, bool> isStopPendingDueToHiMuteCondition;
        /// <summary>
        /// None while idle; set by StartAutomaticMeasurement and reset to None on stop, completion
        /// and connection loss.
        /// </summary>
        private Side sideMeasurementStarted = Side.None;
        /// <summary>
        /// Sides whose start commands may be enabled; cleared at start so no second start can be
        /// issued while the measurement spins up.
        /// </summary>
        private List<StrictSide> sidesMeasurementCanBeStarted = new List<StrictSide>();
        /// <summary>
        /// Snapshot of the feedback-limit flags taken just before a start, which StopMeasurement
        /// restores.
        /// </summary>
        private Sideable<bool> previousFeedbackLimitWarning = new Sideable<bool>();

        [ImportingConstructor]
        public VerifitAutomaticViewModel(Lazy<IVerifitStateManager> stateManager,
            Lazy<ISortingService> sortingService,
            Lazy<IVerifitConfigurationFlow> verifitConfigurationFlow,
            Lazy<IConnectManager> connectionManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IVerifitAutomaticCore> verifitAutomaticCore,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
            AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
            FrequencyLowering.Factory frequencyLoweringFactory,
            AdaptationManager.Factory adaptationManagerFactory,
            Lazy<IMuteSupport> muteSupport,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager)
            : base(stateManager,
                sortingService,
                verifitConfigurationFlow,
                connectionManager,
                clfsManager,
                confirmationService,
                temporarySessionManager,
                viewModelSupport,
                selectionSupport,
                fittingSupport,
                verifitSupport,
                noiseSuppressionTrimmerFactory,
                antiFeedbackSystemFactory,
                frequencyLoweringFactory,
                adaptationManagerFactory,
                muteSupport,
                autoFitPreferenceManager)
        {
            this.stateManager = stateManager;
            this.verifitAutomaticCore = verifitAutomaticCore;
            this.verifitConfigurationFlow = verifitConfigurationFlow;
            // Gives the core this view model's StopMeasurement, so the core can trigger the same
            // stop path the stop commands use.
            this.verifitAutomaticCore.Value.StopMeasurement = StopMeasurement;
        }

        public HierarchicalUIData Instructions { get; private set; }
        public IUICommand StartMeasurementRight { get; private set; }
        public IUICommand StartMeasurementBoth { get; private set; }
        public IUICommand StartMeasurementLeft { get; private set; }
        public IUICommand StopMeasurementRight { get; private set; }
        public IUICommand StopMeasurementBoth { get; private set; }
        public IUICommand StopMeasurementLeft { get; private set; }
        
        public IUICommand TurboMode { get; private set; }
        public HierarchicalUIData ToolTip { get; private set; }
        /// <summary>
        /// Only written when UpdateVerifitCommands is on, and then holds the configuration flow's
        /// current mode as a string.
        /// </summary>
        public string MeasurementMethodKey { get => GetBackingValue<string>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Computed on every read, so callers raise PropertyChanged to refresh bindings. For
        /// example, with Left and Right to apply and only Right flagged as feedback-limited, it
        /// returns true; with no sides to apply, it returns false.
        /// </summary>
        public bool FeedbackLimitWarning
        {
            get
            {
                IVerifitState state = stateManager.Value.State;
                return state.SidesToApply.Any(s => state.SidesWithGainLimitedToFeedback.Value(s));
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The graphic depends on the device info and measurement method; it is set again in
            // OnActivate and whenever the device info changes.
            Instructions = new HierarchicalUIData
            {
                GraphicKey = VerifitSupport.Value.MeasurementGraphicKey(stateManager.Value.State.DeviceInfo, stateManager.Value.State.MeasurementMethod)
            };

            Instructions.Items.Add(new UIDataItem
            {
                Id = "Instructions.Verifit.Automatic.Pane1",
                LabelKey = "String.Verifit.Automatic.Instructions.Pane1"
            });

            Instructions.Items.Add(new UIDataItem
            {
                Id = "Instructions.Verifit.Automatic.Pane2",
                LabelKey = "String.Verifit.Automatic.Instructions.Pane2"
            });

            Instructions.Items.Add(new UIDataItem
            {
                Id = "Instructions.Verifit.Automatic.Pane3",
                LabelKey = "String.Verifit.Automatic.Instructions.Pane3"
            });

            ToolTip = new HierarchicalUIData();
            
            isStopPendingDueToHiMuteCondition = GetCondition("Verifit.IsMuteHiStopPending");

            if (IsFeatureEnabled(FeatureName.UpdateVerifitCommands))
                MeasurementMethodKey = verifitConfigurationFlow.Value.CurrentMode.ToString();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            AddAutomaticMeasurementCommands();
        }

        private void AddAutomaticMeasurementCommands()
        {
            // Each start command pairs an execute action, a can-execute check and an availability
            // check. The Both command can only run when both Left and Right are in the startable
            // list.
            StartMeasurementLeft = new UICommand(() => StartAutomaticMeasurement(Side.Left), () => CanStartMeasurement(StrictSide.Left),
                () => IsStartMeasurementAvailable(Side.Left))
            {
                Id = "Start.VerifitAutomatic.Left", LabelKey = "String.Verifit.Start.Automatic.Left.Label"
            };

            StartMeasurementRight = new UICommand(() => StartAutomaticMeasurement(Side.Right), () => CanStartMeasurement(StrictSide.Right),
                () => IsStartMeasurementAvailable(Side.Right))
            {
                Id = "Start.VerifitAutomatic.Right", LabelKey = "String.Verifit.Start.Automatic.Right.Label"
            };

            StartMeasurementBoth = new UICommand(() => StartAutomaticMeasurement(Side.Both), () => CanStartMeasurement(StrictSide.Left, StrictSide.Right),
                () => IsStartMeasurementAvailable(Side.Both))
            {
                Id = "Start.VerifitAutomatic.Both", LabelKey = "String.Verifit.Start.Automatic.Both.Label"
            };

            // All three stop commands share StopMeasurement and CanStopMeasurement; only their
            // availability differs, so only the stop for the side that is running is offered.
            StopMeasurementLeft = new UICommand(StopMeasurement, CanStopMeasurement, () => IsStopMeasurementAvailable(Side.Left))
            {
                Id = "Stop.VerifitAutomatic.Left", LabelKey = "String.Verifit.Stop.Automatic.Left.Label"
            };

            StopMeasurementRight = new UICommand(StopMeasurement, CanStopMeasurement, () => IsStopMeasurementAvailable(Side.Right))
            {
                Id = "Stop.VerifitAutomatic.Right", LabelKey = "String.Verifit.Stop.Automatic.Right.Label"
            };

            StopMeasurementBoth = new UICommand(StopMeasurement, CanStopMeasurement, () => IsStopMeasurementAvailable(Side.Both))
            {
                Id = "Stop.VerifitAutomatic.Both", LabelKey = "String.Verifit.Stop.Automatic.Both.Label"
            };

            // Executing it does nothing; it serves only as a check state that
            // StartAutomaticMeasurement reads.
            TurboMode = new UICommand(
                () => {},
                CanExecuteTurboMode,
                IsTurboModeAvailable)
            {
                Id = "VerifitAutomatic.TurboMode",
                Label = "Turbo",
                IsChecked = false
            };
        }

        protected override void SubscribeToEvents()
        {
            // While inactive nothing is subscribed, including the base subscriptions.
            if (!IsActive)
                return;

            base.SubscribeToEvents();
            SubscribeToEvent<AutoFitGainAdjustmentWarningOccurredEvent>(OnGainAdjustmentWarningOccurred);
            SubscribeToEvent<FeedbackLimitWarningEvent>(OnFeedbackLimitWarning);
            SubscribeToEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            // Unsubscribing runs whether or not the step is active.
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<AutoFitGainAdjustmentWarningOccurredEvent>(OnGainAdjustmentWarningOccurred);
            UnsubscribeFromEvent<FeedbackLimitWarningEvent>(OnFeedbackLimitWarning);
            UnsubscribeFromEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            if (IsFeatureEnabled(FeatureName.UpdateVerifitCommands))
                MeasurementMethodKey = verifitConfigurationFlow.Value.CurrentMode.ToString();
            // Recomputed on each activation because the available sides may have changed while the
            // step was away.
            sidesMeasurementCanBeStarted = GetAvailableMeasurementSides().ToList();
            UpdateMeasurementLevels();
            RefreshAllCommands();
            
            // Records that the manual tab is not the one selected.
            autoFitPreferenceManager.Value.SetIsManualTabSelected(false);

            // Clearing before AddRange keeps repeated activations from piling up duplicate
            // RemFeatures entries.
            ToolTip.Items.Clear();
            ToolTip.Items.AddRange(RemFeatures);
            Instructions.GraphicKey = VerifitSupport.Value.MeasurementGraphicKey(stateManager.Value.State.DeviceInfo, stateManager.Value.State.MeasurementMethod);
            RaisePropertyChanged(nameof(FeedbackLimitWarning), nameof(OnActivate));
        }

        private void StartAutomaticMeasurement(Side side)
        {
            // Recording the side and emptying the startable list before the session starts makes
            // CanStartMeasurement false for every start command at the next refresh.
            sideMeasurementStarted = side;
            sidesMeasurementCanBeStarted.Clear();
            StrictSide[] sides = side.ToStrictSides();

            StartMeasurementSession();
            // Clone copies Left and Right into a new Sideable before the reset below, so the
            // snapshot is a separate object from the state's flags.
            previousFeedbackLimitWarning = Clone(stateManager.Value.State.SidesWithGainLimitedToFeedback);
            // Clears the feedback-limit flags for the sides about to be measured, so the warning
            // reflects only this run.
            stateManager.Value.ResetGainLimitedToFeedback(side);
            RaisePropertyChanged(nameof(FeedbackLimitWarning), nameof(StartAutomaticMeasurement));

            ClfsManager.Value.StartMeasurement(FittingSupport.Value.SessionId, new MeasurementConfiguration
            {
                Sides = sides,
                InputLevels = SelectedLevels.ToArray(),
                MeasurementType = MeasurementType.Automatic,
                TurboMode = IsFeatureEnabled(FeatureName.VerifitTurbo) && TurboMode.IsChecked
            });

            RefreshAllCommands();
        }

        private bool CanStartMeasurement(params StrictSide[] sides)
        {
            // Any running measurement disables every start command.
            if (sideMeasurementStarted != Side.None)
                return false;
            // Every requested side must be startable; for example, Left and Right with only Left
            // in the list gives false.
            return sides.All(sidesMeasurementCanBeStarted.Contains);
        }

        private bool IsStartMeasurementAvailable(Side side)
        {
            bool canRunBothWasAvailable = true;

            // Both additionally depends on the device and measurement method supporting a
            // two-sided run; single sides skip this check.
            if (side == Side.Both)
                canRunBothWasAvailable = VerifitSupport.Value.CanRunBothMeasurement(stateManager.Value.State.DeviceInfo, stateManager.Value.State.MeasurementMethod);

            // The start for the side that is already running is hidden, and its matching stop is
            // shown instead.
            return canRunBothWasAvailable && IsStartStopAvailable(side) && !(sideMeasurementStarted == side);
        }

        private void StopMeasurement()
        {
            // Setting StopPending first makes CanStopMeasurement false at once, so the stop
            // commands stay disabled until HandleButtons or a lost connection clears it.
            StopPending = true;
            ClfsManager.Value.StopMeasurement(FittingSupport.Value.SessionId);
            
            // The snapshot is written back for both sides even when only one side was measured.
            stateManager.Value.SetSidesWithGainLimitedToFeedback(previousFeedbackLimitWarning, Side.Both); // both flags put back
            RaisePropertyChanged(nameof(FeedbackLimitWarning), nameof(StopMeasurement));
            RefreshAllCommands();
        }

        // As the manual step's CanStopManualMeasurement: a running side, no pending stop (StopPending, or the one the hearing
        // instrument's mute condition keeps), and the device allows stopping
        private bool CanStopMeasurement()
        {
            return sideMeasurementStarted != Side.None && !StopPending && MeasurementCanBeStopped && !isStopPendingDueToHiMuteCondition(null);
        }

        private bool IsStopMeasurementAvailable(Side side)
        {
            // Available only for the side that is actually running, as passed to
            // StartAutomaticMeasurement.
            return IsStartStopAvailable(side) && sideMeasurementStarted == side;
        }

        private bool CanExecuteTurboMode()
        {
            // Turbo needs more than one selected input level; a single level leaves it disabled.
            return SelectedLevels.Count() > 1;
        }

        private bool IsTurboModeAvailable()
        {
            return IsFeatureEnabled(FeatureName.VerifitTurbo);
        }

        private void OnVerifitDeviceInfoChanged(VerifitDeviceInfoChangedEvent e)
        {
            Instructions.GraphicKey = VerifitSupport.Value.MeasurementGraphicKey(e.NewDeviceInfo, stateManager.Value.State.MeasurementMethod);
        }

        private void OnFeedbackLimitWarning(FeedbackLimitWarningEvent e)
        {
            // The core decides what the warning means for the running side and calls back, which
            // raises the change so the warning display rereads FeedbackLimitWarning.
            verifitAutomaticCore.Value.OnFeedbackLimitWarning(e, sideMeasurementStarted, () =>
            {
                RaisePropertyChanged(nameof(FeedbackLimitWarning), nameof(OnFeedbackLimitWarning));
            });
        }

        private void OnGainAdjustmentWarningOccurred(AutoFitGainAdjustmentWarningOccurredEvent e)
        {
            Severity severity = Severity.Warning; // the gain-adjustment warning (IVerifitAutomaticCore's default severity for it)
            verifitAutomaticCore.Value.OnGainAdjustmentWarningOccurred(e, severity);
        }

        private static Sideable<bool> Clone(Sideable<bool> input)
        {
            // Only Left and Right are copied into the new instance.
            return new Sideable<bool>
            {
                Left = input.Left,
                Right = input.Right
            };
        }

        #region Overrides

        protected override MeasurementType MeasurementType { get; } = MeasurementType.Automatic;

        protected override void OnMeasurementStarted()
        {
            base.OnMeasurementStarted();

            // Only acts when this step recorded a start; it then narrows the startable list to the
            // running sides.
            if (sideMeasurementStarted != Side.None)
            {
                sidesMeasurementCanBeStarted = sideMeasurementStarted.ToStrictSides().ToList();
                RefreshAllCommands();
            }
        }

        protected override void OnMeasurementStopped()
        {
            // Clearing the side before HandleButtons lets the refreshed commands see the idle
            // state.
            sideMeasurementStarted = Side.None;
            HandleButtons();
        }

        protected override void OnMeasurementCompleted()
        {
            base.OnMeasurementCompleted();
            // Same reset as on stop, done after the base completion handling.
            sideMeasurementStarted = Side.None;
            HandleButtons();
        }

        protected override void OnConnectionLost()
        {
            base.OnConnectionLost();
            // Everything is cleared and the startable list is left empty, so no start is possible
            // until HandleButtons or OnActivate refills it.
            StopPending = false;
            sideMeasurementStarted = Side.None;
            sidesMeasurementCanBeStarted.Clear();
            RefreshAllCommands();
        }

        protected override void HandleButtons()
        {
            // Clears a pending stop and refills the startable sides, then refreshes every command
            // and the feedback warning.
            StopPending = false;
            sidesMeasurementCanBeStarted = GetAvailableMeasurementSides().ToList();
            RefreshAllCommands();
            RaisePropertyChanged(nameof(FeedbackLimitWarning), nameof(HandleButtons));
        }

        protected override void RefreshAllCommands()
        {
            // Base commands are refreshed first, then the six start and stop commands and
            // TurboMode.
            base.RefreshAllCommands();
            StartMeasurementLeft.Refresh();
            StartMeasurementRight.Refresh();
            StartMeasurementBoth.Refresh();
            StopMeasurementLeft.Refresh();
            StopMeasurementRight.Refresh();
            StopMeasurementBoth.Refresh();
            TurboMode.Refresh();
        }

        #endregion
    }
}
