/*
 * Contract for starting HCP-disconnect tracking and ending it through Dispose.
 */
using System;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages.HcpLostConnection;

public interface IHcpNetworkDisconnectedMessageManager : IDisposable
{
    void Start();
}
