using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Temporary session started event
    /// </summary>
    public class TemporarySessionStartedEvent : PhoenixEvent<TemporarySessionStartedEvent>
    {
        /// <summary>
        /// Identifies the session that was started.
        /// </summary>
        public TemporarySessionId Id { get; set; }
    }
}
