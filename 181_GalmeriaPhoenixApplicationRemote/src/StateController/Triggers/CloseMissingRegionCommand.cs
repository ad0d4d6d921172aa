/*
 * Trigger with no data; the command's type alone is what transitions match.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class CloseMissingRegionCommand
    {
    }
}
