/*
 * Supplies the names that make one indicator option a trimmer-backed hierarchical UI item for a
 * single side, while the base class does the trimmer handling. The constructor takes the group,
 * section, trimmer and unit names and builds the label key and id from them. Overrides derive the
 * trimmer paths, value labels, ids and undo/redo keys from the same names. UseSimpleUndoRedo
 * switches the undo/redo keys to a per-group, per-trimmer format.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(typeof(IndicatorOptionCommand), IsSingleton = false)]
    public class IndicatorOptionCommand : TrimmerBasedHierarchicalUIData, IIndicatorDataItem
    {
        private readonly string trimmerName;
        private readonly string unitName;
        private readonly string groupName;
        private readonly string sectionName;
        private bool shouldUseSimpleUndoRedo;

        [ImportingConstructor]
        public IndicatorOptionCommand(
            StrictSide side,
            string trimmerName,
            string unitName,
            string groupName,
            string sectionName,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.trimmerName = trimmerName;
            this.unitName = unitName;
            this.groupName = groupName;
            this.sectionName = sectionName;

            // TrimmerName returns the field assigned just above. For group "G", section "S" and
            // trimmer "T", LabelKey is "String.G.S.T" and Id is "S.T".
            LabelKey = "String." + this.groupName + "." + this.sectionName + "." + TrimmerName;
            Id = this.sectionName + "." + TrimmerName;
        }

        /// <summary>
        /// Callers supply only these five runtime values, and the remaining constructor arguments
        /// come from composition.
        /// </summary>
        [ImportingFactory]
        public delegate IndicatorOptionCommand Factory(StrictSide side, string trimmerName, string unitName, string groupName, string sectionName);

        public override string Path => TrimmerPath.Create(SystemPart.Device, Side, UnitName, TrimmerName);

        /// <summary>
        /// Same unit and trimmer as Path, but on the flipped side.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Device, Side.Value.Flip(), UnitName, TrimmerName);

        protected override string TrimmerName => trimmerName;

        /// <summary>
        /// In simple mode, for group "G" and trimmer "T", the key is
        /// "String.UndoRedo.G.T.Format(Value)" and UndoRedoLabelKey is null. Otherwise a shared
        /// format key is used together with the label key "String.UndoRedo.G.T".
        /// </summary>
        protected override string UndoRedoFormatKey => shouldUseSimpleUndoRedo
            ? $"String.UndoRedo.{groupName}.{TrimmerName}.Format(Value)"
            : "String.UndoRedo.Format(Value)";

        protected override string UndoRedoLabelKey => shouldUseSimpleUndoRedo
            ? null
            : "String.UndoRedo." + groupName + "." + TrimmerName;

        protected override string UnitName => unitName;

        /// <summary>
        /// With LabelKey "String.G.S.T" and value "On", this gives "String.G.S.T.On".
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return LabelKey + "." + value;
        }

        /// <summary>
        /// One parameter key, built from the change's new value, for example
        /// "String.UndoRedo.G.T.On".
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            return new[] { $"String.UndoRedo.{groupName}.{TrimmerName}.{data.NewValue}" };
        }

        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        /// <summary>
        /// One-way switch with no reset. It affects only the undo/redo keys read after the call.
        /// </summary>
        public void UseSimpleUndoRedo()
        {
            shouldUseSimpleUndoRedo = true;
        }

        /// <summary>
        /// The side coupling data is not used, and only the base Initialize runs.
        /// </summary>
        public void Initialize(SideCouplingData sideCouplingData)
        {
            Initialize();
        }

        public string IndicatorLabel()
        {
            return Label;
        }
    }
}
