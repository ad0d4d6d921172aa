/*
 * Fetches audio-video session credentials, initializes the Vonage service with them and tries to
 * start a session, reporting the outcome as an OperationResult.
 */
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using static Syrora.OneApp.Lib.Diagnostics.Contracts.AppLoggerExtensions;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class InitializeVonage(IRemoteServiceAudioVideoClient remoteServiceAudioVideoClient,
        IVonageService vonageService,
        IVonageServiceSessionStarter vonageServiceSessionStarter,
        IAppLogger<InitializeVonage> logger)
    : IInitializeVonage
{
    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(
        IObservable<Unit> disposeStream)
    {
        // SubscribeOn starts InitializeAsync on the ReactiveUI main thread scheduler; true maps to
        // Success and false to VonageNotInitialized, while a thrown exception reaches subscribers
        // as OnError.
        return Observable.FromAsync(InitializeAsync)
            .SubscribeOn(ReactiveUI.RxApp.MainThreadScheduler)
            .Select(result =>
                result ? OperationResult<SessionError, Unit>.Success(Unit.Default) : OperationResult<SessionError, Unit>.Error(
                    SessionError
                        .VonageNotInitialized));
    }

    /// <summary>
    /// The steps run in order: Initialize needs the fetched credentials, and the session can only
    /// be started after Initialize.
    /// </summary>
    private async Task<bool> InitializeAsync()
    {
        logger.LogOperationStarted();
        var creds = await remoteServiceAudioVideoClient.GetRemoteSessionCredentials();
        vonageService.Initialize(creds.ApiKey, creds.SessionId, creds.UserToken);
        var result = await vonageServiceSessionStarter.TryStartSessionWithPermissionHandling();
        logger.LogOperationEnded();

        return result;
    }
}
