/*
 * Draws the maximum instrument response as an area curve sourced from the ResponseMax response
 * curve, with no label or tooltip.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class InstrumentResponseMaxCurvesFactory : AreaCurvesFactory
    {
        public InstrumentResponseMaxCurvesFactory(GraphConfiguration configuration, string locale, System.Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            // Only the lower source type is set; UpperSourceCurveType keeps the value the base
            // gives it.
            LowerSourceCurveType = BusinessLogic.CurveType.ResponseMax;
        }

        public override UiCurveType UiCurveType => UiCurveType.InstrumentResponseMax;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            return GetAreaCurves(responseCurves, selectedRange, null, null);
        }
    }
}
