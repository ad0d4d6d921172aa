using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the DeviceConnected event
    /// </summary>
    public class DeviceConnectedEvent : PhoenixEvent<DeviceConnectedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
