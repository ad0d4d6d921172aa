using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Provides a creation of curve providers and a proper configuration.
/// </summary>
public interface IFittingCurveDataProviderFactory
{
    /// <summary>
    /// Creates the specified configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <param name="side">The side.</param>
    /// <param name="fittingSessionId">The fitting session identifier.</param>
    /// <param name="rationale">Currently used fitting rationale</param>
    /// <param name="locale">The fitting locale.</param>
    /// <returns> IEnumerable of created providers </returns>
    IEnumerable<ICurveDataProvider> Create(GraphConfiguration configuration, StrictSide side, string fittingSessionId, Rationale rationale, string locale);
}
