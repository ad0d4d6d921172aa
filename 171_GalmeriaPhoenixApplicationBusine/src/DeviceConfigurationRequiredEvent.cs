using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The DeviceConfiguration is required on the instrument
    /// </summary>
    public class DeviceConfigurationRequiredEvent : PhoenixEvent<DeviceConfigurationRequiredEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
