using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Signifies the SelectionChanged event
    /// </summary>
    public class SelectionChangedEvent : PhoenixEvent<SelectionChangedEvent>
    {
        /// <summary>
        /// Gets/Sets the fitting session ID for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets/Sets the sides for which the event is raised.
        /// </summary>
        public StrictSide[] Sides { get; set; }

        /// <summary>
        /// Gets/Sets the request id for which this event was raised.
        /// </summary>
        public string RequestId { get; set; }
    }
}
