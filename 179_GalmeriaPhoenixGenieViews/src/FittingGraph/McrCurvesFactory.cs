/*
 * Draws the MCR band between the CurvesMcrBodyLow and CurvesMcrBodyHigh response curves as an area
 * curve, labeled with the localized MCR string and without a tooltip.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class McrCurvesFactory : AreaCurvesFactory
    {
        public McrCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
            LowerSourceCurveType = BusinessLogic.CurveType.CurvesMcrBodyLow;
            UpperSourceCurveType = BusinessLogic.CurveType.CurvesMcrBodyHigh;
        }

        public override UiCurveType UiCurveType => UiCurveType.MCR;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The label function ignores its argument and always returns the same localized
            // string.
            return GetAreaCurves(responseCurves, selectedRange, p => "String.FittingGraph.CurveLabel.Mcr".GetString(Locale), null);
        }
    }
}
