/*
 * Frequency curve provider for in-situ audiometry bounds. It offers a bounds curve factory and a
 * safe-bounds factory, both created on first use. It also adjusts each response definition the
 * base class builds: the two safe output-limit curve types get a stimulus of 0, and every other
 * curve type gets 90.
 */
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.CoreContract;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InSituAudiometryBoundsCurvesDataProvider : FrequencyCurvesDataProvider
    {
        private Collection<UiCurvesFactory> uiCurvesFactories;

        protected override IEnumerable<UiCurvesFactory> UiCurvesFactories =>
            uiCurvesFactories ??= new Collection<UiCurvesFactory>
            {
                new InSituAudiometryBoundsCurveFactory(Configuration, Locale),
                new InSituAudiometryBoundsSafeCurveFactory(Configuration, Locale)
            };

        public InSituAudiometryBoundsCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, IResponseManager responseManager,
            IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration,
            StrictSide side, string fittingSessionId, string locale)
            : base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale)
        {
        }

        protected override ResponseDefinition CreateResponseDefinition(CurveType curveType)
        {
            var responseDefinition = base.CreateResponseDefinition(curveType);

            // Only the low and high safe output limits take 0; any other curve type passed in
            // takes the 90 stimulus.
            var isTransducerApproved = curveType == CurveType.LowOutputLimitSafe || curveType == CurveType.HighOutputLimitSafe;
            responseDefinition.Stimuli = isTransducerApproved ? 00f : 90;

            return responseDefinition;
        }
    }
}
