// Stand-in for the remote-assistance cloud (a server not to be had here): carries each participant's messages to the other's channel, in process.
using System.Collections.Concurrent;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The cloud between the fitter (HCP) and the end user: a message sent on a channel reaches the callback the other
/// participant opened that channel with, and its answer goes back to the sender.
/// </summary>
internal sealed class RemoteAssistanceCloud
{
    public RemoteAssistanceCloud()
    {
        Hcp = new Participant();
        EndUser = new Participant();
        Hcp.Other = EndUser;
        EndUser.Other = Hcp;
    }

    public Participant Hcp { get; }

    public Participant EndUser { get; }

    internal sealed class Participant : IRemoteAssistanceCloudProxy
    {
        private readonly ConcurrentDictionary<(string, string), IRemoteAssistanceCloudProxyCallback> channels = new();

        public Participant Other { get; set; }

        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback)
        {
            channels[(remoteAssistanceId, channelId)] = callback;
            return Task.CompletedTask;
        }

        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout) =>
            OpenChannelAsync(remoteAssistanceId, channelId, callback);

        public async Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message)
        {
            // The other participant may open the channel a little later.
            IRemoteAssistanceCloudProxyCallback callback = null;
            await Host.WaitUntilAsync(() => Other.channels.TryGetValue((remoteAssistanceId, channelId), out callback));
            if (callback == null)
            {
                throw new TimeoutException($"No participant listens on channel {channelId}.");
            }

            return await callback.ReceiveMessageAsync(remoteAssistanceId, channelId, message) ?? MessageResponse.Empty;
        }

        public Task CloseChannelAsync(string remoteAssistanceId, string channelId)
        {
            channels.TryRemove((remoteAssistanceId, channelId), out _);
            return Task.CompletedTask;
        }

        public Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
