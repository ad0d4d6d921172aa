using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Event used when a new UI curve is suggested (calc'ed).
    /// </summary>
    public class UiCurvesUpdateSuggestedEvent : PhoenixEvent<UiCurvesUpdateSuggestedEvent>
    {
        /// <summary>
        /// Identifies the fitting session whose curves were recalculated. Side below is nullable,
        /// unlike the side in modification requests.
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Collection of the curve types that was updated.
        /// </summary>
        public UiCurveType[] CurvesToUpdate { get; set; }

        /// <summary>
        /// Gets or sets which side to update.
        /// </summary>        
        public StrictSide? Side { get; set; }
    }
}
