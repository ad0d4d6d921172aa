/*
 * Scans only for already bonded instruments on the given BLE ports and returns every instrument
 * group the detection events collected. No monitor watches the results, so the scan ends only when
 * DetectAsync completes or the caller's token is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

/// <summary>
/// Carries the ports passed to DetectAsync as the known bonded devices.
/// </summary>
internal sealed record DirectDetectCommandParameters(string[] BleConnectedDevicesPorts);

internal sealed class DirectDetectCommand : IDirectDetectCommand
{
    private IDetectionEvents _detectionEvents;
    private IHIConnectionManager _connectionManager;
    private IAppLogger<DirectDetectCommand> _appLogger;

    public DirectDetectCommand(
        IDetectionEvents detectionEvents,
        IHIConnectionManager connectionManager,
        IAppLogger<DirectDetectCommand> appLogger)
    {
        _detectionEvents = detectionEvents;
        _connectionManager = connectionManager;
        _appLogger = appLogger;
    }

    public CommandPriority Priority
        => CommandPriority.High;

    public async Task<IEnumerable<InstrumentsGroup>> ExecuteAsync(ISessionState currentSessionState, DirectDetectCommandParameters directDetectCommandParameters, CancellationToken token)
    {
        var knownPorts = directDetectCommandParameters.BleConnectedDevicesPorts;

        await _detectionEvents.RetrieveDataFromCacheAsync();

        try
        {
            _detectionEvents.SubscribeToEvents();

            await _connectionManager.DetectAsync(currentSessionState.SessionId, knownPorts, InstrumentScanMode.AlreadyBondedInstruments, token)
                                    .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Caller cancellation is logged and swallowed, so whatever was detected before it is
            // still returned.
            _appLogger.Warning("sessionId: {SessionId}; infoMessage: detection InstrumentScanMode.AlreadyBondedInstruments) has been canceled.", currentSessionState.SessionId);
        }
        finally
        {
            // Runs whether the scan completes, is cancelled or throws, so the event subscription
            // never outlives this call.
            _detectionEvents.UnsubscribeFromEvents();
        }

        return _detectionEvents.DetectedHearingInstruments;
    }
}
