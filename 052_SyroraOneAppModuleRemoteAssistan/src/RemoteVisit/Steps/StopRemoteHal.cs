/*
 * Returns the HAL session manager to an earlier session mode as a remote-visit step. The returned
 * function takes the mode to restore and builds an observable that sets that mode on subscription.
 * The observable emits success when the switch completes, or a logged StopRemoteHalFailed error
 * result if the switch throws.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class StopRemoteHal : IStopRemoteHal
{
    private readonly ISessionManager _sessionManager;
    private readonly IAppLogger<StopRemoteHal> _logger;

    public StopRemoteHal(ISessionManager sessionManager, IAppLogger<StopRemoteHal> logger)
    {
        _sessionManager = sessionManager;
        _logger = logger;
    }

    public Func<SessionMode, IObservable<OperationResult<SessionError, Unit>>> CreateObservable(IObservable<Unit> disposeStream)
    {
        return (Func<SessionMode, IObservable<OperationResult<SessionError, Unit>>>)((SessionMode? previousSessionMode) =>
            Observable.FromAsync(async () =>
                {
                    _logger.LogOperationStarted();

                    // A null previous mode does not fail the step: it is logged, the manager falls
                    // back to IdleSessionMode, and the step can still yield success.
                    if (previousSessionMode != null) await _sessionManager.SetSessionModeAsync(previousSessionMode);
                    else
                    {
                        _logger.LogOperationFailed("Previous session state is null, sessionManager will be invoked with idle session mode");
                        await _sessionManager.SetSessionModeAsync(new IdleSessionMode());
                    }

                    _logger.LogOperationEnded();
                })
                .Select(_ => OperationResult<SessionError, Unit>.Success(Unit.Default))
                .Catch((Exception ex) =>
                {
                    _logger.LogOperationFailed(ex);
                    return Observable.Return(OperationResult<SessionError, Unit>.Error(SessionError.StopRemoteHalFailed));
                })
        );
    }
}
