using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Contains the AutofitSessionOpened event information
    /// </summary>
    public class AutoFitSessionOpenedEvent : PhoenixEvent<AutoFitSessionOpenedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the REM session ID that the AutoFit uses for the measurement.
        /// </summary>
        public string RemSessionId { get; set; }
    }
}
