using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event that the Binaural Sound Field Assist has been sent to the instrument
    /// </summary>
    public class BinauralSoundFieldAssistPerformedEvent : PhoenixEvent<BinauralSoundFieldAssistPerformedEvent>
    {

        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
