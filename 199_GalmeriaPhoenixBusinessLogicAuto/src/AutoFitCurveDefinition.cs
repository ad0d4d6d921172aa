/*
 * Bundles a side, input levels and a curve kind, which the engine's aided curve queries take as
 * one argument.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

public class AutoFitCurveDefinition
{
    public AutoFitCurveDefinition(StrictSide side,
        IEnumerable<double> inputLevels,
        AutoFitAidedCurveType autoFitAidedCurveType)
    {
        Side = side;
        // The sequence is kept by reference, so a lazy sequence is enumerated again by each
        // reader.
        InputLevels = inputLevels;
        AutoFitAidedCurveType = autoFitAidedCurveType;
    }

    public StrictSide Side { get; set; }
    public IEnumerable<double> InputLevels { get; set; }
    public AutoFitAidedCurveType AutoFitAidedCurveType { get; set; }
}
