using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the MeasurementResponseChanged event
    /// </summary>
    public class MeasurementResponseChangedEvent : PhoenixEvent<MeasurementResponseChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the Measurement Response.
        /// </summary>
        public BusinessLogic.ExternalMeasurementManager.Verifit.MeasurementResponse[] MeasurementResponse { get; set; }
    }
}
