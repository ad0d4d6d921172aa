/*
 * Merges business-logic and UI curve change lists into one result, with curves matched by
 * CurveComparer on type, side and Z. Removal outranks update, and update outranks addition, so
 * each curve ends up in at most one of the three sets.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.CurveSupport
{
    public static class CurvesUpdateResultProcessor
    {
        public static CurvesUpdateProcessingResult ProcessSpeechmappingResult(IEnumerable<Curve> blNewCurves, IEnumerable<Curve> blRemovedCurves, IEnumerable<Curve> blUpdatedCurves, 
            IEnumerable<Curve> uiNewCurves, IEnumerable<Curve> uiRemovedCurves, IEnumerable<Curve> uiUpdatedCurves)
        {
            var finalRemovedCurves = GetUniqueCurvesCombinedList(blRemovedCurves, uiRemovedCurves);
            // A curve that is both updated and removed is reported only as removed.
            var finalUpdatedCurves = GetUniqueCurvesCombinedList(blUpdatedCurves, uiUpdatedCurves).Except(finalRemovedCurves, new CurveComparer());
            // Updates and removed curves are subtracted from new curves.
            var finalNewCurves = GetUniqueCurvesCombinedList(blNewCurves, uiNewCurves).Except(finalUpdatedCurves, new CurveComparer()).Except(finalRemovedCurves, new CurveComparer());
            return new CurvesUpdateProcessingResult(finalNewCurves, finalRemovedCurves, finalUpdatedCurves);
        }

        private static IEnumerable<Curve> GetUniqueCurvesCombinedList(IEnumerable<Curve> blCurves, IEnumerable<Curve> uiCurves)
        {
            // Duplicates within or across the two inputs collapse into one. Distinct keeps the
            // first occurrence, so a business-logic curve wins over an equal UI curve. The result
            // is a deferred query.
            return blCurves.Concat(uiCurves).Distinct(new CurveComparer());
        }
    }
}
