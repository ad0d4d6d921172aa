/*
 * WCF-attributed contract for opening a remote assistance window for a given state, closing it,
 * and querying whether it is open.
 */
using System.ServiceModel;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;

[ServiceContract]
public interface IRemoteAssistanceWindowController
{
    void Open(RemoteAssistanceStateBase remoteAssistanceState);

    void Close();

    bool IsOpened { get; }
}
