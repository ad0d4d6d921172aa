/*
 * Pediatric noise reduction transition setting tied to one side that it stores itself, while its
 * base constructor is given null for the side. Its trimmers are available only while noise
 * reduction is active. They can be edited when noise reduction is on, or when pediatric
 * directionality is adaptive on the stored side. Both checks query the current fitting session
 * through the trimmer manager.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(typeof(PediatricNoiseReductionTransitionSettingsData), IsSingleton = false)]
    public class PediatricNoiseReductionTransitionSettingsData : PediatricSettingsData
    {
        private readonly StrictSide side;

        [ImportingConstructor]
        public PediatricNoiseReductionTransitionSettingsData(
            string trimmerName,
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerName, null, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,
                fittingSupport, selectionSupport, sortingService, noiseSuppressionSupport)
        {
            this.side = side;
        }

        [ImportingFactory]
        public delegate PediatricNoiseReductionTransitionSettingsData Factory(string trimmerName, StrictSide side);

        /// <summary>
        /// The same availability rule as PediatricNoiseReductionSettingsData: base availability
        /// plus active noise reduction.
        /// </summary>
        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            return base.IsTrimmerAvailable(trimmer)
                && NoiseSuppressionTrimmerHelper.IsNoiseReductionActive(FittingSupport.Value.SessionId, TrimmerManager.Value);
        }

        /// <summary>
        /// Either condition is enough besides the base check. The directionality query runs only
        /// when noise reduction is off, and it uses the side held in this class rather than the
        /// null given to the base.
        /// </summary>
        protected override bool IsTrimmerEnabled(Trimmer trimmer)
        {
            return base.IsTrimmerEnabled(trimmer)
                && (NoiseSuppressionTrimmerHelper.IsNoiseReductionOn(FittingSupport.Value.SessionId, TrimmerManager.Value)
                    || NoiseSuppressionTrimmerHelper.IsPediatricDirectionalityAdaptive(side, TrimmerManager.Value, FittingSupport.Value.SessionId));
        }
    }
}
