using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent the technical measurement is finished.
    /// </summary>
    public class TechnicalMeasurementWriteCompletedEvent : PhoenixEvent<TechnicalMeasurementWriteCompletedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
        /// <summary>
        /// Gets or sets Technical mode setting (enabled/disabled).
        /// </summary>
        public BusinessLogic.TechnicalMode Setting { get; set; }

        /// <summary>
        /// Gets or sets Side of the instrument.
        /// </summary>
        public StrictSide Side { get; set; }
    }
}
