/*
 * Describes the binaural DAI FM startup-program setting for the TrimmerBasedHierarchicalUIData
 * base. It supplies the trimmer path under SystemPart.Accessories, the unit and trimmer names, and
 * the keys for value labels, element ids and undo text. Unlike the program-change toggle, each
 * value gets its own label key. Instances come from Factory and are initialized and subscribed by
 * DaiFmAccessoriesViewModel.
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
    [Export(typeof(DAIStartupProgramData), IsSingleton = false)]
    public class DAIStartupProgramData : TrimmerBasedHierarchicalUIData
    {
        [ImportingConstructor]
        public DAIStartupProgramData(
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
                  sortingService)
        {
        }

        public override string Path
        {
            get { return TrimmerPath.CreateBinaural(SystemPart.Accessories, UnitName, TrimmerName); }
        }

        protected override string UnitName { get { return "DAIFM"; } }
        protected override string TrimmerName { get { return "DAIStartupProgram"; } }
        /// <summary>
        /// The "Format(Value)" suffix is part of the key text itself; the string is returned
        /// exactly as written.
        /// </summary>
        protected override string UndoRedoFormatKey { get { return "String.UndoRedo.DaiFmAccessories.StartupProgram.Format(Value)"; } }

        protected override string GetValueLabelKey(string value)
        {
            // Each value maps to its own key; for example, value "A" gives
            // "String.DaiFmAccessories.DAIStartupProgram.A".
            return "String.DaiFmAccessories." + TrimmerName + "." + value;
        }

        protected override string GetId(string value)
        {
            // The id prefix uses "StartupProgram" rather than TrimmerName, so ids read
            // "Accessories.DaiFm.StartupProgram." followed by the value.
            return "Accessories.DaiFm.StartupProgram." + value;
        }

        [ImportingFactory]
        public delegate DAIStartupProgramData Factory();
    }
}
