/*
 * Produces speech-mapping MPO curves only for input level 90. If the graph configuration has no
 * input level equal to 90, nothing is returned. Otherwise the response curves are narrowed to
 * those whose stimulus is 90, and the MPO base factory builds the curves from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using ResponseCurve = Galmeria.Phoenix.BusinessLogic.ResponseManager.ResponseCurve;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping
{
    public class MpoTargetResponseSpeechmappingCurvesFactory : MpoCurvesFactory
    {
        public MpoTargetResponseSpeechmappingCurvesFactory(GraphConfiguration configuration,
            Rationale rationale, string locale, Func<string, string> labelKeyDecorator = null) : base(configuration, locale, labelKeyDecorator)
        {
            // Rationale is assigned after the base constructor has run.
            Rationale = rationale;
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // Comparing the difference with double.Epsilon makes this an exact match in practice:
            // 90.0 passes, 89.9999 does not.
            if (!Configuration.InputLevels.Any(x => System.Math.Abs(x - 90) < double.Epsilon))
            {
                return Enumerable.Empty<Curve>();
            }

            // A null responseCurves stays null and is passed on to the base as null. If no curve
            // has stimulus 90, an empty array is passed on.
            var filteredResponseCurves = responseCurves?.Where(c => System.Math.Abs(c.Definition.Stimuli - 90) < double.Epsilon).ToArray();

            return base.GetCurves(filteredResponseCurves, selectedRange);
        }

        public override UiCurveType UiCurveType => UiCurveType.MpoSCurve;

        protected override CurveType SourceCurveType => CurveType.SpeechMPO;
    }
}
