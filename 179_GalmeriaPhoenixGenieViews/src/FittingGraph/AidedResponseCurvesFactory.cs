/*
 * Specializes the inherited response-curve factory for aided response by fixing both its UI curve
 * type and its source curve type to AidedResponse.
 */
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    internal class AidedResponseCurvesFactory : AutoFitSupportsSelectedRangeResponseCurvesFactory
    {
        /// <summary>
        /// Passes configuration and locale through unchanged; this class keeps no state of its own.
        /// </summary>
        public AidedResponseCurvesFactory(GraphConfiguration configuration, string locale) : base(configuration, locale)
        {
        }

        public override UiCurveType UiCurveType => UiCurveType.AidedResponse;

        protected override CurveType SourceCurveType => CurveType.AidedResponse;
    }
}
