/*
 * Answers each message on the detected-instruments callback by echoing it back, so the response
 * has the same payload type and payload as the request; the assistance and channel ids are not
 * used.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.DetectedInstruments;
using Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

internal class DetectedInstrumentsCallback : IRemoteAssistanceCloudTransportCallbacks<DetectedInstrumentsEventData>
{
    public Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message)
    {
        // Task.FromResult returns an already completed task, so no asynchronous work is started.
        return Task.FromResult(new RemoteResponse(message.PayloadType, message.Payload));
    }
}
