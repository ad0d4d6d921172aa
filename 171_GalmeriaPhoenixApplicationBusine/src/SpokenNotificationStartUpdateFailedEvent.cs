using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event for a failure to start the spoken notification update for a fitting session.
    /// </summary>
    public class SpokenNotificationStartUpdateFailedEvent : PhoenixEvent<SpokenNotificationStartUpdateFailedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
