/*
 * Exposes the AdaptationManager unit's BinauralManualStep trimmer as a hierarchical UI data item
 * whose behaviour comes from TrimmerBasedHierarchicalUIData. The class only supplies strings: the
 * binaural firmware-control trimmer path, the unit and trimmer names, the undo/redo format key,
 * and the prefixes that turn each trimmer value into a label key and an id. It keeps no state
 * beyond what the base constructor receives and does not override SortingContext.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    [Export(new[] { typeof(AdaptationManager) }, false)]
    public class AdaptationManager : TrimmerBasedHierarchicalUIData
    {
        [ImportingConstructor]
        public AdaptationManager(Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<Application.ApplicationCore.IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<CommonUI.ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            // Id and LabelKey share the stem that GetId and GetValueLabelKey extend, so the item
            // and its values fall under one naming scheme.
            Id = "RemSettings.AdaptationManager";
            LabelKey = "String.RemSettings.AdaptationManager.Label";
        }

        public override string Path
        {
            get
            {
                // The unit and trimmer names appear here again as literals, as in UnitName and
                // TrimmerName. Change all three together so that the path and the names point at
                // the same trimmer.
                return TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.FirmwareControl, "AdaptationManager", "BinauralManualStep");
            }
        }

        protected override string UnitName
        {
            get
            {
                return "AdaptationManager";
            }
        }

        protected override string TrimmerName
        {
            get
            {
                return "BinauralManualStep";
            }
        }

        protected override string UndoRedoFormatKey
        {
            get
            {
                return "String.UndoRedo.RemSettings.AdaptationManager.Format(Value)";
            }
        }

        // A value v gives the key String.RemSettings.AdaptationManager.v, with the value appended
        // unchanged.
        protected override string GetValueLabelKey(string value)
        {
            return "String.RemSettings.AdaptationManager." + value;
        }

        protected override string GetId(string value)
        {
            return "RemSettings.AdaptationManager." + value;
        }

        [ImportingFactory]
        public delegate AdaptationManager Factory();
    }
}
