using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Contains the RemSetingsRestored event information
    /// </summary>
    public class RemSettingsRestoredEvent : PhoenixEvent<RemSettingsRestoredEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }

}
