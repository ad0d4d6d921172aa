using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Provider of data to create <see cref="Curve">curves</see> for graph.
/// </summary>
public interface ICurveDataProvider
{
    /// <summary>
    /// Gets curves for graphs.
    /// </summary>
    /// <returns> Enumerable container of curves. </returns>
    IEnumerable<Curve> GetCurves();

    /// <summary>
    /// Gets the specified curves.
    /// </summary>
    /// <param name="curveIds"> The ids.</param>
    /// <returns> Enumerable container of curves. </returns>
    IEnumerable<Curve> GetCurves(string[] curveIds);

    /// <summary>
    /// Updates the provided <see cref="Curve" /> instances with the newest data.
    /// Programmatically as well as using mouse-over.
    /// </summary>
    /// <param name="updatedCurves"> An array containing the ids of the curves to be updated. </param>
    /// <param name="curves"> An array containing last retrieved curves </param>
    /// <returns> 
    /// Returns an instance of <see cref="CurvesUpdateResult"/> containing updated curves and 
    /// the newly created curves.
    /// </returns>
    CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves);

    /// <summary>
    /// Updates curves selected range if any
    /// </summary>
    /// <param name="curvesToUpdate"> The curves to update.</param>
    void UpdateSelectedRange(Curve[] curvesToUpdate);
}
