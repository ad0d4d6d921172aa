namespace Galmeria.RemoteAssistance.CloudTransportInterface
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The message channels of a remote-assistance session: open one (its incoming messages go to
    /// the callbacks), send BL (application) or HAL (hearing-instrument) messages on it, clear and
    /// close it.
    /// </summary>
    public interface IRemoteAssistanceCloudTransport
    {
        Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCallbacks callbacks = null);

        Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCancellableCallbacks callbacks);

        /// <summary>Opens the channel and reports it faulted when the other side stays silent for <paramref name="faultTimeout"/>.</summary>
        Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCallbacks callbacks, TimeSpan faultTimeout);

        Task<RemoteResponse> SendBLMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, IProgress<RemoteMessageState> progress = null);

        Task<RemoteResponse> SendBLMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, CancellationToken cancellationToken, IProgress<RemoteMessageState> progress = null);

        Task<RemoteResponse> SendHALMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, IProgress<RemoteMessageState> progress = null);

        Task ClearAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken);

        Task CloseChannelAsync(string remoteAssistanceId, string channelId);
    }

    /// <summary>Receives the messages of an open channel and answers each.</summary>
    public interface IRemoteAssistanceCloudTransportCallbacks
    {
        Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message);
    }

    /// <summary>As <see cref="IRemoteAssistanceCloudTransportCallbacks"/>, with the delivery's cancellation.</summary>
    public interface IRemoteAssistanceCloudTransportCancellableCallbacks
    {
        Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message, CancellationToken cancellationToken);
    }

    public class RemoteMessage
    {
        public RemoteMessage(string payloadType, string payload)
        {
            PayloadType = payloadType;
            Payload = payload;
        }

        public string PayloadType { get; }

        public string Payload { get; }
    }

    public class RemoteResponse
    {
        public RemoteResponse(string payloadType, string payload)
        {
            PayloadType = payloadType;
            Payload = payload;
        }

        public string PayloadType { get; }

        public string Payload { get; }
    }

    /// <summary>Progress of a message on its way to the other side.</summary>
    public enum RemoteMessageState
    {
        Sending,
        Sent,
        Delivered
    }
}
