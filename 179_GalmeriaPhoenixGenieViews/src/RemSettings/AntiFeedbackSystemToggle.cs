/*
 * Presents the REMControl unit's REMAntiFeedbackOn trimmer as an on/off command through
 * TrimmerBasedToggleCommand. OnValue and OffValue give the literal trimmer values true and false
 * for the two states. The path, names, undo/redo key and per-value keys match those of
 * AntiFeedbackSystem, which shows the same trimmer as hierarchical data. Initialize lets the base
 * class set up first and then refreshes ToggleCommand.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    [Export(new[] { typeof(AntiFeedbackSystemToggle) }, false)]
    public class AntiFeedbackSystemToggle : TrimmerBasedToggleCommand
    {
        private const string UnitNameValue = "REMControl";
        private const string TrimmerNameValue = "REMAntiFeedbackOn";

        // Unlike the getter overrides elsewhere, this is an auto-property initialised once. Its
        // value matches AntiFeedbackSystem.SortingContext.
        protected override string SortingContext { get; } = "RemSettings.AntiFeedbackSystem";

        [ImportingConstructor]
        public AntiFeedbackSystemToggle(Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            // This Id and LabelKey are the same as AntiFeedbackSystem's, so both present the
            // setting under one identity.
            Id = "RemSettings.AntiFeedbackSystem";
            LabelKey = "String.RemSettings.AntiFeedbackSystem.Label";
        }

        public override void Initialize()
        {
            base.Initialize();

            // Runs after base.Initialize so that the refresh sees the state the base
            // initialisation leaves behind.
            ToggleCommand.Refresh();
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

        protected override string GetId(string value)
        {
            return "RemSettings.AntiFeedbackSystem." + value;
        }

        protected override string OnValue
        {
            get
            {
                // This toggle's trimmer values are the strings true and false, whereas
                // FrequencyLoweringToggle uses On and Off. The literals are therefore set per
                // toggle rather than shared.
                return "true";
            }
        }

        protected override string OffValue
        {
            get
            {
                return "false";
            }
        }

        [ImportingFactory]
        public delegate AntiFeedbackSystemToggle Factory();
    }
}
