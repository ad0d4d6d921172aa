/*
 * Produces speech-mapping target response curves from speech target gain data. It removes the 90
 * stimulus level before the base factory builds the curves. It also stores the rationale passed
 * in.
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

    public class TargetResponseSpeechmappingCurvesFactory : ResponseCurvesFactory
    {
        public TargetResponseSpeechmappingCurvesFactory(GraphConfiguration configuration, Rationale rationale, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            Rationale = rationale;
        }

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // double.Epsilon is the smallest positive double, so only a stimulus equal to 90 is
            // dropped. For example, 90.0 is removed while 89.5 and 65 are kept.
            var curves = responseCurves
                .Where<ResponseCurve>(rc => Math.Abs(rc.Definition.Stimuli - 90) > double.Epsilon)
                .ToArray();

            return base.GetCurves(curves, selectedRange);
        }

        public override UiCurveType UiCurveType => UiCurveType.SpeechTargetResponse;

        protected override CurveType SourceCurveType => CurveType.SpeechTargetGain;
    }
}
