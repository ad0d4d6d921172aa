/*
 * Trigger with no data that moves AudioVideoSelectionState to BeforeConnectedState with a Success
 * result.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class SaveAudioVideoSelectionCommand
    {
    }
}
