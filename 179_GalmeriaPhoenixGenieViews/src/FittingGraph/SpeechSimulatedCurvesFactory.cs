/*
 * Draws the simulated speech curve from the Threshold response curve. A selected range is applied
 * only when it has a positive z-level. Range support as a whole also requires the configuration to
 * highlight SelectedFrequencyRange. The z-level check runs both before the curve is built and
 * again in UpdateRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SpeechSimulatedCurvesFactory : SpeechCurvesFactory
    {
        public SpeechSimulatedCurvesFactory(GraphConfiguration configuration, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.SpeechSimulated;

        protected override bool SupportsSelectedRange => Configuration.HighlightableCurves.Contains(UiCurveType.SelectedFrequencyRange);

        public override void UpdateRange(PhoenixRange range, params Curve[] curves)
        {
            // Only curves whose CurveType equals this factory's UI type are updated; the rest are
            // left as they are.
            curves
                .Where(c => c.CurveType == UiCurveType.ToString())
                .ToList()
                .ForEach(i => i.Update(InputLevelMatches(range) ? range : null));
        }

        /// <summary>
        /// A null range or null ZLevels gives false. Example: ZLevels {0} gives false, while {0,
        /// 65} gives true.
        /// </summary>
        private static bool InputLevelMatches(PhoenixRange range)
        {
            return range?.ZLevels?.Any(c => c > 0) ?? false;
        }

        protected override CurveType SourceCurveType => CurveType.Threshold;

        public override IEnumerable<Curve> GetCurves(BusinessLogic.ResponseManager.ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            var responseCurve = responseCurves.FirstOrDefault(p => p.Definition.CurveType == SourceCurveType);
            // A range with no positive level is replaced by null before building, so the curve
            // carries no range.
            return GetCurves(responseCurves, InputLevelMatches(selectedRange) ? selectedRange : null, ResolveToolTip(), ResolveLabel(responseCurve));
        }
    }
}
