/*
 * Builds the aided SPL area curves for frequency lowering on. It uses the same limiting source
 * curves and AidedSpl UI type as the aided-spectrum factory, but a different localized label. It
 * passes the selected range through without checking its input levels.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public class AidedSpectrumFrequencyLoweringOnCurvesFactory : AreaCurvesFactory
{
    public AidedSpectrumFrequencyLoweringOnCurvesFactory(GraphConfiguration configuration, string locale) : base(configuration, locale, null)
    {
        LowerSourceCurveType = BusinessLogic.CurveType.LowerLimitingAidedSpl;
        UpperSourceCurveType = BusinessLogic.CurveType.UpperLimitingAidedSpl;
    }

    public override UiCurveType UiCurveType => UiCurveType.AidedSpl;

    public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
    {
        return GetAreaCurves(responseCurves, selectedRange, point => PhoenixStringExtension.GetString("String.FittingGraph.CurveLabel.AidedSpectrumFrequencyLoweringOn", Locale), null);
    }
}
