using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Reports that the AutoFit probe guide is ready, with the placement threshold and the minimal
    /// and maximal probe distances to the tympanic membrane.
    /// </summary>
    public class AutoFitProbeGuideReadyEvent : PhoenixEvent<AutoFitProbeGuideReadyEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
        /// <summary>
        /// Distance threshold to determine if the probe is properly placed.
        /// This is defined by instrument.
        /// </summary>
        public double ProperPlacementThreshold { get; set; }

        /// <summary>
        /// Minimal distance between the tip of the probe and the tympanic membrane.
        /// </summary>
        public double MinDistance { get; set; }

        /// <summary>
        /// Maximal distance between the tip of the probe and the tympanic membrane.
        /// </summary>
        public double MaxDistance { get; set; }

    }
}
