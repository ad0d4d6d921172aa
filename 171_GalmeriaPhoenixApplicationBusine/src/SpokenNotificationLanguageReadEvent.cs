using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event for the spoken notification language having been read for a fitting session.
    /// </summary>
    public class SpokenNotificationLanguageReadEvent : PhoenixEvent<SpokenNotificationLanguageReadEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
