/*
 * Trigger with no data; from BeforeVisitState it starts BeforeVisitDisconnectingState, which
 * ignores repeats.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class DisconnectCommand
    {
    }
}
