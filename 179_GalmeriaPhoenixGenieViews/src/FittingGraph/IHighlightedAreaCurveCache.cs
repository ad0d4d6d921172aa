using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Caches a list of DataPoints for each highlighted area curve type together with the respective fitting session and side
/// </summary>
public interface IHighlightedAreaCurveCache
{
    /// <summary>
    /// Gets the highlighted area data.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="side">The side.</param>
    /// <param name="uiCurve">The curve for which data should be returned.</param>
    /// <returns>
    /// DataPoints for the requested curve type from the cache, if the requested ids match the cached ones,
    /// otherwise null
    /// </returns>
    HighlightedCurveData GetHighlightedAreaData(string sessionId, StrictSide side, UiCurveType uiCurve);
}
