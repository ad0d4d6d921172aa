/*
 * Describes the per-side DAI FM "M relative to DAI" setting for the TrimmerBasedHierarchicalUIData
 * base. Unlike the binaural DAI settings, each instance is bound to one StrictSide given at
 * creation, and its trimmer path is built under SystemPart.Instrument for that side. OtherSidePath
 * names the same trimmer on the opposite side. DaiFmAccessoriesViewModel creates one instance per
 * side through Factory.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DaiFmAccessories
{
    [Export(typeof(MRelativeToDaiData), IsSingleton = false)]
    public class MRelativeToDaiData : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// The side is forwarded as the last base argument; Path and OtherSidePath read it back
        /// through Side.Value.
        /// </summary>
        [ImportingConstructor]
        public MRelativeToDaiData(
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
        }

        public override string Path
        {
            get { return TrimmerPath.Create(SystemPart.Instrument, Side.Value, UnitName, TrimmerName); }
        }

        protected override string UnitName { get { return "DAIFM"; } }
        protected override string TrimmerName { get { return "MRelativeToDAI"; } }
        /// <summary>
        /// As with the startup program, "Format(Value)" is literal text within the returned key.
        /// </summary>
        protected override string UndoRedoFormatKey { get { return "String.UndoRedo.DaiFmAccessories.MRelativeToDAI.Format(Value)"; } }

        protected override string GetValueLabelKey(string value)
        {
            // For example, value "A" gives "String.DaiFmAccessories.MRelativeToDAI.A".
            return "String.DaiFmAccessories." + TrimmerName + "." + value;
        }

        protected override string GetId(string value)
        {
            // Ids use "SourceBase" rather than the trimmer name, so value "A" gives
            // "Accessories.DaiFm.SourceBase.A".
            return "Accessories.DaiFm.SourceBase." + value;
        }

        protected override string OtherSidePath
        {
            get
            {
                // Same unit and trimmer with the side flipped: for a Left instance this is the
                // Right instrument's path, and for a Right instance it is the Left instrument's
                // path.
                return TrimmerPath.Create(
                    SystemPart.Instrument,
                    Side.Value.Flip(),
                    UnitName,
                    TrimmerName);
            }
        }

        /// <summary>
        /// Callers choose the side at creation, as in mRelativeToDaiDataFactory(StrictSide.Left).
        /// </summary>
        [ImportingFactory]
        public delegate MRelativeToDaiData Factory(StrictSide side);
    }
}
