using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent the technical measurement is failed.
    /// </summary>
    public class TechnicalMeasurementWriteFailureEvent : PhoenixEvent<TechnicalMeasurementWriteFailureEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets Side of the instrument.
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Gets or sets the text explaining the technical measurement error
        /// </summary>
        public string ErrorInfo { get; set; }
    }
}
