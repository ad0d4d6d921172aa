/*
 * Disconnects the cloud hub from a remote session as a step that reports through an
 * OperationResult. CreateObservable hands back a factory keyed by session id, and
 * Observable.FromAsync defers the work until subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class DisconnectFromCloud : IDisconnectFromCloud
{
    private readonly IHubConnectionManager _connectionManager;
    private readonly IAppLogger<DisconnectFromCloud> _logger;

    public DisconnectFromCloud(IHubConnectionManager connectionManager, IAppLogger<DisconnectFromCloud> logger)
    {
        _connectionManager = connectionManager;
        _logger = logger;
    }

    public Func<RemoteSessionId, IObservable<OperationResult<SessionError, Unit>>> CreateObservable(
        IObservable<Unit> disposeStream) =>
        sid => Observable.FromAsync(async () =>
                         {
                             _logger.LogOperationStarted();
                             // A null session id, or one whose text is empty or whitespace, means
                             // there is nothing to disconnect: the step logs its end and still
                             // reports success.
                             if (string.IsNullOrWhiteSpace(sid?.ToString()))
                             {
                                 _logger.LogOperationEnded();
                                 return;
                             }

                             await _connectionManager.Disconnect(sid);
                             _logger.LogOperationEnded();
                         })
                         .Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default))
                         .Catch<OperationResult<SessionError, Unit>, Exception>(ex =>
                          {
                              // An exception from Disconnect skips the end log and becomes a
                              // DisconnectFromCloudFailed result, so the stream does not error.
                              _logger.LogOperationFailed(ex);
                              return Observable.Return(
                                  OperationResult<SessionError, Unit>.Error(
                                      SessionError.DisconnectFromCloudFailed));
                          });
}
