/*
 * Acts as the base class for power bass controls that are driven by a single trimmer. Subclasses
 * supply the trimmer name and may replace the default "PowerBass" unit. From those two names this
 * class derives the device path, the other-side path, the undo text key, the per-value label keys,
 * the ids and the sorting context. Every subclass shares one label key.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public abstract class PowerBassData : TrimmerBasedHierarchicalUIData
    {
        protected PowerBassData(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            StrictSide? side = null)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            LabelKey = "String.Accessories.PowerBass.Label";
        }

        #region implemented abstract members of UIDataBase

        /// <summary>
        /// Side may be null here, and it is handed to TrimmerPath.Create as it is.
        /// </summary>
        public override string Path => TrimmerPath.Create(SystemPart.Device, Side, UnitName, TrimmerName);

        protected override string OtherSidePath
        {
            get
            {
                // A null side has no opposite, so asking for the other-side path throws
                // InvalidOperationException. StreamConfigurationData instead passes the null on.
                if (Side.HasValue)
                {
                    return TrimmerPath.Create(SystemPart.Device, Side.Value.Flip(), UnitName, TrimmerName);
                }
                else
                {
                    throw new InvalidOperationException("Side is undefined");
                }
            }
        }

        /// <summary>
        /// For the phone subclass this gives
        /// "String.UndoRedo.PowerBass.PowerBassStreamerPhone.Format(PowerBassOption)".
        /// </summary>
        protected override string UndoRedoFormatKey => "String.UndoRedo.PowerBass." + TrimmerName + ".Format(PowerBassOption)";

        protected override string UnitName => "PowerBass";

        protected override string GetValueLabelKey(string value)
        {
            // The value is appended unchanged. For example, a value "On" maps to
            // "String.Accessories.PowerBass.On".
            return "String.Accessories.PowerBass." + value;
        }

        protected override string GetId(string value)
        {
            // The trimmer name prefix keeps ids distinct across trimmers. For example,
            // "PowerBassStreamerTV.On" differs from "PowerBassStreamerPhone.On".
            return TrimmerName + "." + value;
        }

        /// <summary>
        /// Each trimmer sorts within its own context, named after the trimmer.
        /// </summary>
        protected override string SortingContext => TrimmerName;

        #endregion
    }
}
