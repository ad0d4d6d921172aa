/*
 * Holds the three curve sets produced by CurvesUpdateResultProcessor. The sequences are stored as
 * passed, so they may be deferred LINQ queries that are re-evaluated each time they are
 * enumerated.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.CurveSupport
{
    public class CurvesUpdateProcessingResult
    {
        #region Constructors

        internal CurvesUpdateProcessingResult(IEnumerable<Curve> newCurves, IEnumerable<Curve> removedCurves, IEnumerable<Curve> updatedCurves)
        {
            NewCurves = newCurves;
            RemovedCurves = removedCurves;
            UpdatedCurves = updatedCurves;
        }

        #endregion Constructors

        public IEnumerable<Curve> NewCurves { get; }

        public IEnumerable<Curve> RemovedCurves { get; }

        public IEnumerable<Curve> UpdatedCurves { get; }
    }
}
