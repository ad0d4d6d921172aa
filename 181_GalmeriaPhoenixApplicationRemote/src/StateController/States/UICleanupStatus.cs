/*
 * Tracks whether UI cleanup is still running or has finished.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;

public enum UICleanupStatus
{
    InProgress,
    Done
}
