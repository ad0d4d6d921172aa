using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the DeviceUncalibrated event
    /// </summary>
    public class DeviceUncalibratedEvent : PhoenixEvent<DeviceUncalibratedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the Device Uncalibrated information
        /// </summary>
        public BusinessLogic.ExternalMeasurementManager.Verifit.DeviceUncalibratedInfo DeviceUncalibratedInfo { get; set; }
    }
}
