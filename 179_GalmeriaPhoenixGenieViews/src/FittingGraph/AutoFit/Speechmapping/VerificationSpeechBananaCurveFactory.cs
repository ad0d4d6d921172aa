/*
 * Produces the verification speech banana: area curves spanning from Measured (lower) to Aided
 * (upper) responses. Curves at the 90 stimulus level are left out, and the result is shown in the
 * graph legend.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public class VerificationSpeechBananaCurveFactory : SpeechmappingAreaCurvesFactory
    {
        protected override bool DisplayOnGraphLegend => true;

        public VerificationSpeechBananaCurveFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
            LowerSourceCurveType = CurveType.Measured;
            UpperSourceCurveType = CurveType.Aided;
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // The same exact-90 filter is applied before grouping by input level. For example,
            // levels 55, 65 and 90 leave only the 55 and 65 areas.
            ResponseCurve[] curves = responseCurves
                .Where<ResponseCurve>(rc => Math.Abs(rc.Definition.Stimuli - 90) > double.Epsilon)
                .ToArray();

            return base.GetCurves(curves, selectedRange);
        }

        public override UiCurveType UiCurveType => UiCurveType.MeasuredFrequencySpeechArea;
    }
}
