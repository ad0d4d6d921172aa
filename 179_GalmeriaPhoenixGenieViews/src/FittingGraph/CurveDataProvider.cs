/*
 * Abstract base for one side's graph curve providers. It holds the response manager, the supported
 * response tree, configuration, session id, locale and a label key decorator. It gives subclasses
 * helpers to filter response definitions against the supported tree, parse curve id strings into
 * enums, convert points and compare curves. The selected range is read from the highlight cache
 * under Thresholds each time it is accessed.
 */
using Galmeria.Phoenix.BusinessLogic; // CurveType and the response curves' Point
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.CurveSupport; // CurveComparer

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public abstract class CurveDataProvider : ICurveDataProvider
{
    private readonly IHighlightedAreaCurveCache selectedRangeCache;
    protected StrictSide Side { get; }
    protected IResponseManager ResponseManager { get; }
    protected IEnumerable<ResponseTypeNode> SupportedResponses { get; }
    protected GraphConfiguration Configuration { get; }
    protected string FittingSessionId { get; }
    protected string Locale { get; }
    protected Func<string, string> LabelKeyDecorator { get; }

    protected PhoenixRange SelectedRange =>
        (selectedRangeCache.GetHighlightedAreaData(FittingSessionId, Side, UiCurveType.Thresholds) as
            FrequencyRangeData)?.Range;

    protected CurveDataProvider(
        IHighlightedAreaCurveCache selectedRangeCache,
        IResponseManager responseManager,
        IEnumerable<ResponseTypeNode> supportedResponses,
        GraphConfiguration configuration,
        StrictSide side,
        string fittingSessionId,
        string locale, Func<string, string> labelKeyDecorator = null)
    {
        this.selectedRangeCache = selectedRangeCache;
        ResponseManager = responseManager;
        SupportedResponses = supportedResponses;
        this.Configuration = configuration;
        Side = side;
        FittingSessionId = fittingSessionId;
        Locale = locale;
        // When no decorator is supplied, a new LabelKeyDecorator's Decorate is used, so
        // LabelKeyDecorator is set whatever the caller passes.
        LabelKeyDecorator =  labelKeyDecorator??new LabelKeyDecorator().Decorate;
    }

    public abstract IEnumerable<Curve> GetCurves();

    public abstract IEnumerable<Curve> GetCurves(string[] curveIds);

    public abstract CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves);

    /// <summary>
    /// A definition is kept when some supported response lists its ResponseType and that response
    /// has both a curve type node containing its CurveType and a stimulus node containing its
    /// StimuliType. The break adds each definition at most once, and input order is preserved.
    /// </summary>
    protected ResponseDefinition[] FilterResponseDefinitions(IEnumerable<ResponseDefinition> responseDefinitions)
    {
        var filteredResponseDefinitions = new List<ResponseDefinition>();
        responseDefinitions.ForEach(responseDefinition =>
        {
            foreach (var response in SupportedResponses.Where(response =>
                         response.Values.Contains(responseDefinition.ResponseType)))
            {
                var curveTypeCriteria =
                    response.CurveTypes.Where(curveType =>
                        curveType.Values.Contains(responseDefinition.CurveType));
                var stimuliTypeCriteria = response.StimulusTypes.Where(stimuliType =>
                    stimuliType.Values.Contains(responseDefinition.StimuliType));

                if (curveTypeCriteria.Any() && stimuliTypeCriteria.Any())
                {
                    filteredResponseDefinitions.Add(responseDefinition);
                    break;
                }
            }
        });
        return filteredResponseDefinitions.ToArray();
    }

    protected static IEnumerable<CurveType> ParseCurves(IEnumerable<string> updatedCurves)
    {
        return Parse<CurveType>(updatedCurves);
    }

    protected static IEnumerable<UiCurveType> ParseUiCurves(IEnumerable<string> updatedCurves)
    {
        return Parse<UiCurveType>(updatedCurves);
    }

    /// <summary>
    /// Strings that do not parse are skipped silently. The iterator runs only when enumerated; for
    /// example, ["AidedSpl", "foo"] parsed as UiCurveType yields only AidedSpl.
    /// </summary>
    private static IEnumerable<T> Parse<T>(IEnumerable<string> input) where T : struct
    {
        foreach (var value in input)
        {
            if (Enum.TryParse(value, out T parsedCurveType))
            {
                yield return parsedCurveType;
            }
        }
    }

    protected static IEnumerable<GraphPoint> GetCurvePoints(Point[] curve)
    {
        // The projection is lazy, so the point array is read when the result is enumerated.
        return curve.Select(p => new GraphPoint(p.X, p.Y));
    }

    protected static bool IsTheSameCurve(Curve curve1, Curve curve2)
    {
        // Equality is decided by CurveComparer, with a new instance for each call.
        return new CurveComparer().Equals(curve1, curve2);
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to push a selected range onto the given
    /// curves.
    /// </summary>
    public virtual void UpdateSelectedRange(Curve[] curvesToUpdate)
    {
    }
}
