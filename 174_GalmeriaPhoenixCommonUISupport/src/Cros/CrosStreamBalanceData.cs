/*
 * Presents the Cros stream-balance trimmer as hierarchical UI data on top of
 * TrimmerBasedHierarchicalUIData. It supplies the names, path, label, id, graphic and undo/redo
 * keys that the base reads, and it also exposes CrosTransmitterSide, which is derived from Side.
 * Initialize sets a fixed label key after the base has run. Reinitialize raises a change
 * notification for CrosTransmitterSide so that bindings reread it. Instances come from the Factory
 * delegate, and UseSimpleUndoRedo switches an instance's undo/redo keys.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Cros
{
    [Export(typeof(CrosStreamBalanceData), IsSingleton = false)]
    public class CrosStreamBalanceData : TrimmerBasedHierarchicalUIData
    {
        private bool shouldUseSimpleUndoRedo;

        [ImportingConstructor]
        public CrosStreamBalanceData(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, 
            Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService) 
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
        }

        /// <summary>
        /// Side passed through Flip, or null when Side is null. It is not stored, which is why
        /// Reinitialize raises a change notification for it.
        /// </summary>
        public StrictSide? CrosTransmitterSide => Side?.Flip();

        public override string Path =>
            Application.BusinessTierFacade.TrimmerPath.Create(BusinessLogic.SystemPart.ContraLeftOrRight, Side,
                BusinessLogic.ProgramSlot.Frontal, UnitName, TrimmerName);

        protected override string UnitName => "Cros";
        protected override string TrimmerName => "CrosStreamBalance";
        /// <summary>
        /// In simple mode the format key is specific to stream balance and the label key is null;
        /// otherwise a generic format key is paired with a stream-balance label key.
        /// </summary>
        protected override string UndoRedoFormatKey => shouldUseSimpleUndoRedo ? "String.UndoRedo.Cros.StreamBalance.Format(Value)" : "String.UndoRedo.Format(Value)";
        protected override string UndoRedoLabelKey => shouldUseSimpleUndoRedo ? null : "String.UndoRedo.Cros.StreamBalance";

        /// <summary>
        /// Every value maps to the same graphic key, whatever the value is.
        /// </summary>
        protected override string GetGraphicKey(string value) => "PreferredSettings.Indicator";

        public override void Initialize()
        {
            base.Initialize();
            // Assigned after base.Initialize, so this key replaces any label key the base may have
            // set.
            LabelKey = "String.Cros.StreamBalance.Label";
        }

        public override void Reinitialize(StrictSide? side)
        {
            base.Reinitialize(side);

            // CrosTransmitterSide is computed from Side, which base.Reinitialize receives, so
            // bindings are told to reread it.
            RaisePropertyChanged(nameof(CrosTransmitterSide));
        }

        /// <summary>
        /// For a value "X" this gives "String.Cros.StreamBalance.X", and GetId gives
        /// "Cros.StreamBalance.X".
        /// </summary>
        protected override string GetValueLabelKey(string value) => $"String.Cros.StreamBalance.{value}";
        protected override string GetId(string value) => $"Cros.StreamBalance.{value}";
        protected override bool IsProgramCoupledTrimmer => false;

        /// <summary>
        /// While the selection is binaural the trimmer counts as unavailable, whatever the base
        /// check returns.
        /// </summary>
        protected override bool IsTrimmerAvailable(Trimmer trimmer) => base.IsTrimmerAvailable(trimmer) && !SelectionSupport.Value.IsBinaural;

        /// <summary>
        /// One-way switch; no member turns it back off.
        /// </summary>
        public void UseSimpleUndoRedo()
        {
            shouldUseSimpleUndoRedo = true;
        }

        [ImportingFactory]
        public delegate CrosStreamBalanceData Factory();
    }
}
