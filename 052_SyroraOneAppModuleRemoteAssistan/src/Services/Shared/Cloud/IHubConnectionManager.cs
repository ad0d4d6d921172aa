/*
 * Declares an asynchronous connect for a remote session id that yields a CloudConnectionEventData
 * value.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

public interface IHubConnectionManager
{
    Task<CloudConnectionEventData> Connect(RemoteSessionId remoteRemoteSessionId);
    /// <summary>
    /// Takes the same session id as Connect and returns no data.
    /// </summary>
    Task Disconnect(RemoteSessionId remoteRemoteSessionId);
}
