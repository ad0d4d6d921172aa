/*
 * Abstract base for response-curve factories whose curves are highlighted by input-level group.
 * GetCurves keeps the source curves of SourceCurveType and hands the selected range to a curve
 * only when its stimulus level shares a group with one of the range's Z levels. UpdateRange
 * applies the same test to curves already built. Highlighting depends on AutoFit being listed in
 * the configuration's highlightable curves, whatever UiCurveType the subclass reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class AutoFitSupportsSelectedRangeResponseCurvesFactory : ResponseCurvesFactory
    {
        /// <summary>
        /// Levels in the same array count as one group; for example, a range Z level of 50 matches
        /// a curve at 55 but not one at 65. Matching uses exact double equality.
        /// </summary>
        private readonly double[] MPOLevels = new double[] { 0, 90 };

        private readonly double[] SoftLevels = new double[] { 50, 55 };

        private readonly double[] ModerateLevels = new double[] { 65 };

        private readonly double[] LoudLevels = new double[] { 75, 80 };

        public AutoFitSupportsSelectedRangeResponseCurvesFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        { }

        protected abstract override CurveType SourceCurveType { get; }

        public abstract override UiCurveType UiCurveType { get; }

        protected override bool SupportsSelectedRange
        {
            get { return Configuration.HighlightableCurves.Contains(UiCurveType.AutoFit); }
        }

        /// <summary>
        /// Only curves whose CurveType string equals this factory's UiCurveType are touched; among
        /// them, a non-matching curve gets null, which clears its range.
        /// </summary>
        public override void UpdateRange(PhoenixRange range, params Curve[] curves)
        {
            curves
                .Where(c => c.CurveType == UiCurveType.ToString())
                .ForEach(i => i.Update(InputLevelMatches(range, i.Z) ? range : null));
        }

        protected bool InputLevelMatches(PhoenixRange range, double stimuli)
        {
            // A null range or a null ZLevels list never matches, so curves get null.
            if ((range == null) || (range.ZLevels == null))
            {
                return false;
            }

            // Each group test needs the same array to contain both a range Z level and the curve's
            // stimulus; for example, ZLevels {90} and a stimulus of 0 match as MPO.
            bool isInputLevelMpoCurve = range.ZLevels.Any(x => (MPOLevels.Contains(x) && MPOLevels.Contains(stimuli)));
            bool isInputLevelSoftCurve = range.ZLevels.Any(x => (SoftLevels.Contains(x) && SoftLevels.Contains(stimuli)));
            bool isInputLevelModerateCurve = range.ZLevels.Any(x => (ModerateLevels.Contains(x) && ModerateLevels.Contains(stimuli)));
            bool isInputLevelLoudCurve = range.ZLevels.Any(x => (LoudLevels.Contains(x) && LoudLevels.Contains(stimuli)));

            return isInputLevelMpoCurve || isInputLevelSoftCurve || isInputLevelModerateCurve || isInputLevelLoudCurve;
        }

        /// <summary>
        /// The query runs lazily and drops any null result from GetCurve; a null input array yields
        /// an empty sequence.
        /// </summary>
        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            if (responseCurves != null)
            {
                return responseCurves
                    .Where(responeCurve => responeCurve.Definition.CurveType == SourceCurveType)
                    .Select(responseCurve => GetCurve(responseCurve, InputLevelMatches(selectedRange, responseCurve.Definition.Stimuli) ? selectedRange : null,
                        ResolveToolTip(responseCurve), ResolveLabel(responseCurve)))
                    .Where(responseCurve => responseCurve != null);
            }

            return Enumerable.Empty<Curve>();
        }
    }
}
