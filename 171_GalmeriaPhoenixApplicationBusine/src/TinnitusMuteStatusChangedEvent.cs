using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event raised when mute status for Fitting Session changes.
    /// </summary>
    public class TinnitusMuteStatusChangedEvent : PhoenixEvent<TinnitusMuteStatusChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether signal is muted or not.
        /// </summary>
        public bool Muted { get; set; }
    }
}
