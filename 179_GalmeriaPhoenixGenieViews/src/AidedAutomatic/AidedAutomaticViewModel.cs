/*
 * View model for the automatic aided measurement step: the measurement core it creates does the
 * measuring, and this class exposes Start and Stop commands for left, right and both sides that
 * delegate execution and enablement to that core. Initialize must run before activation, because
 * it creates the Instructions and ToolTip objects that OnActivate and CapabilityStatusChanged fill
 * without null checks. Each activation re-activates the core for the current fitting session,
 * reloads instructions and ticks one input level. The base class's measurement hooks then drive
 * the flow: they feed state back into the core, swap the instructions once a measurement finishes,
 * and refresh all commands after each state change. The six command properties must exist before
 * RefreshAllCommands runs, since it calls Refresh on each one unguarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit;
using Galmeria.Phoenix.GenieViews.RemSettings;

namespace Galmeria.Phoenix.GenieViews.AidedAutomatic
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
    [Export(typeof(AidedAutomaticViewModel))]
    public class AidedAutomaticViewModel : AutoFitAidedStepViewModelBase, IAutoFitCapabilityStatusChangedAware
    {
        /// <summary>
        /// Measurement engine that backs every command predicate and lifecycle hook here. The base
        /// class reaches it through the Core property.
        /// </summary>
        private AidedMeasurementCore core;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
        private readonly Lazy<IAutoFitInstructionProvider> autoFitInstructionSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;

        /// <summary>
        /// Set to true in OnMeasurementFinished and never cleared in this class, so later
        /// activations keep the after-measurement instructions instead of reloading the step
        /// instructions.
        /// </summary>
        private bool measurementFinished;

        [ImportingConstructor]
        public AidedAutomaticViewModel(
            Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<IAutoFitPreferenceManager> preferenceManager,
            Lazy<ISortingService> sortingService,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IAidedMesurementCoreFactory> coreFactory,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
            AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
            FrequencyLowering.Factory frequencyLoweringFactory,
            AdaptationManager.Factory adaptationManagerFactory,
            Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
            Lazy<IAutoFitInstructionProvider> autoFitInstructionSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration)
            : base(
                autoFitDataManager,
                preferenceManager,
                sortingService,
                temporarySessionManager,
                fittingSupport,
                selectionSupport,
                muteSupport,
                viewModelSupport,
                noiseSuppressionTrimmerFactory,
                antiFeedbackSystemFactory,
                frequencyLoweringFactory,
                adaptationManagerFactory,
                stepNumberResolver,
                AutoFitStep.Aided)
        {
            this.preferenceManager = preferenceManager;
            this.remProcedureProvider = remProcedureProvider;
            this.autoFitInstructionSupport = autoFitInstructionSupport;
            // The core runs in automatic gain mode and receives the base's StartMeasurementSession
            // as a delegate rather than opening a session itself.
            core = coreFactory.Value.Create(GainAdjustmentMode.Automatic, StartMeasurementSession);
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <summary>
        /// Holds the step's instruction items while measuring, and two post-measurement items once
        /// OnMeasurementFinished has run.
        /// </summary>
        public HierarchicalUIData Instructions { get; private set; }

        public UIDataItem TabHeader { get; private set; }

        /// <summary>
        /// Built in AddAutomaticMeasurementCommands. Each side has its own availability predicate,
        /// so the view can show only the buttons that fit the current instruments and measurement.
        /// </summary>
        public IUICommand StartAidedAutomaticRight { get; private set; }
        public IUICommand StartAidedAutomaticBoth { get; private set; }
        public IUICommand StartAidedAutomaticLeft { get; private set; }

        public IUICommand StopAidedAutomaticRight { get; private set; }
        public IUICommand StopAidedAutomaticBoth { get; private set; }
        public IUICommand StopAidedAutomaticLeft { get; private set; }

        /// <summary>
        /// Emptied and refilled from RemFeatures on every activation.
        /// </summary>
        public HierarchicalUIData ToolTip { get; private set; }

        protected override AidedMeasurementCore Core
        {
            get { return core; }
        }

        /// <summary>
        /// The base combines this prefix into input-level command ids, which OnActivate then looks
        /// up through GetInputLevelCommandId.
        /// </summary>
        protected override string InputLevelCommandIdPrefix
        {
            get { return "AidedAutomatic"; }
        }

        private string ZentatraStringPrefix
        {
            // With next-edition features on, string keys get the "ZENTATRA." segment. With them off,
            // the prefix adds nothing.
            get { return IsFeatureEnabled(FeatureName.UseGenieNextEditionFeatures) ? "ZENTATRA." : string.Empty; }
        }

        /// <summary>
        /// The user's turbo choice. A measurement runs in turbo only if the EnableTurboModeAutoFit
        /// toggle is also on.
        /// </summary>
        public bool IsTurboModeEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize()
        {
            base.Initialize();
            CheckSelectedInputLevels();
            // The toggle is read when this runs. With it on, the key is
            // "String.ZENTATRA.AidedAutomatic.Tab.Header"; with it off, it is
            // "String.AidedAutomatic.Tab.Header".
            TabHeader = new UIDataItem
            {
                Id = "AidedAutomatic.Header",
                LabelKey = "String." + ZentatraStringPrefix + "AidedAutomatic.Tab.Header"
            };
            var measurementMethod = preferenceManager.Value.GetMeasurementMethod();
            // The graphic key ends with the string form of the stored measurement method, so each
            // method maps to its own instruction graphic.
            Instructions = new HierarchicalUIData
            {
                GraphicKey = "Autofit.Instructions.AidedAutomatic." + measurementMethod
            };
            ToolTip = new HierarchicalUIData();
        }

        /// <summary>
        /// Only the maximum SPL verification capability matters here. The method refreshes the
        /// instruction item whose Id equals the provider's max-SPL id. SingleOrDefault gives null
        /// when no item matches, so nothing happens then, but it throws if two items share that id.
        /// </summary>
        public void CapabilityStatusChanged(AutoFitCapabilityChangedEvent e)
        {
            if (e.Capability == AutoFitCapability.MaximumSplVerification)
            {
                Instructions.Items.SingleOrDefault(i => i.Id == autoFitInstructionSupport.Value.GetMaxSPLId())?.Refresh();
            }
        }

        /// <summary>
        /// The base commands come first, then the start and stop commands, then the input-level
        /// commands, which the base builds using InputLevelCommandIdPrefix.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            AddAutomaticMeasurementCommands();
            CreateInputLevelCommands();
        }

        /// <summary>
        /// Each start command asks the core whether it may start with the selected input levels.
        /// "Both" passes Left and Right as strict sides, so the core checks both ears. A start
        /// command is available only if that side has an instrument and the core offers it, and not
        /// while a measurement for that same side value is running.
        /// </summary>
        private void AddAutomaticMeasurementCommands()
        {
            StartAidedAutomaticLeft = new UICommand(
                () => StartAutomaticAidedMeasurement(Side.Left),
                () => CanStartAutomaticAidedMeasurement(SelectedInputLevels, StrictSide.Left),
                () => IsStartAutomaticAidedMeasurementAvailable(Side.Left))
            {
                Id = "Start.AidedAutomatic.Left",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedAutomatic.Left.Label"
            };

            StartAidedAutomaticRight = new UICommand(
                () => StartAutomaticAidedMeasurement(Side.Right),
                () => CanStartAutomaticAidedMeasurement(SelectedInputLevels, StrictSide.Right),
                () => IsStartAutomaticAidedMeasurementAvailable(Side.Right))
            {
                Id = "Start.AidedAutomatic.Right",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedAutomatic.Right.Label"
            };

            StartAidedAutomaticBoth = new UICommand(
                () => StartAutomaticAidedMeasurement(Side.Both),
                () => CanStartAutomaticAidedMeasurement(SelectedInputLevels, StrictSide.Left, StrictSide.Right),
                () => IsStartAutomaticAidedMeasurementAvailable(Side.Both))
            {
                Id = "Start.AidedAutomatic.Both",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedAutomatic.Both.Label"
            };

            // All three stop commands share one action and one can-execute check and differ only
            // in availability, which needs an exact side match. For example, after a measurement
            // starts for Both, SideWithMeasurementStarted is Both, so only StopAidedAutomaticBoth
            // is available and the Left and Right stop buttons stay hidden.
            StopAidedAutomaticLeft = new UICommand(
                StopAutomaticAidedMeasurement, CanStopAutomaticAidedMeasurement, () => IsStopAutomaticAidedMeasurementAvailable(Side.Left))
            {
                Id = "Stop.AidedAutomatic.Left",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedAutomatic.Left.Label"
            };

            StopAidedAutomaticRight = new UICommand(
                StopAutomaticAidedMeasurement, CanStopAutomaticAidedMeasurement, () => IsStopAutomaticAidedMeasurementAvailable(Side.Right))
            {
                Id = "Stop.AidedAutomatic.Right",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedAutomatic.Right.Label"
            };

            StopAidedAutomaticBoth = new UICommand(
                StopAutomaticAidedMeasurement, CanStopAutomaticAidedMeasurement, () => IsStopAutomaticAidedMeasurementAvailable(Side.Both))
            {
                Id = "Stop.AidedAutomatic.Both",
                LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedAutomatic.Both.Label"
            };
        }

        /// <summary>
        /// While the step is inactive nothing is subscribed, including the base subscriptions, so
        /// gain warnings reach this step only while it is active.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            if (IsActive)
            {
                base.SubscribeToEvents();
                SubscribeToEvent<AutoFitGainAdjustmentWarningOccurredEvent>(OnGainAdjustmentWarningOccurred);
            }
        }

        /// <summary>
        /// Unsubscribing runs whether or not the step is active, which also clears subscriptions
        /// made during an earlier active period.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<AutoFitGainAdjustmentWarningOccurredEvent>(OnGainAdjustmentWarningOccurred);
        }

        /// <summary>
        /// The core is activated for the session before the instructions and commands refresh,
        /// because the command predicates query the core.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            core.Activate(FittingSupport.Value.SessionId);
            if (measurementFinished == false)
            {
                Instructions.Items.Clear();
                // Instructions are reloaded only until a measurement finishes; afterwards the
                // post-measurement items set in OnMeasurementFinished stay in place.
                foreach (var instruction in autoFitInstructionSupport.Value.GetInstructions(AutoFitStep.Aided))
                {
                    Instructions.Items.Add(instruction);
                }
            }
            // Every activation ticks the input level 65 command. Single throws if no command, or
            // more than one, has that id.
            InputLevels.Single(x => x.Id == GetInputLevelCommandId(65)).IsChecked = true;
            RefreshAllCommands();
            // Records that the manual tab is not the selected one, then publishes a graph
            // selection change so listeners update.
            preferenceManager.Value.SetIsManualTabSelected(false);
            var selectionChangedEvent = new GraphSelectionChangedEvent();
            PublishEvent(selectionChangedEvent);

            ToolTip.Items.Clear();
            ToolTip.Items.AddRange(RemFeatures);
        }

        protected override bool? MuteInstrumentsOnStepActivation
        {
            get { return null; }
        }

        public override string HelpId
        {
            get
            {
                // The EsmLive REM procedure gets the speech-mapping help topic; every other
                // procedure gets the standard aided-automatic topic.
                return remProcedureProvider.Value.GetRemProcedure() != RemProcedure.EsmLive ?
                    "Help.46C_Fitting_REMAutoFit_3Aided_Automatic" :
                    "Help.65C_Fitting_REMAutoFit_Speechmapping_3Aided_Automatic";
            }
        }

        private void StartAutomaticAidedMeasurement(Galmeria.Phoenix.CommonUI.Support.Side side)
        {
            // Turbo needs both flags: with IsTurboModeEnabled true but the toggle off,
            // enableTurboMode is false.
            var enableTurboMode = IsTurboModeEnabled && featureTogglesConfiguration.Value.IsEnabled(FeatureName.EnableTurboModeAutoFit);
            core.StartAidedMeasurement(FittingSupport.Value.SessionId, side, SelectedInputLevels, enableTurboMode);
        }

        private bool CanStartAutomaticAidedMeasurement(IEnumerable<int> inputLevels, params StrictSide[] sides)
        {
            return core.CanStartAidedMeasurement(inputLevels, sides);
        }

        private bool IsStartAutomaticAidedMeasurementAvailable(Side side)
        {
            return HasInstrument(side) && core.SideWithMeasurementStarted != side && core.IsStartAidedMeasurementAvailable(side);
        }

        private void StopAutomaticAidedMeasurement()
        {
            core.StopAidedMeasurement(FittingSupport.Value.SessionId);
        }

        private bool CanStopAutomaticAidedMeasurement()
        {
            return core.CanStopAidedMeasurement();
        }

        private bool IsStopAutomaticAidedMeasurementAvailable(Side side)
        {
            return HasInstrument(side) && core.SideWithMeasurementStarted == side;
        }

        /// <summary>
        /// After the base runs, publishes a graph selection change and refreshes commands so the
        /// buttons reflect the starting measurement.
        /// </summary>
        protected override void OnMeasurementInitializing()
        {
            base.OnMeasurementInitializing();
            var selectionChangedEvent = new GraphSelectionChangedEvent();
            PublishEvent(selectionChangedEvent);
            RefreshAllCommands();
        }

        /// <summary>
        /// The core is told the measurement started for the current session before commands
        /// refresh, so Stop availability sees the new SideWithMeasurementStarted.
        /// </summary>
        protected override void OnMeasurementStarted()
        {
            base.OnMeasurementStarted();
            core.OnMeasurementStarted(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        /// <summary>
        /// HandleButtons resets the core to its defaults and refreshes the commands, then a graph
        /// selection change is published.
        /// </summary>
        protected override void OnMeasurementStopped()
        {
            HandleButtons();
            var selectionChangedEvent = new GraphSelectionChangedEvent();
            PublishEvent(selectionChangedEvent);
        }

        /// <summary>
        /// On a pinched-tube stop, the core drops the earlier measurements of the active fitting
        /// session.
        /// </summary>
        protected override void OnMeasurementStoppedOnPinchedTube()
        {
            core.RemovePreviousMeasurements(ActiveFittingSessionId);
        }

        /// <summary>
        /// Swaps the step instructions for two after-measurement items. The first has no LabelKey
        /// and gets its text from StepLabelResolver. The flag keeps later activations from
        /// restoring the step instructions.
        /// </summary>
        protected override void OnMeasurementFinished()
        {
            base.OnMeasurementFinished();
            measurementFinished = true;
            Instructions.Items.Clear();
            var instructionsAfter = new UIDataItem
            {
                Id = "AidedAutomatic.InstructionsAfter.Pane1.Format(Step)"
            };
            instructionsAfter.SetResourceLabelDelegate(StepLabelResolver);
            Instructions.Items.Add(instructionsAfter);
            Instructions.Items.Add(new UIDataItem
            {
                Id = "AidedAutomatic.InstructionsAfter.Pane2",
                LabelKey = "String.AutoFit.AidedAutomatic.InstructionsAfter.Pane2"
            });
            HandleButtons();
        }

        /// <summary>
        /// After the connection is lost, the core blocks all measurements and the commands refresh
        /// so start buttons reflect that.
        /// </summary>
        protected override void OnConnectionLost()
        {
            base.OnConnectionLost();
            core.PreventAnyMeasurements();
            RefreshAllCommands();
        }

        /// <summary>
        /// Returns the core to its defaults for the current session, then refreshes every command
        /// so button states match the reset core.
        /// </summary>
        protected override void HandleButtons()
        {
            core.RestoreToDefaults(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        /// <summary>
        /// Every gain adjustment warning is shown at Information severity, whatever the event
        /// carries.
        /// </summary>
        private void OnGainAdjustmentWarningOccurred(AutoFitGainAdjustmentWarningOccurredEvent e)
        {
            core.ShowGainAdjustmentWarning(e, Severity.Information);
            RefreshAllCommands();
        }

        /// <summary>
        /// Fills the localized template with the step number of MeasureRerecording; for example, if
        /// that step is 4, the template's {0} becomes 4. It is passed as a delegate rather than a
        /// fixed string.
        /// </summary>
        private string StepLabelResolver()
        {
            var stepNumber = StepNumberResolver.Value.GetStepNumber(AutoFitStep.MeasureRerecording);
            return string.Format(GetLocalizedString("String.AutoFit.AidedAutomatic.InstructionsAfter.Pane1.Format(Step)"), stepNumber);
        }

        /// <summary>
        /// Base commands refresh first, then all six start and stop commands, which must already
        /// exist.
        /// </summary>
        protected override void RefreshAllCommands()
        {
            base.RefreshAllCommands();
            StartAidedAutomaticLeft.Refresh();
            StartAidedAutomaticRight.Refresh();
            StartAidedAutomaticBoth.Refresh();
            StopAidedAutomaticLeft.Refresh();
            StopAidedAutomaticRight.Refresh();
            StopAidedAutomaticBoth.Refresh();
        }
    }
}
