/*
 * Toggle command for the tinnitus on/off trimmer, with the values "On" and "Off". Toggling,
 * undo/redo, side coupling and sorting come from TrimmerBasedToggleCommand and the injected
 * services. This class supplies only the trimmer identity, the values and the string keys. The
 * path is binaural and fixed to Program1 in the Fitting part, so it does not follow the active
 * program.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    [Export(typeof(TinnitusOnOff))]
    public class TinnitusOnOff : TrimmerBasedToggleCommand, ITinnitusControl
    {
        protected override string SortingContext { get; } = "Tinnitus.TinnitusOnOff";
        protected override string UndoRedoFormatKey { get; } = "String.UndoRedo.Tinnitus.TinnitusOnOff.Format(OnOff)";

        [ImportingConstructor]
        public TinnitusOnOff(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            // Resource key for the command's label. Each value has its own label key from
            // GetValueLabelKey.
            LabelKey = "String.Tinnitus.TinnitusOnOff.Label";
        }

        public override string Path => TrimmerPath.CreateBinaural(SystemPart.Fitting, ProgramSlot.Program1, "Tinnitus", "TinnitusOnOff");
        protected override string OnValue => "On";
        protected override string OffValue => "Off";

        protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Tinnitus;
        protected override string UnitName => "Tinnitus";
        protected override string TrimmerName => "TinnitusOnOff";

        /// <summary>
        /// Builds a label key for each value. For example, "On" gives
        /// "String.Tinnitus.TinnitusOnOff.On.Label".
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            return "String.Tinnitus." + TrimmerName + "." + value + ".Label";
        }

        /// <summary>
        /// Builds an id for each value from the trimmer name. For example, "Off" gives
        /// "TinnitusOnOff.Off".
        /// </summary>
        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        [ImportingFactory]
        public delegate TinnitusOnOff Factory();
    }
}
