/*
 * Configures the speech-mapping area factory for the initial speech banana. It uses the speech
 * lower and upper boundary curve types as its two source types and lists the result in the graph
 * legend.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI.Support;
using ResponseCurve = Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping
{
    public class InitialSpeechBananaCurveFactory : SpeechmappingAreaCurvesFactory
    {
        protected override bool DisplayOnGraphLegend => true;

        public InitialSpeechBananaCurveFactory(GraphConfiguration configuration, string locale) : base(configuration, locale)
        {
            // Both bound types are set in the constructor, so they are in place before the base
            // factory is asked for any curves.
            LowerSourceCurveType = CurveType.SpeechLowerBoundary;
            UpperSourceCurveType = CurveType.SpeechUpperBoundary;
        }

        public override UiCurveType UiCurveType => UiCurveType.InitialSpeechBanana;
    }
}
