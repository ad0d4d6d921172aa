/*
 * Provides UI data for a global phone-program attenuation trimmer on the system part, built on the
 * shared trimmer-based base class. The overrides give the base class the unit name, trimmer name,
 * resource keys and IDs it uses. The export is not a singleton, and instances come from the
 * Factory delegate. The trimmer counts as available only when the base check passes and the
 * current selection is binaural.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(serviceTypes: new[] { typeof(GlobalPhoneProgramAttenuationData) }, IsSingleton = false)]
    public class GlobalPhoneProgramAttenuationData : TrimmerBasedHierarchicalUIData
    {
        [ImportingConstructor]
        public GlobalPhoneProgramAttenuationData
        (
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService
        )
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            LabelKey = "String.AutoPhoneAccessories.Reduction.Label";
        }

        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            return base.IsTrimmerAvailable(trimmer) && SelectionSupport.Value.IsBinaural;
        }

        // The path is built from the system part plus UnitName and TrimmerName, so changing either
        // property changes the address the base class uses.
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.System, UnitName, TrimmerName);
        protected override string UnitName => "InputSourceGlobal";
        protected override string TrimmerName => "GlobalPhoneProgramAttenuation";
        protected override string UndoRedoFormatKey => "String.UndoRedo.AutoPhoneAccessories.Reduction.Format(Value)";
        // Example: a value "High" gives the key
        // "String.AutoPhoneAccessories.Reduction.High.Label".
        protected override string GetValueLabelKey(string value) => "String.AutoPhoneAccessories.Reduction." + value + ".Label";
        // Example: a value "High" gives the ID "ShadowReduction.High".
        protected override string GetId(string value) => "ShadowReduction." + value;

        // Sorting is keyed by the trimmer name, "GlobalPhoneProgramAttenuation".
        protected override string SortingContext => TrimmerName;

        [ImportingFactory]
        public delegate GlobalPhoneProgramAttenuationData Factory();
    }
}
