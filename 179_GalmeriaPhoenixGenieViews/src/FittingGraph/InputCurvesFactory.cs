/*
 * Draws the input band between the CurveInput and CurveInput100 response curves as an area curve,
 * labeled with the localized input string and without a tooltip.
 */
using System.Collections.Generic;
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InputCurvesFactory : AreaCurvesFactory
    {
        public InputCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
            LowerSourceCurveType = BusinessLogic.CurveType.CurveInput;
            UpperSourceCurveType = BusinessLogic.CurveType.CurveInput100;
        }

        public override UiCurveType UiCurveType => UiCurveType.Input;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The label function ignores its argument; the tooltip argument is null.
            return GetAreaCurves(responseCurves, selectedRange, p => "String.FittingGraph.CurveLabel.Input".GetString(Locale), null);
        }
    }
}
