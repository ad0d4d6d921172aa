/*
 * Trigger with no data; it records the acknowledgement and moves to audio and video selection.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class AcknowledgeTinnitusWarningCommand
    {
    }
}
