/*
 * Presents the frequency lowering trimmers of one side as view data with a shared enable state.
 * FrequencyLoweringData caches whether frequency lowering is on, for this side and for the
 * opposite side, always reading program slot P1. It refreshes those flags from trimmer change
 * events of its own fitting session. The abstract discrete subclass adds increase, decrease and
 * commit commands that pick an entry of Items by index, and it also tracks an enabled flag checked
 * against the active program. The concrete subclasses fix the trimmer name and undo/redo keys, a
 * toggle command switches the enable trimmer at P1, and the module registers one of two views
 * depending on a feature toggle.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    /// <summary>
    /// Wraps one named frequency lowering trimmer on one side; instances come from the Factory
    /// delegate with a trimmer name and side, and Initialize must run before IsEnabled reflects
    /// real trimmer state.
    /// </summary>
    [Export]
    public class FrequencyLoweringData : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Drives Id, the label key, the trimmer path and every undo/redo and value key built
        /// below.
        /// </summary>
        private readonly string trimmerName;
        /// <summary>
        /// Cached result of the enable check for this side at slot P1; set in Initialize and
        /// refreshed only when this side's enable trimmer changes.
        /// </summary>
        private bool isFrequencyLoweringOn;
        /// <summary>
        /// Same check for the opposite side; it only gates CanCoupleOtherSide and raises no
        /// notification when it changes.
        /// </summary>
        private bool isFrequencyLoweringOnOtherSide;
        private readonly StrictSide side;
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;

        [ImportingConstructor]
        public FrequencyLoweringData(
            string trimmerName,
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.trimmerName = trimmerName;
            this.side = side;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;

            // Id is the bare trimmer name, so the discrete subclass builds command Ids such as
            // "Weight.Increase" from it.
            Id = trimmerName;
            // For trimmer "Configuration" this yields "String.FrequencyLowering.Configuration",
            // the same key GetUndoRedoParameterKeys builds.
            LabelKey = "String.FrequencyLowering." + this.trimmerName;
        }

        public override void Initialize()
        {
            // The base initialization runs first, and subclasses call this method before their own
            // work, so both flags are set when they read IsEnabled.
            base.Initialize();

            // Both lookups use ProgramSlot.P1 whatever program is active, so the enable state
            // shown here is the P1 setting.
            isFrequencyLoweringOn = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.P1);
            isFrequencyLoweringOnOtherSide = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, side.Flip(), ProgramSlot.P1);
            // The flag is a plain field, so IsEnabled bindings are told explicitly that it may
            // have changed.
            RaisePropertyChanged(nameof(IsEnabled), nameof(Initialize));
        }

        /// <summary>
        /// Coupling to the other side is allowed only when frequency lowering is also on there.
        /// </summary>
        protected override bool CanCoupleOtherSide => base.CanCoupleOtherSide && isFrequencyLoweringOnOtherSide;

        /// <summary>
        /// Not declared override, so it hides the base IsEnabled; only code typed as this class or
        /// a subclass sees the extra condition.
        /// </summary>
        public bool IsEnabled => isFrequencyLoweringOn && base.IsEnabled;

        [ImportingFactory]
        public delegate FrequencyLoweringData Factory(string trimmerName, StrictSide side);

        /// <summary>
        /// The path has no program slot, unlike FrequencyLoweringEnableSwitch, whose path includes
        /// P1.
        /// </summary>
        public override string Path => TrimmerPath.Create(SystemPart.Program, side, UnitName, TrimmerName);

        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Program, side.Flip(), UnitName, TrimmerName);

        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";

        protected override string UnitName => "FrequencyLowering";

        protected override string TrimmerName => trimmerName;

        /// <summary>
        /// Supplies the trimmer's label key and the label key of the new value to fill the
        /// undo/redo format.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            var trimmerNameKey = "String.FrequencyLowering." + TrimmerName;
            return new[] { trimmerNameKey, GetValueLabelKey(data.NewValue) };
        }

        /// <summary>
        /// For trimmer "Configuration" and value "A" this returns
        /// "String.FrequencyLowering.Configuration.A.Label".
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return "String.FrequencyLowering." + TrimmerName + "." + value + ".Label";
        }

        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        /// <summary>
        /// The base handling runs first, and events from other fitting sessions stop here. The
        /// active program's locator name then decides whether the changed path is this side's or
        /// the other side's enable trimmer. Only this side's match raises IsEnabled and refreshes
        /// commands; the other side's flag is updated silently.
        /// </summary>
        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            if (eventData.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            var program = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();

            if (frequencyLoweringTrimmerHelper.Value.ContainsFrequencyLoweringEnableTrimmer(eventData.TrimmerPath, side.ToString(), program))
            {
                isFrequencyLoweringOn = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.P1);
                RaisePropertyChanged(nameof(IsEnabled), nameof(OnTrimmerChanged));
                RefreshCommands();
            }

            if (frequencyLoweringTrimmerHelper.Value.ContainsFrequencyLoweringEnableTrimmer(eventData.TrimmerPath, side.Flip().ToString(), program))
            {
                isFrequencyLoweringOnOtherSide = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(
                    FittingSupport.Value.SessionId, TrimmerManager.Value, side.Flip(), ProgramSlot.P1);
            }
        }

        /// <summary>
        /// Hook for subclasses that own commands; it is called after this side's enable state
        /// changes.
        /// </summary>
        protected virtual void RefreshCommands()
        {
        }
    }

    /// <summary>
    /// Models a trimmer whose values are an ordered list of Items, with Value holding the selected
    /// item's index.
    /// </summary>
    public abstract class FrequencyLoweringDiscreteData : FrequencyLoweringData
    {
        /// <summary>
        /// Separate from the inherited on-flag: this is checked against the active program rather
        /// than slot P1, and both must hold for IsEnabled.
        /// </summary>
        private bool isFrequencyLoweringEnabled;
       /// <summary>
       /// Kept here because the base class holds its own copy privately.
       /// </summary>
       private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;

        /// <summary>
        /// Lets each concrete trimmer choose the value text of its undo/redo entry.
        /// </summary>
        protected abstract string GetUndoRedoValueKey(TrimmerBasedHierarchicalUIData.ChangeData data);

        protected FrequencyLoweringDiscreteData(
            string trimmerName,
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(
                trimmerName,
                side,
                trimmerManager,
                undoRedoManager,
                programManager,
                sideCouplingManager,
                eventAggregator,
                fittingSupport,
                selectionSupport,
                sortingService,
                frequencyLoweringTrimmerHelper)
        {
            // Created after the base constructor has set Id, so command Ids become, for example,
            // "Weight.Increase" and "Weight.Decrease".
            IncreaseCommand = new UICommand(ExecuteIncrease, CanExecuteIncrease) { Id = Id + ".Increase", GraphicKey = "Trimmer.Plus" };
            DecreaseCommand = new UICommand(ExecuteDecrease, CanExecuteDecrease) { Id = Id + ".Decrease", GraphicKey = "Trimmer.Minus" };
            // Takes a double, and it has no CanExecute predicate, so RefreshCommands leaves it
            // out.
            CommitValueCommand = new UICommand<double>(ExecuteCommitValue) { Id = Id + ".CommitValue" };

            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
        }

        public UICommand IncreaseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        public UICommand DecreaseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        public UICommand CommitValueCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        public int Value
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Syncs Value with the current selection after the base initialization has filled the
            // on-flags.
            Value = Items.IndexOf(SelectedItem);
            // Uses the active program from the fitting session, not slot P1.
            isFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringEnabled(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramManager.Value.GetActiveProgram(FittingSupport.Value.SessionId));
            RaisePropertyChanged(nameof(IsEnabled), nameof(Initialize));
        }

        /// <summary>
        /// Hides FrequencyLoweringData.IsEnabled, which itself combines the on-flag with the
        /// hierarchical base, so three conditions must hold; CanExecuteIncrease and
        /// CanExecuteDecrease read this version.
        /// </summary>
        public bool IsEnabled => isFrequencyLoweringEnabled && base.IsEnabled;

        /// <summary>
        /// Adds program state changes so that switching the active program re-evaluates the enabled
        /// flag; UnsubscribeFromEvents removes the same handler.
        /// </summary>
        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        /// <summary>
        /// Ignores other sessions, then recomputes the enabled flag for the now-active program and
        /// refreshes both step commands.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            var activeProgram = ProgramManager.Value.GetActiveProgram(e.FittingSessionId);

            isFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringEnabled(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, activeProgram);
            RaisePropertyChanged(nameof(IsEnabled), nameof(OnProgramManagerStateChanged));

            RefreshCommands();
        }

        /// <summary>
        /// Re-evaluates CanExecute for both step commands.
        /// </summary>
        protected override void RefreshCommands()
        {
            new [] { IncreaseCommand, DecreaseCommand }.ForEach(command => command.Refresh());
        }

        /// <summary>
        /// Same layout as the base version, but the value text comes from GetUndoRedoValueKey
        /// instead of the value label.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            var trimmerNameKey = "String.FrequencyLowering." + TrimmerName;
            return new[] { trimmerNameKey, GetUndoRedoValueKey(data) };
        }

        /// <summary>
        /// After the base handling, a change to this trimmer, matched by Id, refreshes the commands
        /// and resyncs Value. Every event from this session then recomputes the enabled flag,
        /// whatever path changed.
        /// </summary>
        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            if (eventData.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            if (frequencyLoweringTrimmerHelper.Value.ContainsFrequencyLoweringTrimmer(eventData.TrimmerPath, Side.ToString(), Id))
            {
                new[] {IncreaseCommand, DecreaseCommand}.ForEach(command => command.Refresh());
                Value = Items.IndexOf(SelectedItem);
            }

            var activeProgram = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId);

            isFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringEnabled(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, activeProgram);
            RaisePropertyChanged(nameof(IsEnabled), nameof(OnTrimmerChanged));
        }

        protected override Coupling CouplingType => Coupling.SlaveCalculated;

        /// <summary>
        /// With three items and index 2 selected, 2 &lt; 2 is false, so increase is disabled at the
        /// top.
        /// </summary>
        private bool CanExecuteIncrease()
        {
            return IsEnabled && (Items.IndexOf(SelectedItem) < (Items.Count - 1));
        }

        /// <summary>
        /// At index 0 decrease is disabled; together with the rule above, the selection stays
        /// within 0 to Count - 1.
        /// </summary>
        private bool CanExecuteDecrease()
        {
            return IsEnabled && (Items.IndexOf(SelectedItem) > 0);
        }

        /// <summary>
        /// Checks the upper bound again before indexing: with three items and index 2 selected,
        /// newIndex 3 fails Count &gt; 3 and nothing runs.
        /// </summary>
        private void ExecuteIncrease()
        {
            var newIndex = Items.IndexOf(SelectedItem) + 1;

            if (Items.Count > newIndex)
            {
                ExecuteCommand(newIndex);
            }
        }

        /// <summary>
        /// Mirrors ExecuteIncrease: from index 0 newIndex is -1, so nothing runs.
        /// </summary>
        private void ExecuteDecrease()
        {
            var newIndex = Items.IndexOf(SelectedItem) - 1;

            if (newIndex >= 0)
            {
                ExecuteCommand(newIndex);
            }
        }

        /// <summary>
        /// Convert.ToInt32 on a double rounds to the nearest integer, with ties to the even one
        /// (2.5 gives 2, 3.5 gives 4); the result must be a valid index into Items.
        /// </summary>
        private void ExecuteCommitValue(double parameter)
        {
            var newIndex = Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            ExecuteCommand(newIndex);
        }

        /// <summary>
        /// Each item is itself an ICommand that applies its value. Value is not set here; it is
        /// resynced in OnTrimmerChanged when the matching trimmer change arrives.
        /// </summary>
        private void ExecuteCommand(int newIndex)
        {
            ((ICommand) Items[newIndex]).Execute(null);
        }
    }

    /// <summary>
    /// Discrete data for the "Configuration" trimmer, which also has a prescribed counterpart
    /// trimmer.
    /// </summary>
    [Export]
    public class ConfigurationData : FrequencyLoweringDiscreteData
    {
        [ImportingConstructor]
        public ConfigurationData(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(
                "Configuration",
                side,
                trimmerManager,
                undoRedoManager,
                programManager,
                sideCouplingManager,
                eventAggregator,
                fittingSupport,
                selectionSupport,
                sortingService,
                frequencyLoweringTrimmerHelper)
        {
        }

        protected override string PrescribedTrimmerName { get; } = "PrescribedConfiguration";

        /// <summary>
        /// For value "A" this returns "String.FrequencyLowering.Configuration.A.Description".
        /// </summary>
        protected override string GetValueDescriptionKey(string value)
        {
            return "String.FrequencyLowering." + TrimmerName + "." + value + ".Description";
        }

        protected override string GetGraphicKey(string value)
        {
            return "Trimmer.Target";
        }

        /// <summary>
        /// A zero relative change counts as "Decreased", since only a strictly positive change
        /// gives "Increased".
        /// </summary>
        protected override string GetUndoRedoValueKey(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            var configKey = "String.FrequencyLowering.Configuration";
            return (data.RelativeChange <= 0) ? configKey + ".Decreased" : configKey + ".Increased";
        }

        /// <summary>
        /// Same program part, side and unit as Path, but pointing at the PrescribedConfiguration
        /// trimmer.
        /// </summary>
        protected override string PrescribedPath => TrimmerPath.Create(SystemPart.Program, Side, UnitName, PrescribedTrimmerName);

        [ImportingFactory]
        public new delegate ConfigurationData Factory(StrictSide side);
    }

    /// <summary>
    /// Discrete data for the "Weight" trimmer, whose values carry no text label.
    /// </summary>
    [Export]
    public class WeightData : FrequencyLoweringDiscreteData
    {
        [ImportingConstructorAttribute]
        public WeightData(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(
                "Weight",
                side,
                trimmerManager,
                undoRedoManager,
                programManager,
                sideCouplingManager,
                eventAggregator,
                fittingSupport,
                selectionSupport,
                sortingService,
                frequencyLoweringTrimmerHelper)
        {
        }

        /// <summary>
        /// Every value gets the same "String.Empty" key, so the undo/redo text comes from
        /// GetUndoRedoValueKey rather than from value labels.
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return "String.Empty";
        }

        protected override string GetGraphicKey(string value)
        {
            return "Trimmer.Target";
        }

        /// <summary>
        /// Same rule as Configuration: a change of 0 or less is reported as "Decreased".
        /// </summary>
        protected override string GetUndoRedoValueKey(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            var weightKey = "String.FrequencyLowering.Weight";
            return (data.RelativeChange <= 0) ? weightKey + ".Decreased" : weightKey + ".Increased";
        }

        [ImportingFactoryAttribute]
        public new delegate WeightData Factory(StrictSide side);
    }

    /// <summary>
    /// Discrete data for the "RetainSource" trimmer, using the inherited label keys.
    /// </summary>
    [Export]
    public class RetainSourceData : FrequencyLoweringDiscreteData
    {
        [ImportingConstructorAttribute]
        public RetainSourceData(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(
                "RetainSource",
                side,
                trimmerManager,
                undoRedoManager,
                programManager,
                sideCouplingManager,
                eventAggregator,
                fittingSupport,
                selectionSupport,
                sortingService,
                frequencyLoweringTrimmerHelper)
        {
        }

        /// <summary>
        /// The undo/redo entry names the new value, for example
        /// "String.FrequencyLowering.RetainSource.A.Label" for value "A".
        /// </summary>
        protected override string GetUndoRedoValueKey(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            return GetValueLabelKey(data.NewValue);
        }

        [ImportingFactoryAttribute]
        public new delegate RetainSourceData Factory(StrictSide side);
    }

    /// <summary>
    /// Toggle command for the FrequencyLoweringEnable trimmer, which is the trimmer whose state the
    /// data classes above read.
    /// </summary>
    [Export]
    public class FrequencyLoweringEnableSwitch : TrimmerBasedToggleCommand
    {
        [ImportingConstructorAttribute]
        public FrequencyLoweringEnableSwitch(
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(
                trimmerManager,
                undoRedoManager,
                programManager,
                sideCouplingManager,
                eventAggregator,
                fittingSupport,
                selectionSupport,
                sortingService,
                side)
        {
            ToggleCommand.LabelKey = "String.FrequencyLowering.Command.FrequencyLoweringEnable.Label";
        }

        /// <summary>
        /// The toggle moves the trimmer between these two values.
        /// </summary>
        protected override string OnValue { get; } = "On";

        protected override string OffValue { get; } = "Off";

        protected override string TrimmerName => "FrequencyLoweringEnable";
        
        protected override string UnitName => "FrequencyLowering";

        /// <summary>
        /// Includes ProgramSlot.P1, matching the slot the data classes use for their enable checks.
        /// </summary>
        public override string Path => TrimmerPath.Create(SystemPart.Program, Side, ProgramSlot.P1, UnitName, TrimmerName);

        /// <summary>
        /// Side is read through .Value here, so a Side without a value throws at this point.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Program, Side.Value.Flip(), ProgramSlot.P1, UnitName, TrimmerName);

        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";

        /// <summary>
        /// The first parameter is the command's own label key, followed by the label of the new
        /// value.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            var outputControlKey = "String.FrequencyLowering.Command.FrequencyLoweringEnable.Label";
            return new[] { outputControlKey, GetValueLabelKey(data.NewValue) };
        }

        /// <summary>
        /// For value "On" this returns
        /// "String.FrequencyLowering.Command.FrequencyLoweringEnable.On".
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return "String.FrequencyLowering.Command.FrequencyLoweringEnable." + value;
        }

        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        [ImportingFactoryAttribute]
        public delegate FrequencyLoweringEnableSwitch Factory(StrictSide side);
    }

    /// <summary>
    /// Exported as a single module instance that registers the frequency lowering view.
    /// </summary>
    [Export(typeof (IPhoenixModule), IsSingleton = true)]
    public class FrequencyLoweringModule : Module
    {
        [ImportingConstructor]
        public FrequencyLoweringModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register under the same name and region with the same view model, so
            // the toggle only chooses the view type.
            if(IsFeatureEnabled(FeatureName.FrequencyLoweringUpdated))
            {
                RegisterViewFactory<FrequencyLoweringView, FrequencyLoweringViewModel>("FrequencyLoweringView", "MainRegion");
            }
            else
            {
                RegisterViewFactory<FrequencyLoweringOldView, FrequencyLoweringViewModel>("FrequencyLoweringView", "MainRegion");
            }
        }
    }
}
