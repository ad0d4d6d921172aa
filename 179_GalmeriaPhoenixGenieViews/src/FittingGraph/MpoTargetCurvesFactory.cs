/*
 * Produces the target MPO curve from MpoTarget response data and stores the rationale whose name
 * appears in its tooltip.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class MpoTargetCurvesFactory : MpoCurvesFactory
    {
        public MpoTargetCurvesFactory(GraphConfiguration configuration, Rationale rationale, string locale,
            Func<string, string>? labelKeyDecorator = null)
            : base(configuration, locale, labelKeyDecorator)
        {
            // Rationale must be assigned here because only the base tooltip reads it, and it does
            // so at hover time.
            Rationale = rationale;
        }

        public override UiCurveType UiCurveType => UiCurveType.MpoTarget;

        protected override CurveType SourceCurveType => CurveType.MpoTarget;
    }
}
