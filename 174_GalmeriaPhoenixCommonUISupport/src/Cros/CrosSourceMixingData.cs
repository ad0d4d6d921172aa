/*
 * Presents the Cros source-mixing trimmer as hierarchical UI data on top of
 * TrimmerBasedHierarchicalUIData. It supplies the unit and trimmer names, path, label and id keys,
 * and undo/redo text keys that the base class reads. The export is marked non-singleton, and
 * Factory is the delegate consumers use to create instances. UseSimpleUndoRedo can be called on an
 * instance to switch it to a different pair of undo/redo keys.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Cros
{
    [Export(typeof(CrosSourceMixingData), IsSingleton = false)]
    public class CrosSourceMixingData : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Set only by UseSimpleUndoRedo and never cleared; it selects between the two undo/redo
        /// key pairs below.
        /// </summary>
        private bool shouldUseSimpleUndoRedo;

        [ImportingConstructor]
        public CrosSourceMixingData(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, 
            Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService) 
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
        }

        /// <summary>
        /// Recomputed on every read, so it follows the current Side; it combines the contralateral
        /// system part, the frontal program slot, "Cros" and "CrosSourceMixing".
        /// </summary>
        public override string Path =>
            Application.BusinessTierFacade.TrimmerPath.Create(BusinessLogic.SystemPart.ContraLeftOrRight, Side,
                BusinessLogic.ProgramSlot.Frontal, UnitName, TrimmerName);

        protected override string UnitName => "Cros";
        protected override string TrimmerName => "CrosSourceMixing";
        /// <summary>
        /// In simple mode the format key is specific to source mixing and the label key is null;
        /// otherwise a generic format key is paired with a source-mixing label key.
        /// </summary>
        protected override string UndoRedoFormatKey => shouldUseSimpleUndoRedo ? "String.UndoRedo.Cros.SourceMixing.Format(Value)" : "String.UndoRedo.Format(Value)";
        protected override string UndoRedoLabelKey => shouldUseSimpleUndoRedo ? null : "String.UndoRedo.Cros.SourceMixing";

        /// <summary>
        /// For a value "X" this gives the label key "String.Cros.SourceMixing.X", and GetId below
        /// gives "Cros.SourceMixing.X".
        /// </summary>
        protected override string GetValueLabelKey(string value) => $"String.Cros.SourceMixing.{value}";
        protected override string GetId(string value) => $"Cros.SourceMixing.{value}";
        protected override bool IsProgramCoupledTrimmer => false;

        /// <summary>
        /// Adds one condition to the base check: while the selection is binaural the trimmer counts
        /// as unavailable, whatever the base returns.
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
        public delegate CrosSourceMixingData Factory();
    }
}
