/*
 * Builds the aided initial graph curves. It reports UiCurveType.Ears, takes its source curves of
 * type CurveType.AidedMeasuredInitial, and leaves curve building to the ResponseCurvesFactory base
 * class.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    class AidedInitialResponseCurvesFactory : ResponseCurvesFactory
    {
        public AidedInitialResponseCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType
        {
            get { return UiCurveType.Ears; }
        }

        protected override CurveType SourceCurveType
        {
            get { return CurveType.AidedMeasuredInitial; }
        }
    }
}
