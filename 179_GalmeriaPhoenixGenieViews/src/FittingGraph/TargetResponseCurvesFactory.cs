/*
 * Sets up ResponseCurvesFactory to draw the StimuliResponse curve as the TargetResponse UI curve,
 * storing the given rationale in its Rationale property.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class TargetResponseCurvesFactory : ResponseCurvesFactory
    {
        public TargetResponseCurvesFactory(GraphConfiguration configuration, Rationale rationale, string locale, Func<string, string> labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            Rationale = rationale;
        }

        public override UiCurveType UiCurveType => UiCurveType.TargetResponse;

        protected override CurveType SourceCurveType => CurveType.StimuliResponse;
    }
}
