/*
 * Event whose single flag reports whether the user flow is ready.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class UserFlowReadyEvent : PhoenixEvent<UserFlowReadyEvent>
    {
        public bool IsReady { get; set; }
    }
}
