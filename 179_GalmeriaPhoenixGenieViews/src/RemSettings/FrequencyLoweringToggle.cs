/*
 * Presents the FrequencyLowering unit's BinauralFrequencyLoweringEnable trimmer as an on/off
 * command through TrimmerBasedToggleCommand, with On and Off as the trimmer values for the two
 * states. Path is worked out on each read by GetPath. GetPath returns the binaural
 * firmware-control path for the FrequencyLowering program slot only when the current session has a
 * FrequencyLoweringEnable trimmer, and an empty string otherwise. Ids, label keys, the undo/redo
 * key and the sorting context match those of FrequencyLowering, which shows the same trimmer as
 * hierarchical data.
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

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    [Export(new[] { typeof(FrequencyLoweringToggle) }, false)]
    public class FrequencyLoweringToggle : TrimmerBasedToggleCommand
    {
        private const string UnitNameValue = "FrequencyLowering";
        private const string TrimmerNameValue = "BinauralFrequencyLoweringEnable";

        [ImportingConstructor]
        public FrequencyLoweringToggle(Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            Id = "RemSettings.FrequencyLowering";
            LabelKey = "String.RemSettings.FrequencyLowering.Label";
        }

        public override void Initialize()
        {
            base.Initialize();

            // Refreshes the command only after the base class has initialised, so that its state
            // reflects the base setup.
            ToggleCommand.Refresh();
        }

        public override string Path
        {
            get
            {
                // The path is not cached. Every read queries the trimmer manager, so the result
                // can change as the session changes.
                return GetPath();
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
                return "String.UndoRedo.RemSettings.FrequencyLowering.Format(Value)";
            }
        }

        protected override string GetValueLabelKey(string value)
        {
            return "String.RemSettings.FrequencyLowering." + value;
        }

        protected override string GetId(string value)
        {
            return "RemSettings.FrequencyLowering." + value;
        }

        protected override string SortingContext
        {
            get
            {
                return "RemSettings.FrequencyLowering";
            }
        }

        // Uses the same logic as FrequencyLowering.GetPath, so the two copies must be changed
        // together. The query probes FrequencyLoweringEnable (UnitNameValue plus Enable), not
        // TrimmerNameValue, and any positive match count selects the firmware-control path.
        string GetPath()
        {
            string path = string.Empty;

            // Only the Lazy wrapper is tested for null. A null TrimmerManager leaves the path as
            // string.Empty.
            if (TrimmerManager != null)
            {
                string traimmerPath = TrimmerPath.Create(SystemPart.Fitting, null, null, UnitNameValue, $"{UnitNameValue}Enable");

                if (TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, traimmerPath).Length > 0)
                {
                    path = TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.FirmwareControl,
                                                      ProgramSlot.FrequencyLowering, UnitNameValue, TrimmerNameValue);
                }
            }

            return path;
        }

        protected override string OnValue
        {
            get
            {
                // These are On and Off, against true and false in AntiFeedbackSystemToggle,
                // because each toggle names the literal values of its own trimmer.
                return "On";
            }
        }

        protected override string OffValue
        {
            get
            {
                return "Off";
            }
        }

        [ImportingFactory]
        public delegate FrequencyLoweringToggle Factory();
    }
}
