using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;

/// <summary>
/// A channel service whose incoming messages go to the callbacks of the <typeparamref name="TEventData"/> channel.
/// </summary>
internal abstract class CloudCommunicationServiceBase<TEventData> : CloudCommunicationServiceBase
{
    protected CloudCommunicationServiceBase(FS.IRemoteAssistanceCloudTransport cloudTransport, IRemoteAssistanceCloudTransportCallbacks<TEventData> callbacks, IAppLogger logger, ChannelName channelName)
        : base(cloudTransport, callbacks, logger, channelName)
    {
    }
}
