/*
 * Checks every message the transport delivers on one channel before passing it to a derived
 * tracker. The sender id must equal the logged-in user's email, the channel name must match, and
 * the payload type must be one of those given to the constructor. ReceiveInternal is called only
 * after all three checks pass, and the transport then gets a response that echoes the payload type
 * with an empty body. Derived trackers expose the decoded events to observers through Subscribe.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;

internal abstract class CloudCommunicationTracker<TCommunicationEventData> : IRemoteAssistanceCloudTransportCallbacks<TCommunicationEventData>, ICloudCommunicationTracker<TCommunicationEventData> where TCommunicationEventData : IChannelEventData
{
    private readonly ITokenProvider _tokenProvider;
    private readonly string _channelName;
    private readonly IAppLogger _logger;
    private readonly string[] _supportedPayloadsTypes;

    /// <summary>
    /// supportedPayloadsTypes is a params array, so a derived tracker lists the payload types it
    /// accepts. If none are listed, every message fails the payload check.
    /// </summary>
    protected CloudCommunicationTracker(ITokenProvider tokenProvider, string channelName, IAppLogger logger, params string[] supportedPayloadsTypes)
    {
        this._tokenProvider = tokenProvider;
        this._channelName = channelName;
        this._logger = logger;
        this._supportedPayloadsTypes = supportedPayloadsTypes;
    }

    public async Task<FS.RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelName, FS.RemoteMessage message)
    {
        this._logger.LogOperationStarted($"Message received on Channel:{this._channelName}. Message:{message.Payload}.");

        AuthToken? authToken = await this._tokenProvider.GetTokenAsync();
        // With no token the expected id is null, so any non-null remoteAssistanceId fails the
        // comparison below.
        var assistanceId = authToken == null ? null : this._tokenProvider.GetLoggedUserDetails(authToken).Email;

        // Each failed check logs and throws InvalidOperationException back to the transport, and
        // ReceiveInternal is not called.
        if (remoteAssistanceId != assistanceId)
        {
            this._logger.LogOperationFailed("Incorrect session id: " + remoteAssistanceId + ", expected " + assistanceId);
            throw new InvalidOperationException("Incorrect session id: " + remoteAssistanceId + ", expected " + assistanceId);
        }

        if (channelName != this._channelName)
        {
            this._logger.LogOperationFailed("Message received, incorrect channel name: " + channelName + ", expected " + this._channelName);
            throw new InvalidOperationException("Message received, incorrect channel name: " + channelName + ", expected " + this._channelName);
        }

        if (this._supportedPayloadsTypes.Contains(message.PayloadType) == false)
        {
            this._logger.LogOperationFailed($"Error when receiving message on channel: {this._channelName}. PayloadType: {message?.PayloadType}. Payload: {message?.Payload}. Payload type not supported. Supported payload types {string.Join(',', this._supportedPayloadsTypes)}.");
            throw new InvalidOperationException($"Error when receiving message on channel: {this._channelName}. PayloadType: {message?.PayloadType}. Payload: {message?.Payload}. Payload type not supported. Supported payload types {string.Join(',', this._supportedPayloadsTypes)}.");
        }

        ReceiveInternal(message);

        this._logger.LogOperationEnded();

        return new FS.RemoteResponse(message.PayloadType, string.Empty);
    }

    /// <summary>
    /// Called only with messages that passed all three checks. Implementations decode the payload
    /// and publish events to their subscribers.
    /// </summary>
    protected abstract void ReceiveInternal(FS.RemoteMessage message);

    public abstract IDisposable Subscribe(IObserver<TCommunicationEventData> observer);
}
