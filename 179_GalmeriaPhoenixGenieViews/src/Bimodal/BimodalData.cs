using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    /// <summary>
    /// Base class for the bimodal trimmer based settings.
    /// </summary>
    public abstract class BimodalData : TrimmerBasedHierarchicalUIData
    {
        private readonly string trimmerName;
        private readonly StrictSide side;
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref= "BimodalData" /> class.
        /// </summary>
        protected BimodalData(string trimmerName, StrictSide side, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            // The trimmer name doubles as the item Id, the last segment of both trimmer paths and
            // the stem of every string key built below, so it must match the trimmer store name
            // exactly.
            this.trimmerName = trimmerName;
            this.side = side;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            Id = trimmerName;
            // For a trimmer name of "OverallLoudness" this gives "String.Bimodal.OverallLoudness".
            LabelKey = "String.Bimodal." + this.trimmerName;
        }

        /// <summary>
        /// Read Bimodal Data for FLST and FLE selection
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Both flags are read from program slot 1 only, whichever program is active, and they
            // decide IsEnabled in derived items, so they must be set before the property change is
            // raised.
            IsFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.Slot1);
            IsFrequencyCutoffActiveOn = BimodalTrimmerHelper.IsFrequencyCutoffActiveOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.Slot1);

            // Raised by name so that bindings re-read IsEnabled, including the version a derived
            // class declares with the same name.
            RaisePropertyChanged(nameof(IsEnabled));
        }

        /// <summary>
        /// Refresh the UI data item.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // Commands cache their can-execute state, so after a refresh they are re-queried
            // against the new selection.
            RefreshCommands();
        }

        /// <summary>
        /// Gets a value indicating whether the dependable Frequency Lowering feature is enabled.
        /// </summary>
        protected bool IsFrequencyLoweringEnabled { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the dependable Frequency CutOff feature is enabled.
        /// </summary>
        protected bool IsFrequencyCutoffActiveOn { get; private set; }

        /// <summary>
        /// Gets the path to the trimmer in the DSP Trimmer store.
        /// </summary>
        public override string Path
        {
            // The own-side path names program slot 1 explicitly, while OtherSidePath passes no
            // slot, so the two paths are built by different overloads.
            get { return TrimmerPath.Create(SystemPart.Unit, side, ProgramSlot.Slot1, UnitName, TrimmerName); }
        }

        /// <summary>
        /// Gets the other side path.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Unit, side.Flip(), UnitName, TrimmerName);

        /// <summary>
        /// Gets the UndoRedo description format key.
        /// </summary>
        protected override string UndoRedoFormatKey
        {
            get { return "String.UndoRedo.Format(TrimmerName.TrimmerValue)"; }
        }

        /// <summary>
        /// Gets the name of the unit.
        /// </summary>
        protected override string UnitName
        {
            get { return "BiModal"; }
        }

        /// <summary>
        /// Gets the name of the trimmer for this UI part. Used to build trimmer paths.
        /// </summary>
        protected override string TrimmerName
        {
            get { return trimmerName; }
        }

        /// <summary>
        /// Title string for undo redo purpose.
        /// </summary>
        /// <param name="data">The change data.</param>
        /// <returns>The array of string of undo redo title string.</returns>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            string trimmerNameKey = "String.Bimodal." + TrimmerName;
            // The second key is the label of the new value, for example
            // "String.Bimodal.OverallLoudness.2.Label" for a new value of "2".
            return new[] { trimmerNameKey, GetValueLabelKey(data.NewValue) };
        }

        /// <summary>
        /// Gets the label key for specified value.
        /// </summary>
        /// <param name="value">The value from trimmer.</param>
        /// <returns>The label key.</returns>
        protected override string GetValueLabelKey(string value)
        {
            return "String.Bimodal." + TrimmerName + "." + value + ".Label";
        }

        /// <summary>
        /// Gets the graphic key for specified value.
        /// </summary>
        /// <param name="value">The value from trimmer.</param>
        /// <returns>The graphic key.</returns>
        protected override string GetGraphicKey(string value)
        {
            return "PreferredSettings.Indicator";
        }

        /// <summary>
        /// Gets the id for specified value.
        /// </summary>
        /// <param name="value">The value from trimmer.</param>
        /// <returns>The id key.</returns>
        protected override string GetId(string value)
        {
            // Ids are "trimmer.value", so items of different bimodal trimmers never share an Id.
            return TrimmerName + "." + value;
        }

        /// <summary>
        /// Called when the trimmer changed.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            // Trimmer events from any other fitting session are ignored.
            bool isCurrentSessionId = eventData.FittingSessionId == FittingSupport.Value.SessionId;

            if (!isCurrentSessionId)
            {
                return;
            }

            string program = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();
            // The check uses the active program's name, while the flags below are still read from
            // slot 1.
            bool isTrimmerPathRelatedToFrequencyCutoffActiveOnValue = BimodalTrimmerHelper.ContainsFrequencyCutoffActiveTrimmer(eventData.TrimmerPath, side.ToString(), program);

            if (!isTrimmerPathRelatedToFrequencyCutoffActiveOnValue)
            {
                return;
            }

            // Both flags are re-read only when the changed path concerns the frequency cutoff
            // trimmer, so that the enabled state follows that trimmer.
            IsFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.Slot1);
            IsFrequencyCutoffActiveOn = BimodalTrimmerHelper.IsFrequencyCutoffActiveOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.Slot1);

            RaisePropertyChanged(nameof(IsEnabled));
            RefreshCommands();
        }

        /// <summary>
        /// Refreshes the commands in the case of a refreshed group is shown in the UI
        /// </summary>
        protected virtual void RefreshCommands()
        {
        }
    }
}
