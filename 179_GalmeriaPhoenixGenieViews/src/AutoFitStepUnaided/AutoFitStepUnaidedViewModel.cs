/*
 * Drives the unaided REM measurement step of AutoFit. It builds six start/stop commands for the
 * left, right and both sides, and calls the AutoFit manager to start or stop a measurement for the
 * active session. Three fields decide which commands are enabled or shown:
 * sideWithMeasurementStarted, sidesWhereMeasurementCanBeStarted and stopPending. A start fills
 * them, the measurement-started hook narrows them, and HandleButtons (after stop or finish) or
 * OnConnectionLost resets them. The probe guide's expanded state also gates the start commands,
 * and OnActivate decides whether to expand the guide from its capability and a preference.
 * Initialize must run first, because it builds the header and instructions that later hooks fill
 * or replace.
 */
namespace Galmeria.Phoenix.GenieViews.AutoFitStepUnaided
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
#pragma warning disable SA1200
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.MVVM;
    using Galmeria.Phoenix.CommonUI.Shell;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;
    using Galmeria.Phoenix.GenieViews.AutoFit;
    using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit;
    // using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit.ProbeGuide;
    using Galmeria.Phoenix.GenieViews.ExternalMeasurement.AutoFit.ProbeGuide;

    /// <summary>
    /// ViewModel of the StepAidedUnaided View.
    /// </summary>
    [Export(typeof(AutoFitStepUnaidedViewModel), IsSingleton = false)]
    public partial class AutoFitStepUnaidedViewModel : AutoFitAidedUnaidedStepViewModelBase, IAutoFitUnaidedStepConfigurable, IAutoFitCapabilityStatusChangedAware
    {
        /// <summary>
        /// Read lazily through .Value on each use: for the probe guide capability, for the
        /// startable sides and for starting and stopping measurements.
        /// </summary>
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;

        private readonly Lazy<IViewModelConfigurator<IAutoFitUnaidedStepConfigurable>> configurator;
        /// <summary>
        /// (Side)(-1) marks "no measurement started". CanStartMeasurement refuses every start while
        /// the value differs from it, and HandleButtons and OnConnectionLost put it back.
        /// </summary>
        private Side sideWithMeasurementStarted = (Side)(-1);
        /// <summary>
        /// Sides the manager currently allows a start on. It is re-queried in OnActivate and
        /// HandleButtons, cleared on start and on connection loss, and narrowed to the started
        /// sides in OnMeasurementStarted.
        /// </summary>
        private List<StrictSide> sidesWhereMeasurementCanBeStarted = new List<StrictSide>();

        private readonly Lazy<ICommandCatalog> commandCatalog;
        /// <summary>
        /// Set by StopMeasurement. Cleared only by HandleButtons and OnConnectionLost, so a second
        /// stop cannot be issued before the measurement reports back.
        /// </summary>
        private bool stopPending;
        /// <summary>
        /// Adds "ZENTATRA." to resource keys when the ZENTATRA front end is enabled, e.g.
        /// "String.ZENTATRA.AutoFit.Start.UnaidedMeasure.Left.Label"; otherwise the key is unchanged.
        /// </summary>
        private string ZentatraStringPrefix => IsFeatureEnabled(FeatureName.ZENTATRAFrontEnd) ? "ZENTATRA." : string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoFitStepUnaidedViewModel"/> class.
        /// </summary>
        /// <param name="autoFitDataManager">The paracalc data manager.</param>
        /// <param name="autoFitManager">The paracalc manager.</param>
        /// <param name="temporarySessionManager">The temporary session manager.</param>
        /// <param name="fittingSupport">The Fitting Support.</param>
        /// <param name="selectionSupport">The Selection Support.</param>
        /// <param name="muteSupport">The Mute Support.</param>
        /// <param name="remProcedureProvider">Provider interface returning the prefered REM procedure.</param>
        /// <param name="viewModelSupport">ViewModel Support.</param>
        /// <param name="configurator">Configurator.</param>
        /// <param name="stepNumberResolver">Step number resolver.</param>
        /// <param name="preferenceManager">AutoFit preferences.</param>
        [ImportingConstructor]
        public AutoFitStepUnaidedViewModel(
            Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IMuteSupport> muteSupport,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
            IViewModelSupport viewModelSupport,
            Lazy<IViewModelConfigurator<IAutoFitUnaidedStepConfigurable>> configurator,
            Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
            Lazy<IAutoFitPreferenceManager> preferenceManager)
            : base(autoFitDataManager, temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, AutoFitStep.Unaided)
        {
            this.autoFitManager = autoFitManager;
            this.configurator = configurator;
            this.remProcedureProvider = remProcedureProvider;
            this.preferenceManager = preferenceManager;
            // Taken from viewModelSupport at construction and used only in CleanupAfterClosing to
            // close the floating graphs.
            this.commandCatalog = viewModelSupport.CommandCatalog;
            // Created here rather than on activation, because CanStartMeasurement and OnActivate
            // read its CurrentValue and IsNextValueStored.
            this.IsProbeGuideExpandedHolder = new AnimatedPropertyStateHolder<bool>();
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public UICollection<Message> MessageLines { get; } = new UICollection<Message>();

        /// <summary>
        /// Gets the graph title key.
        /// </summary>
        public string GraphTitleKey { get; } = "String.AutoFit.StepUnaided.GraphTitle";

        /// <summary>
        /// Gets or sets the left graph name.
        /// </summary>
        public override GraphName LeftGraphName { get; set; } = new AutoFitGraphName(AutoFitStep.Unaided, StrictSide.Left);

        /// <summary>
        /// Gets or sets the right graph name.
        /// </summary>
        public override GraphName RightGraphName { get; set; } = new AutoFitGraphName(AutoFitStep.Unaided, StrictSide.Right);

        /// <summary>
        /// Start Measurement on Left Side
        /// </summary>
        public IUICommand StartUnaidedMeasureLeft { get; private set; }

        /// <summary>
        /// Start Measurement on Right Side
        /// </summary>
        public IUICommand StartUnaidedMeasureRight { get; private set; }

        /// <summary>
        /// Start Measurement on Both Sides
        /// </summary>
        public IUICommand StartUnaidedMeasureBoth { get; private set; }

        /// <summary>
        /// Stop Measurement on Left Side
        /// </summary>
        public IUICommand StopUnaidedMeasureLeft { get; private set; }

        /// <summary>
        /// Stop Measurement on Right Side
        /// </summary>
        public IUICommand StopUnaidedMeasureRight { get; private set; }

        /// <summary>
        /// Stop Measurement on Both Sides
        /// </summary>
        public IUICommand StopUnaidedMeasureBoth { get; private set; }

        /// <summary>
        /// Returns the AutoFit unaided instructions.
        /// </summary>
        public HierarchicalUIData Instructions { get; private set; }

        /// <summary>
        /// Step 2.1 Header
        /// </summary>
        public UIDataItem Header { get; private set; }

        /// <summary>
        ///  Gets or sets a value indicating whether this step is optional.
        /// </summary>
        public bool IsStepOptional { get; set; }

        /// <summary>
        /// Gets or sets the holder of the expanded state of the probe guide.
        /// </summary>
        public AnimatedPropertyStateHolder<bool> IsProbeGuideExpandedHolder
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<bool>>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the probe guide is measuring.
        /// </summary>
        public bool IsProbeGuideInProgress
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        /// <inheritdoc/>
        public bool IsProbeGuideAvailable { get; private set;  }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // Captured once per initialization. Later changes to the ManualProbeMove capability
            // arrive through CapabilityStatusChanged.
            IsProbeGuideAvailable = autoFitManager.Value.GetAutoFitCapabilityValue(ActiveFittingSessionId, AutoFitCapability.ManualProbeMove) == AutoFitCapabilityValue.Available;
            base.Initialize();

            // The header label is produced by a delegate, so IsStepOptional is read each time the
            // label is resolved rather than once here.
            Header = GetUnaidedHeader();

            // Instructions must exist before AddInstructions, which appends to its Items, and
            // before OnMeasurementFinished, which clears them.
            Instructions = new HierarchicalUIData
            {
                GraphicKey = "Autofit.Instructions.UnaidedMeasurement",
            };

            // Link comes before Configure. AddInstructions then reads IsStepOptional as the
            // configuration left it, to decide whether the optional-step line comes first.
            configurator.Value.Link(this);
            configurator.Value.Configure();

            AddInstructions();
        }

        /// <inheritdoc/>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Each start command pairs an enable check, which needs the sides to be startable,
            // with a per-side availability check, which needs an instrument on that side and no
            // measurement already running on it.
            StartUnaidedMeasureLeft = new UICommand(() =>
            {
                this.StartMeasurement(Side.Left);
            }, () => this.CanStartMeasurement(StrictSide.Left), () => this.IsStartMeasurementAvailable(Side.Left))
            {
                Id = "Start.UnaidedMeasure.Left",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Start.UnaidedMeasure.Left.Label",
            };

            StartUnaidedMeasureRight = new UICommand(() =>
            {
                this.StartMeasurement(Side.Right);
            }, () => this.CanStartMeasurement(StrictSide.Right), () => this.IsStartMeasurementAvailable(Side.Right))
            {
                Id = "Start.UnaidedMeasure.Right",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Start.UnaidedMeasure.Right.Label",
            };

            // Both is enabled only when Left and Right are both in the startable list. For
            // example, if the manager reports only Left, Start Left is enabled while Start Right
            // and Start Both are not.
            StartUnaidedMeasureBoth = new UICommand(() =>
            {
                this.StartMeasurement(Side.Both);
            }, () => this.CanStartMeasurement(StrictSide.Left, StrictSide.Right), () => this.IsStartMeasurementAvailable(Side.Both))
            {
                Id = "Start.UnaidedMeasure.Both",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Start.UnaidedMeasure.Both.Label",
            };

            // The three stop commands share one action and one enable check. Only availability
            // differs: the stop command shown is the one whose side equals
            // sideWithMeasurementStarted. The action stops the session's measurement whichever
            // side was chosen.
            this.StopUnaidedMeasureLeft = new UICommand(this.StopMeasurement, this.CanStopMeasurement, () => this.IsStopMeasurementAvailable(Side.Left))
            {
                Id = "Stop.UnaidedMeasure.Left",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Stop.UnaidedMeasure.Left.Label",
            };

            this.StopUnaidedMeasureRight = new UICommand(this.StopMeasurement, this.CanStopMeasurement, () => this.IsStopMeasurementAvailable(Side.Right))
            {
                Id = "Stop.UnaidedMeasure.Right",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Stop.UnaidedMeasure.Right.Label",
            };

            this.StopUnaidedMeasureBoth = new UICommand(this.StopMeasurement, this.CanStopMeasurement, () => this.IsStopMeasurementAvailable(Side.Both))
            {
                Id = "Stop.UnaidedMeasure.Both",
                LabelKey = "String." + this.ZentatraStringPrefix + "AutoFit.Stop.UnaidedMeasure.Both.Label",
            };
        }

        /// <inheritdoc/>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The handler runs on the main thread, so IsProbeGuideInProgress is updated there.
            this.SubscribeToEvent<AutoFitProbeGuideStatusEvent>(this.OnAutoFitProbeGuideStatusChanged, EventThread.MainThread);
        }

        /// <inheritdoc/>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<AutoFitProbeGuideStatusEvent>(this.OnAutoFitProbeGuideStatusChanged);
        }

        /// <inheritdoc/>
        protected override void OnActivate()
        {
            base.OnActivate();
            // Attached on activate and detached in OnDeactivate, so expander changes are published
            // as events only while the step is active.
            IsProbeGuideExpandedHolder.CurrentValueChanged += IsProbeGuideExpandedHolder_CurrentValueChanged;
            // Refreshes the startable sides for the current session each time the step becomes
            // active.
            sidesWhereMeasurementCanBeStarted = new List<StrictSide>(this.autoFitManager.Value.CanStartUnaidedMeasurement(this.FittingSupport.Value.SessionId));

            // The guide is first collapsed. An expansion is only stored as the next value, and
            // only when the guide is available and the user has not chosen to keep it minimized.
            // While that value is pending, CanStartMeasurement keeps every start command disabled.
            this.SetProbeGuideExpanderHolderValue(false);

            bool keepMinimized = preferenceManager.Value.GetKeepMinimizedProbeGuide();
            if (IsProbeGuideAvailable && !keepMinimized)
            {
                IsProbeGuideExpandedHolder.StoreNextValue(true);
            }

            // Re-evaluates all six commands against the new startable list and the new expander
            // state.
            this.RefreshAllCommands();
        }

        /// <inheritdoc/>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // The collapse happens while the change handler is still attached, before it is
            // removed on the next line.
            SetProbeGuideExpanderHolderValue(false);
            IsProbeGuideExpandedHolder.CurrentValueChanged -= IsProbeGuideExpandedHolder_CurrentValueChanged;
        }

        /// <inheritdoc />
        protected override bool? MuteInstrumentsOnStepActivation => true;

        /// <inheritdoc/>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Closes any floating graph windows for both sides, named by the graph names defined
            // above.
            AutoFitHelper.CloseFloatingGraph(LeftGraphName, commandCatalog.Value);
            AutoFitHelper.CloseFloatingGraph(RightGraphName, commandCatalog.Value);
        }

        private void OnAutoFitProbeGuideStatusChanged(AutoFitProbeGuideStatusEvent e)
        {
            this.IsProbeGuideInProgress = e.IsMeasuring;
        }

        private void IsProbeGuideExpandedHolder_CurrentValueChanged(object sender, EventArgs<bool> e)
        {
            // Informs other components of the new expander state, for example true when the guide
            // has just been expanded.
            PublishEvent(new AutoFitProbeGuideExpanderStateChangedEvent
            {
                IsExpanded = e.Value,
            });
        }

        private void StartMeasurement(Side side)
        {
            // Recording the side and clearing the startable list before the manager call means
            // that the refresh below disables every start command at once.
            this.sideWithMeasurementStarted = side;
            sidesWhereMeasurementCanBeStarted.Clear();

            this.StartMeasurementSession();

            var autoFitManager = this.autoFitManager.Value;
            string sessionId = this.FittingSupport.Value.SessionId;
            // A single 65 input level, REM measurement type and speech gain adjustment. The chosen
            // side is converted to strict sides for the manager.
            RemMeasurementConfiguration configuration = new RemMeasurementConfiguration
            {
                Side = side.ToStrictSides(),
                InputLevels = new[] { 65 },
                MeasurementType = AutoFitMeasurementType.Rem,
                GainAdjustmentMode = GainAdjustmentMode.Speech,
            };

            autoFitManager.StartUnaidedMeasurement(sessionId, configuration);
            this.RefreshAllCommands();
        }

        /// <summary>
        /// Returns false while any measurement is running. Otherwise every requested side must be
        /// startable and the probe guide must be neither expanded nor about to expand. Example:
        /// with Left and Right startable and the guide collapsed, Both is enabled; once the guide
        /// expands, all three start commands become disabled.
        /// </summary>
        private bool CanStartMeasurement(params StrictSide[] sides)
        {
            if (this.sideWithMeasurementStarted != (Side)(-1))
            {
                return false;
            }

            return sides.All(this.sidesWhereMeasurementCanBeStarted.Contains)
                && !this.IsProbeGuideExpandedHolder.CurrentValue
                && !this.IsProbeGuideExpandedHolder.IsNextValueStored;
        }

        private bool IsStartMeasurementAvailable(Side side)
        {
            // After starting Left, Start Left is no longer available, while Start Right and Start
            // Both stay available but are disabled by CanStartMeasurement.
            return this.HasInstrument(side) && this.sideWithMeasurementStarted != side;
        }

        private void StopMeasurement()
        {
            // The flag is set before the manager call, so the refresh below disables all three
            // stop commands and a repeated click cannot send a second stop.
            stopPending = true;
            autoFitManager.Value.StopMeasurement(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        // The stop commands are enabled until a stop has been requested (stopPending, cleared when the measurement ends)
        private bool CanStopMeasurement() => !stopPending;

        private bool IsStopMeasurementAvailable(Side side)
        {
            // The stop command is available only for the exact side that was started. After
            // starting Both, only Stop Both is available.
            return this.HasInstrument(side) && this.sideWithMeasurementStarted == side;
        }

        /// <inheritdoc />
        protected override void OnMeasurementStarted()
        {
            // Replaces the startable list with the sides being measured. Start stays disabled
            // anyway, because sideWithMeasurementStarted is still set.
            sidesWhereMeasurementCanBeStarted = new List<StrictSide>(this.sideWithMeasurementStarted.ToStrictSides());

            this.RefreshAllCommands();
            this.RaisePropertyChanged(nameof(this.IsMeasuring));
        }

        /// <inheritdoc />
        protected override void OnMeasurementStopped()
        {
            // A stopped measurement takes the same reset path as a finished one, restoring the
            // start commands from the manager.
            this.HandleButtons();
        }

        /// <inheritdoc />
        protected override void OnMeasurementFinished()
        {
            base.OnMeasurementFinished();
            // When the measurement finishes, the before-measurement instructions are replaced by
            // one item. Its label is computed by InstructionAfterLabelResolver whenever it is
            // resolved.
            Instructions.Items.Clear();
            var instructionAfter = new UIDataItem()
                                   {
                                       Id = "UnaidedMeasurement.InstructionsAfter"
                                   };
            instructionAfter.SetResourceLabelDelegate(InstructionAfterLabelResolver);
            Instructions.Items.Add(instructionAfter);
            this.HandleButtons();
        }

        /// <inheritdoc />
        protected override void OnConnectionLost()
        {
            base.OnConnectionLost();
            // Resets the same state as HandleButtons, but empties the startable list instead of
            // asking the manager. Every start command then stays disabled until the list is filled
            // again.
            stopPending = false;
            this.sideWithMeasurementStarted = (Side)(-1);
            sidesWhereMeasurementCanBeStarted.Clear();
            RefreshAllCommands();
        }

        /// <inheritdoc />
        protected override void HandleButtons()
        {
            // The common reset after stop or finish: the stop flag and started side are cleared,
            // and the startable sides are queried again from the manager for the session.
            stopPending = false;
            this.sideWithMeasurementStarted = (Side)(-1);
            sidesWhereMeasurementCanBeStarted = new List<StrictSide>(this.autoFitManager.Value.CanStartUnaidedMeasurement(this.FittingSupport.Value.SessionId));

            // IsMeasuring is re-announced so that bindings re-read it after the reset.
            this.RaisePropertyChanged(nameof(this.IsMeasuring));

            this.RefreshAllCommands();
        }

        /// <inheritdoc />
        protected override void RefreshAllCommands()
        {
            // Refreshes all six commands, so that each one re-evaluates its enable and
            // availability delegates.
            StartUnaidedMeasureLeft.Refresh();
            StartUnaidedMeasureRight.Refresh();
            StartUnaidedMeasureBoth.Refresh();
            StopUnaidedMeasureLeft.Refresh();
            StopUnaidedMeasureRight.Refresh();
            StopUnaidedMeasureBoth.Refresh();
        }

        /// <summary>
        /// Adds the instructions.
        /// </summary>
        public void AddInstructions()
        {
            // When the step is optional, its note comes first, ahead of the header.
            if (IsStepOptional)
            {
                MessageLines.Add(new Message { Id = "Instructions.UnaidedMeasurement.Pane1", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane1.NoImpact", Level = 1 });
            }

            // Every pane-1 line shares the same Id and is told apart by LabelKey. Level 1 marks
            // the header and level 2 the descriptions.
            MessageLines.Add(new Message { Id = "Instructions.UnaidedMeasurement.Pane1", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane1.Header", Level = 1 });
            MessageLines.Add(new Message { Id = "Instructions.UnaidedMeasurement.Pane1", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane1.Description1", Level = 2 });
            MessageLines.Add(new Message { Id = "Instructions.UnaidedMeasurement.Pane1", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane1.Description2", Level = 2 });
            MessageLines.Add(new Message { Id = "Instructions.UnaidedMeasurement.Pane1", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane1.Description3", Level = 2 });

            // MessageLines is never cleared, so each further call to AddInstructions appends the
            // lines again to both collections.
            Instructions.Items.AddRange(MessageLines);

            Instructions.Items.Add(new UIDataItem { Id = "Instructions.UnaidedMeasurement.Pane2", LabelKey = "String.AutoFit.UnaidedMeasurement.Instructions.Pane2" });
        }

        /// <inheritdoc />
        public override void ResolveProperties()
        {
            // Only the header command is re-resolved here. The header label itself comes from
            // HeaderLabelResolver.
            HeaderCommand.Refresh();
        }

        private string InstructionAfterLabelResolver()
        {
            int stepNumber = this.ResolveStepNumber(AutoFitStep.Unaided);
            // The resolved step number is incremented before formatting. For example, if the
            // resolver returns 2, the format string receives 3 as its first argument.
            return string.Format(GetLocalizedString("String.AutoFit.UnaidedMeasurement.InstructionsAfter.Format(Step)"), (stepNumber + 1));
        }

        private UIDataItem GetUnaidedHeader()
        {
            var header = new UIDataItem { Id = "Unaided.Header" };
            header.SetResourceLabelDelegate(HeaderLabelResolver);
            return header;
        }

        private string HeaderLabelResolver()
        {
            // The optional case formats with the localized header as argument 0 and the localized
            // optional-step text as argument 1, using the invariant culture.
            string headerLocalized = GetLocalizedString("String." + ZentatraStringPrefix + "AutoFit.StepUnaided.Header");

            if (IsStepOptional)
            {
                string optionalString = GetLocalizedString("String.AutoFit.OptionalStep");
                string compoundString = GetLocalizedString("String.AutoFit.Format(StepHeader.OptionalStep)");
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, compoundString, headerLocalized, optionalString);
            }
            else
            {
                return headerLocalized;
            }
        }

        private void SetProbeGuideExpanderHolderValue(bool value)
        {
            // The value is assigned only when it differs, so a matching value causes no write.
            if (IsProbeGuideExpandedHolder.CurrentValue == value)
            {
                return;
            }

            IsProbeGuideExpandedHolder.CurrentValue = value;
        }

        /// <inheritdoc/>
        public override string HelpId => remProcedureProvider.Value.GetRemProcedure() != RemProcedure.SpeechMapping
            ? "Help.46B_Fitting_REMAutoFit_2Unaided"
            : "Help.65B_Fitting_REMAutoFit_Speechmapping_2Unaided";

        /// <summary>
        /// Gets the configurator.
        /// </summary>
        public IViewModelConfigurator Configurator => configurator.Value;

        /// <inheritdoc/>
        public void CapabilityStatusChanged(AutoFitCapabilityChangedEvent e)
        {
            // Only ManualProbeMove changes are handled. The change updates availability and
            // notifies bindings, but does not expand or collapse the guide; only OnActivate does
            // that.
            if (e.Capability == AutoFitCapability.ManualProbeMove)
            {
                IsProbeGuideAvailable = e.NewValue == AutoFitCapabilityValue.Available;
                RaisePropertyChanged(nameof(IsProbeGuideAvailable));
            }
        }
    }
}
