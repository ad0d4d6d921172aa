/*
 * Pediatric noise reduction setting whose trimmers are available only while noise reduction is
 * active in the current session. It is created through a factory taking a trimmer name and an
 * optional side, which it forwards unchanged to the base. It also sorts its options under a
 * context built from the trimmer name. Options are identified by the raw trimmer value.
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
    [Export(typeof(PediatricNoiseReductionSettingsData), IsSingleton = false)]
    public class PediatricNoiseReductionSettingsData : PediatricSettingsData
    {
        [ImportingConstructor]
        public PediatricNoiseReductionSettingsData(
            string trimmerName,
            StrictSide? side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerName, side, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,
                fittingSupport, selectionSupport, sortingService, noiseSuppressionSupport)
        {
        }

        [ImportingFactory]
        public delegate PediatricNoiseReductionSettingsData Factory(string trimmerName, StrictSide? side);

        /// <summary>
        /// Base availability and active noise reduction must both hold; the session query is
        /// skipped when the base check already fails.
        /// </summary>
        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            return base.IsTrimmerAvailable(trimmer)
                && NoiseSuppressionTrimmerHelper.IsNoiseReductionActive(FittingSupport.Value.SessionId, TrimmerManager.Value);
        }

        /// <summary>
        /// For trimmerName Foo the context is "NoiseSuppression.Foo", so each noise reduction
        /// trimmer sorts under its own context.
        /// </summary>
        protected override string SortingContext => "NoiseSuppression." + trimmerName;

        /// <summary>
        /// The option id is the trimmer value itself, so a value such as "3" yields an option with
        /// Id "3".
        /// </summary>
        protected override string GetId(string value)
        {
            return value;
        }
    }
}
