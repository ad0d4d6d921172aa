/*
 * Ties the base channel logic to the VideoControl channel. It adds no sending methods, and
 * incoming messages go to the callbacks passed in, which the transport receives when the channel
 * opens.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VideoControl;

internal class VideoControlService : CloudCommunicationServiceBase
{
    public VideoControlService(FS.IRemoteAssistanceCloudTransport cloudTransport, IRemoteAssistanceCloudTransportCallbacks<VideoControlRestartSessionEventData> callbacks, IAppLogger<VideoControlService> logger)
        : base(cloudTransport, callbacks, logger, BlChannel.VideoControl)
    {
    }
}
