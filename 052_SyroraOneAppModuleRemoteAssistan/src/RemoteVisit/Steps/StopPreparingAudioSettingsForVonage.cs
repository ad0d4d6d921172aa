/*
 * Stops the audio settings service listening as a remote-visit step, ending in one result: success
 * when StopListen returns, or a logged StopPrepareAudioSettingsForVonageFailed error when it
 * throws.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class StopPreparingAudioSettingsForVonage : IStopPreparingAudioSettingsForVonage
{
    private readonly IPrepareAudioSettingsForVonageService _prepareAudioSettingsForVonageService;
    private readonly IAppLogger<StopPreparingAudioSettingsForVonage> _logger;

    public StopPreparingAudioSettingsForVonage(
        IPrepareAudioSettingsForVonageService? prepareAudioSettingsForVonageService,
        IAppLogger<StopPreparingAudioSettingsForVonage> logger)
    {
        // The nullable parameter is stored as is; with null, calling StopListen throws, and the
        // Catch below turns that into the failure result.
        _prepareAudioSettingsForVonageService = prepareAudioSettingsForVonageService;
        _logger = logger;
    }

    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream)
    {
        return Observable.Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do((x) =>
            {
                _logger.LogOperationStarted();

                _prepareAudioSettingsForVonageService.StopListen();

                _logger.LogOperationEnded();
            })
            .Catch((Exception ex) =>
            {
                _logger.LogOperationFailed(ex);
                return Observable.Return(OperationResult<SessionError, Unit>.Error(SessionError.StopPrepareAudioSettingsForVonageFailed));
            });
    }
}
