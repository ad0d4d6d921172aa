/*
 * A switch for the RetainSource trimmer on one side, built on FrequencyCompositionSwitchBase. It
 * permits coupling to the other side only when the frequency lowering helper reports lowering on
 * for that side, and it caches that state in a flag. Initialize fills the flag from Slot1. Each
 * later trimmer change that the helper matches to the other side's enable trimmer in the active
 * program refreshes it. Path and OtherSidePath share the unit and trimmer name and differ only in
 * side.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI.Core;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class RetainSourceSwitchBase : FrequencyCompositionSwitchBase
    {
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
        private readonly StrictSide side;
        /// <summary>
        /// Stays false until Initialize runs, so coupling the other side is refused before then.
        /// </summary>
        private bool isFrequencyLoweringOnOtherSide;

        [ImportingConstructor]
        public RetainSourceSwitchBase(StrictSide side, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, 
            Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(side, trimmerManager, undoRedoManager, programManager,
                   sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            this.side = side;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            ToggleCommand.LabelKey = "String.FrequencyComposition.Command.RetainSource";
        }

        public override void Initialize()
        {
            // The startup check reads program Slot1 for the flipped side, while OnTrimmerChanged
            // later reads the active program, so the two can disagree until a matching change
            // arrives.
            base.Initialize();
            // We need to have a state of Frequency Lowering on other side
            isFrequencyLoweringOnOtherSide = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(
                this.FittingSupport.Value.SessionId, TrimmerManager.Value, side.Flip(), ProgramSlot.Slot1);
        }

        /// <summary>
        /// Both the base condition and the cached other-side flag must hold; either being false
        /// blocks coupling.
        /// </summary>
        protected override bool CanCoupleOtherSide => base.CanCoupleOtherSide && isFrequencyLoweringOnOtherSide;
        protected override string TrimmerName => "RetainSource";
        public override string Path => TrimmerPath.Create(SystemPart.Device, Side.Value, UnitName, TrimmerName);
        /// <summary>
        /// For a switch on one side, this points at the same unit and RetainSource trimmer with
        /// Side.Value flipped.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Device, Side.Value.Flip(), UnitName, TrimmerName);

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);
            // The active program is turned into a locator name so the helper can match it against
            // the changed trimmer's path.
            var activeProgramSlot = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();
            var isOtherSideRetainSourceSwitch = frequencyLoweringTrimmerHelper.Value.ContainsFrequencyLoweringEnableTrimmer(eventData.TrimmerPath,
                side.Flip().ToString(), activeProgramSlot);
            // Changes to any other trimmer, side or program leave the cached flag as it was.
            if (isOtherSideRetainSourceSwitch)
            {
                // This reads the same active program slot that the check above used.
                isFrequencyLoweringOnOtherSide = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(
                    this.FittingSupport.Value.SessionId, TrimmerManager.Value, side.Flip(),
                    ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId));
            }

        }
    }
}
