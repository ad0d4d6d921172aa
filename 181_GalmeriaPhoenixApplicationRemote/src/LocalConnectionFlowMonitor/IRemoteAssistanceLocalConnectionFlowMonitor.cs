/*
 * Reports whether the local connection flow currently blocks remote assistance.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.LocalConnectionFlowMonitor;

public interface IRemoteAssistanceLocalConnectionFlowMonitor
{
    bool IsRemoteAssistanceBlocked { get; }
}
