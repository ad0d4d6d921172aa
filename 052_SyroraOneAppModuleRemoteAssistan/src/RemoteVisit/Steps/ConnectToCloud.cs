/*
 * Connects to the cloud hub for a given remote session and turns the connection event into a
 * success or ConnectionFailed result. CreateObservable returns a factory, so a connection attempt
 * is built per session id and bound to the caller's dispose stream. The single connect call is
 * shared between two type filters whose outputs are merged, and each filter passes only events of
 * its own type.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class ConnectToCloud : IConnectToCloud
{
    private readonly IHubConnectionManager _connectionManager;
    private readonly IAppLogger<ConnectToCloud> _logger;

    public ConnectToCloud(IHubConnectionManager connectionManager, IAppLogger<ConnectToCloud> logger)
    {
        _connectionManager = connectionManager;
        _logger = logger;
    }

    public Func<RemoteSessionId, IObservable<OperationResult<SessionError, Unit>>> CreateObservable(
        IObservable<Unit> disposeStream) =>
        sid => GetStream(disposeStream, sid);

    private IObservable<OperationResult<SessionError, Unit>> GetStream(IObservable<Unit> disposeStream,
        RemoteSessionId remoteSessionId)
    {
        // An event of neither type yields no result, and the merged stream just completes.
        var filters = new Func<IObservable<CloudConnectionEventData>, IObservable<OperationResult<SessionError, Unit>
        >>[]
        {
            con => con.OfType<ConnectionSuccessful>()
                      .Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default)),
            con => con.OfType<ConnectionError>()
                      .Select(_ => OperationResult<SessionError, Unit>.Error(SessionError.ConnectionFailed))
        };

        // Publish with AutoConnect(filters.Length), here 2, holds off the connect until both
        // filter subscriptions made by Merge exist, so Connect runs once and neither filter misses
        // its event. There is no Catch, so an exception from Connect reaches the subscriber as an
        // error.
        var connectionStream = Observable.FromAsync(async () =>
                                         {
                                             _logger.LogOperationStarted();
                                             var connectionStatus = await _connectionManager.Connect(remoteSessionId);
                                             _logger.LogOperationEnded();
                                             return connectionStatus;
                                         })
                                         .Publish()
                                         .AutoConnect(filters.Length)
                                         .TakeUntil(disposeStream);

        return Observable.Merge(filters.Select(filter => filter.Invoke(connectionStream)));
    }
}
