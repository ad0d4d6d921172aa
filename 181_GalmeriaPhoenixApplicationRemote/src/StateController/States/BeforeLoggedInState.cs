/*
 * State that waits for a login trigger; it holds no data.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class BeforeLoggedInState : RemoteAssistanceStateBase
    {
        public override string ToString()
        {
            return $"{nameof(BeforeLoggedInState)}: []";
        }
    }
}
