namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
   using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// ProbeGuide measurement status change event
    /// </summary>
    public class ProbeGuideMeasurementStatusChangedEvent : PhoenixEvent<ProbeGuideMeasurementStatusChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if ProbeGuide is isActive.
        /// </summary>
        public Sideable<bool> IsMeasuring { get; set; }
    }
}
