/*
 * Emits one success and, as that value passes through Do, starts listening for audio and video
 * interruptions, logging before and after the call. Every subscription starts listening again, and
 * an exception from the service reaches the subscriber as an error rather than a SessionError.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class StartAudioFocusInterruption(
    IAudioVideoInterruptionService audioVideoInterruptionService,
    IAppLogger<StartAudioFocusInterruption> logger)
    : IStartAudioFocusInterruption
{
    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream) =>
        Observable
            .Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do(_ =>
            {
                logger.LogOperationStarted();
                audioVideoInterruptionService.StartListen();
                logger.LogOperationEnded();
            });
}
