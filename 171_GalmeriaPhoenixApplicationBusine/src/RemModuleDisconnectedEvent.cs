using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Indicates the RemModule Disconnected event
    /// </summary>
    public class RemModuleDisconnectedEvent : PhoenixEvent<RemModuleDisconnectedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
