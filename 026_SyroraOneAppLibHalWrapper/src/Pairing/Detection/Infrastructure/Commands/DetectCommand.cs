/*
 * Runs a discovery scan and returns the complete pair the detection monitor finds among the
 * detected instrument groups. Detected groups arrive through the detection events' observable, and
 * each emission is passed to the monitor. The monitor can end the scan early by cancelling an
 * internal token source that is linked with the caller's token. Detection events are subscribed
 * only around DetectAsync and are unsubscribed in every outcome.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

internal sealed class DetectCommand : IDetectCommand
{
    private IDetectionEvents _detectionEvents;
    private IDetectionMonitor _detectionMonitor;
    private IHIConnectionManager _connectionManager;
    private IAppLogger<DetectCommand> _appLogger;

    public DetectCommand(
        IDetectionEvents detectionEvents,
        IDetectionMonitor detectionMonitor,
        IHIConnectionManager connectionManager,
        IAppLogger<DetectCommand> appLogger)
    {
        _detectionEvents = detectionEvents;
        _detectionMonitor = detectionMonitor;
        _connectionManager = connectionManager;
        _appLogger = appLogger;
    }

    public CommandPriority Priority
        => CommandPriority.High;

    public async Task<InstrumentsGroup> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        await _detectionEvents.RetrieveDataFromCacheAsync();

        // Cancelling either this internal source or the caller's token cancels the linked token
        // passed to DetectAsync.
        using var internalCancellationTokenSource = new CancellationTokenSource();
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(internalCancellationTokenSource.Token, token);

        // The handler is attached before events are subscribed and the scan starts, so groups
        // reported during the scan reach it. It is detached when the method returns, after the
        // pair search.
        using var unsubscriber = _detectionEvents.DetectedHearingInstrumentsObservable.Subscribe(
            OnHearingInstrumentDetected(internalCancellationTokenSource)
        );

        try
        {
            _detectionEvents.SubscribeToEvents();

            await _connectionManager.DetectAsync(currentSessionState.SessionId, InstrumentScanMode.DiscoverInstruments, linkedCts.Token)
                          .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Cancellation, whether an early stop by the monitor or a stop by the caller, is
            // logged and not rethrown. The pair search then still runs on whatever was detected so
            // far.
            _appLogger.Warning("sessionId: {SessionId}; infoMessage: detection has been canceled.", currentSessionState.SessionId);
        }
        finally
        {
            _detectionEvents.UnsubscribeFromEvents();
        }

        return _detectionMonitor.FindCompletePair(_detectionEvents.DetectedHearingInstruments);
    }

    private System.Action<IEnumerable<InstrumentsGroup>> OnHearingInstrumentDetected(CancellationTokenSource tokenSource)
    {
        return detectedInstruments =>
        {
            if (_detectionMonitor.ShouldCancelDetection(detectedInstruments))
            {
                // Cancels only the internal source; the caller's token is left as it is.
                tokenSource.Cancel();
            }
        };
    }
}
