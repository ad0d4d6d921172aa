using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event for a fitting session's AutoFit probe guide data being stale; it carries only the
    /// fitting session id.
    /// </summary>
    public class AutoFitProbeGuideStaleDataEvent : PhoenixEvent<AutoFitProbeGuideStaleDataEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
