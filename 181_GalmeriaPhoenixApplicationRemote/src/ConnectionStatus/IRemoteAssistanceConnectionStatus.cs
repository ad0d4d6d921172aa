/*
 * Exposes a single flag telling whether the remote assistance connection is OK.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;

public interface IRemoteAssistanceConnectionStatus
{
    public bool IsConnectionOk { get; }
}
