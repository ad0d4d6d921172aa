/*
 * Starts the audio settings service listening as a remote-visit step, emitting one success result
 * after StartListen returns.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class StartPreparingAudioSettingsForVonage : IStartPreparingAudioSettingsForVonage
{
    private readonly IPrepareAudioSettingsForVonageService _prepareAudioSettingsForVonage;
    private readonly IAppLogger<StartPreparingAudioSettingsForVonage> _logger;

    public StartPreparingAudioSettingsForVonage(
        IPrepareAudioSettingsForVonageService? prepareAudioSettingsForVonage,
        IAppLogger<StartPreparingAudioSettingsForVonage> logger)
    {
        // The parameter is nullable yet stored as is; with null, StartListen throws on
        // subscription and the step ends with an error notification.
        _prepareAudioSettingsForVonage = prepareAudioSettingsForVonage;
        _logger = logger;
    }

    public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream)
    {
        // The side effect runs once per subscription, before the success value is emitted, so a
        // failing StartListen means no success result is seen.
        return Observable.Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
            .Do((x) =>
            {
                _logger.LogOperationStarted();

                _prepareAudioSettingsForVonage.StartListen();

                _logger.LogOperationEnded();
            });
    }
}
