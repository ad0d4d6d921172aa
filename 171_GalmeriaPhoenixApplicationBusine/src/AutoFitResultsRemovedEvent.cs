using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent the AutoFit result has been removed event
    /// </summary>
    public class AutoFitResultsRemovedEvent : PhoenixEvent<AutoFitResultsRemovedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
