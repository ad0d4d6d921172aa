using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Reports a change in SSD for a fitting session, with one flag for each side.
    /// </summary>
    public class SSDChangedEvent : PhoenixEvent<SSDChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets, for each side, whether SSD applies.
        /// </summary>
        public Sideable<bool> HasSSD { get; set; }
    }

}
