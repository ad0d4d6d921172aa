using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Call back event that a temporary session has ended
    /// </summary>
    public class TemporarySessionEndedEvent : PhoenixEvent<TemporarySessionEndedEvent>
    {
        /// <summary>
        /// Identifies the session that has ended.
        /// </summary>
        public TemporarySessionId Id{ get; set; }
    }
}
