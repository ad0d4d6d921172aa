using System;
using System.Collections.Generic;

// using Galmeria.Phoenix.Boundary;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// A mechanism, which allows to process the <see cref="Curve" /> instances, which are represented
/// by collection of points, constituting the graphical representation of the given audiological
/// information.
/// </summary>
public interface ICurvesProcessor : IDisposable
{
    /// <summary>
    /// Occurrs when incorrect state of some composite curve is detected.
    /// </summary>
    event EventHandler<CurvesProcessedEventArgs> CurvesProcessed;

    /// <summary>
    /// Creates missing and returns the refreshed set of the curves, requested for the display.
    /// </summary>
    /// <param name="curveDataProviders">A <see cref="ICurveDataProvider" /> sequence, used to obtain the newest data.</param>
    /// <param name="graphConfiguration">The configuration used for curve creation.</param>
    void UpdateCurves(IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration);

    /// <summary>
    /// In case some of the curves created earlier by any of the <see cref="Galmeria.Phoenix.GenieViews.FittingGraph.ICurveDataProvider" />
    /// instances must be corrected, e.g. on the base of acoustics change (new frequency compression) or different data measurement, a refreshment is necessary.
    /// </summary>
    /// <param name="curvesToUpdate">Array of curve Ids identifying curves to be updated or recreated.</param>
    /// <param name="curveDataProviders">A <see cref="ICurveDataProvider" /> sequence, used to obtain the newest data.</param>
    /// <param name="graphConfiguration">The configuration used for curve creation.</param>
    void RefreshCurves(string[] curvesToUpdate, IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration);

    /// <summary>
    /// Provides the overall expansion of the set of curves, which can be returned by processor. No existing data will be affected.
    /// </summary>
    /// <param name="curveTypes">
    /// Array of types specifying the new curves to be added. The processor can limit a
    /// range of actually available curve types, taking into account the any limitation, like the
    /// configuration restrictions.
    /// </param>
    /// <param name="curveDataProviders">A <see cref="ICurveDataProvider" /> sequence, used to obtain the newest data.</param>
    /// <param name="graphConfiguration">The configuration used for curve creation.</param>
    void AddCurves(UiCurveType[] curveTypes, IEnumerable<ICurveDataProvider> curveDataProviders, GraphConfiguration graphConfiguration);

    /// <summary>
    /// Removes the curves of the given kind from the list of the curves, provided to the graph.
    /// </summary>
    /// <param name="curveTypes">Array of types specifying the curves to be removed.</param>
    void RemoveCurves(UiCurveType[] curveTypes);

    /// <summary>
    /// Clears existing curves
    /// </summary>
    void ClearCurves();
}
