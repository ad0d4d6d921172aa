/*
 * Builds the shaded band that marks the selected frequency range on the fitting graph, using
 * Threshold response curves for both its lower and upper edge. GetCurves stores the selected range
 * in a field before calling the base area builder, because the edge filters and GetCurvePoints
 * read that field when the base class calls back into them. The lower edge is the Threshold curve
 * at the lowest selected stimulus level and the upper edge the one at the highest, and both are
 * clipped to the range's From–To span. Every curve returned has Z set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SelectedFrequencyRangeCurveFactory : AreaCurvesFactory
    {
        /// <summary>
        /// Shared between GetCurves and the overrides it triggers; it is replaced on each GetCurves
        /// call, including with null.
        /// </summary>
        private PhoenixRange range;

        public override IEnumerable<CurveType> SourceCurveTypes { get; } = new[] {
            CurveType.Threshold,
            CurveType.HtlFspl,
            CurveType.HtlHl
        };

        public override UiCurveType UiCurveType { get; } = UiCurveType.SelectedFrequencyRange;

        public SelectedFrequencyRangeCurveFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            LowerSourceCurveType = CurveType.Threshold;
            UpperSourceCurveType = CurveType.Threshold;
        }

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            range = selectedRange;

            // An area needs two stimulus levels to bound it, so a null range or fewer than two
            // z-levels yields one empty area curve hidden from the legend rather than an empty
            // sequence.
            if (selectedRange?.ZLevels == null || selectedRange.ZLevels.Count() < 2)
            {
                return new[] { new AreaCurve(Enumerable.Empty<GraphPoint>(), Enumerable.Empty<GraphPoint>()) {
                        CurveType = UiCurveType.ToString(),
                        Z = 0,
                        DisplayOnLegend = false
                    }
                };
            }

            var curves = GetAreaCurves(responseCurves, selectedRange).ToArray();
            // Z is forced to 0 for every curve, whatever stimulus level its edges came from.
            curves.ForEach(c => c.Z = 0);

            return curves;
        }

        protected override BusinessLogic.ResponseManager.ResponseCurve FilterLowerSourceCurve(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves)
        {
            // Sorting by stimulus and then taking the first match picks the lowest selected level.
            // Example: z-levels {50, 80} and Threshold curves at 50, 65 and 80 give 50 here and 80
            // in the upper filter, while 65 is dropped because it is not a selected level.
            return responseCurves
                .OrderBy(c => c.Definition.Stimuli)
                .Where(r => range.ZLevels.Contains(r.Definition.Stimuli))
                .Where(c => c.Definition.CurveType == LowerSourceCurveType)
                .FirstOrDefault();
        }

        protected override BusinessLogic.ResponseManager.ResponseCurve FilterUpperSourceCurve(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves)
        {
            return responseCurves
                .OrderBy(c => c.Definition.Stimuli)
                .Where(r => range.ZLevels.Contains(r.Definition.Stimuli))
                .Where(c => c.Definition.CurveType == UpperSourceCurveType)
                .LastOrDefault();
        }

        protected override IEnumerable<GraphPoint> GetCurvePoints(IList<Point> curve)
        {
            // Both bounds are inclusive, so with From 500 and To 2000 a point at X = 2000 is kept.
            if (range == null) return Enumerable.Empty<GraphPoint>();
            return curve
                .Where(c => c.X >= range.From && c.X <= range.To)
                .Select(p => new GraphPoint(p.X, p.Y));
        }
    }
}
