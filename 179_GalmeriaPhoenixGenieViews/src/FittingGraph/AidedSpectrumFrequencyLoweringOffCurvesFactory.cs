/*
 * Builds the aided SPL area curves for frequency lowering off from the matching lower and upper
 * limiting response curves, with a localized label. Unlike the aided-spectrum factory, it hands
 * the selected range to the area curves without checking its input levels.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public class AidedSpectrumFrequencyLoweringOffCurvesFactory : AreaCurvesFactory
{
    public AidedSpectrumFrequencyLoweringOffCurvesFactory(GraphConfiguration configuration, string locale) : base(configuration, locale, null)
    {
        // These limiting curve types are specific to frequency lowering off; the UI curve type
        // below is also distinct.
        LowerSourceCurveType = BusinessLogic.CurveType.LowerLimitingFrequencyLoweringOffAidedSpl;
        UpperSourceCurveType = BusinessLogic.CurveType.UpperLimitingFrequencyLoweringOffAidedSpl;
    }

    public override UiCurveType UiCurveType => UiCurveType.AidedSplFrequencyLoweringOff;

    public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
    {
        return GetAreaCurves(responseCurves, selectedRange, point => PhoenixStringExtension.GetString("String.FittingGraph.CurveLabel.AidedSpectrumFrequencyLoweringOff", Locale), null);
    }
}
