using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event that the Spoken Notification Center.
    /// </summary>
    public class SpokenNotificationCenterEvent : PhoenixEvent<SpokenNotificationCenterEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the id for the spoken notification.
        /// </summary>
        public string NotificationId { get; set; }
    }
}
