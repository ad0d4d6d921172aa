/*
 * Draws the band between the CurveUclLimitUpper and CurveUclLimitHigh response curves as an area
 * curve for in-situ audiometry bounds. The band is kept off the graph legend and has no label or
 * tooltip.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InSituAudiometryBoundsCurveFactory : AreaCurvesFactory
    {
        public InSituAudiometryBoundsCurveFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
            LowerSourceCurveType = BusinessLogic.CurveType.CurveUclLimitUpper;
            UpperSourceCurveType = BusinessLogic.CurveType.CurveUclLimitHigh;
        }

        protected override bool DisplayOnGraphLegend => false;

        public override UiCurveType UiCurveType => UiCurveType.InSituAudiometryBoundsCurve;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // Both label and tooltip arguments are null.
            return GetAreaCurves(responseCurves, selectedRange, null, null);
        }
    }
}
