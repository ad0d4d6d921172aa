/*
 * Stops the audio/video interruption service listening as a remote-visit step, ending in one
 * result: success when StopListen returns, or a logged StopAudioFocusInterruptionFailed error when
 * it throws.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class StopAudioFocusInterruption : IStopAudioFocusInterruption
{
    private readonly IAudioVideoInterruptionService _audioVideoInterruptionService;
    private readonly IAppLogger<StopAudioFocusInterruption> _logger;

    public StopAudioFocusInterruption(IAudioVideoInterruptionService audioVideoInterruptionService, IAppLogger<StopAudioFocusInterruption> logger)
    {
        _audioVideoInterruptionService = audioVideoInterruptionService;
        _logger = logger;
    }

    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream)
    {
        // Do runs StopListen before forwarding the success value, so a throw means the success
        // result is never emitted and Catch substitutes the error result.
        return Observable.Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do((x) =>
            {
                _logger.LogOperationStarted();

                _audioVideoInterruptionService.StopListen();

                _logger.LogOperationEnded();
            })
            .Catch((Exception ex) =>
            {
                // The exception is logged here because the error result carries only the error
                // code.
                _logger.LogOperationFailed(ex);
                return Observable.Return(OperationResult<SessionError, Unit>.Error(SessionError.StopAudioFocusInterruptionFailed));
            });
    }
}
