/*
 * Opens and closes the cloud session for a remote session and reconnects it on its own in between.
 * Connect replaces any earlier reconnect watch and starts a new one on the state tracker. It then
 * connects as the HAL participant and turns the result into an event through ToModel. Disconnect
 * ends the watch before it closes the session. The watch and Connect send the same request through
 * ConnectToCloud.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.StateExtensions;
using JetBrains.Annotations;
using ReactiveUI;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

[UsedImplicitly]
internal class HubConnectionManager(
    IRemoteAssistanceCloudSession session,
    IRemoteAssistanceCloudSessionCallbacks sessionCallbacks,
    IRemoteAssistanceCloudStateTracker cloudStateTracker,
    ISupportedVersionsAndChannelsProvider supportedVersionsProvider,
    IAppConfiguration appConfiguration,
    IAppLogger<HubConnectionManager> logger) : IHubConnectionManager
{
    private IDisposable? _autoReconnect;

    public async Task<CloudConnectionEventData> Connect(RemoteSessionId remoteRemoteSessionId)
    {
        _autoReconnect?.Dispose();
        // The watch is subscribed before the first connect is awaited, so status changes raised
        // while connecting already reach it.
        _autoReconnect = StartAutoReconnect(remoteRemoteSessionId);
        var sessionIdString = (string)remoteRemoteSessionId;
        var connectInfo = await ConnectToCloud(remoteRemoteSessionId);

        return connectInfo.ToModel(sessionIdString ?? string.Empty);
    }

    private Task<RemoteAssistanceConnectInfo> ConnectToCloud(RemoteSessionId remoteRemoteSessionId) =>
        session.ConnectAsync(
            (string)remoteRemoteSessionId,
            Participant.HAL,
            sessionCallbacks,
            supportedVersionsProvider.SupportedVersionsAndChannels,
            appConfiguration.PersonalApplicationInstallationId.ToString());

    public Task Disconnect(RemoteSessionId remoteRemoteSessionId)
    {
        // Stopping the watch first keeps the ConnectionClosed status this disconnect may cause
        // from starting a reconnect.
        _autoReconnect?.Dispose();
        return session.DisconnectAsync((string)remoteRemoteSessionId);
    }

    /// <summary>
    /// Throttle passes a status only after 5 quiet seconds and runs before the filter, so a
    /// ConnectionClosed followed within 5 seconds by a status outside the three listed is dropped.
    /// FirstAsync takes one match, and the reconnect then runs with a 45 second timeout. Retry
    /// resubscribes on any error, with no delay or limit, until a connect succeeds, and Repeat then
    /// restarts the watch.
    /// </summary>
    private IDisposable StartAutoReconnect(RemoteSessionId remoteSessionId) =>
        cloudStateTracker
            .OfType<ConnectionChanged>()
            .Throttle(TimeSpan.FromSeconds(5), RxApp.TaskpoolScheduler)
            .Where(changed => changed.ConnectionStatus
                is RemoteAssistanceConnectionStatus.ReadyToConnect
                or RemoteAssistanceConnectionStatus.ConnectionClosed
                or RemoteAssistanceConnectionStatus.TransportConnectionError)
            .FirstAsync()
            .SelectMany(_ => Observable
                .FromAsync(() => ConnectToCloud(remoteSessionId))
                .Timeout(TimeSpan.FromSeconds(45), RxApp.TaskpoolScheduler)
                .Do(result =>
                    {
                        logger.Information("Reconnect result start");
                        // A returned error becomes an exception here so that Retry treats it like
                        // a failed call, and the error callback logs it.
                        if (result.Error != RemoteAssistanceConnectError.None)
                        {
                            throw new Exception("Failed to reconnect");
                        }

                        logger.Information("Reconnect result finished");
                    },
                    x => logger.Error(x, "Error on reconnect"))
                .Retry())
            .Repeat()
            .Subscribe();
}
