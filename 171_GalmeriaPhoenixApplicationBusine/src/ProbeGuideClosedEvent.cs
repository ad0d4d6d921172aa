namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
   using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Probeguide closed event.
    /// </summary>
    public class ProbeGuideClosedEvent : PhoenixEvent<ProbeGuideClosedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
