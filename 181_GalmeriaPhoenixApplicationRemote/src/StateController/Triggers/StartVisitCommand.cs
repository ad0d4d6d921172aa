/*
 * Trigger with no data; BeforeVisitState accepts it only when CanStartVisit is true and throws
 * otherwise.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class StartVisitCommand
    {
    }
}
