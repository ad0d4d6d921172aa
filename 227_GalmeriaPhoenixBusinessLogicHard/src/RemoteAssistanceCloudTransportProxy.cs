/*
 * Forwards remote assistance channel operations to an optional cloud transport and translates the
 * HAL message types to the transport's message types and back. Opening a channel wraps the
 * caller's callback in the nested adapter, so a message pushed by the transport reaches the
 * callback as a MessageRequest and the callback's MessageResponse goes back as a RemoteResponse.
 * Each public method reaches the transport through the Transport property, so a proxy composed
 * without a transport can be constructed but fails as soon as any operation is called.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Syrora.MpHal.HardwareAbstractionInterfaces;
    using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
    using Galmeria.Phoenix.Composition;
    using Galmeria.RemoteAssistance.CloudTransportInterface;

    /// <summary>
    /// Forwards remote assistance channel traffic from the HAL to the cloud transport.
    /// </summary>
    [Export(typeof(IRemoteAssistanceCloudProxy), IsSingleton = false)]
    public class RemoteAssistanceCloudTransportProxy : IRemoteAssistanceCloudProxy
    {
        /// <summary>
        /// Import is optional, so this may be null when no cloud transport is registered; every
        /// method below reaches it through <see cref="Transport"/>.
        /// </summary>
        private readonly IRemoteAssistanceCloudTransport remoteAssistanceCloudTransport;

        /// <summary>
        /// The null check runs on every access, not once at construction; because all callers are
        /// async methods, the InvalidOperationException ends up in the returned task rather than
        /// being thrown synchronously.
        /// </summary>
        private IRemoteAssistanceCloudTransport Transport =>
            this.remoteAssistanceCloudTransport ?? throw new InvalidOperationException("No remote assistance cloud transport is registered.");

        [ImportingConstructor]
        public RemoteAssistanceCloudTransportProxy([Instance(IsOptional = true)] IRemoteAssistanceCloudTransport remoteAssistanceCloudTransport)
        {
            // Null is stored as is; the absence of a transport is only reported later, through
            // Transport.
            this.remoteAssistanceCloudTransport = remoteAssistanceCloudTransport;
        }

        /// <inheritdoc />
        public async Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback)
        {
            // Each open creates a new adapter, and the transport receives the adapter, not the
            // caller's callback; the callback is not null-checked here, so a null callback only
            // fails when the first incoming message reaches ReceiveAsync.
            await this.Transport.OpenChannelAsync(
                remoteAssistanceId,
                channelId,
                new RemoteAssistanceCloudProxyCallbacksWrapper(callback)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout)
        {
            // Same as the overload above, except that faultTimeout is passed through unchanged;
            // its meaning is defined by the transport.
            await this.Transport.OpenChannelAsync(
                remoteAssistanceId,
                channelId,
                new RemoteAssistanceCloudProxyCallbacksWrapper(callback),
                faultTimeout).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message)
        {
            // The request's PayloadType and Payload are copied into a RemoteMessage; message is
            // dereferenced without a check, so a null request faults the returned task with a
            // NullReferenceException. The last argument is always null.
            var response = await this.Transport.SendHALMessageAsync(
                remoteAssistanceId,
                channelId,
                new RemoteMessage(message.PayloadType, message.Payload),
                null).ConfigureAwait(false);

            // The transport's reply is copied field by field into the HAL response type.
            return new MessageResponse(response.PayloadType, response.Payload);
        }

        /// <inheritdoc />
        public async Task CloseChannelAsync(string remoteAssistanceId, string channelId)
        {
            await this.Transport.CloseChannelAsync(remoteAssistanceId, channelId).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken)
        {
            // This is the only operation that takes a cancellation token, and it is handed
            // straight to ClearAsync.
            await this.Transport.ClearAsync(remoteAssistanceId, channelId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Adapts a HAL proxy callback to the cloud transport callbacks.
        /// </summary>
        private class RemoteAssistanceCloudProxyCallbacksWrapper : IRemoteAssistanceCloudTransportCallbacks
        {
            /// <summary>
            /// The HAL-side callback that every message arriving on this channel is delivered to.
            /// </summary>
            private readonly IRemoteAssistanceCloudProxyCallback callback;

            internal RemoteAssistanceCloudProxyCallbacksWrapper(IRemoteAssistanceCloudProxyCallback callback)
            {
                this.callback = callback;
            }

            /// <summary>
            /// Called by the transport for each incoming message; the returned task completes only
            /// after the HAL callback has produced its reply.
            /// </summary>
            public async Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message)
            {
                // The null-conditionals turn a null transport message into a request whose type
                // and payload are both null instead of throwing.
                var request = new MessageRequest(message?.PayloadType, message?.Payload);
                var response = await this.callback.ReceiveMessageAsync(remoteAssistanceId, channelId, request).ConfigureAwait(false);
                // A null reply from the callback likewise becomes a RemoteResponse with null
                // fields.
                return new RemoteResponse(response?.PayloadType, response?.Payload);
            }
        }
    }
}
