using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The DeviceConfiguration is changed on the instrument
    /// </summary>
    public class DeviceConfigurationChangedEvent : PhoenixEvent<DeviceConfigurationChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
