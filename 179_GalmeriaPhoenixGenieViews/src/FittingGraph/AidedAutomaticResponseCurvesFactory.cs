/*
 * Builds the aided automatic graph curves. It reports UiCurveType.AidedAutomatic, takes its source
 * curves of type CurveType.AidedMeasured, and leaves curve building to the ResponseCurvesFactory
 * base class.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    class AidedAutomaticResponseCurvesFactory : ResponseCurvesFactory
    {
        public AidedAutomaticResponseCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType
        {
            get { return UiCurveType.AidedAutomatic; }
        }

        protected override CurveType SourceCurveType
        {
            get { return CurveType.AidedMeasured; }
        }
    }
}
