/*
 * Progress of disconnecting the remote service: needed, under way, or done.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;

public enum RemoteServiceDisconnectStatus
{
    Needed,
    InProgress,
    Disconnected
}
