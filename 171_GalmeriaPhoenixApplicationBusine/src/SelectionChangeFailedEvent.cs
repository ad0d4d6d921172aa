using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Signifies the SelectionChangeFailed event
    /// </summary>
    public class SelectionChangeFailedEvent : PhoenixEvent<SelectionChangeFailedEvent>
    {
        /// <summary>
        /// Gets/Sets the fitting session ID for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets/Sets the request id for which this event was raised.
        /// </summary>
        public string RequestId { get; set; }
    }
}
