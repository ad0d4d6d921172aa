/*
 * Empty abstract root type shared by the remote assistance state objects.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController
{
    public abstract class RemoteAssistanceStateBase
    {
        protected RemoteAssistanceStateBase()
        {
        }
    }
}
