using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Reports whether the AutoFit probe guide is measuring and whether the last test faulted; Side
    /// is nullable, so a null side is allowed.
    /// </summary>
    public class AutoFitProbeGuideStatusEvent : PhoenixEvent<AutoFitProbeGuideStatusEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the Side for which the event is raised.
        /// </summary>
        public StrictSide? Side { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates whether the probe guide is measuring or not.
        /// </summary>
        public bool IsMeasuring { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates whether an error occurs from the last test.
        /// </summary>
        public bool IsFaulted { get; set; }
    }
}
