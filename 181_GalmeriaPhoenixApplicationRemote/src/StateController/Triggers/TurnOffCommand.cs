/*
 * Trigger with no data; it either closes the window and turns off or goes to OffState.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class TurnOffCommand
    {
    }
}
