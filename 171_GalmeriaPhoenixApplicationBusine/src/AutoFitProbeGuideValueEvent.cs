using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Carries one probe distance reading and whether the placement is correct; the flag is set by
    /// the sender and never derived from Distance here.
    /// </summary>
    public class AutoFitProbeGuideValueEvent : PhoenixEvent<AutoFitProbeGuideValueEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the distance between the tip of the probe and the tympanic membrane.
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// Gets or sets thevalue that indicates whether the distance is correct or not.
        /// </summary>
        public bool IsPlacementCorrect { get; set; }
    }
}
