/*
 * Starts the detected-instruments result service as a remote-visit step and reports one success
 * result once the start call returns.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps
{
    internal class StartDetectingHiStatus : IStartDetectingHiStatus
    {
        private readonly IDetectedInstrumentsResultService _detectedInstrumentsResultService;
        private readonly IAppLogger<StartDetectingHiStatus> _logger;

        public StartDetectingHiStatus(IDetectedInstrumentsResultService detectedInstrumentsResultService, IAppLogger<StartDetectingHiStatus> logger)
        {
            _detectedInstrumentsResultService = detectedInstrumentsResultService;
            _logger = logger;
        }

        public IObservable<OperationResult<SessionError, Unit>> CreateObservable(IObservable<Unit> disposeStream)
        {
            // Observable.Return is cold, so the logging and the Start call run on each
            // subscription, just before the single success value is emitted. With no Catch here,
            // an exception from Start reaches the subscriber as an error notification instead of a
            // result.
            return Observable.Return(OperationResult<SessionError, Unit>.Success(Unit.Default))
                .Do(_ =>
                {
                    _logger.LogOperationStarted();

                    _detectedInstrumentsResultService.Start();

                    _logger.LogOperationEnded();
                });
        }
    }
}
