namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
   using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Probeguide openfed event.
    /// </summary>
    public class ProbeGuideOpenedEvent : PhoenixEvent<ProbeGuideOpenedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
