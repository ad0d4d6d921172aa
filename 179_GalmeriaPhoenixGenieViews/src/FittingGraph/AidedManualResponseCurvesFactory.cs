/*
 * Builds the aided manual graph curves. It reports UiCurveType.Manual, takes its source curves of
 * type CurveType.AidedMeasuredManual, and leaves curve building to the ResponseCurvesFactory base
 * class.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    class AidedManualResponseCurvesFactory : ResponseCurvesFactory
    {
        public AidedManualResponseCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType
        {
            get { return UiCurveType.Manual; }
        }

        protected override CurveType SourceCurveType
        {
            get { return CurveType.AidedMeasuredManual; }
        }
    }
}
