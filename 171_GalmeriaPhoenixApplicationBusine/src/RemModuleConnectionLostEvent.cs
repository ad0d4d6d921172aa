using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represents the RemConnectionLost event
    /// </summary>
    public class RemModuleConnectionLostEvent : PhoenixEvent<RemModuleConnectionLostEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
