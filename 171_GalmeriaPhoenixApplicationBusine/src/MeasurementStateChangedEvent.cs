using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the MeasurementStateChanged event
    /// </summary>
    public class MeasurementStateChangedEvent : PhoenixEvent<MeasurementStateChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event; Sides may list more than one side
        /// for one state change.
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the measurement state
        /// </summary>
        public BusinessLogic.RemMeasurementState MeasurementState { get; set; }

        /// <summary>
        /// Gets or sets the sides which this event is for
        /// </summary>
        public StrictSide[] Sides { get; set; }
    }
}
