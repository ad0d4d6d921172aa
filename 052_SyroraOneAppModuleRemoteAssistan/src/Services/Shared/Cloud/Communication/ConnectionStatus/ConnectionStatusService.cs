/*
 * Binds the shared cloud communication base class to audiologist connection status events on the
 * non-versioned ConnectionStatus channel. The class adds nothing else of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.ConnectionStatus;

internal class ConnectionStatusService : CloudCommunicationServiceBase<AudiologistConnectionEventData>
{
    /// <summary>
    /// All transport, callback and logging work lives in the base class. This constructor only
    /// picks the channel, the same one ConnectionStatusTracker listens on.
    /// </summary>
    public ConnectionStatusService(IRemoteAssistanceCloudTransport cloudTransport,
        IRemoteAssistanceCloudTransportCallbacks<AudiologistConnectionEventData> callbacks,
        IAppLogger<ConnectionStatusService> logger)
        : base(cloudTransport, callbacks, logger, Channels.NotVersionedChannel.ConnectionStatus)
    {
    }
}
