/*
 * Builds the aided SPL area curves from the lower and upper limiting aided SPL response curves,
 * labelled with a localized aided-spectrum string. Both when building and when updating, the
 * selected range is passed on only if one of its input levels is above zero; otherwise the curves
 * get null.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public class AidedSpectrumCurvesFactory : AreaCurvesFactory
{
    public AidedSpectrumCurvesFactory(GraphConfiguration configuration, string locale) : base(configuration, locale, null)
    {
        LowerSourceCurveType = BusinessLogic.CurveType.LowerLimitingAidedSpl;
        UpperSourceCurveType = BusinessLogic.CurveType.UpperLimitingAidedSpl;
    }

    public override UiCurveType UiCurveType => UiCurveType.AidedSpl;

    /// <summary>
    /// A highlighted range is supported only when the configuration lists Thresholds among the
    /// highlightable curves.
    /// </summary>
    protected override bool SupportsSelectedRange => Configuration.HighlightableCurves.Contains(UiCurveType.Thresholds);


    public override void UpdateRange(PhoenixRange range, params Curve[] curves)
    {
        // Only curves whose CurveType equals this factory's UiCurveType name are updated, and each
        // gets the same range-or-null value.
        curves.Where(c => c.CurveType == UiCurveType.ToString()).ToList().ForEach(i => i.Update(InputLevelMatches(range)?range:null));
    }
    
    private static bool InputLevelMatches(PhoenixRange range)
    {
        // A null range or null ZLevels gives false; for example, ZLevels [0, 0] gives false and
        // [0, 65] gives true.
        return range?.ZLevels?.Any(c => c > 0) ?? false;
    }

    public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
    {
        return GetAreaCurves(responseCurves, InputLevelMatches(selectedRange)?selectedRange:null, point => PhoenixStringExtension.GetString("String.FittingGraph.CurveLabel.AidedSpectrum", Locale),null);
    }
}
