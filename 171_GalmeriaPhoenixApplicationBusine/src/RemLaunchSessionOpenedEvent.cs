using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Contains the RemLaunch SessionOpened event information
    /// </summary>
    public class RemLaunchSessionOpenedEvent : PhoenixEvent<RemLaunchSessionOpenedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the REM session ID that the RemLaunch uses for the measurement.
        /// </summary>
        public string RemSessionId { get; set; }
    }
}
