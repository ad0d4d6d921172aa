/*
 * Read-only view of remote assistance state: visit started, off, or blocking execution.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

public interface IRemoteAssistanceStatus
{
    bool IsVisitStarted { get; }

    bool IsOff { get; }

    bool IsBlockingExecution { get; }
}
