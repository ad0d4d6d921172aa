// using Galmeria.Phoenix.ApplicationServices;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.CommonUI.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.AutoFit.Speechmapping
{
    /// <summary>
    /// Adds no behaviour of its own; it only fixes the two curve types, and the base factory does
    /// all the construction.
    /// </summary>
    public class InitialLtassCurveFactory : AutoFitSupportsSelectedRangeResponseCurvesFactory
    {
        public InitialLtassCurveFactory(GraphConfiguration configuration, string locale)
            : base(configuration, locale)
        {
        }

        /// <summary>
        /// Curve type reported to the UI for what this factory produces.
        /// </summary>
        public override UiCurveType UiCurveType { get { return UiCurveType.Ltass; } }
        /// <summary>
        /// Source curve type the base class reads to build those curves.
        /// </summary>
        protected override CurveType SourceCurveType { get { return CurveType.RespSmInitialLtass; } }
    }
}
