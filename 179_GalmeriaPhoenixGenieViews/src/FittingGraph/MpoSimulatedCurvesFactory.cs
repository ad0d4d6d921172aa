/*
 * Produces the simulated MPO curve from the estimated MPO response data. It exposes it as
 * MpoSimulated. It applies a selected range to that curve only when the range selects MPO, which
 * is marked by a z level of zero.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class MpoSimulatedCurvesFactory : MpoCurvesFactory
    {
        public MpoSimulatedCurvesFactory(GraphConfiguration configuration, string locale,
            Func<string, string>? labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        /// <inheritdoc />
        protected override bool SupportsSelectedRange => Configuration.HighlightableCurves.Contains(UiCurveType.Mpo);

        public override UiCurveType UiCurveType => UiCurveType.MpoSimulated;

        /// <summary>
        /// The data comes from MpoEstimated curves even though the displayed type is MpoSimulated.
        /// </summary>
        protected override CurveType SourceCurveType => CurveType.MpoEstimated;

        public override void UpdateRange(PhoenixRange? range, params Curve[] curves)
        {
            // Curves are matched by the string name of UiCurveType. Each match receives the range
            // when MPO is selected and null otherwise, which clears its highlight.
            curves.Where(c => c.CurveType == UiCurveType.ToString())
                .ToList()
                .ForEach(i => i.Update(IsMpoSelected(range) ? range : null));

            static bool IsMpoSelected(PhoenixRange? range)
            {
                // For example, ZLevels {65, 0} counts as selected. ZLevels {50, 65} does not, and
                // a null range or null ZLevels yields false.
                return range?.ZLevels?.Any(c => Math.Abs(c) < double.Epsilon) == true;
            }
        }
    }
}
