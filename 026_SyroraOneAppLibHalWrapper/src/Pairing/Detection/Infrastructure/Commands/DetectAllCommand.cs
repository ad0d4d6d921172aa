/*
 * Runs hearing instrument detection for a session and reports each updated list of detected
 * instrument groups to a caller-supplied observer while the scan runs. The steps must stay in
 * order. Cached group data is loaded first so detections can be completed from it.
 * Connection-manager events are hooked before scanning, and they are unhooked in finally whatever
 * the outcome.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.MpHal.HIConnectionManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

/// <summary>
/// Wraps the observer that receives the current detection list each time an instrument is detected.
/// </summary>
public sealed record DetectAllCommandParameters(IObserver<IEnumerable<InstrumentsGroup>> DetectedHearingInstrumentsObserver);

internal sealed class DetectAllCommand : IDetectAllCommand
{
    private readonly IDetectionEvents _detectionEvents;
    private readonly IHIConnectionManager _connectionManager;
    private readonly IAppLogger<DetectAllCommand> _appLogger;

    public DetectAllCommand(
        IDetectionEvents detectionEvents,
        IHIConnectionManager connectionManager,
        IAppLogger<DetectAllCommand> appLogger)
    {
        _detectionEvents = detectionEvents;
        _connectionManager = connectionManager;
        _appLogger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.High;
    
    /// <summary>
    /// Cancellation is logged and swallowed, so a canceled scan still returns the groups found so
    /// far. Other exceptions propagate after the events are unhooked. The returned value is the
    /// list held by the detection events object itself.
    /// </summary>
    public async Task<IEnumerable<InstrumentsGroup>> ExecuteAsync(ISessionState currentSessionState, DetectAllCommandParameters parameter, CancellationToken token)
    {
        try
        {
            await _detectionEvents.RetrieveDataFromCacheAsync();
            _detectionEvents.SubscribeToEvents();
            // The forwarding subscription lasts only for the scan, so emissions after DetectAsync
            // ends do not reach the caller's observer.
            using (_detectionEvents.DetectedHearingInstrumentsObservable.Subscribe(x => parameter.DetectedHearingInstrumentsObserver.OnNext(x)))
            {
                await _connectionManager.DetectAsync(currentSessionState.SessionId, InstrumentScanMode.Default, token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
            _appLogger.Warning("sessionId: {currentSessionState_SessionId}; infoMessage: detection has been canceled.", currentSessionState.SessionId);
        }
        finally
        {
            _detectionEvents.UnsubscribeFromEvents();
        }

        return _detectionEvents.DetectedHearingInstruments;
    }
}
