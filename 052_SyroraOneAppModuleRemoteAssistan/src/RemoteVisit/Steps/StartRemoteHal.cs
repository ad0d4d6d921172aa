/*
 * Switches the HAL session manager into a remote session mode built from configuration for a given
 * remote session id. The public method binds the dispose stream and returns a factory. Each call
 * to that factory with a session id yields a new observable that performs the switch on
 * subscription and emits one success result when it finishes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class StartRemoteHal : IStartRemoteHal
{
    private readonly ISessionManager _sessionManager;
    private readonly IRemoteHalSessionConfiguration _halRemoteSessionConfiguration;
    private readonly IAppLogger<StartRemoteHal> _logger;

    public StartRemoteHal(ISessionManager sessionManager, IRemoteHalSessionConfiguration halRemoteSessionConfiguration, IAppLogger<StartRemoteHal> logger)
    {
        _sessionManager = sessionManager;
        _halRemoteSessionConfiguration = halRemoteSessionConfiguration;
        _logger = logger;
    }

    private IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream, RemoteSessionId remoteSessionId)
    {
        // FromAsync defers the work until subscription and repeats it for every new subscriber.
        var openSession = Observable.FromAsync(async () =>
            {
                _logger.LogOperationStarted();

                await _sessionManager.SetSessionModeAsync(
                    new RemoteSessionMode(_halRemoteSessionConfiguration.RemoteSessionConfiguration(remoteSessionId)));

                _logger.LogOperationEnded();
            })
            .TakeUntil(disposeStream);

        // Success is reported only once the mode switch has finished; a failure in
        // SetSessionModeAsync reaches this result stream as an error.
        return openSession.Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default));
    }

    /// <summary>
    /// disposeStream is captured now, while the session id is supplied later through the returned
    /// function.
    /// </summary>
    public Func<RemoteSessionId, IObservable<OperationResult<SessionError, Unit>>> CreateObservable(IObservable<Unit> disposeStream)
    {
        return (remoteSessionId => CreateObservable(disposeStream, remoteSessionId));
    }
}
