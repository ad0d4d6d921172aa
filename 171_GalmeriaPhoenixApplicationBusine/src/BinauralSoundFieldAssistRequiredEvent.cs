using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event that to perform the BinSFA action
    /// </summary>
    public class BinauralSoundFieldAssistRequiredEvent : PhoenixEvent<BinauralSoundFieldAssistRequiredEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
