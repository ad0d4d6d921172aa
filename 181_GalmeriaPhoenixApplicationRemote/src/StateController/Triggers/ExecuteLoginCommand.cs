/*
 * Trigger with no data that leaves BeforeLoggedInState; its target depends on the configuration
 * set.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class ExecuteLoginCommand
    {
    }
}
