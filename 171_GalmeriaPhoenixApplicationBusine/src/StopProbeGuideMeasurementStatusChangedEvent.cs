namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Reports a change in stopping the probe guide measurement, with a flag for whether an
    /// asynchronous operation must finish first.
    /// </summary>
    public class StopProbeGuideMeasurementStatusChangedEvent : PhoenixEvent<StopProbeGuideMeasurementStatusChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if ProbeGuide is waiting for asynchorn operation.
        /// </summary>
        public bool WaitingForOperationFinish { get; set; }
    }
}
