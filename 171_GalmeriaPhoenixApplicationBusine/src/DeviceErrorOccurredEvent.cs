using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the DeviceErrorOccurred event
    /// </summary>
    public class DeviceErrorOccurredEvent : PhoenixEvent<DeviceErrorOccurredEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the details of errors that occurred on device.
        /// </summary>
        public BusinessLogic.ExternalMeasurementManager.Verifit.DeviceErrorInfo ErrorData { get; set; }
    }
}
