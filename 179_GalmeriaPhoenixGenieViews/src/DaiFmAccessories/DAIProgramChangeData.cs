/*
 * Exposes the binaural DAI FM program-change setting as an on/off toggle built on
 * TrimmerBasedToggleCommand. It supplies the base class with the trimmer path under
 * SystemPart.Accessories, the unit and trimmer names, and the keys for the label, element ids and
 * undo text, plus the two trimmer values the toggle works with. Instances come from Factory;
 * DaiFmAccessoriesViewModel owns one and calls its Initialize and subscribe methods.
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
    [Export(typeof(DAIProgramChangeData), IsSingleton = false)]
    public class DAIProgramChangeData : TrimmerBasedToggleCommand
    {
        [ImportingConstructor]
        public DAIProgramChangeData(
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
            // LabelKey is assigned first because the next line copies it to the toggle command,
            // which gives the command the same label.
            LabelKey = "String.DaiFmAccessories.DAIProgramChange.Label";
            ToggleCommand.LabelKey = LabelKey;
        }

        public override string Path
        {
            get { return TrimmerPath.CreateBinaural(SystemPart.Accessories, UnitName, TrimmerName); }
        }

        protected override string UnitName { get { return "DAIFM"; } }
        protected override string TrimmerName { get { return "DAIProgramChange"; } }

        protected override string UndoRedoFormatKey
        {
            // The undo text follows the current checked state: checked gives
            // "String.UndoRedo.DaiFmAccessories.DAIProgramChange.Deactivate", and unchecked gives
            // the same key ending in "Activate".
            get { return string.Format("String.UndoRedo.DaiFmAccessories.{0}.{1}", TrimmerName, ToggleCommand.IsChecked ? "Deactivate" : "Activate"); }
        }

        protected override string GetValueLabelKey(string value)
        {
            // The same key comes back whatever value is passed:
            // "String.DaiFmAccessories.DAIProgramChange.Label".
            return "String.DaiFmAccessories." + TrimmerName + ".Label";
        }

        protected override string GetId(string value)
        {
            // The value is appended unchanged, so "Enable" yields
            // "Accessories.DaiFm.ProgramChange.Enable".
            return "Accessories.DaiFm.ProgramChange." + value;
        }

        /// <summary>
        /// Paired with OffValue below, these are the two trimmer values the base toggle class maps
        /// its on and off states to, with on returning "Disable" and off returning "Enable".
        /// </summary>
        protected override string OnValue
        {
            get { return "Disable"; }
        }

        protected override string OffValue
        {
            get { return "Enable"; }
        }

        [ImportingFactory]
        public delegate DAIProgramChangeData Factory();
    }
}
