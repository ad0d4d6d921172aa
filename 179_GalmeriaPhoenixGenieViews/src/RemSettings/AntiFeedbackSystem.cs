/*
 * Exposes the REMControl unit's REMAntiFeedbackOn trimmer as hierarchical UI data built on
 * TrimmerBasedHierarchicalUIData. It supplies the binaural firmware-control path, the unit and
 * trimmer names, the undo/redo key, the sorting context and the prefixes for per-value label keys
 * and ids. AntiFeedbackSystemToggle targets the same unit and trimmer with the same Id and sorting
 * context, presenting the setting as a toggle rather than a hierarchy.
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
    [Export(new[] { typeof(AntiFeedbackSystem) }, false)]
    public class AntiFeedbackSystem : TrimmerBasedHierarchicalUIData
    {
        // Path, UnitName and TrimmerName all use these two constants, so the three cannot drift
        // apart. AntiFeedbackSystemToggle declares its own copies of the same values, which must
        // be kept equal by hand.
        private const string UnitNameValue = "REMControl";
        private const string TrimmerNameValue = "REMAntiFeedbackOn";

        [ImportingConstructor]
        public AntiFeedbackSystem(Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<Application.ApplicationCore.IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<CommonUI.ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            Id = "RemSettings.AntiFeedbackSystem";
            LabelKey = "String.RemSettings.AntiFeedbackSystem.Label";
        }

        public override string Path
        {
            get
            {
                return TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.FirmwareControl,
                                                  UnitNameValue, TrimmerNameValue);
            }
        }

        protected override string UnitName
        {
            get
            {
                return UnitNameValue;
            }
        }

        protected override string TrimmerName
        {
            get
            {
                return TrimmerNameValue;
            }
        }

        protected override string UndoRedoFormatKey
        {
            get
            {
                return "String.UndoRedo.RemSettings.AntiFeedbackSystem.Format(Value)";
            }
        }

        protected override string GetValueLabelKey(string value)
        {
            return "String.RemSettings.AntiFeedbackSystem." + value;
        }

        // A value v yields the id RemSettings.AntiFeedbackSystem.v, which is the constructor's Id
        // followed by a dot and the value.
        protected override string GetId(string value)
        {
            return "RemSettings.AntiFeedbackSystem." + value;
        }

        // This is the same string as the Id and as the toggle's SortingContext.
        protected override string SortingContext
        {
            get
            {
                return "RemSettings.AntiFeedbackSystem";
            }
        }

        [ImportingFactory]
        public delegate AntiFeedbackSystem Factory();
    }
}
