using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents that RemModule is already running
    /// </summary>
    public class RemModuleAlreadyRunningEvent : PhoenixEvent<RemModuleAlreadyRunningEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
