/*
 * Sets up the speech target curve, drawn from the StimuliResponse curve and tagged SpeechTarget,
 * and stores the given rationale so its tooltip can name it.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SpeechTargetCurvesFactory : SpeechCurvesFactory
    {
        public SpeechTargetCurvesFactory(GraphConfiguration configuration, Rationale rationale, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            // A null rationale leaves the rationale part of the tooltip empty.
            Rationale = rationale;
        }

        public override UiCurveType UiCurveType => UiCurveType.SpeechTarget;

        protected override CurveType SourceCurveType => CurveType.StimuliResponse;
    }
}
