/*
 * Bridges the HAL's remote-assistance cloud proxy interface onto the cloud transport. Channel
 * calls pass straight through with the same assistance and channel ids, while messages are
 * converted in both directions. Outgoing HAL requests become transport messages, the transport's
 * reply becomes a HAL response, and incoming transport messages reach the HAL callback through a
 * private wrapper that converts them the same way. Nothing is caught, so transport failures reach
 * the caller unchanged.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Galmeria.RemoteAssistance.CloudTransportInterface.Exceptions;
using MessageRequest = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.MessageRequest;
using MessageResponse = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.MessageResponse;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit;

public sealed class RemoteAssistanceCloudTransportProxy : IRemoteAssistanceCloudProxy
{
    private readonly IRemoteAssistanceCloudTransport _remoteAssistanceCloudTransport;

    public RemoteAssistanceCloudTransportProxy(
        IRemoteAssistanceCloudTransport remoteAssistanceCloudTransport
    )
    {
        _remoteAssistanceCloudTransport = remoteAssistanceCloudTransport;
    }

    public async Task OpenChannelAsync(
        string remoteAssistanceId
      , string channelId
      , IRemoteAssistanceCloudProxyCallback callback
    )
    {
        // Each open creates a new wrapper around the given callback, and the transport reaches the
        // callback only through that wrapper.
        await _remoteAssistanceCloudTransport
             .OpenChannelAsync(remoteAssistanceId,
                               channelId,
                               new RemoteAssistanceCloudProxyCallbacksWrapper(callback)
              )
             .ConfigureAwait(false);
    }

    public async Task OpenChannelAsync(
        string remoteAssistanceId
      , string channelId
      , IRemoteAssistanceCloudProxyCallback callback
      , TimeSpan faultTimeout
    )
    {
        // Works the same as the overload above, with the fault timeout passed through to the
        // transport as given.
        await _remoteAssistanceCloudTransport.OpenChannelAsync(
            remoteAssistanceId
          , channelId
          , new RemoteAssistanceCloudProxyCallbacksWrapper(callback)
          , faultTimeout
        ).ConfigureAwait(false);
    }

    public async Task<MessageResponse> SendMessageAsync(
        string remoteAssistanceId
      , string channelId
      , MessageRequest message
    )
    {
        // Only the payload type and the payload are copied across, and the response is rebuilt
        // from the same two fields of the transport's reply.
        var remoteResponse = await _remoteAssistanceCloudTransport
                                  .SendHALMessageAsync(remoteAssistanceId, channelId,
                                                       new RemoteMessage(message
                                                                             .PayloadType,
                                                                         message.Payload
                                                        )
                                   )
                                  .ConfigureAwait(false);

        return new MessageResponse(remoteResponse.PayloadType, remoteResponse.Payload);
    }

    public async Task CloseChannelAsync(
        string remoteAssistanceId
      , string channelId
    )
    {
        await _remoteAssistanceCloudTransport
             .CloseChannelAsync(remoteAssistanceId, channelId)
             .ConfigureAwait(false);
    }

    public async Task ClearChannelAsync(
        string remoteAssistanceId
      , string channelId
      , CancellationToken cancellationToken
    )
    {
        // Of this class's calls, only the clear takes a cancellation token, which goes to the
        // transport's ClearAsync.
        await _remoteAssistanceCloudTransport
             .ClearAsync(remoteAssistanceId, channelId, cancellationToken)
             .ConfigureAwait(false);
    }

    /// <summary>
    /// Presents the HAL callback to the transport as transport callbacks and translates the message
    /// types at that boundary.
    /// </summary>
    private sealed class
        RemoteAssistanceCloudProxyCallbacksWrapper : IRemoteAssistanceCloudTransportCallbacks
    {
        private readonly IRemoteAssistanceCloudProxyCallback _callback;

        internal RemoteAssistanceCloudProxyCallbacksWrapper(
            IRemoteAssistanceCloudProxyCallback callback
        )
        {
            _callback = callback;
        }

        public async Task<RemoteResponse?> ReceiveAsync(
            string remoteAssistanceId
          , string channelId
          , RemoteMessage? message
        )
        {
            // A null incoming message still produces a request, with a null payload type and a
            // null payload, so the HAL callback is always invoked.
            var inputMessage = new MessageRequest(
                message?.PayloadType,
                message?.Payload
            );

            var halResponse = await _callback
                                   .ReceiveMessageAsync(remoteAssistanceId,
                                                        channelId,
                                                        inputMessage
                                    )
                                   .ConfigureAwait(false);

            // A null HAL response is likewise turned into a response with null fields instead of
            // being returned as null.
            return new RemoteResponse(halResponse?.PayloadType, halResponse?.Payload);
        }
    }
}
