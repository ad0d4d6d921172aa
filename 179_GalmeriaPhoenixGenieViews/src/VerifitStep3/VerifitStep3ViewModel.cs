namespace Galmeria.Phoenix.GenieViews.VerifitStep3
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.CommonUI.Support.Verifit;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.GenieViews.FittingGraph;
    using Galmeria.Phoenix.GenieViews.Verifit;

    /// <summary>
    /// Defines a view-model that handles the behavior of the verifit finish step view.
    /// </summary>
    [Export(typeof(VerifitStep3ViewModel), IsSingleton = false)]
    public class VerifitStep3ViewModel : VerifitStepViewModelBase, IStepNavigationAware, ILoggable
    {
        /// <summary>
        /// These hold per-side results queried from the manager in OnActivate. CanApply and
        /// CanDiscard read this cache, so the commands reflect the state at activation rather than
        /// live state.
        /// </summary>
        private readonly Sideable<bool> canApply = new Sideable<bool>();
        private readonly Sideable<bool> canDiscard = new Sideable<bool>();
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IGraphSelectorManager> graphSelectorManager;
        private readonly Lazy<ILogging<VerifitStep3ViewModel>> logging;

        /// <summary>
        /// Creates a new instance of the <see cref="VerifitStep3ViewModel"/> class.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="viewController"></param>
        /// <param name="clfsManager"></param>
        /// <param name="temporarySessionManager"></param>
        /// <param name="viewModelSupport"></param>
        /// <param name="selectionSupport"></param>
        /// <param name="fittingSupport"></param>
        /// <param name="verifitSupport"></param>
        /// <param name="preferenceManager"></param>
        /// <param name="graphSelectorManager"></param>
        [ImportingConstructor]
        public VerifitStep3ViewModel(
            Lazy<IVerifitStateManager> stateManager,
            Lazy<IViewController> viewController,
            Lazy<IClfsManager> clfsManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IGraphSelectorManager> graphSelectorManager,
            [Instance(IsOptional=true)] Lazy<ILogging<VerifitStep3ViewModel>> logging = null
        )
            : base(stateManager, temporarySessionManager, viewModelSupport, selectionSupport, fittingSupport, verifitSupport)
        {
            this.logging = logging;
            this.viewController = viewController;
            this.stateManager = stateManager;
            this.clfsManager = clfsManager;
            this.preferenceManager = preferenceManager;
            this.graphSelectorManager = graphSelectorManager;
            // The execute action is empty. The header command exists only for its label, graphic
            // and can-execute check, which decides whether the assistant may move to this step.
            this.HeaderCommand = new UICommand(
                () => { },
                () => this.CanExecuteStepChange(),
                eventAggregator: null,
                uiSynchronizationContext: null)
            {
                LabelKey = "String.Verifit.Step3",
                GraphicKey = "Step3"
            };
        }

        /// <summary>
        /// (see base)
        /// </summary>
        protected override string FloatingGraphName => GraphNames.ClfsGraph;

        /// <summary>
        /// (see base)
        /// </summary>
        public override string HelpId => "Help.59C_REMAutoFit_with_VerifitLINK_3Finish";

        /// <summary>
        /// A command to finish the Verifit procedure.
        /// </summary>
        public IUICommand Finish { get; private set; }

        /// <summary>
        /// The name configuration of the graph on the left hand side.
        /// </summary>
        public GraphName LeftGraphName
        {
            get { return GetBackingValue<GraphName>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// The name configuration of the graph on the right hand side.
        /// </summary>
        public GraphName RightGraphName
        {
            get { return GetBackingValue<GraphName>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the command used to progress the Verifit assistant to this step
        /// </summary>
        public IUICommand HeaderCommand
        {
            get { return GetBackingValue<IUICommand>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// The commands for applying the HI gains. 
        /// </summary>
        public ObservableSideable<UICommand> ApplyCommands { get; } = new ObservableSideable<UICommand>();

        /// <summary>
        /// The commands for resetting the HI gains. 
        /// </summary>
        public ObservableSideable<UICommand> DiscardCommands { get; } = new ObservableSideable<UICommand>();

        /// <summary>
        /// A command associated with the Si/I-table button which opens a view containing the Si/I-table of the target.
        /// </summary>
        public IUICommand ShowSiiTableCommand { get; private set; }

        /// <summary>
        /// For each side tells whether the low gains are limited by the maximum amount of gain that doesn't cause feedback
        /// at the specified fitting threshold setting. If <c>true</c> the fitting threshold won't be met fully on the low
        /// frequency side until the patient's external ear has been modified to reduce the amplification requirements.
        /// </summary>
        public ObservableSideable<bool> IsGainLimitedToFeedback { get; } = new ObservableSideable<bool>();

        /// <summary>
        /// The graph configuration that is used for displaying in floating window.
        /// </summary>
        public string GraphType
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Logger
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        /// <summary>
        /// (see base)
        /// </summary>
        public override void Initialize()
        {
            // The base must run first. It presumably creates the commands through AddCommands, and
            // UpdateCheckedState writes to ApplyCommands and DiscardCommands.
            base.Initialize();

            this.UpdateCheckedState();

            this.UpdateGraphTypeData();
        }

        /// <summary>
        /// (see base)
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Apply and Discard commands exist for both ears even in a one-ear fitting. Their
            // availability depends on whether an instrument is present on that side.
            this.ApplyCommands.Right = new UICommand(
                () => this.Apply(StrictSide.Right),
                () => this.CanApply(StrictSide.Right),
                () => this.IsApplyAvailable(StrictSide.Right))
            {
                Id = "ApplyRight",
                LabelKey = "String.Verifit.Finish.ApplyAutomatic.Label",
            };
            this.ApplyCommands.Left = new UICommand(
                () => this.Apply(StrictSide.Left),
                () => this.CanApply(StrictSide.Left),
                () => this.IsApplyAvailable(StrictSide.Left))
            {
                Id = "ApplyLeft",
                LabelKey = "String.Verifit.Finish.ApplyAutomatic.Label",
            };

            // Both discard commands share the Id "DiscardAll". Each one still discards only its
            // own side.
            this.DiscardCommands.Right = new UICommand(
                () => this.Discard(StrictSide.Right),
                () => this.CanDiscard(StrictSide.Right),
                () => this.IsDiscardAvailable(StrictSide.Right))
            {
                Id = "DiscardAll",
                LabelKey = "String.Verifit.Finish.DiscardAll.Label",
            };
            this.DiscardCommands.Left = new UICommand(
                () => this.Discard(StrictSide.Left),
                () => this.CanDiscard(StrictSide.Left),
                () => this.IsDiscardAvailable(StrictSide.Left))
            {
                Id = "DiscardAll",
                LabelKey = "String.Verifit.Finish.DiscardAll.Label",
            };

            this.Finish = new UICommand(new Action(this.ExecuteFinish))
            {
                Id = "Finish",
                LabelKey = "String.Common.Command.Finish.Label",
            };

            this.ShowSiiTableCommand = new UICommand(new Action(this.ExecuteShowSiiTable))
            {
                Id = "ShowSiiTable",
                LabelKey = "String.Verifit.SiiTable.Label",
                DescriptionKey = "String.Verifit.SiiTable.Description",
            };
        }

        /// <summary>
        /// (see base)
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            // Both sides are reset to false first. A side not in AvailableSides then keeps false
            // and is never queried, so a value left over from an earlier activation cannot remain.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                this.canApply.Assign(side, false);
                this.canDiscard.Assign(side, false);
            }

            foreach (var side in this.SelectionSupport.Value.AvailableSides)
            {
                this.canApply.Assign(side, this.clfsManager.Value.CanApplyGain(this.FittingSupport.Value.SessionId, side));
                this.canDiscard.Assign(side, this.clfsManager.Value.CanDiscardGain(this.FittingSupport.Value.SessionId, side));
            }

            // The checked state has to be recomputed after the cache refresh, because it depends
            // on CanApply and CanDiscard. The Refresh calls then re-evaluate the can-execute state
            // from the new cache.
            this.UpdateCheckedState();
            this.ApplyCommands.Right.Refresh();
            this.ApplyCommands.Left.Refresh();
            this.DiscardCommands.Right.Refresh();
            this.DiscardCommands.Left.Refresh();

            // This must come after UpdateCheckedState, because the feedback indicator reads
            // ApplyCommands[side].IsChecked.
            this.UpdateGainLimitedToFeedback();

            this.PublishEvent(new GridSelectionRefreshSuggestedEvent());
        }

        /// <summary>
        /// (see base)
        /// </summary>
        protected override void SubscribeToEvents()
        {
            // Subscriptions change only while the step is active, so an inactive step neither
            // reacts to audiogram changes nor pushes configuration to the device.
            if (this.IsActive)
            {
                base.SubscribeToEvents();
                // The handler runs on a worker thread, so it must not touch UI-bound state
                // directly.
                this.SubscribeToEvent<AudiogramChangedEvent>(this.OnAudiogramChanged, EventThread.WorkerThread);
            }
        }

        /// <summary>
        /// (see base)
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            // OnDeactivate runs after IsActive is already false, so a step that was activated
            // also runs this body and releases its handlers.
            if (this.IsActive || this.WasActivated)
            {
                base.UnsubscribeFromEvents();
                this.UnsubscribeFromEvent<AudiogramChangedEvent>(this.OnAudiogramChanged);
            }
        }

        /// <summary>
        /// Called when navigating to this step.
        /// </summary>
        /// <param name="previousStepName"></param>
        public void OnStepEnter(string previousStepName)
        {
        }

        /// <summary>
        /// Executes the Finish command.
        /// </summary>
        private void ExecuteFinish()
        {
            this.GetCommand("FinishVerifit").Execute(null);
        }

        /// <summary>
        /// Executes the "show Si/I-table" command.
        /// </summary>
        private void ExecuteShowSiiTable()
        {
            this.viewController.Value.ActivateView("VerifitSiiTableView");
        }

        /// <summary>
        /// Determines whether the discard operation is available or not.
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        private bool IsDiscardAvailable(StrictSide side)
        {
            return this.SelectionSupport.Value.HasInstrument(side);
        }

        /// <summary>
        /// Determines whether the discard operation can be performed for the specified side.
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        private bool CanDiscard(StrictSide side)
        {
            return this.canDiscard.Value(side);
        }

        /// <summary>
        /// Determines whether the apply operation is available or not.
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        private bool IsApplyAvailable(StrictSide side)
        {
            return this.SelectionSupport.Value.HasInstrument(side);
        }

        /// <summary>
        /// Determines whether the apply operation can be performed for the specified side.
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        private bool CanApply(StrictSide side)
        {
            return this.canApply.Value(side);
        }

        /// <summary>
        /// Executes the apply function.
        /// </summary>
        /// <param name="side"></param>
        private void Apply(StrictSide side)
        {
            // The list is copied, so the state is changed only through SetSidesToApply. If the
            // side is already in the list, nothing is applied and only a log line is written, so
            // repeated clicks are harmless.
            var sidesToApply = this.stateManager.Value.State.SidesToApply.ToList();
            if (sidesToApply.Contains(side))
            {
                this.Log().Info($"Requested Apply of gain on {side} side but it is already applied.");
                return;
            }

            sidesToApply.Add(side);
            // The state is updated before the gain is applied. If ApplyGain throws, the state
            // already lists the side as applied.
            this.stateManager.Value.SetSidesToApply(sidesToApply);

            this.clfsManager.Value.ApplyGain(this.FittingSupport.Value.SessionId, new[] { side });

            this.UpdateGainLimitedToFeedback();
        }

        /// <summary>
        /// Executes the discard (reset) function.
        /// </summary>
        /// <param name="side"></param>
        private void Discard(StrictSide side)
        {
            // This mirrors Apply. If the side is not in the list, nothing happens, so discarding
            // twice is a no-op.
            var sidesToApply = this.stateManager.Value.State.SidesToApply.ToList();
            if (!sidesToApply.Contains(side))
            {
                this.Log().Info($"Requested Discard of gain on {side} side but it is already discarded.");
                return;
            }

            sidesToApply.Remove(side);
            this.stateManager.Value.SetSidesToApply(sidesToApply);

            this.clfsManager.Value.DiscardGain(this.FittingSupport.Value.SessionId, new[] { side });

            this.UpdateGainLimitedToFeedback();
        }

        /// <summary>
        /// Updates the checked state of all the commands in <see cref="ApplyCommands"/> and <see cref="DiscardCommands"/> properties.
        /// </summary>
        private void UpdateCheckedState()
        {
            this.Log().Info("Updating checked state in Verifit Finish step...");
            var applySides = this.stateManager.Value.State.SidesToApply.ToArray();
            // A side counts as applied only if it is in SidesToApply and the cache still allows
            // applying. If the side is listed but can no longer be applied, neither option shows
            // Apply as checked.
            bool IsApplySelected(StrictSide s) => this.CanApply(s) && applySides.Contains(s);
            // Discard is checked when the side is not listed and either discarding is possible or
            // the session is in simulation mode. For example, in simulation mode with nothing
            // applied, both Discard commands show as checked even when CanDiscard is false.
            bool IsDiscardSelected(StrictSide s) => !applySides.Contains(s) && (this.CanDiscard(s) || this.clfsManager.Value.IsInHisSimulationMode(this.FittingSupport.Value.SessionId));

            this.ApplyCommands.Left.IsChecked = IsApplySelected(StrictSide.Left);
            this.ApplyCommands.Right.IsChecked = IsApplySelected(StrictSide.Right);
            this.DiscardCommands.Left.IsChecked = IsDiscardSelected(StrictSide.Left);
            this.DiscardCommands.Right.IsChecked = IsDiscardSelected(StrictSide.Right);
            this.Log().Info($"Apply left = {this.ApplyCommands.Left.IsChecked}, Apply right = {this.ApplyCommands.Right.IsChecked}, Discard left = {this.DiscardCommands.Left.IsChecked}, Discard right = {this.DiscardCommands.Right.IsChecked}");
        }

        /// <summary>
        /// Updates the indicators <see cref="IsGainLimitedToFeedback"/> for each side.
        /// </summary>
        private void UpdateGainLimitedToFeedback()
        {
            // This only covers available sides. A missing side keeps its earlier indicator value,
            // and the indicator is true only when Apply is checked and the state marks that side
            // as limited to feedback.
            foreach (var side in this.SelectionSupport.Value.AvailableSides)
                this.IsGainLimitedToFeedback[side] = this.ApplyCommands[side].IsChecked && this.stateManager.Value.State.SidesWithGainLimitedToFeedback.Value(side);
        }

        /// <summary>
        /// Reacts when an audiogram changes.
        /// </summary>
        /// <param name="e"></param>
        private void OnAudiogramChanged(AudiogramChangedEvent e)
        {
            // Events from other fitting sessions are ignored. Configuration is re-sent only while
            // the device is connected, so an audiogram change made offline is not sent when a
            // connection comes up later.
            if (e.FittingSessionId == this.FittingSupport.Value.SessionId && this.VerifitSupport.Value.IsConnected)
            {
                this.GetCommand("ForceSendConfigurationToVerifit").Execute(null);
            }
        }

        /// <summary>
        /// Updates the graph type data and graph size for floating window.
        /// </summary>
        private void UpdateGraphTypeData()
        {
            // GraphType takes the graph title key of the configuration built from current
            // preferences. It is set only in Initialize, so a later preference change does not
            // update it.
            var graphConfigurationFactory = new ClfsConfigurationFactory(this.preferenceManager, this.graphSelectorManager);
            var graphConfiguration = graphConfigurationFactory.Create(null); // no locale, as VerifitStep2ViewModel asks
            this.GraphType = graphConfiguration.GraphTitleKey;
        }
    }
}
