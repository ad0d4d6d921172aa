/*
 * Represents the overall tinnitus volume of one side as a volume control bound to the Tinnitus
 * OverallVolume trimmer in program slot 1. The opposite side's path is used for side coupling in
 * the volume context. Initialize sets the label, a tooltip showing the rounded level, and an Id
 * built from unit, trimmer and side. Trimmer change events also refresh Description.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;
using BusinessLogicSystemPart = Galmeria.Phoenix.BusinessLogic.SystemPart;
using BusinessLogicProgramSlot = Galmeria.Phoenix.BusinessLogic.ProgramSlot;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(TinnitusSignalLevel))]
    public class TinnitusSignalLevel : TrimmerBasedVolumeData
    {
        [ImportingConstructor]
        public TinnitusSignalLevel(StrictSide side, Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, 
            Lazy<IFittingSupport> fittingSupport, Lazy<IEventAggregator> eventAggregator, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<ISelectionSupport> selectionSupport)
            : base(trimmerManager, undoRedoManager, programManager, fittingSupport, eventAggregator, sideCouplingManager, selectionSupport, side)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // The tooltip is produced on demand by SignalLevelTooltip, so it reflects the current
            // Value each time it is resolved.
            SetResourceDelegates("String.Tinnitus.OveralVolume.Label".GetStringResolver(), SignalLevelTooltip);
            // The Id joins unit, trimmer and side with dots, starting with Tinnitus.OverallVolume.
            Id = $"{UnitName}.{TrimmerName}.{Side}";
        }

        /// <summary>
        /// The path is always built for Program1, whatever program is active; OtherSidePath uses
        /// the flipped side, so a Left instance couples to the Right trimmer path.
        /// </summary>
        public override string Path => TrimmerPath.Create(BusinessLogicSystemPart.Sound, Side.Value, BusinessLogicProgramSlot.Program1, UnitName, TrimmerName);
        protected override string OtherSidePath => TrimmerPath.Create(BusinessLogicSystemPart.Sound, Side.Value.Flip(), BusinessLogicProgramSlot.Program1, UnitName, TrimmerName);
        protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Volume;
        protected override string UnitName => "Tinnitus";
        protected override string TrimmerName => "OverallVolume";

        protected override string UndoRedoFormatKey => "String.UndoRedo.Tinnitus.OveralVolume.Format(Delta)";

        protected override string GetValueLabelKey(double value, int delta)
        {
            // A zero delta is labelled Decreased; only a positive delta reads Increased.
            return delta <= 0 ? "String.UndoRedo.Tinnitus.OveralVolume.Decreased" : "String.UndoRedo.Tinnitus.OveralVolume.Increased";
        }

        protected override string IncreaseCommandGraphicKey => "Plus.Icon";

        protected override string DecreaseCommandGraphicKey => "Minus.Icon";

        #region Event handlers

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);
            // Raises a change for Description after the base handling, so bound text picks up the
            // new trimmer value.
            RaisePropertyChanged(nameof(Description));
        }

        #endregion Event handlers

        private string SignalLevelTooltip()
        {
            var tooltipFormat = "String.Tinnitus.SignalLevel.Description.Format(Level)".GetString();
            // Value is rounded to a whole number and formatted with the invariant culture, so 42.6
            // shows as 43. Math.Round defaults to rounding half to even, so 42.5 shows as 42.
            return string.Format(CultureInfo.InvariantCulture, tooltipFormat, Math.Round(Value));
        }

        [ImportingFactory]
        public delegate TinnitusSignalLevel Factory(StrictSide side);
    }
}
