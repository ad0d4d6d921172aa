// Stand-in for the remote-assistance cloud transport client (the cloud relay cannot be had here): an in-process relay between the transports of one process.
using System.Collections.Concurrent;
using GALMERIA.RemoteAssistance.Common;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Galmeria.RemoteAssistance.CloudTransportInterface.Exceptions;

namespace Galmeria.RemoteAssistance.CloudTransport;

/// <summary>
/// Each instance is one end of a channel. A message sent on a channel goes to the receiver another
/// instance opened on the same remote-assistance id and channel id; with no other end open, the
/// send fails as the cloud reports an unreachable peer.
/// </summary>
public sealed class RemoteAssistanceCloudTransportImplementation : IRemoteAssistanceCloudTransport
{
    private static readonly ConcurrentDictionary<(string, string), ConcurrentDictionary<RemoteAssistanceCloudTransportImplementation, Func<RemoteMessage, CancellationToken, Task<RemoteResponse>>>> Channels = new();

    private readonly ILogger _logger;

    public RemoteAssistanceCloudTransportImplementation(ILogger logger)
    {
        _logger = logger;
    }

    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCallbacks callbacks = null)
        => Open(remoteAssistanceId, channelId, (message, _) => callbacks is null ? Task.FromResult<RemoteResponse>(null) : callbacks.ReceiveAsync(remoteAssistanceId, channelId, message));

    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCancellableCallbacks callbacks)
        => Open(remoteAssistanceId, channelId, (message, token) => callbacks.ReceiveAsync(remoteAssistanceId, channelId, message, token));

    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudTransportCallbacks callbacks, TimeSpan faultTimeout)
        => OpenChannelAsync(remoteAssistanceId, channelId, callbacks);

    public Task<RemoteResponse> SendBLMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, IProgress<RemoteMessageState> progress = null)
        => SendAsync(remoteAssistanceId, channelId, message, CancellationToken.None, progress);

    public Task<RemoteResponse> SendBLMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, CancellationToken cancellationToken, IProgress<RemoteMessageState> progress = null)
        => SendAsync(remoteAssistanceId, channelId, message, cancellationToken, progress);

    public Task<RemoteResponse> SendHALMessageAsync(string remoteAssistanceId, string channelId, RemoteMessage message, IProgress<RemoteMessageState> progress = null)
        => SendAsync(remoteAssistanceId, channelId, message, CancellationToken.None, progress);

    public Task ClearAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => Task.CompletedTask;

    public Task CloseChannelAsync(string remoteAssistanceId, string channelId)
    {
        if (Channels.TryGetValue((remoteAssistanceId, channelId), out var ends))
        {
            ends.TryRemove(this, out _);
        }

        _logger.Debug($"Channel {channelId} of {remoteAssistanceId} closed");
        return Task.CompletedTask;
    }

    private Task Open(string remoteAssistanceId, string channelId, Func<RemoteMessage, CancellationToken, Task<RemoteResponse>> receiver)
    {
        Channels.GetOrAdd((remoteAssistanceId, channelId), _ => new())[this] = receiver;
        _logger.Debug($"Channel {channelId} of {remoteAssistanceId} opened");
        return Task.CompletedTask;
    }

    private async Task<RemoteResponse> SendAsync(string remoteAssistanceId, string channelId, RemoteMessage message, CancellationToken token, IProgress<RemoteMessageState> progress)
    {
        progress?.Report(RemoteMessageState.Sending);
        var peer = Channels.TryGetValue((remoteAssistanceId, channelId), out var ends)
            ? ends.Where(end => end.Key != this).Select(end => end.Value).FirstOrDefault()
            : null;
        if (peer is null)
        {
            _logger.Warn($"No other end on channel {channelId} of {remoteAssistanceId}");
            throw new RemoteAssistanceTransportException($"Channel {channelId} of {remoteAssistanceId} has no other end.");
        }

        progress?.Report(RemoteMessageState.Sent);
        var response = await peer(message, token);
        progress?.Report(RemoteMessageState.Delivered);
        return response;
    }
}
