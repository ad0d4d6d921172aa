using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Reports progress of a spoken notification update as a status text and the current progress
    /// value.
    /// </summary>
    public class SpokenNotificationUpdateEvent : PhoenixEvent<SpokenNotificationUpdateEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// The status of the update
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// The current progress value
        /// </summary>
        public double CurrentProgress { get; set; }
    }
}
