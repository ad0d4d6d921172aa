/*
 * Exposes the FrequencyLowering unit's BinauralFrequencyLoweringEnable trimmer as hierarchical UI
 * data through TrimmerBasedHierarchicalUIData. Unlike the other RemSettings items, its Path is not
 * fixed. Each read of Path calls GetPath, which asks the trimmer manager whether the current
 * fitting session has a FrequencyLoweringEnable trimmer and yields an empty path when it does not.
 * When the trimmer exists, the path is a binaural firmware-control path tied to the
 * FrequencyLowering program slot.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    [Export(new[] { typeof(FrequencyLowering) }, false)]
    public class FrequencyLowering : TrimmerBasedHierarchicalUIData
    {
        private const string UnitNameValue = "FrequencyLowering";
        private const string TrimmerNameValue = "BinauralFrequencyLoweringEnable";

        [ImportingConstructor]
        public FrequencyLowering(Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<Application.ApplicationCore.IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<CommonUI.ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            Id = "RemSettings.FrequencyLowering";
            LabelKey = "String.RemSettings.FrequencyLowering.Label";
        }

        public override string Path
        {
            get
            {
                // The path is recomputed on every read, so each access runs a trimmer query
                // against the current session.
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

        // Returns string.Empty when TrimmerManager is null or the query finds no match. Otherwise
        // it returns the binaural path for ProgramSlot.FrequencyLowering.
        string GetPath()
        {
            string path = string.Empty;

            // This checks only the Lazy wrapper itself. Its Value and FittingSupport.Value are
            // resolved only inside the branch.
            if (TrimmerManager != null)
            {
                // With UnitNameValue FrequencyLowering, the interpolated trimmer name is
                // FrequencyLoweringEnable, which differs from TrimmerNameValue
                // BinauralFrequencyLoweringEnable. The probe path is built under
                // SystemPart.Fitting with two null arguments.
                string traimmerPath = TrimmerPath.Create(SystemPart.Fitting, null, null, UnitNameValue, $"{UnitNameValue}Enable");

                if (TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, traimmerPath).Length > 0)
                {
                    path = TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.FirmwareControl,
                                                      ProgramSlot.FrequencyLowering, UnitNameValue, TrimmerNameValue);
                }
            }

            return path;
        }

        [ImportingFactory]
        public delegate FrequencyLowering Factory();
    }
}
