/*
 * Builds a cleanup step that ends the video session and re-enables audio and video publishing, and
 * reports the outcome as one OperationResult instead of throwing. The success value is created up
 * front and passed through the logging calls and CleanAsync, so it is emitted only if cleanup
 * finishes. Any exception along the way is logged and replaced by a CleanVonageFailed result.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class CleanVonage : ICleanVonage
{
    private readonly IVonageService _vonageService;
    private readonly IAppLogger<CleanVonage> _logger;

    public CleanVonage(IVonageService vonageService, IAppLogger<CleanVonage> logger)
    {
        _vonageService = vonageService;
        _logger = logger;
    }

    /// <summary>
    /// Subscription is moved to the ReactiveUI task pool scheduler, so the work starts off the
    /// caller's thread.
    /// </summary>
    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream) =>
        Observable.Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
                  .Do(_ => _logger.LogOperationStarted())
                  .DoAsync(_ => CleanAsync())
                  .Do(_ => _logger.LogOperationEnded())
                  .Catch<OperationResult<SessionError, Unit>, Exception>(ex =>
                   {
                       _logger.LogOperationFailed(ex);
                       return Observable.Return(
                           OperationResult<SessionError, Unit>.Error(SessionError.CleanVonageFailed));
                   }).SubscribeOn(RxApp.TaskpoolScheduler);

    private async Task CleanAsync()
    {
        // The publishing flags are reset only after EndSession completes; if it throws, they keep
        // their in-call values.
        await _vonageService.EndSession();
        // reset video scenario after hmi use of it in call
        _vonageService.IsVideoPublishingEnabled = true;
        _vonageService.IsAudioPublishingEnabled = true;
    }
}
