/*
 * Supplies the frequency-lowering curves that the factory adds to insertion gain, SPLogram,
 * FLogram and audiological graphs. It passes the shared dependencies to
 * FrequencyCurvesDataProvider and contributes exactly two UI curve factories, one for the lowering
 * source and one for the destination, both built from the trimmer manager and the
 * frequency-lowering helper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.Common;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    internal class FrequencyCompositionCurvesDataProvider : FrequencyCurvesDataProvider
    {
        /// <summary>
        /// Assigned on the first read of UiCurvesFactories and reused afterwards, which is why it
        /// is not readonly.
        /// </summary>
        private Collection<UiCurvesFactory> uiCurvesFactories;
        private readonly ITrimmerManager trimmerManager;
        private readonly IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper;

        public FrequencyCompositionCurvesDataProvider(
            IHighlightedAreaCurveCache selectedRangeCache,
            IResponseManager responseManager,
            ITrimmerManager trimmerManager,
            IEnumerable<ResponseTypeNode> supportedResponses,
            GraphConfiguration configuration,
            StrictSide side,
            string fittingSessionId,
            string locale,
            IFrequencyLoweringTrimmerHelper frequencyLoweringTrimmerHelper)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale)
        {
            this.trimmerManager = trimmerManager;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
        }

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
        {
            get
            {
                // Built lazily, so Configuration, Side, FittingSessionId and Locale are read at
                // the moment of the first access. Later reads return the same two factories with
                // those values already fixed inside them.
                if (uiCurvesFactories == null)
                {
                    this.uiCurvesFactories = new Collection<UiCurvesFactory>
                    {
                        new FrequencyLoweringSourceCurveFactory(trimmerManager, Configuration, Side, FittingSessionId, Locale, frequencyLoweringTrimmerHelper),                   
                        new FrequencyLoweringDestinationCurveFactory(trimmerManager, Configuration, Side, FittingSessionId, Locale, frequencyLoweringTrimmerHelper)
                    };
                }

                return uiCurvesFactories;
            }
        }
    }
}
