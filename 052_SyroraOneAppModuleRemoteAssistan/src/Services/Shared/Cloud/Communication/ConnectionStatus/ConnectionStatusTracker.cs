/*
 * Turns status messages from the ConnectionStatus channel into typed audiologist connection events
 * and pushes them to subscribers. The base class is given the PartnerConnectionStatusUpdate
 * payload type. ReceiveInternal maps each message it receives and publishes the event on a plain
 * Subject, so subscribers see only statuses that arrive after they subscribe.
 */
using System;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.ConnectionStatus;

internal class ConnectionStatusTracker : CloudCommunicationTracker<AudiologistConnectionEventData>
{
    private const string AudiologistConnectedStatus = "Connected";
    private const string AudiologistConnectingStatus = "Connecting";
    private const string AudiologistReconnectingStatus = "Reconnecting";
    private const string AudiologistDisconnectingStatus = "Disconnecting";

    private readonly Subject<AudiologistConnectionEventData> _connectionStatusSubject = new();

    public ConnectionStatusTracker(
        IAppLogger<ConnectionStatusTracker> logger,
        ITokenProvider tokenProvider)
        : base(tokenProvider, Channels.NotVersionedChannel.ConnectionStatus, logger,
            PayloadTypes.PartnerConnectionStatusUpdate)
    {
    }

    protected override void ReceiveInternal(RemoteMessage message)
    {
        // Matching is exact and case-sensitive. A payload of "Reconnecting" yields
        // AudiologistReconnecting. A null payload, "connected" in lower case or any other unlisted
        // text falls to the default and yields AudiologistDisconnected.
        _connectionStatusSubject.OnNext(message.Payload switch
        {
            AudiologistConnectedStatus => new AudiologistConnected(),
            AudiologistConnectingStatus => new AudiologistConnecting(),
            AudiologistReconnectingStatus => new AudiologistReconnecting(),
            AudiologistDisconnectingStatus => new AudiologistDisconnecting(),
            _ => new AudiologistDisconnected()
        });
    }

    public override IDisposable Subscribe(IObserver<AudiologistConnectionEventData> observer)
    {
        // Nothing is replayed and there is no initial value: a new observer waits for the next
        // message.
        return _connectionStatusSubject.Subscribe(observer);
    }
}
