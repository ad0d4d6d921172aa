using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represend the remstoredatacompleted event
    /// </summary>
    public class RemStoreDataCompletedEvent : PhoenixEvent<RemStoreDataCompletedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets Opertion return result
        /// </summary>
        public bool IsOperationSuccessful { get; set; }
    }
}
