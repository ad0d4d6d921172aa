using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent that REM is deactivated event
    /// </summary>
    public class RemDeactivatedEvent : PhoenixEvent<RemDeactivatedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets/Sets value if instruments were updated DONOT Remerge even if we wanted to do so
        /// </summary>
        public bool InstrumentsUpdated { get; set; }
    }
}
