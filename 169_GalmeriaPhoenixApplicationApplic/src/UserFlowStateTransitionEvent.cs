/*
 * Event carrying the user flow state as an array of strings.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class UserFlowStateTransitionEvent : PhoenixEvent<UserFlowStateTransitionEvent>
    {
        public string[] UserFlowState { get; set; }
    }
}
