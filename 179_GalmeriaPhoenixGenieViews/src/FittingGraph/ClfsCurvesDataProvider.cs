/*
 * Turns CLFS measurement results and audiograms for one fitting session into graph curves for one
 * side. Results come from the lazily resolved manager, either as print data or as live data, and
 * are filtered to the provider's side. They then go through a fixed list of curve factories, plus
 * one factory for the selected frequency range. The factories share one CanAddClfsAidedCurve
 * object, which is created on first use and invalidated at the start of each GetCurves call.
 */
using System.Collections.ObjectModel;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.GenieViews.FittingGraph.Clfs;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public class ClfsCurvesDataProvider : ICurveDataProvider
{
    /// <summary>
    /// Read on every SelectedRange access under the Thresholds curve type, so each factory call
    /// sees the cache's current highlight.
    /// </summary>
    private readonly IHighlightedAreaCurveCache selectedRangeCache;
    private readonly StrictSide side;
    private readonly GraphConfiguration configuration;
    private readonly string fittingSessionId;
    private readonly string locale;
    private readonly Lazy<IClfsManager> clfsManager;
    /// <summary>
    /// Null until Factories is first read, so the first GetCurves call skips its Invalidate. It
    /// captures the configured input levels and speech-mapping curves at that moment.
    /// </summary>
    private CanAddClfsAidedCurve canAddCurves;

    private ClfsCurveFactory[] factories;

    [ZENTATRAObsolete]
    private SelectedFrequencyRangeCurveFactory selectedFrequencyRangeCurveFactory;

    /// <summary>
    /// The first read builds canAddCurves and the factory array, which resolves the lazy manager.
    /// Later reads reuse the same array, so the factory order below is the order in which curves
    /// are added.
    /// </summary>
    private IEnumerable<ClfsCurveFactory> Factories
    {
        get
        {
            if (factories is not null)
                return factories;
            
            canAddCurves = new CanAddClfsAidedCurve(configuration.InputLevels, configuration.SpeechmappingCurves, fittingSessionId, clfsManager.Value,side);
            factories = [
                    new TargetCurveFactory(locale, configuration, canAddCurves),
                    new MpoTargetCurveFactory(locale, configuration, canAddCurves),
                    new MpoMeasuredCurveFactory(locale, configuration, canAddCurves),
                    new InitialLtassCurveFactory(locale, configuration, canAddCurves),
                    new VerificationLtassCurveFactory(locale, configuration, canAddCurves),
                    new InitialSpeechBananaCurveFactory(locale, configuration, canAddCurves),
                    new VerificationSpeechBananaCurveFactory(locale, configuration, canAddCurves),
                    new UclMeasuredCurveFactory(locale, configuration, canAddCurves),
                    new UclPredictedCurveFactory(locale, configuration, canAddCurves),
                    new AcCurveFactory(locale, configuration, canAddCurves),
                ];
                return factories;
        }
    }

    /// <summary>
    /// Null when the cache holds no FrequencyRangeData for this session and side under Thresholds.
    /// </summary>
    protected PhoenixRange SelectedRange =>
        (selectedRangeCache.GetHighlightedAreaData(fittingSessionId, side, UiCurveType.Thresholds) as
            FrequencyRangeData)?.Range;

    public ClfsCurvesDataProvider(GraphConfiguration configuration,
        StrictSide side,
        string fittingSessionId,
        string locale,
        Lazy<IClfsManager> clfsManager, IHighlightedAreaCurveCache selectedRangeCache)
    {
        this.side = side;
        this.configuration = configuration;
        this.fittingSessionId = fittingSessionId;
        this.locale = locale;
        this.clfsManager = clfsManager;
        this.selectedRangeCache = selectedRangeCache;
        selectedFrequencyRangeCurveFactory = new SelectedFrequencyRangeCurveFactory(this.configuration, this.locale, null);
    }

    public IEnumerable<Curve> GetCurves()
    {
        // Invalidates the shared object so the factories below reassess which aided curves may be
        // added.
        canAddCurves?.Invalidate();

        var curves = new Collection<Curve>();

        // Needed because GetResults adds audiogram entries for both sides.
        var curveData = GetResults().Where(c => c.Side == side).ToArray();
        foreach (var curveFactory in Factories)
            curves.AddRange(curveFactory.GetCurves(curveData, SelectedRange));

        // This factory needs no measurement data, only the selected range.
        curves.AddRange(selectedFrequencyRangeCurveFactory.GetCurves(null, SelectedRange));

        return curves;
    }

    public IEnumerable<Curve> GetCurves(string[] curveIds)
    {
        // An empty id list returns nothing without building curves. Otherwise every curve is built
        // and then filtered by its CurveType string.
        if (curveIds.Any())
        {
            return GetCurves().Where(curve => curveIds.Contains(curve.CurveType));
        }
        return Enumerable.Empty<Curve>();
    }

    /// <summary>
    /// updatedCurves is ignored: all curves are rebuilt, and the existing curves are passed on
    /// without the selected-frequency-range ones.
    /// </summary>
    public CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
    {
        var filteredCurve = curves.Where(x =>
        {
            return x.CurveType != selectedFrequencyRangeCurveFactory.UiCurveType.ToString();
        });

        return new CurvesUpdateResult(GetCurves(), filteredCurve);
    }

    public void UpdateSelectedRange(Curve[] curvesToUpdate)
    {
    }

    private List<VerifitMeasurementResult> GetResults()
    {
        // The print path tolerates missing print data, returning an empty list or only audiograms.
        // The live path calls the manager directly.
        if (configuration.IsPrintGraph)
        {
            var printData = clfsManager.Value.GetPrintData(fittingSessionId);
            var results = printData?.MeasurementResults?.ToList() ?? new List<VerifitMeasurementResult>();
            AddAudiograms(printData?.Audiograms, results);

            return results;
        }

        var resultList = clfsManager.Value.GetMeasurementResult(fittingSessionId).ToList();
        AddAudiograms(clfsManager.Value.GetAudiograms(fittingSessionId), resultList);

        return resultList;
    }

    /// <summary>
    /// Each audiogram side present becomes one extra result entry. For example, left-only
    /// audiograms add one Left entry; both sides add two.
    /// </summary>
    private static void AddAudiograms(Sideable<VerifitSpectrum[]> audiograms, List<VerifitMeasurementResult> results)
    {
        if (audiograms is null || results is null)
            return;

        if (audiograms.HasSide(StrictSide.Left))
            results.Add(new VerifitMeasurementResult {Side = StrictSide.Left, Measurements = audiograms.Left});

        if (audiograms.HasSide(StrictSide.Right))
            results.Add(new VerifitMeasurementResult {Side = StrictSide.Right, Measurements = audiograms.Right});
    }
}
