using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent that REMLaunch not supported event
    /// </summary>
    public class RemLaunchNotSupportedEvent : PhoenixEvent<RemLaunchNotSupportedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
