/*
 * Event whose only data is the id of the session concerned.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class SessionDataChangedEvent : PhoenixEvent<SessionDataChangedEvent>
    {
        public string SessionId { get; set; }
    }
}
