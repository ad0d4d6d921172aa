using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    /// Safe in-situ audiometry limit area, kept off the legend like the bounds curve, with no
    /// label.
    /// </summary>
    public class InSituAudiometryBoundsSafeCurveFactory : AreaCurvesFactory
    {
        public InSituAudiometryBoundsSafeCurveFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
            // The band runs from the lower UCL limit up to the safe upper limit.
            // The safe limits are the two safe output-limit curves (InSituAudiometryBoundsCurvesDataProvider gives these two the transducer-approved stimulus)
            LowerSourceCurveType = BusinessLogic.CurveType.LowOutputLimitSafe; // CurveUclLimitLower
            UpperSourceCurveType = BusinessLogic.CurveType.HighOutputLimitSafe; // CurveUclLimitSafeUpper
        }

        protected override bool DisplayOnGraphLegend => false;

        public override UiCurveType UiCurveType => UiCurveType.InSituAudiometryBoundsSafeCurve;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            return GetAreaCurves(responseCurves, selectedRange, null, null);
        }
    }
}
